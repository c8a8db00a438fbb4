/*
 * Exposes the device's pin controls as bool properties for data binding. Each property is backed
 * by a pin group taken by name from the dictionary passed in. Single-pin groups map to one bool,
 * while the IOCONFIG, PS and ADDR groups hold several bits and get one property per bit. Setters
 * write back through the group's Data, and each group's DataChanged event is relayed as property
 * change notifications, so a change made elsewhere also refreshes the bound controls.
 */
using System;
using System.Collections.Generic;
using AD9914.Models;
using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Common.DataFields;
using DortaTor.Hardware.Peripheral;
using DortaTor.Hardware.Ports;

namespace AD9914.ViewModels
{
    public class PinControlViewModel : ModelBase
    {
        private IBitField _isSwpOvrEnabled;
        private IBitField _isLsHoldEnabled;
        private IBitField _isLsCtlEnabled;
        private IBitField _isExtAmpCtlEnabled;
        private IBitField _isExtPdCtlEnabled;
        private IBitField _isResetEnabled;
        private IBitField _isUsbStatusEnabled;
        private IBitField _isCyc3ResetEnabled;
        private IBitField _isIoUpdateEnabled;
        private IBitField _ioConfig;
        private IBitField _ps;
        private IBitField _addr;
        private IBitField _syncIO;

        public PinControlViewModel(Dictionary<string, PinGroup> pinGroups)
            : base("PinControl", "Controls the pin functions.")
        {
            // Every key read below must be present. A missing one makes the dictionary indexer
            // throw KeyNotFoundException, and construction fails.
            _isSwpOvrEnabled = pinGroups["SWPOVR"];
            _isLsHoldEnabled = pinGroups["LSHOLD"];
            _isLsCtlEnabled = pinGroups["LSCTL"];
            _isExtAmpCtlEnabled = pinGroups["EXTAMPCTL"];
            _isExtPdCtlEnabled = pinGroups["EXTPDCTL"];
            _isResetEnabled = pinGroups["RESET"];
            _isUsbStatusEnabled = pinGroups["USB-STATUS"];
            _isCyc3ResetEnabled = pinGroups["CYC3RESET"];
            _isIoUpdateEnabled = pinGroups["IOUPDATE"];
            _ioConfig = pinGroups["IOCONFIG"];
            _ps = pinGroups["PS"];
            _addr = pinGroups["ADDR"];
            _syncIO = pinGroups["SYNCIO"];

            // Relays a group's change into the name of the bool property bound to it, so a write
            // through any path refreshes the view.
            _isSwpOvrEnabled.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsSwpOvrEnabled"));
            _isLsHoldEnabled.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsLsHoldEnabled"));
            _isLsCtlEnabled.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsLsCtlEnabled"));
            _isExtAmpCtlEnabled.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsExtAmpCtlEnabled"));
            _isExtPdCtlEnabled.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsExtPdCtlEnabled"));
            _isResetEnabled.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsResetEnabled"));
            _isUsbStatusEnabled.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsUsbStatusEnabled"));
            _isCyc3ResetEnabled.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsCyc3ResetEnabled"));
            _isIoUpdateEnabled.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsIoUpdateEnabled"));
            // The multi-bit groups raise one event whatever bit moved, so they go through helpers
            // that notify every bit property of the group.
            _ioConfig.DataChanged += new EventHandler((o, e) => _NotifyIOConfigUpdate());
            _ps.DataChanged += new EventHandler((o, e) => _NotifyPSUpdate());
            _addr.DataChanged += new EventHandler((o, e) => _NotifyAddrUpdate());
            _syncIO.DataChanged += new EventHandler((o, e) => NotifyPropertyChanged("IsSyncIOEnabled"));
        }

