/*
 * Presents a register as a bit-field view model, adding its address and a HasChanged flag that
 * this class only stores and announces. The register is passed to the base as a bit field and
 * recovered by casting back.
 */
using AD9914.BitFields;
using DortaTor.Common;
using DortaTor.Common.BitFields;

namespace AD9914.ViewModels
{
    public class RegisterViewModel : BitFieldViewModel
    {
        private bool _hasChanged;

        public RegisterViewModel(IRegister register)
            : base(register as IBitField)
        {
            _hasChanged = false;
        }

        public IRegister Register
        {
            get
            {
                return this.BitField as IRegister;
            }
        }

        public int Address
        {
            get
            {
                return this.Register.Address;
            }
        }

        public bool HasChanged
        {
            get
            {
                return _hasChanged;
            }
            set
            {
                _hasChanged = value;
                this.NotifyPropertyChanged("HasChanged");
            }
        }
    }
}
