/*
 * Presents the device memory map to the view as a list of register rows, taken from either the
 * software or the hardware map. Setting Source rebuilds the rows and recomputes, for the software
 * view, which registers differ from their hardware counterparts. Hardware register events keep
 * those flags current afterwards. NumberBase sets how every row formats its value, and
 * RefreshCommand reads each hardware register through the controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using AD9914.Commands;
using AD9914.Models;
using AD9914.Registers;
using DortaTor.Common;

namespace AD9914.ViewModels
{
    public class RegisterMapViewModel : ModelBase
    {
        private ICommand _refreshCommand;
        private int _source;
        private ObservableCollection<RegisterViewModel> _registers;
        private int _numberBase = 16;

        public RegisterMapViewModel(MemoryMap memoryMap, ControllerViewModel controllerViewModel)
            : base(memoryMap.Name, memoryMap.Description)
        {
            // Registers starts empty. MemoryMap is assigned before Source because the Source
            // setter builds rows from it.
            this.Registers = new ObservableCollection<RegisterViewModel>();
            this.MemoryMap = memoryMap;
            this.Source = 0;
            this.ControllerViewModel = controllerViewModel;
            // Both events go to the same update, so a change to either the hardware value or the
            // value it wraps refreshes the matching row's flag.
            foreach (HardwareRegister register in MemoryMap.HardwareMap.Registers)
            {
                register.DataChanged += new EventHandler((o, e) => { this._NotifyRegisterChanged(o as HardwareRegister); });
                register.WrappedDataChanged += new EventHandler((o, e) => { this._NotifyRegisterChanged(o as HardwareRegister); });
            }
        }
        #region Public Members
        #region Properties
        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new DelegatedCommand(new Action<object>(param =>
                    {
                        RefreshHardwareMap();
                    }));
                }
                return _refreshCommand;
            }
        }
        public MemoryMap MemoryMap { get; private set; }
        public ControllerViewModel ControllerViewModel { get; private set; }
        public ObservableCollection<RegisterViewModel> Registers
        {
            get
            {
                return _registers;
            }
            private set
            {
                _registers = value;
                NotifyPropertyChanged("Registers");
            }
        }
        /// <summary>
        /// 0 shows the software map, and any other value shows the hardware map. Every set rebuilds
        /// the row collection from scratch, replacing the old row view models.
        /// </summary>
        public int Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                if (_source == 0)
                {
                    this._SetRegisters(MemoryMap.SoftwareMap.Registers);
                }
                else
                {
                    this._SetRegisters(MemoryMap.HardwareMap.Registers);
                }
                this._UpdateAllRegisterStatus();

                NotifyPropertyChanged("Source");
            }
        }
        public int NumberBase
        {
            get
            {
                return _numberBase;
            }
            set
            {
                _numberBase = value;
                // Reformats the rows already shown. Rows built later by _SetRegisters pick up the
                // same base.
                _SetNumberFormat(this.Registers);
                NotifyPropertyChanged("NumberBase");
            }
        }
        #endregion
        #region Methods
        public void RefreshHardwareMap()
        {
            foreach (IRegister register in MemoryMap.HardwareMap.Registers)
            {
                // Each hardware register, in map order, is read through the controller and its
                // Data replaced by the result.
                register.Data = this.ControllerViewModel.Read(register);
            }
        }
        #endregion
        #endregion
        #region Class Methods
        private void _SetRegisters(IEnumerable<IRegister> registers)
        {
            List<RegisterViewModel> registerVMs = new List<RegisterViewModel>();
            foreach (IRegister register in registers)
            {
                registerVMs.Add(new RegisterViewModel(register));
            }
            // Formatting is applied before the collection is published, so a base chosen earlier
            // carries over to the new rows.
            this._SetNumberFormat(registerVMs);
            this.Registers = new ObservableCollection<RegisterViewModel>(registerVMs);
        }
        private void _SetNumberFormat(IEnumerable<RegisterViewModel> registers)
        {
            int packLength;
            // Base 2 uses a pack length of 8 and base 16 uses 2. Any other base, such as 10, uses
            // 0.
            if (_numberBase == 2)
            {
                packLength = 8;
            }
            else if (_numberBase == 16)
            {
                packLength = 2;
            }
            else
            {
                packLength = 0;
            }
            foreach (RegisterViewModel rvm in registers)
            {
                rvm.NumberBase = _numberBase;
                rvm.PackLength = packLength;
            }
        }
        private void _NotifyRegisterChanged(HardwareRegister hwRegister)
        {
            _UpdateRegisterStatus(hwRegister);
        }
        private void _UpdateRegisterStatus(HardwareRegister hwRegister)
        {
            // Flags matter only while the software map is shown. With the hardware view up,
            // updates are skipped and recomputed when Source returns to 0.
            if (this.Source == 0)
            {
                foreach (RegisterViewModel rvm in this.Registers)
                {
                    // The comparison is by reference on IRegister: the row matches the software
                    // register that this hardware register wraps.
                    if (rvm.Register == hwRegister.WrappedRegister)
                    {
                        rvm.HasChanged = !hwRegister.IsDataEqual;

                        break;
                    }
                }
            }
        }
        private void _UpdateAllRegisterStatus()
        {
            if (this.Source == 0)
            {
                // Rows and hardware registers are paired by index. This needs the hardware map to
                // hold a HardwareRegister for each software row, in the same order.
                List<IRegister> hwRegisters = new List<IRegister>(MemoryMap.HardwareMap.Registers);
                for (int i = 0; i < this.Registers.Count; i++)
                {
                    this.Registers[i].HasChanged = !(hwRegisters[i] as HardwareRegister).IsDataEqual;
                }
            }
        }
        #endregion
    }
}
