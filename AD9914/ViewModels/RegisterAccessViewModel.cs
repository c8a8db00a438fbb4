/*
 * Gives direct access to device registers by address. Write parses the typed data and sends it
 * through the controller, Read fetches a value and shows it, and both may log the transfer in a
 * history list. An address is first looked up among the memory map's software registers. When it
 * is found, that register's own length overrides the chosen Length; otherwise a standalone
 * register of the chosen length is used. Commands are created lazily and call the matching public
 * method.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using AD9914.Commands;
using AD9914.Models;
using AD9914.Registers;

using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Hardware.Registers;

namespace AD9914.ViewModels
{
    public class RegisterAccessViewModel : ModelBase
    {
        private ICommand _writeCommand;
        private ICommand _readCommand;
        private ICommand _copyDataCommand;
        private ICommand _clearHistoryCommand;

        private List<int> _lengthValues;

        private int _address;
        private int _length;
        private string _writeData;
        private string _readData;

        private bool _isAppendTransfersEnabled;

        public RegisterAccessViewModel(MemoryMap memoryMap, ControllerViewModel controller)
            : base("Register Access", "")
        {
            this.Controller = controller;
            this.MemoryMap = memoryMap;

            // Offered lengths are the multiples of 8 from 8 to 72; the Length setter itself
            // accepts any value.
            _lengthValues = new List<int>(new int[] { 8, 16, 24, 32, 40, 48, 56, 64, 72 });

            _address = 0x0000;
            _length = 32;
            // Eight characters of data text match the 32-bit default length when read as base-16
            // digits.
            _writeData = "00000000";
            _readData = "00000000";

            _isAppendTransfersEnabled = true;

            this.TransferHistory = new ObservableCollection<RegisterTransfer>();
        }

        public ICommand WriteCommand
        {
            get
            {
                if (_writeCommand == null)
                {
                    _writeCommand = new DelegatedCommand(param => this.Write());
                }
                return _writeCommand;
            }
        }

        public ICommand ReadCommand
        {
            get
            {
                if (_readCommand == null)
                {
                    _readCommand = new DelegatedCommand(param => this.Read());
                }
                return _readCommand;
            }
        }

        public ICommand CopyDataCommand
        {
            get
            {
                if (_copyDataCommand == null)
                {
                    _copyDataCommand = new DelegatedCommand(param => this.CopyData());
                }
                return _copyDataCommand;
            }
        }

        public ICommand ClearHistoryCommand
        {
            get
            {
                if (_clearHistoryCommand == null)
                {
                    _clearHistoryCommand = new DelegatedCommand(param => this.ClearHistory());
                }
                return _clearHistoryCommand;
            }
        }

        public MemoryMap MemoryMap
        {
            get;
            private set;
        }

        public ControllerViewModel Controller
        {
            get;
            private set;
        }

        public IEnumerable<int> LengthValues
        {
            get
            {
                return _lengthValues;
            }
        }

        public int Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
                this.NotifyPropertyChanged("Address");
            }
        }

        public int Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
                this.NotifyPropertyChanged("Length");
            }
        }

        public string WriteData
        {
            get
            {
                return _writeData;
            }
            set
            {
                _writeData = value;
                this.NotifyPropertyChanged("WriteData");
            }
        }

        public string ReadData
        {
            get
            {
                return _readData;
            }
            set
            {
                _readData = value;
                this.NotifyPropertyChanged("ReadData");
            }
        }

        public bool IsAppendTransfersEnabled
        {
            get
            {
                return _isAppendTransfersEnabled;
            }
            set
            {
                _isAppendTransfersEnabled = value;
                this.NotifyPropertyChanged("IsAppendTransfersEnabled");
            }
        }

        public ObservableCollection<RegisterTransfer> TransferHistory
        {
            get;
            private set;
        }

        public void Write()
        {
            BitVector data = null;

            // FirstOrDefault returns null when no software register has this address; if there are
            // duplicates, the first one wins.
            IRegister register = this.MemoryMap.SoftwareMap.Registers.Where(r => r.Address == this.Address).FirstOrDefault();

            IBitField bitField = register as IBitField;

            if (register != null)
            {
                // A mapped register's width replaces the chosen Length, and the new value is
                // stored in the map's register before being sent, so the map stays in step with
                // what was written.
                this.Length = register.Data.Length;

                data = BitVector.Parse(this.WriteData, 16, this.Length);

                register.Data = data;
            }
            else
            {
                data = BitVector.Parse(this.WriteData, 16, this.Length);

                // An unmapped address gets a new register that lives only for this transfer and
                // its history entry.
                register = new SimpleRegister(this.Address, data);
            }

            this.Controller.Write(register);

            if (bitField != null)
            {
                // Assert is called only after the controller write, and only when the mapped
                // register is also a bit field.
                bitField.Assert();
            }

            if (this.IsAppendTransfersEnabled == true)
            {
                // The history entry keeps the register itself, so for a mapped address its shown
                // Data follows later changes to that register.
                this.TransferHistory.Add(new RegisterTransfer("Write", register));
            }
        }

        public void Read()
        {
            IRegister register = this.MemoryMap.SoftwareMap.Registers.Where(r => r.Address == this.Address).FirstOrDefault();

            if (register != null)
            {
                this.Length = register.Data.Length;
            }

            // The read always goes into a fresh register, so it does not update a mapped
            // register's stored value; only the mapped register's width is used.
            register = new SimpleRegister(this.Address, new BitVector(this.Length));

            register.Data = this.Controller.Read(register);

            // The value read is shown with ToString(16), the same form used for history entries.
            this.ReadData = register.Data.ToString(16);

            if (this.IsAppendTransfersEnabled == true)
            {
                this.TransferHistory.Add(new RegisterTransfer("Read", register));
            }
        }

        public void CopyData()
        {
            // This lets the last value read be sent by the next Write.
            this.WriteData = this.ReadData;
        }

        public void ClearHistory()
        {
            this.TransferHistory.Clear();
        }

        /// <summary>
        /// Wraps one transfer for display; Address, Length and Data read through to the held
        /// register each time instead of copying it.
        /// </summary>
        public class RegisterTransfer : ModelBase
        {
            public RegisterTransfer(string name, IRegister register)
                : base(name, "")
            {
                this.Register = register;
            }

            public int Address
            {
                get
                {
                    return this.Register.Address;
                }
            }

            public int Length
            {
                get
                {
                    return this.Register.Data.Length;
                }
            }

            public string Data
            {
                get
                {
                    return this.Register.Data.ToString(16);
                }
            }

            public IRegister Register
            {
                get;
                private set;
            }
        }
    }
}
