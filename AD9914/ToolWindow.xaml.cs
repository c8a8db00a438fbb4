/*
 * Closes the window when its ToolWindowViewModel raises ValidatedProperties or
 * CancelledProperties. Subscriptions follow DataContext changes, so only the current model can
 * close the window, and both events share one handler.
 */
using System;
using System.Windows;

using AD9914.ViewModels;

namespace AD9914
{
    /// <summary>
    /// Shows a tool window view model and closes when its properties are validated or cancelled.
    /// </summary>
    public partial class ToolWindow : Window
    {
        public ToolWindow()
        {
            InitializeComponent();
            DataContextChanged += _ToolWindow_DataContextChanged;
        }

        /// <summary>
        /// A DataContext that is not a ToolWindowViewModel leaves the window with no model
        /// subscribed.
        /// </summary>
        private void _ToolWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ToolWindowViewModel oldModel = e.OldValue as ToolWindowViewModel;
            ToolWindowViewModel newModel = e.NewValue as ToolWindowViewModel;

            if (oldModel != null)
            {
                oldModel.ValidatedProperties -= _Model_Closing;
                oldModel.CancelledProperties -= _Model_Closing;
            }
            if (newModel != null)
            {
                newModel.ValidatedProperties += _Model_Closing;
                newModel.CancelledProperties += _Model_Closing;
            }
        }

        /// <summary>
        /// The handler leaves both events of the sender before closing, so the model keeps no
        /// reference to the closed window.
        /// </summary>
        private void _Model_Closing(object sender, EventArgs e)
        {
            ToolWindowViewModel model = (ToolWindowViewModel)sender;
            model.ValidatedProperties -= _Model_Closing;
            model.CancelledProperties -= _Model_Closing;
            Close();
        }
    }
}