        public bool IsSwpOvrEnabled 
        { 
            get 
            {
                // The cast relies on BitVector's conversion to bool, which fits these one-bit
                // groups. The setter assigns the bool straight to Data.
                return (bool)_isSwpOvrEnabled.Data; 
            } 
            set 
            {
                _isSwpOvrEnabled.Data = value;
            } 
        }
        public bool IsLsHoldEnabled
        {
            get
            {
                return (bool)_isLsHoldEnabled.Data;
            }
            set
            {
                _isLsHoldEnabled.Data = value;
            }
        }
        public bool IsLsCtlEnabled
        {
            get
            {
                return (bool)_isLsCtlEnabled.Data;
            }
            set
            {
                _isLsCtlEnabled.Data = value;
            }
        }
        public bool IsExtAmpCtlEnabled
        {
            get
            {
                return (bool)_isExtAmpCtlEnabled.Data;
            }
            set
            {
                _isExtAmpCtlEnabled.Data = value;
            }
        }
        public bool IsExtPdCtlEnabled
        {
            get
            {
                return (bool)_isExtPdCtlEnabled.Data;
            }
            set
            {
                _isExtPdCtlEnabled.Data = value;
            }
        }
        public bool IsResetEnabled
        {
            get
            {
                return (bool)_isResetEnabled.Data;
            }
            set
            {
                _isResetEnabled.Data = value;
            }
        }
        public bool IsUsbStatusEnabled
        {
            get
            {
                return (bool)_isUsbStatusEnabled.Data;
            }
            set
            {
                _isUsbStatusEnabled.Data = value;
            }
        }
        public bool IsCyc3ResetEnabled
        {
            get
            {
                return (bool)_isCyc3ResetEnabled.Data;
            }
            set
            {
                _isCyc3ResetEnabled.Data = value;
            }
        }
        public bool IsIoUpdateEnabled
        {
            get
            {
                return (bool)_isIoUpdateEnabled.Data;
            }
            set
            {
                _isIoUpdateEnabled.Data = value;
            }
        }
        /// <summary>
        /// IOCONFIG bits are indexed from 0, the lowest, up to 3. Each getter reads a single bit.
        /// </summary>
        public bool IsIoConfig0Enabled
        {
            get
            {
                return (bool)_ioConfig.Data[0];
            }
            set
            {
                // Rebuilds the whole field, with the slice of bits 3 to 1 on the left and the new
                // bit 0 on the right. For example, 1011 set to false gives 101 followed by 0,
                // which is 1010.
                _ioConfig.Data = _ioConfig.Data[3, 1] + value;
            }
        }
        public bool IsIoConfig1Enabled
        {
            get
            {
                return (bool)_ioConfig.Data[1];
            }
            set
            {
                // Keeps bits 3 and 2 and bit 0 around the new bit 1. For example, 1010 set to
                // false gives 10, 0 and 0, which is 1000.
                _ioConfig.Data = _ioConfig.Data[3, 2] + value + _ioConfig.Data[0];
            }
        }
        public bool IsIoConfig2Enabled
        {
            get
            {
                return (bool)_ioConfig.Data[2];
            }
            set
            {
                // Keeps bit 3 and bits 1 to 0 around the new bit 2. For example, 0001 set to true
                // gives 0, 1 and 01, which is 0101.
                _ioConfig.Data = _ioConfig.Data[3] + value + _ioConfig.Data[1, 0];
            }
        }
        public bool IsIoConfig3Enabled
        {
            get
            {
                return (bool)_ioConfig.Data[3];
            }
            set
            {
                // The new value becomes the top bit, placed before bits 2 to 0. For example, 0110
                // set to true gives 1110.
                _ioConfig.Data = value + _ioConfig.Data[2, 0];
            }
        }
        public bool IsPs0Enabled
        {
            get
            {
                return (bool)_ps.Data[0];
            }
            set
            {
                // PS is three bits wide, indexed 0 to 2, and is rebuilt the same way as IOCONFIG.
                // For example, 110 with bit 0 set gives 11 followed by 1, which is 111.
                _ps.Data = _ps.Data[2, 1] + value;
            }
        }
        public bool IsPs1Enabled
        {
            get
            {
                return (bool)_ps.Data[1];
            }
            set
            {
                // Bit 2 stays on the left and bit 0 on the right of the new bit 1. For example,
                // 100 with bit 1 set gives 110.
                _ps.Data = _ps.Data[2] + value + _ps.Data[0];
            }
        }
        public bool IsPs2Enabled
        {
            get
            {
                return (bool)_ps.Data[2];
            }
            set
            {
                // The new value becomes bit 2. For example, 011 set to true gives 111.
                _ps.Data = value + _ps.Data[1, 0];
            }
        }
        public bool IsAddr0Enabled
        {
            get
            {
                return (bool)_addr.Data[0];
            }
            set
            {
                // ADDR follows the PS layout. Each setter assigns the whole three-bit field once,
                // so a single DataChanged announces the change.
                _addr.Data = _addr.Data[2, 1] + value;
            }
        }
        public bool IsAddr1Enabled
        {
            get
            {
                return (bool)_addr.Data[1];
            }
            set
            {
                // For example, 001 with bit 1 set to true gives 0, 1 and 1, which is 011.
                _addr.Data = _addr.Data[2] + value + _addr.Data[0];
            }
        }
        public bool IsAddr2Enabled
        {
            get
            {
                return (bool)_addr.Data[2];
            }
            set
            {
                // For example, 111 set to false gives 0 followed by 11, which is 011.
                _addr.Data = value + _addr.Data[1, 0];
            }
        }
        public bool IsSyncIOEnabled
        {
            get
            {
                return (bool)_syncIO.Data;
            }
            set
            {
                _syncIO.Data = value;
            }
        }
        #region Methods
        /// <summary>
        /// Called on any IOCONFIG change. All four bit properties are announced because the plain
        /// EventArgs does not say which bit moved.
        /// </summary>
        private void _NotifyIOConfigUpdate()
        {
            NotifyPropertyChanged("IsIoConfig0Enabled");
            NotifyPropertyChanged("IsIoConfig1Enabled");
            NotifyPropertyChanged("IsIoConfig2Enabled");
            NotifyPropertyChanged("IsIoConfig3Enabled");
        }
        /// <summary>
        /// Announces all three PS bits for the same reason, since a single assignment may change
        /// any of them.
        /// </summary>
        private void _NotifyPSUpdate()
        {
            NotifyPropertyChanged("IsPs0Enabled");
            NotifyPropertyChanged("IsPs1Enabled");
            NotifyPropertyChanged("IsPs2Enabled");
        }
        /// <summary>
        /// Announces all three ADDR bits after any change to the group.
        /// </summary>
        private void _NotifyAddrUpdate()
        {
            NotifyPropertyChanged("IsAddr0Enabled");
            NotifyPropertyChanged("IsAddr1Enabled");
            NotifyPropertyChanged("IsAddr2Enabled");
        }
        #endregion
    }
}
