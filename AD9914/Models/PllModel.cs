/*
 * Binds the PLL enable, lock detect enable and feedback divider bit groups of the memory map to
 * bool and int properties. Each group's DataChanged is turned into PropertyChanged, so writes from
 * any owner of those bits reach the view and SystemClockModel, which recomputes the clock on
 * IsPllEnabled or Multiplier. IsLockDetect is not backed by register bits; it is set only from a
 * status read through the controller.
 */
using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Hardware.Registers;

using AD9914.Registers;
using AD9914.ViewModels;

namespace AD9914.Models
{
    /// <summary>
    /// The PLL's register bits: enable, lock detect enable and the feedback divider that sets the
    /// multiplier; IsLockDetect holds the lock state last read from the part.
    /// </summary>
    public class PllModel : ModelBase
    {
        /// <summary>
        /// The address of the register read by ReadPLLLockDetect, and the bit within it that is
        /// taken as the lock state.
        /// </summary>
        private const int _STATUS_ADDRESS = 0x1B;
        private const int _LOCK_BIT = 24;

        private IBitField _isPllEnabled;
        private IBitField _isLockDetectEnabled;
        private IBitField _multiplier;
        private bool _isLockDetect;
        private ControllerViewModel _controller;

        public PllModel(MemoryMap memoryMap, ControllerViewModel controller)
            : base("PLL", "Controls the PLL.")
        {
            _controller = controller;
            _isPllEnabled = memoryMap.BitGroupDict["pll_enable"];
            _isLockDetectEnabled = memoryMap.BitGroupDict["lock_detect_enable"];
            _multiplier = memoryMap.BitGroupDict["pll_feedback_div"];

            _isPllEnabled.DataChanged += (o, e) => NotifyPropertyChanged("IsPllEnabled");
            _isLockDetectEnabled.DataChanged += (o, e) => NotifyPropertyChanged("IsLockDetectEnabled");
            _multiplier.DataChanged += (o, e) => NotifyPropertyChanged("Multiplier");
        }

        public bool IsPllEnabled
        {
            get { return (bool)_isPllEnabled.Data; }
            set { _isPllEnabled.Data = value; }
        }

        public bool IsLockDetectEnabled
        {
            get { return (bool)_isLockDetectEnabled.Data; }
            set { _isLockDetectEnabled.Data = value; }
        }

        /// <summary>
        /// The raw divider value, which SystemClockModel multiplies by the external clock while the
        /// PLL is on.
        /// </summary>
        public int Multiplier
        {
            get { return (int)_multiplier.Data; }
            set { _multiplier.Data = value; }
        }

        public bool IsLockDetect
        {
            get { return _isLockDetect; }
            set
            {
                // Notifies even when the value is the same, so every read refreshes the view.
                _isLockDetect = value;
                NotifyPropertyChanged("IsLockDetect");
            }
        }

        /// <summary>
        /// Reads the part's status register and takes its PLL lock bit.
        /// </summary>
        public void ReadPLLLockDetect()
        {
            // The 32-bit empty vector sets how many bits are read; only bit _LOCK_BIT of the
            // result is kept.
            BitVector status = _controller.Read(new SimpleRegister(_STATUS_ADDRESS, new BitVector(32)));
            IsLockDetect = (bool)status[_LOCK_BIT];
        }
    }
}
