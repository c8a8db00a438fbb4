using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml.Linq;

using DortaTor.Common.Xml;

namespace DortaTor.Hardware.Peripheral
{
    /// <summary>
    /// Loads peripheral families from an XML file and refreshes them together.
    /// </summary>
    public class PeripheralManager : IHardwareManager, IHardwareFinder
    {
        private List<PeripheralFamily> _families;

        /// <summary>
        /// Initializes a new instance of the PeripheralManager class.
        /// </summary>
        /// <param name="xmlUri">A string containing the path to the CommDevices xml 
        /// schema file.</param>
        public PeripheralManager(string xmlUri)
        {
            XElement rootEle = XDocument.Load(xmlUri).Root;
            if (rootEle != null)
            {
                _Load(rootEle);
            }
            else
            {
                // XDocument.Load itself throws first on a missing or unparsable file; this check
                // covers a document with no root.
                throw new ArgumentException("XML document must provide a root element.");
            }
        }

        public event CancelEventHandler Refreshing;
        public event EventHandler Refreshed;

        /// <summary>
        /// Gets a reference that enables configuration to add hardware families
        /// to the manager.
        /// </summary>
        public List<PeripheralFamily> Families
        {
            get { return _families; }
        }

        /// <summary>
        /// Gets the collection of peripheral hardware that are currently 
        /// connected to the system.
        /// </summary>
        public IEnumerable<IPeripheralHardware> ConnectedHardware
        {
            get
            {
                List<IPeripheralHardware> hardwareList =
                    new List<IPeripheralHardware>();

                foreach (PeripheralFamily family in _families)
                {
                    // A fresh list is built on each access, so it is a snapshot of the families'
                    // current connections.
                    hardwareList.AddRange(family.ConnectedHardware);
                }
                return hardwareList;
            }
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

        private void _Load(XElement elem)
        {
            _families = new List<PeripheralFamily>();

            // The element name has no namespace, unlike the schema-based loaders.
            XElement familiesEle = elem.Element("Families");

            if (familiesEle != null)
            {
                // Construct the families
                foreach (var e in familiesEle.Elements())
                {
                    try
                    {
                        // Each child element both selects the type and is passed as the
                        // constructor argument.
                        _families.Add(XActivator.CreateInstance<PeripheralFamily>(e, e));
                    }
                    catch {}
                }
            }
        }

        IEnumerable<IHardwareFamily> IHardwareManager.Families
        {
            get { return (from f in _families select (IHardwareFamily)f); }
        }

        IEnumerable<IHardware> IHardwareFinder.ConnectedHardware
        {
            get { return (from h in this.ConnectedHardware select (IHardware)h); }
        }

        public void RefreshHardware()
        {
            CancelEventArgs refresh = new CancelEventArgs();
            this.OnRefreshing(refresh);
            if (!refresh.Cancel)
            {
                // Each family raises its own Refreshing event, and any family can cancel its own
                // refresh without stopping the others.
                foreach (PeripheralFamily family in _families)
                {
                    family.RefreshHardware();
                }
                this.OnRefreshed(refresh);
            }
        }
    }
}
