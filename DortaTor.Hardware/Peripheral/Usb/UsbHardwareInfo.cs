/*
 * Holds the descriptive data for one USB device, either passed in directly or read from an XML
 * element's attributes, and exposes it read-only through IHardwareInfo. Derived classes must
 * supply GetExternalResource.
 */
using System;
using System.Xml.Linq;

using DortaTor.Common;
using DortaTor.Common.Xml;

namespace DortaTor.Hardware.Peripheral.Usb
{
    public abstract class UsbHardwareInfo : IHardwareInfo
    {
        IHardwareFamily _family;
        string _hardwareID;
        string _name;
        string _description;
        int _vendorID;
        int _productID;
        
        protected UsbHardwareInfo(IHardwareFamily family, string hardwareID,
            string name, string description, int vendorID, int productID)
        {
            _family = family;
            _hardwareID = hardwareID;
            _name = name;
            _description = description;
            _vendorID = vendorID;
            _productID = productID;
        }
        /// <summary>
        /// Name falls back to HardwareID when its attribute is absent, and Description falls back
        /// to empty; VendorID and ProductID have no default here and are parsed as hexadecimal.
        /// </summary>
        protected UsbHardwareInfo(IHardwareFamily family, XElement element)
        {
            _family = family;
            _hardwareID = XAttributeReader.ReadString(element, "HardwareID");
            _name = XAttributeReader.ReadString(element, "Name", _hardwareID);
            _description = XAttributeReader.ReadString(element, "Description", "");
            // Parses in base 16, so a value of "1A2B" gives 6699; text that is not hexadecimal
            // makes Convert throw a FormatException.
            _vendorID = Convert.ToInt32(XAttributeReader.ReadString(element, "VendorID"), 16);
            _productID = Convert.ToInt32(XAttributeReader.ReadString(element, "ProductID"), 16);            
        }

        public int VendorID
        {
            get { return _vendorID; }
        }
        public int ProductID
        {
            get { return _productID; }
        }
        public string Name
        {
            get { return _name; }
        }

        public string Description
        {
            get { return _description; }
        }

        public IHardwareFamily Family
        {
            get { return _family; }
        }

        public string HardwareID
        {
            get { return _hardwareID; }
        }

        /// <summary>
        /// Each derived class decides which external resource types it can return.
        /// </summary>
        public abstract IExternalResource GetExternalResource(Type resourceType);
    }
}
