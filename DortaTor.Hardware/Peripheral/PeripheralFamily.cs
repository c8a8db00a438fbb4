using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Common;
using System.ComponentModel;


namespace DortaTor.Hardware.Peripheral
{
    /// <summary>
    /// Represents a family of similar hardware devices.
    /// </summary>
    /// <remarks>This type is intended to serve as the base class for 
    /// supporting peripheral hardware devices that expose PnP 
    /// behavior.</remarks>
    public abstract class PeripheralFamily : IHardwareFamily, IHardwareFinder
    {
        private List<IHardwareInfo> _hardwareInfoList;
        private List<IPeripheralHardware> _connectedList;

        PeripheralFamilyInfo _familyInfo;

        /// <summary>
        /// When overriden in a derived class, refreshes the hardware connect
        /// to the system.
        /// </summary>
        /// <remarks>This method is intended to serve the implementation from
        /// the <see cref="IHardwareFinder"/> interface.</remarks>
        protected internal abstract void Refresh();

        /// <summary>
        /// Initialize a new instance of the <see cref="PeripheralFamily"/>
        /// class.
        /// </summary>
        /// <param name="familyInfo">A <see cref="PeripheralFamilyInfo"/>
        /// describing the <see cref="PeripheralFamily"/> class.</param>
        protected PeripheralFamily(PeripheralFamilyInfo familyInfo)
        {
            _familyInfo = familyInfo;
            _hardwareInfoList = new List<IHardwareInfo>();
            _connectedList = new List<IPeripheralHardware>();
        }

        /// <summary>
        /// Occurs when a client requests a refresh of the hardware that is
        /// connected to the system.
        /// </summary>
        public event CancelEventHandler Refreshing;

        /// <summary>
        /// Occurs after hardware has been refreshed.
        /// </summary>
        public event EventHandler Refreshed;

        public PeripheralFamilyInfo FamilyInfo
        {
            get { return _familyInfo; }
        }

        /// <summary>
        /// Gets the hardware information list of the hardware that are connected 
        /// to the system.
        /// </summary>
        protected List<IHardwareInfo> HardwareInfoList
        {
            get { return _hardwareInfoList; }
        }

        /// <summary>
        /// Gets a list of all the hardware that are connected to the system.
        /// </summary>
        public IEnumerable<IPeripheralHardware> ConnectedHardware
        {
            get { return _connectedList; }
        }

        protected List<IPeripheralHardware> ConnectedList
        {
            get { return _connectedList; }
        }

        /// <summary>
        /// Raises the <see cref="Refreshing"/> event.
        /// </summary>
        /// <param name="e">A<see cref="CancelEventArgs"/> object that contains
        /// information about the event.</param>
        protected void OnRefreshing(CancelEventArgs e)
        {
            if (Refreshing != null)
            {
                Refreshing(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="Refreshed"/> event.
        /// </summary>
        /// <param name="e">A<see cref="EventArgs"/> object that contains
        /// information about the event.</param>
        protected void OnRefreshed(EventArgs e)
        {
            if (Refreshed != null)
            {
                Refreshed(this, e);
            }
        }

        IHardwareFamilyInfo IHardwareFamily.FamilyInfo
        {
            get { return _familyInfo; }
        }

        public IEnumerable<IHardwareInfo> AllHardwareInfo
        {
            get { return _hardwareInfoList; }
        }

        IEnumerable<IHardware> IHardwareFinder.ConnectedHardware
        {
            get { return (from h in _connectedList select (IHardware)h); }
        }

        public void RefreshHardware()
        {
            // Handlers can set Cancel to skip the refresh; Refreshed is then not raised either.
            CancelEventArgs refresh = new CancelEventArgs();
            this.OnRefreshing(refresh);
            if (!refresh.Cancel)
            {
                this.Refresh();
                // The same CancelEventArgs object is passed on as the Refreshed argument.
                this.OnRefreshed(refresh);
            }
        }
    }
}
