/*
 * Tool window that lists connected peripheral hardware and lets the user pick one. Refresh asks
 * the manager to rescan, rebuilds the list and selects its first entry. SelectedHardware changes
 * only when the window validates its properties, and then takes the hardware of whichever entry is
 * selected at that moment.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

using AD9914.Commands;

using DortaTor.Hardware.Peripheral;

namespace AD9914.ViewModels
{
    public class PeripheralManagerViewModel : ToolWindowViewModel
    {
        private PeripheralManager _manager;
        private PeripheralViewModel _selectedPeripheral;
        private IPeripheralHardware _selectedHardware;

        private ObservableCollection<PeripheralViewModel> _connectedPeripherals;

        private ICommand _refreshCommand;

        public PeripheralManagerViewModel(PeripheralManager manager)
            : base("Hardware Manager", "")
        {
            _manager = manager;
            _connectedPeripherals = new ObservableCollection<PeripheralViewModel>();
            _selectedPeripheral = null;
            _selectedHardware = null;

            ShowApply = false;
        }

        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    // The command parameter is ignored.
                    _refreshCommand = new DelegatedCommand((object param) => { Refresh(); });
                }
                return _refreshCommand;
            }
        }

        public ObservableCollection<PeripheralViewModel> ConnectedPeripherals
        {
            get { return _connectedPeripherals; }
        }

        public PeripheralViewModel SelectedPeripheral
        {
            get { return _selectedPeripheral; }
            set
            {
                _selectedPeripheral = value;
                NotifyPropertyChanged("SelectedPeripheral");
            }
        }

        public IPeripheralHardware SelectedHardware
        {
            // No change notification is raised; the value is set only in OnValidatingProperties.
            get { return _selectedHardware; }
        }

        /// <summary>
        /// After a refresh the first peripheral is selected, through the setter, so the view
        /// shows the selection that validating would commit.
        /// </summary>
        public void Refresh()
        {
            _manager.RefreshHardware();
            // The list is rebuilt with new view model objects, so an earlier selection is replaced
            // rather than kept.
            _connectedPeripherals.Clear();
            foreach (IPeripheralHardware hardware in _manager.ConnectedHardware)
            {
                _connectedPeripherals.Add(new PeripheralViewModel(hardware));
            }

            if (_connectedPeripherals.Count > 0)
            {
                SelectedPeripheral = _connectedPeripherals[0];
            }
            else
            {
                SelectedPeripheral = null;
            }
        }

        /// <summary>
        /// Commits the current selection before the base validation runs; with nothing selected,
        /// SelectedHardware becomes null.
        /// </summary>
        protected override void OnValidatingProperties(CancelEventArgs e)
        {
            if (_selectedPeripheral != null)
            {
                _selectedHardware = _selectedPeripheral.Hardware;
            }
            else
            {
                _selectedHardware = null;
            }

            base.OnValidatingProperties(e);
        }
    }
}
