using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Schema;
using System.Xml.Linq;
using System.Reflection;

using DortaTor.Common.Xml;

namespace DortaTor.Hardware.Ports
{
    /// <summary>
    /// Builds pin groups from the PinGroups element of the XML; they start with no fields until a
    /// mapper fills them.
    /// </summary>
    public class XPinGroupLoader
    {
        private static XNamespace _namespace;

        private List<PinGroup> _pinGroups;

        /// <summary>
        /// Initializes a new instance of the XPinGroupLoader class.
        /// </summary>
        /// <param name="element">An XElement object corresponding to the 
        /// sddpProfileConnection class in the ApplicationPackage library XML schema
        /// file, which is accessible through the assembly.</param>
        public XPinGroupLoader(XElement element)
        {
            XElement portsEle = element.Element(_namespace + "PinGroups");
            if (portsEle != null)
            {
                _pinGroups = new List<PinGroup>(from e in portsEle.Elements(_namespace + "PinGroup")
                                      select new PinGroup(
                                          XAttributeReader.ReadString(e, "ID"),
                                          XAttributeReader.ReadString(e, "Name", ""),
                                          XAttributeReader.ReadString(e, "Description", ""),
                                          XAttributeReader.ReadAttribute<int>(e, "Length", Convert.ToInt32, 1)));
            }
            else
            {
                // A missing PinGroups element gives an empty list rather than null.
                _pinGroups = new List<PinGroup>();
            }
        }
        /// <summary>
        /// Initializes static members of the XPinGroupLoader class.
        /// </summary>
        static XPinGroupLoader()
        {
            // Retrieve the schema for this class
            Type type = typeof(XPinGroupLoader);
            // Schema read errors are rethrown, which fails type initialization for this class.
            using System.IO.Stream schemaStream = Assembly.GetAssembly(type).GetManifestResourceStream(type, type.Name + ".xsd");
            XmlSchema xmlSchema = XmlSchema.Read(schemaStream, (o, e) => { throw e.Exception; });
            _namespace = xmlSchema.TargetNamespace;
        }

        /// <summary>
        /// Gets an enumerable collection affected by the deserializing operation.
        /// </summary>
        public IEnumerable<PinGroup> PinGroups
        {
            get { return _pinGroups; }
        }
    }
}
