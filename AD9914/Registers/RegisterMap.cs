/*
 * Names and holds an ordered list of registers; Registers exposes the same list object the
 * constructor receives, so later changes to that list show through both properties.
 */
using System.Collections.Generic;

using DortaTor.Common;
using DortaTor.Common.Xml;
using DortaTor.Hardware.Registers;

namespace AD9914.Registers
{
    public class RegisterMap : IRegisterMap
    {
        public RegisterMap(string name, string description, List<IRegister> registers)
        {
            this.Name = name;
            this.Description = description;
            this.RegisterList = registers;
        }

        public List<IRegister> RegisterList { get; private set; }
        public IEnumerable<IRegister> Registers { get { return this.RegisterList; } }

        #region IDisplayInfo implementation ...
        public string Name { get; private set; }
        public string Description { get; private set; }
        #endregion //IDisplayInfo implementation
    }
}
