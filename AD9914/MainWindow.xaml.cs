/*
 * Hosts the application's main window: it refuses to run beside another process of the same name,
 * connects the main view model to WPF file dialogs and message boxes, and drives periodic hardware
 * polling. The constructor hands the view model a file dialog mediator and subscribes to its
 * hardware-selection and exit requests before making it the DataContext. A 200 ms DispatcherTimer
 * then ticks on the UI thread, running the poll command and keeping the PLL lock-detect flag
 * current. The title is copied from the view model once, at construction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using AD9914.Dialogs;
using AD9914.ViewModels;
using AD9914.Messages;
using System.Diagnostics;
using System.Windows.Threading;
 

namespace AD9914
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private DispatcherTimer _mainTimer;
        private MainWindowViewModel _mainWindowViewModel;
        private string _pgm_name = "AD9914";
        
        public MainWindow()
        {
            // The count includes this process itself, so more than one match means another copy
            // with the same process name is already running.
            if(Process.GetProcessesByName(_pgm_name).Length > 1)
            {
                MessageBox.Show("An instance of AD9914/15 Evaluation Software is already running!", "Warning!");
                // Closing here leaves the window unshown and, as the last window, ends the
                // application; returning keeps this copy away from the board.
                Close();
                return;
            }
            
            InitializeComponent();
            

            

            FileDialogMediator dialogMediator = new FileDialogMediator(_DialogRequest);
            _mainWindowViewModel = new MainWindowViewModel(dialogMediator);
            _mainWindowViewModel.RequestSelectHardware += new EventHandler(_mainWindowViewModel_RequestSelectHardware);
            _mainWindowViewModel.RequestExit += new EventHandler(_mainWindowViewModel_RequestExit);
            // Messages raised through the shared Messenger are shown as modal message boxes owned
            // by this window, using its current title as the caption.
            Messenger.DefaultMessenger.MessageDelegate = ShowMessageBox;

            this.DataContext = _mainWindowViewModel;


            _mainTimer = new DispatcherTimer();
            _mainTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            _mainTimer.Tick += new EventHandler(_mainTimer_Tick);
            _mainTimer.Start();
            Title = _mainWindowViewModel.Title;
        }

        private MessageBoxResult ShowMessageBox(MessageBoxParameters parameters)
        {
            return MessageBox.Show( this,
                                    parameters.MessageBoxText, 
                                    this.Title, 
                                    parameters.Button, 
                                    parameters.Icon, 
                                    parameters.DefaultResult, 
                                    parameters.Options );
        }

        /// <summary>
        /// Opens an open or save dialog according to the request's purpose and returns a
        /// single-element sequence with the chosen path, or an empty sequence when the user
        /// cancels.
        /// </summary>
        private IEnumerable<string> _DialogRequest(FileDialogArgs args)
        {
            FileDialog request;
            if (args.Purpose == FileDialogPurpose.Open)
                request = new OpenFileDialog();
            else
                request = new SaveFileDialog();

            request.Title = args.Title;
            request.Filter = args.Filter;
            request.InitialDirectory = args.InitialDirectory;
            request.FileName = args.FileName;
            if (request.ShowDialog(this).Value)
                return new string[] { request.FileName };
            else
                return new string[0];
        }

        void _mainTimer_Tick(object sender, EventArgs e)
        {
            if (_mainWindowViewModel.PollHardwareCommand.CanExecute(this))
                _mainWindowViewModel.PollHardwareCommand.Execute(this);

            // The read here and the reset below test complementary conditions, so on each tick the
            // lock state is either refreshed through ReadPLLLockDetect or forced false when the
            // PLL or its lock detection is disabled.
            if (_mainWindowViewModel.AD9914.PllModel.IsPllEnabled && _mainWindowViewModel.AD9914.PllModel.IsLockDetectEnabled)
            {
                _mainWindowViewModel.AD9914.PllModel.ReadPLLLockDetect();
            }
                
            if (!_mainWindowViewModel.AD9914.PllModel.IsPllEnabled || !_mainWindowViewModel.AD9914.PllModel.IsLockDetectEnabled)
                _mainWindowViewModel.AD9914.PllModel.IsLockDetect = false;
             
            
        }

        void _mainWindowViewModel_RequestSelectHardware(object sender, EventArgs e)
        {
            ToolWindow window = new ToolWindow();
            PeripheralManagerViewModel pMVM = _mainWindowViewModel.PeripheralManager;
            // The peripheral list is refreshed before the modal, topmost selection window opens,
            // and this handler blocks until that window closes.
            pMVM.Refresh();
            window.DataContext = pMVM;
            window.Topmost = true;
            window.ShowDialog();
        }

        void _mainWindowViewModel_RequestExit(object sender, EventArgs e)
        {
            this.Close();
        }
        
    }
}
