/*
 * Wraps an IPeripheralHardware for display, taking the name and description from HardwareInfo.
 * Instance and IsConnected are read from the hardware on each access.
 */
using System;

using DortaTor.Hardware.Peripheral;

namespace AD9914.ViewModels
{
    public class PeripheralViewModel : Models.ModelBase
    {
        public PeripheralViewModel(IPeripheralHardware hardware)
            : base(hardware.HardwareInfo.Name, hardware.HardwareInfo.Description)
        {
            Hardware = hardware;
        }

        public IPeripheralHardware Hardware { get; private set; }

        public string Instance
        {
            get { return Hardware.Instance; }
        }

        public bool IsConnected
        {
            get { return Hardware.IsConnected; }
        }

        public string ToolTip
        {
            // For a name "Board" and instance "0", the tooltip is "Board (0)".
            get { return String.Format("{0} ({1})", Name, Instance); }
        }
    }
}
