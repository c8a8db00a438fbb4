/*
 * Sits between the models and the hardware. It implements IRegisterController and IPortController
 * by forwarding to the protocol controllers under one static lock. It listens to every hardware
 * register and its wrapped software register, and keeps UpdatedRegList as the set whose
 * IsDataEqual is false. That list drives IsLoadRequested, and with auto-load it triggers immediate
 * writes. With auto-update, each register write is followed by an IOUPDATE pin pulse. Ports it is
 * given are written through to the port controller whenever their data changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AD9914.Commands;
using AD9914.Messages;


using DortaTor.Hardware;
using AD9914.Registers;
using DortaTor.Common;
using DortaTor.Hardware.Registers;
using DortaTor.Hardware.Ports;
using DortaTor.Common.DataFields;
using DortaTor.Common.BitFields;

namespace AD9914.ViewModels
{
    public class ControllerViewModel : Models.ModelBase, IRegisterController, IPortController
    {
        private IEnumerable<IPort> _ports;

        private CommandViewModel _resetCommand;
        private CommandViewModel _loadCommand;
        private CommandViewModel _readCommand;
        private CommandViewModel _ioUpdateCommand;
        private CommandViewModel _calibrateDacCommand;
        private CommandViewModel _multiChipSyncCommand;

        private bool _isLoadRequested;
        /// <summary>
        /// Auto-update starts on and auto-load starts off, so by default writes wait for a load
        /// command but take effect at once when loaded.
        /// </summary>
        private bool _isAutoUpdateEnabled = true;
        private bool _isAutoLoadEnabled;
        /// <summary>
        /// Starts true; in this class only CalibrateDac clears it.
        /// </summary>
        private bool _isSystemClockChanged = true;

        private IBitField _ioUpdate;
        private IBitField _powerDown;
        private IBitField _reset;
        private IBitField _dacCal;
        private IBitField _multiChipSync;

        public ControllerViewModel(MemoryMap memoryMap, Dictionary<string, PinGroup> pinGroups, IRegisterController registerController, IPortController portController)
            : base("Controller")
        {
            UpdatedRegList = new List<HardwareRegister>();

            RegisterController = registerController;
            PortController = portController;
            MemoryMap = memoryMap;

            foreach (HardwareRegister hwReg in memoryMap.HardwareMap.Registers)
            {
                hwReg.DataChanged += _HardwareRegister_DataChanged;
                hwReg.WrappedDataChanged += _HardwareRegister_WrappedDataChanged;
            }

            _ports = new IPort[0];

            // The indexer throws KeyNotFoundException if the IOUPDATE, EXTPDCTL or RESET groups
            // are absent; the same applies to the two bit group names below.
            _ioUpdate = pinGroups["IOUPDATE"];
            _powerDown = pinGroups["EXTPDCTL"];
            _reset = pinGroups["RESET"];

            _dacCal = memoryMap.BitGroupDict["dac_calibration"];
            _multiChipSync = memoryMap.BitGroupDict["multi_chip_sync"];

            // The view is notified whenever the power-down pin data changes, whether from this
            // property's setter or elsewhere.
            _powerDown.DataChanged += (object o, EventArgs e) => { NotifyPropertyChanged("IsPowerDownAsserted"); };
        }

        public CommandViewModel ResetCommand
        {
            get
            {
                if (_resetCommand == null)
                {
                    // The toolbar reset asks for confirmation first, while Reset itself, as called
                    // from attach, does not.
                    _resetCommand = new CommandViewModel(new DelegatedCommand(o => _ResetWithConfirmation()), "Reset", "", "Re_set", "pack://application:,,,/AD9914;component/Images/Reset.png");
                }

                return _resetCommand;
            }
        }

        public CommandViewModel LoadCommand
        {
            get
            {
                if (_loadCommand == null)
                {
                    _loadCommand = new CommandViewModel(new DelegatedCommand(o => LoadAllRegisters()), "Load Registers", "", "_Load Registers", "pack://application:,,,/AD9914;component/Images/Load_LightGray.png");
                }

                return _loadCommand;
            }
        }

        public CommandViewModel ReadCommand
        {
            get
            {
                if (_readCommand == null)
                {
                    _readCommand = new CommandViewModel(new DelegatedCommand(o => ReadAllRegisters()), "Read Registers", "", "_Read Registers", "pack://application:,,,/AD9914;component/Images/RefreshArrow_Green.png");
                }

                return _readCommand;
            }
        }

        public CommandViewModel IOUpdateCommand
        {
            get
            {
                if (_ioUpdateCommand == null)
                {
                    _ioUpdateCommand = new CommandViewModel(new DelegatedCommand(o => PerformIOUpdate()), "I/O Update", "", "_I/O Update", "pack://application:,,,/AD9914;component/Images/Lightning_LightGray.png");
                }

                return _ioUpdateCommand;
            }
        }

        public CommandViewModel CalibrateDacCommand
        {
            get
            {
                if (_calibrateDacCommand == null)
                {
                    _calibrateDacCommand = new CommandViewModel(new DelegatedCommand(o => CalibrateDac()), "DAC Calibration", "", "_DAC Calibration", "pack://application:,,,/AD9914;component/Images/DAC_Blue.png");
                }
                return _calibrateDacCommand;
            }
        }

        public CommandViewModel MultiChipSyncCommand
        {
            get
            {
                if (_multiChipSyncCommand == null)
                {
                    // An empty image URI gives this command no icon.
                    _multiChipSyncCommand = new CommandViewModel(new DelegatedCommand(o => PerformMultiChipSync()), "Multi-Chip Sync", "", "_Multi-Chip Sync", "");
                }
                return _multiChipSyncCommand;
            }
        }

        public IRegisterController RegisterController { get; private set; }

        public IPortController PortController { get; private set; }

        public MemoryMap MemoryMap { get; private set; }

        public IEnumerable<HardwareRegister> UpdatedRegisters
        {
            get { return UpdatedRegList; }
        }

        /// <summary>
        /// Holds no duplicates; entries are added when a register's two sides differ and removed
        /// when they match again.
        /// </summary>
        private List<HardwareRegister> UpdatedRegList { get; set; }

        public IEnumerable<IPort> Ports
        {
            get { return _ports; }
            // Old ports are unsubscribed first, so replaced port objects no longer push writes. A
            // null value becomes an empty array, so the next assignment can still iterate.
            set
            {
                foreach (DortaTor.Hardware.Ports.IPort port in _ports)
                {
                    port.DataChanged -= _Port_DataChanged;
                }

                if (value != null)
                {
                    _ports = value;
                    foreach (IPort port in _ports)
                    {
                        port.DataChanged += _Port_DataChanged;
                    }
                }
                else
                {
                    _ports = new IPort[0];
                }
            }
        }

        public bool IsPowerDownAsserted
        {
            get { return (bool)_powerDown.Data; }
            set
            {
                _powerDown.Data = value;
            }
        }

        public bool IsLoadRequested
        {
            get { return _isLoadRequested; }
            set
            {
                _isLoadRequested = value;
                NotifyPropertyChanged("IsLoadRequested");
            }
        }

        public bool IsAutoUpdateEnabled
        {
            get { return _isAutoUpdateEnabled; }
            set
            {
                _isAutoUpdateEnabled = value;
                NotifyPropertyChanged("IsAutoUpdateEnabled");
            }
        }

        public bool IsAutoLoadEnabled
        {
            get { return _isAutoLoadEnabled; }
            set
            {
                _isAutoLoadEnabled = value;
                NotifyPropertyChanged("IsAutoLoadEnabled");
            }
        }

        public bool IsSystemClockChanged
        {
            get { return _isSystemClockChanged; }
            set
            {
                _isSystemClockChanged = value;
                NotifyPropertyChanged("IsSystemClockChanged");
            }
        }

        /// <summary>
        /// Pulses the RESET pin group 1 then 0, then reads every software register, so the map
        /// matches the part's post-reset state.
        /// </summary>
        public void Reset()
        {
            _reset.Data = 1;
            _reset.Data = 0;
            ReadAllRegisters();
        }

        /// <summary>
        /// Writes the whole software map regardless of UpdatedRegList, with one I/O update at the
        /// end when auto-update is on.
        /// </summary>
        public void LoadAllRegisters()
        {
            _WriteRegisters(MemoryMap.SoftwareMap.Registers);
        }

        /// <summary>
        /// Writes the software side of each differing hardware register. The list is not cleared
        /// here; entries leave it only when a data-change event reports that both sides match.
        /// </summary>
        public void LoadUpdatedRegisters()
        {
            var wrappedRegList = UpdatedRegList.Select(hwReg => hwReg.WrappedRegister).ToList();
            _WriteRegisters(wrappedRegList);
        }

        public void ReadAllRegisters()
        {
            _ReadRegisters(MemoryMap.SoftwareMap.Registers);
        }

        /// <summary>
        /// A high-then-low pulse on the IOUPDATE pin group.
        /// </summary>
        public void PerformIOUpdate()
        {
            _ioUpdate.Data = 1;
            _ioUpdate.Data = 0;
        }

        /// <summary>
        /// Drives the dac_calibration bit 1 then 0 and commits each edge. Loading is skipped when
        /// auto-load already wrote the change, and the I/O update is skipped when auto-update
        /// already pulsed it, so each edge is loaded and updated once. Afterwards the system clock
        /// is marked as no longer changed.
        /// </summary>
        public void CalibrateDac()
        {
            _dacCal.Data = 1;
            if (!IsAutoLoadEnabled)
            {
                LoadUpdatedRegisters();
            }
            if (!IsAutoUpdateEnabled)
            {
                PerformIOUpdate();
            }
            _dacCal.Data = 0;
            if (!IsAutoLoadEnabled)
            {
                LoadUpdatedRegisters();
            }
            if (!IsAutoUpdateEnabled)
            {
                PerformIOUpdate();
            }
            IsSystemClockChanged = false;
        }

        /// <summary>
        /// Same two-edge sequence as CalibrateDac, applied to the multi_chip_sync bit, but it
        /// leaves IsSystemClockChanged alone.
        /// </summary>
        public void PerformMultiChipSync()
        {
            _multiChipSync.Data = 1;
            if (!IsAutoLoadEnabled)
            {
                LoadUpdatedRegisters();
            }
            if (!IsAutoUpdateEnabled)
            {
                PerformIOUpdate();
            }
            _multiChipSync.Data = 0;
            if (!IsAutoLoadEnabled)
            {
                LoadUpdatedRegisters();
            }
            if (!IsAutoUpdateEnabled)
            {
                PerformIOUpdate();
            }
        }

        private void _ResetWithConfirmation()
        {
            // The dialog defaults to No, and only an explicit Yes resets the part.
            MessageBoxParameters param = new MessageBoxParameters("Are you sure you want to reset the part?", 
                System.Windows.MessageBoxButton.YesNo, 
                System.Windows.MessageBoxImage.Question, 
                System.Windows.MessageBoxResult.No, 
                System.Windows.MessageBoxOptions.None);

            System.Windows.MessageBoxResult result = Messenger.DefaultMessenger.ShowMessageBox(param);

            if (result == System.Windows.MessageBoxResult.Yes)
            {
                Reset();
            }
        }

        private void _HardwareRegister_DataChanged(object sender, EventArgs e)
        {
            _NotifyDataChanged(sender as HardwareRegister);
        }

        private void _HardwareRegister_WrappedDataChanged(object sender, EventArgs e)
        {
            _NotifyDataChanged(sender as HardwareRegister);
        }


        /// <summary>
        /// For example, editing a software register so it no longer matches the hardware adds it to
        /// the list and sets IsLoadRequested. With auto-load it is written at once, and when the
        /// two sides later compare equal it is removed. IsLoadRequested is recomputed on every
        /// event.
        /// </summary>
        private void _NotifyDataChanged(HardwareRegister hwRegister)
        {
            if (hwRegister.IsDataEqual)
            {
                if (UpdatedRegList.Contains(hwRegister))
                {
                    UpdatedRegList.Remove(hwRegister);
                }
            }
            else
            {
                if (!UpdatedRegList.Contains(hwRegister))
                {
                    UpdatedRegList.Add(hwRegister);
                }
            }

            if (IsAutoLoadEnabled && UpdatedRegList.Count > 0)
            {
                LoadUpdatedRegisters();
            }

            IsLoadRequested = (UpdatedRegList.Count > 0);
        }


        private void _ReadRegisters(IEnumerable<IRegister> registers)
        {
            // lockObject is static, so hardware access is serialized across all controller
            // instances. Monitor locks are reentrant, so the nested pin writes made by
            // PerformIOUpdate on the same thread do not deadlock.
            lock (lockObject)
            {
                foreach (IRegister reg in registers)
                {
                    IBitField bf = reg as IBitField;

                    // The register takes the value read from the device. Registers that are also
                    // bit fields then have Assert called.
                    reg.Data = RegisterController.Read(reg);

                    if (bf != null)
                    {
                        bf.Assert();
                    }
                }
            }
        }

        private BitVector _ReadRegister(IRegister register)
        {
            lock (lockObject)
            {
                return RegisterController.Read(register);
            }
        }

        private void _WriteRegisters(IEnumerable<IRegister> registers)
        {
            lock (lockObject)
            {
                foreach (IRegister reg in registers)
                {
                    IBitField bf = reg as IBitField;

                    RegisterController.Write(reg);

                    if (bf != null)
                    {
                        bf.Assert();
                    }
                }

                // Only one I/O update pulse is sent per batch, after all registers are written,
                // rather than one per register.
                if (IsAutoUpdateEnabled)
                {
                    PerformIOUpdate();
                }
            }

        }

        private void _WriteRegister(IRegister register)
        {
            lock (lockObject)
            {
                RegisterController.Write(register);
            }
        }

        private BitVector _ReadPort(IPort port)
        {
            lock (lockObject)
            {
                return PortController.Read(port);
            }
        }

        private void _WritePort(IPort port)
        {
            lock (lockObject)
            {
                PortController.Write(port);
            }
        }

        private void _Port_DataChanged(object sender, EventArgs e)
        {
            IPort port = sender as IPort;
            // Any change to an attached port's data is written straight to the hardware through
            // the port controller.
            Write(port);
        }

        #region IRegisterController Members

        public BitVector Read(IRegister register)
        {
            return _ReadRegister(register);
        }

        /// <summary>
        /// Unlike the batch writes, a single register write here is followed by its own I/O update
        /// when auto-update is on.
        /// </summary>
        public void Write(IRegister register)
        {
            _WriteRegister(register);
            if (IsAutoUpdateEnabled)
            {
                PerformIOUpdate();
            }
        }

        #endregion

        #region IPortController Members

        public BitVector Read(IPort port)
        {
            return _ReadPort(port);
        }

        /// <summary>
        /// Port writes never trigger an I/O update.
        /// </summary>
        public void Write(IPort port)
        {
            _WritePort(port);
        }

        public BitVector GetDirection(IPort port)
        {
            return PortController.GetDirection(port);
        }

        public void SetDirection(IPort port)
        {
            PortController.SetDirection(port);
        }

        #endregion

        /// <summary>
        /// Static, so shared by every ControllerViewModel instance in the process.
        /// </summary>
        private static object lockObject = new object();
    }
}
