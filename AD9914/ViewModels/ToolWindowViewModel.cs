/*
 * Base for tool windows with Apply and Cancel. Any property change notification marks the window
 * as changed. Apply raises a cancellable validation event and, unless a handler cancels, a
 * validated event that clears the mark; Cancel raises a cancelled event and clears it. Subclasses
 * choose through ShowApply and ShowCancel whether each button is visible.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using AD9914.Commands;
using AD9914.Models;

namespace AD9914.ViewModels
{
    public abstract class ToolWindowViewModel : ModelBase
    {
        private DelegatedCommand _applyCommand;
        private DelegatedCommand _cancelCommand;

        private bool _hasPropertyChanged;

        protected ToolWindowViewModel(string name, string description)
            : base(name, description)
        {
            // Both buttons are shown by default; the visibility properties read these flags on
            // each get but raise no notification when they change.
            this.ShowApply = true;
            this.ShowCancel = true;
        }

        public event CancelEventHandler ValidatingProperties;

        public event EventHandler ValidatedProperties;

        public event EventHandler CancelledProperties;

        public ICommand ApplyCommand
        {
            get
            {
                if (_applyCommand == null)
                {
                    _applyCommand = new DelegatedCommand(param => this.ValidateProperties());
                }
                return _applyCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegatedCommand(param => this.CancelProperties());
                }
                return _cancelCommand;
            }
        }

        protected bool ShowApply
        {
            get;
            set;
        }

        public Visibility ApplyVisibility
        {
            get
            {
                if (this.ShowApply == true)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        protected bool ShowCancel
        {
            get;
            set;
        }

        public Visibility CancelVisibility
        {
            get
            {
                if (this.ShowCancel == true)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public bool HasPropertyChanged
        {
            get
            {
                return _hasPropertyChanged;
            }
            private set
            {
                _hasPropertyChanged = value;
                this.NotifyPropertyChanged("HasPropertyChanged");
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // HasPropertyChanged is excluded because its own setter raises a notification; without
            // the check, setting it would re-enter here and set it again without end.
            if (e.PropertyName.Equals("HasPropertyChanged") == false)
            {
                this.HasPropertyChanged = true;
            }
        }

        public bool ValidateProperties()
        {
            CancelEventArgs e = new CancelEventArgs();

            this.OnValidatingProperties(e);

            // Any handler that sets Cancel vetoes the apply: the validated event is not raised,
            // HasPropertyChanged stays true, and false is returned.
            bool isValid = (e.Cancel == false);

            if (e.Cancel == false)
            {
                // The CancelEventArgs are passed on as the plain EventArgs that the validated
                // event expects.
                this.OnValidatedProperties(e);

                this.HasPropertyChanged = false;
            }

            return isValid;
        }

        public void CancelProperties()
        {
            // Cancel clears the mark after notifying and has no veto; undoing values is left to
            // handlers of the event.
            this.OnCancelledProperties(new EventArgs());

            this.HasPropertyChanged = false;
        }

        protected virtual void OnCancelledProperties(EventArgs e)
        {
            // The delegate is copied before the null check so a concurrently removed handler
            // cannot cause a null call; the two methods below use the same pattern.
            var cancelledProperties = this.CancelledProperties;

            if (cancelledProperties != null)
            {
                cancelledProperties(this, e);
            }
        }

        protected virtual void OnValidatingProperties(CancelEventArgs e)
        {
            var validatingProperties = this.ValidatingProperties;

            if (validatingProperties != null)
            {
                validatingProperties(this, e);
            }
        }

        protected virtual void OnValidatedProperties(EventArgs e)
        {
            var validatedProperties = this.ValidatedProperties;

            if (validatedProperties != null)
            {
                validatedProperties(this, e);
            }
        }
    }
}
