/*
 * Main window view model: builds the configuration, the device view model and the peripheral
 * manager from files beside the executable, then reads the part ID register to pick the window
 * title and external clock. It exposes menu commands: loading and saving copy the software
 * register map and the external clock value to and from an XML settings file, while exit and
 * hardware selection only raise events for the view to act on. A peripheral validation event
 * attaches the selected device's hardware handlers to the device view model, or removes them. A
 * polling command refreshes the connection flag and brings each GPIO port's direction and data
 * into step with the hardware.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using AD9914.Commands;
using AD9914.Dialogs;
using AD9914.Models;
using AD9914.Registers;
using DortaTor.Common;
using DortaTor.Common.Xml;
using DortaTor.Hardware;
using DortaTor.Hardware.Peripheral;
using DortaTor.Hardware.Ports;
using DortaTor.Hardware.Registers;

namespace AD9914.ViewModels
{
    public class MainWindowViewModel : ModelBase
    {
        #region Class Members
        /// <summary>
        /// Default title. The constructor replaces it when bit 30 of the part ID register is set.
        /// Title has no setter, so no change notification is ever raised for it.
        /// </summary>
        private string _title = "AD9915 Evaluation Software";
        private CommandViewModel _loadCommand;
        private CommandViewModel _saveCommand;
        private CommandViewModel _exitCommand;
        private CommandViewModel _selectHardwareCommand;
        /// <summary>
        /// Path offered as the starting file in both the load and the save dialog. It changes only
        /// after a load or save completes without an exception.
        /// </summary>
        private string _lastFileName = "";
        /// <summary>
        /// Register address read once in the constructor to tell which part variant is attached.
        /// </summary>
        const int PID_ADDRESS = 0x1B;
        #endregion

        public MainWindowViewModel(FileDialogMediator fileDialogMediator)
            : base("Main Window", "")
        {   
            // Both configuration files are looked up in the directory of the entry executable, not
            // the current working directory.
            string assemblyDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            this.Configuration = new ConfigurationViewModel(Path.Combine(assemblyDirectory, "AD9914.ini"));

            // The configuration view model must exist first because the device view model is built
            // from it.
            this.AD9914 = new AD9914ViewModel(this.Configuration);

            this.PeripheralManager = new PeripheralManagerViewModel(new PeripheralManager(Path.Combine(assemblyDirectory, "PeripheralManager.xml")));
            // The handler is subscribed before Refresh and ValidateProperties run, so a
            // ValidatedProperties event raised by the initial validation already reaches it and
            // sets up hardware handlers.
            this.PeripheralManager.ValidatedProperties += new EventHandler(_PeripheralManager_ValidatedProperties);
            this.PeripheralManager.Refresh();
            this.PeripheralManager.ValidateProperties();

            this.FileDialogMediator = fileDialogMediator;
            // The ID read comes after peripheral validation, so it goes through whatever handlers
            // that step attached. The 32-bit vector sets the width of the register being read.
            IRegister pidRegister = new SimpleRegister(PID_ADDRESS, new BitVector(32));
            BitVector pid = this.AD9914.ControllerViewModel.Read(pidRegister);

            // Masks everything but bit 30. For example, a read of 0x40001234 passes the test,
            // while 0x00001234 fails and keeps the default title and clock.
            if ((pid & (BitVector)0x40000000) == (BitVector)0x40000000)
            {
                this._title = "AD9914 Evaluation Software";
                // Assigns 3500 to the external clock only for the variant detected above. A later
                // settings load can overwrite it.
                this.AD9914.SystemClockModel.ExternalClock = 3500d;
            }   
        }
        #region Events
        public event EventHandler RequestSelectHardware;
        public event EventHandler RequestExit;
        #endregion
        #region Public Members
        #region Properties
        /// <summary>
        /// Each menu command is created on first access and then cached, so every binding shares
        /// one instance.
        /// </summary>
        public CommandViewModel LoadCommand
        {
            get
            {
                if (_loadCommand == null)
                {
                    _loadCommand = new CommandViewModel(new DelegatedCommand(
                        (o) =>
                        {
                            this.LoadSettings();
                        }),
                        "Load Settings...",
                        "",
                        "_Load Settings...",
                        "pack://application:,,,/AD9914;component/Images/openHS.png");
                }

                return _loadCommand;
            }
        }
        public CommandViewModel SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new CommandViewModel(new DelegatedCommand(
                        (o) =>
                        {
                            this.SaveSettings();
                        }),
                        "Save Settings...",
                        "",
                        "_Save Settings...",
                        "pack://application:,,,/AD9914;component/Images/saveHS.png");
                }

                return _saveCommand;
            }
        }
        public CommandViewModel ExitCommand
        {
            get
            {
                if (_exitCommand == null)
                {
                    _exitCommand = new CommandViewModel(new DelegatedCommand(
                        (o) =>
                        {
                            this.Exit();
                        }),
                        "Exit",
                        "",
                        "E_xit",
                        (ImageSource)null);
                }

                return _exitCommand;
            }
        }
        public CommandViewModel SelectHardwareCommand
        {
            get
            {
                if (_selectHardwareCommand == null)
                {
                    _selectHardwareCommand = new CommandViewModel(new DelegatedCommand(
                        (o) =>
                        {
                            this.SelectHardware();
                        }),
                        "Select Hardware...",
                        "",
                        "Select _Hardware...",
                        "pack://application:,,,/AD9914;component/Images/USB_green.png");
                }

                return _selectHardwareCommand;
            }
        }
        public FileDialogMediator FileDialogMediator { get; private set; }
        public ConfigurationViewModel Configuration { get; private set; }
        public AD9914ViewModel AD9914 { get; private set; }
        public PeripheralManagerViewModel PeripheralManager { get; private set; }

        private ICommand _pollHardwareCommand;
        /// <summary>
        /// Bound by the view to poll the hardware. Each execution refreshes IsHardwareConnected and
        /// the GPIO port state.
        /// </summary>
        public ICommand PollHardwareCommand
        {
            get
            {
                if (_pollHardwareCommand == null)
                {
                    _pollHardwareCommand = new DelegatedCommand((o) =>
                    {
                        this._SetConnectionStatus();
                    });
                }
                return _pollHardwareCommand;
            }
        }

        private bool _isHardwareConnected;
        /// <summary>
        /// Raises change notification on every set, even when the value did not change.
        /// </summary>
        public bool IsHardwareConnected
        {
            get
            {
                return _isHardwareConnected;
            }
            set
            {
                _isHardwareConnected = value;
                this.NotifyPropertyChanged("IsHardwareConnected");
            }
        }
        public string Title
        {
            get
            {
                return this._title;
            }
        }
        #endregion
        #region Methods
        public void LoadSettings()
        {
            FileDialogArgs args = new FileDialogArgs(FileDialogPurpose.Open, "Load Settings", "Setup file(*.stp)|*.stp|All files(*.*)|*.*", "", _lastFileName);
            // Uses the first returned name only. When the dialog returns no names, FirstOrDefault
            // gives null and nothing is loaded.
            string fileName = this.FileDialogMediator.ShowFileDialog(args).FirstOrDefault();

            if (fileName != null)
            {
                try
                {
                    // Any failure from here on, such as a missing file, bad XML or a bad hex
                    // string, is caught below and reported.
                    XElement xSettings = XElement.Load(fileName);

                    // Expects a root element with a Registers child holding Register elements. If
                    // Registers is absent, Element returns null and the loop throws into the
                    // catch.
                    foreach (XElement xRegister in xSettings.Element("Registers").Elements("Register"))
                    {
                        // Address is parsed as hex, the same form SaveSettings writes. For
                        // example, "1B" becomes 27.
                        int address = Convert.ToInt32((string)xRegister.Attribute("Address"), 16);
                        // Only the software map is searched. An entry whose address matches no
                        // register is skipped without any message.
                        IRegister register = this.AD9914.RegisterMapViewModel.MemoryMap.SoftwareMap.Registers.FirstOrDefault(reg => (reg.Address == address));

                        if (register != null)
                        {
                            // Data is parsed in base 16, matching the ToString(16) used when
                            // saving.
                            register.Data = BitVector.Parse((string)xRegister.Attribute("Data"), 16);
                        }
                    }
                    // The current clock value is passed as the fallback to ReadAttribute, which
                    // applies when the root carries no ExternalClock attribute.
                    this.AD9914.SystemClockModel.ExternalClock = XAttributeReader.ReadAttribute<double>(xSettings, "ExternalClock", Convert.ToDouble, this.AD9914.SystemClockModel.ExternalClock);
                    // Reached only when every register and the clock were read without an
                    // exception.
                    _lastFileName = fileName;
                }
                catch (Exception e)
                {
                    // Registers read before the fault keep their new values, so the user is told.
                    _ShowLoadError(e);
                }
            }
        }
        /// <summary>
        /// Kept apart from LoadSettings, so the message box types are needed only when a load fails.
        /// </summary>
        private void _ShowLoadError(Exception e)
        {
            Messages.Messenger.DefaultMessenger.ShowMessageBox(new Messages.MessageBoxParameters(
                "The settings file could not be loaded completely: " + e.Message,
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error,
                System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.None));
        }
        public void SaveSettings()
        {
            FileDialogArgs args = new FileDialogArgs(FileDialogPurpose.Save, "Save Settings", "Setup file(*.stp)|*.stp|All files(*.*)|*.*", "", _lastFileName);
            string fileName = this.FileDialogMediator.ShowFileDialog(args).FirstOrDefault();

            if (fileName != null)
            {
                XElement xSettings = new XElement("Settings");
                XElement xRegisters = new XElement("Registers");

                foreach (IRegister register in this.AD9914.RegisterMapViewModel.MemoryMap.SoftwareMap.Registers)
                {
                    XElement xRegister = new XElement("Register");
                    // X2 writes at least two upper-case hex digits. For example, 27 becomes "1B"
                    // and 5 becomes "05", which LoadSettings parses back with base 16.
                    xRegister.SetAttributeValue("Address", register.Address.ToString("X2"));
                    // Writes the register contents in base 16, which LoadSettings reads back with
                    // BitVector.Parse.
                    xRegister.SetAttributeValue("Data", register.Data.ToString(16));
                    xRegisters.Add(xRegister);
                }

                xSettings.Add(xRegisters);
                // The clock is stored as an attribute on the root element, beside the Registers
                // child.
                xSettings.SetAttributeValue("ExternalClock", this.AD9914.SystemClockModel.ExternalClock.ToString());
                // There is no catch here. A write error propagates to the command's caller, and
                // _lastFileName keeps its old value.
                xSettings.Save(fileName);
                _lastFileName = fileName;
            }
        }
        public void Exit()
        {
            // Only raises RequestExit. Closing the window is left to whoever handles the event.
            this.OnRequestExit(new EventArgs());
        }
        public void SelectHardware()
        {
            // Only raises RequestSelectHardware. The dialog that picks the device belongs to the
            // event's subscriber.
            this.OnRequestSelectHardware(new EventArgs());
        }
        protected virtual void OnRequestSelectHardware(EventArgs e)
        {
            // The null check skips raising the event when nobody has subscribed.
            if (this.RequestSelectHardware != null)
            {
                this.RequestSelectHardware(this, e);
            }
        }
        protected virtual void OnRequestExit(EventArgs e)
        {
            if (this.RequestExit != null)
            {
                this.RequestExit(this, e);
            }
        }
        private void _PeripheralManager_ValidatedProperties(object sender, EventArgs e)
        {
            // Runs after each validation of the peripheral manager's properties. A selected device
            // hands its handler factory to the device view model; with no selection, the handlers
            // are detached.
            IPeripheralHardware selectedHardware = this.PeripheralManager.SelectedHardware;

            if (selectedHardware != null)
            {
                this.AD9914.AttachHandlers(selectedHardware.HandlerFactory);
            }
            else
            {
                this.AD9914.RemoveHandlers();
            }
        }

        private void _SetConnectionStatus()
        {
            IPeripheralHardware hardware = this.PeripheralManager.SelectedHardware;

            if (hardware != null)
            {
                // The flag is refreshed on every poll. Without a selected device it falls to false
                // in the else branch.
                this.IsHardwareConnected = hardware.IsConnected;

                if (hardware.IsConnected)
                {
                    foreach (IPort port in this.AD9914.GpioProtocol.Ports)
                    {
                        // A port whose hardware direction differs from the model is treated as out
                        // of step. The model's direction is set first, then its data is written,
                        // so the direction is in place before the data.
                        if (this.AD9914.ControllerViewModel.GetDirection(port) != port.Direction)
                        {
                            this.AD9914.ControllerViewModel.SetDirection(port);
                            this.AD9914.ControllerViewModel.Write(port);
                        }
                        else
                        {
                            // When the directions already match, the hardware is read and its
                            // value replaces the model's port data.
                            port.Data = this.AD9914.ControllerViewModel.Read(port);
                        }
                    }
                }
            }
            else
            {
                this.IsHardwareConnected = false;
            }
        }
        #endregion
        #endregion
    }
}
