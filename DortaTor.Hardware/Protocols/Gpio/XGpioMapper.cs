using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Schema;
using System.Xml.Linq;
using System.Reflection;

using DortaTor.Common.Xml;
using DortaTor.Hardware.Ports;

namespace DortaTor.Hardware.Protocols.Gpio
{
    /// <summary>
    /// Maps pin groups to port pins from XML, keeping only the pin groups that have a GpioMap entry
    /// with a matching PinGroupID.
    /// </summary>
    public class XGpioMapper : GpioMapper
    {
        private static XNamespace _namespace;

        private List<_GpioMap> _maps;

        /// <summary>
        /// Initializes a new instance of the XGpioMapper class.
        /// </summary>
        /// <param name="element">An XElement object corresponding to the 
        /// XGpioMapper class in the ApplicationPackage library XML schema
        /// file, which is accessible through the assembly.</param>
        public XGpioMapper(XElement element,
            IEnumerable<IPort> ports)
        {
            // Read the hardware reference
            XElement hardwareRefElement = element.Element(_namespace + "HardwareRef");
            // A missing GpioMaps element is allowed and gives an empty map list, so MapPins then
            // keeps no pin groups.
            XElement gpioMapsEle = element.Element(_namespace + "GpioMaps");

            // Read the hardware reference
            HardwareRef = new HardwareReference(
                XAttributeReader.ReadString(hardwareRefElement, "FamilyID"),
                XAttributeReader.ReadString(hardwareRefElement, "HardwareID"));


            if (gpioMapsEle != null)
            {

                // Each GpioMap resolves its pins against the given ports right away, so an unknown
                // port address makes this constructor throw.
                _maps = new List<_GpioMap>(from e in gpioMapsEle.Elements(_namespace + "GpioMap")
                                           select new _GpioMap(e, ports));
            }
            else
            {
                _maps = new List<_GpioMap>();
            }
        }

        /// <summary>
        /// Initializes static members of the XGpioMapper class.
        /// </summary>
        static XGpioMapper()
        {
            // Retrieve the schema for this class
            Type type = typeof(XGpioMapper);
            // Any schema read error is rethrown, so a missing or malformed embedded schema fails
            // type initialization for every later use of this class.
            using System.IO.Stream schemaStream = Assembly.GetAssembly(type).GetManifestResourceStream(type, type.Name + ".xsd");
            var xmlSchema = XmlSchema.Read(schemaStream, (o, e) => { throw e.Exception; });

            // Grab the target namespace
            _namespace = xmlSchema.TargetNamespace;
        }

        /// <summary>
        /// The result is materialized with ToList so that _TryMapPins, which rewrites the fields of
        /// each group, runs exactly once per group.
        /// </summary>
        protected override IEnumerable<PinGroup> MapPins(
            IEnumerable<PinGroup> pinGroups)
        {
            return pinGroups.Where(pg => _TryMapPins(pg)).ToList();
        }

        /// <summary>
        /// Only the first map whose ID matches is used; later duplicates are ignored.
        /// </summary>
        private bool _TryMapPins(PinGroup pinGroup)
        {
            // Field positions count from zero in map order, so a map with three PinMap entries
            // fills positions 0, 1 and 2.
            int i = 0;
            foreach (_GpioMap map in _maps)
            {
                // If the pin group ID will map, then construct the pin
                // group(s) and return true.
                if (map.PinGroupID == pinGroup.ID)
                {
                    // Existing fields are cleared first so that re-mapping a group replaces its
                    // pins instead of appending to them.
                    pinGroup.Fields.Clear();
                    foreach (IPinField field in map.PinFields)
                    {
                        pinGroup.AddField(i++, field);
                    }
                    return true;
                }
            }
            // An unmatched group keeps its fields untouched and is dropped from the MapPins
            // result.
            return false;
        }

        /// <summary>
        /// One GpioMap entry: a pin group ID and the ordered port pins it maps to.
        /// </summary>
        private class _GpioMap
        {
            private string _pinGroupID;
            private List<IPinField> _pinFields;

            /// <summary>
            /// Initializes a new instance of the _GpioMap class.
            /// </summary>
            /// <param name="element">An XElement object corresponding to the 
            /// "Gpio" class in the ApplicationPackage library XML schema
            /// file, which is accessible through the assembly.</param>
            public _GpioMap(XElement element, IEnumerable<IPort> ports)
            {
                _pinGroupID = XAttributeReader.ReadString(element, "PinGroupID");
                _pinFields = new List<IPinField>(from e in
                                                     element.Elements(_namespace + "PinMap")
                                                 select _FindPinField(e, ports));
            }

            public string PinGroupID
            {
                get { return _pinGroupID; }
            }

            public IEnumerable<IPinField> PinFields
            {
                get { return _pinFields; }
            }

            /// <summary>
            /// Resolves a PinMap element to a pin by matching its Port attribute against port
            /// addresses, taking the first match.
            /// </summary>
            private static IPinField _FindPinField(XElement element,
                IEnumerable<IPort> ports)
            {
                int address = XAttributeReader.ReadAttribute<int>(element, "Port",
                    Convert.ToInt32);
                int index = XAttributeReader.ReadAttribute<int>(element, "Pin",
                    Convert.ToInt32);

                foreach (IPort port in ports)
                {
                    if (port.Address == address)
                    {
                        // The Pin attribute is a position in the port's field order, not a bit
                        // name.
                        return port.GetPin(index);
                    }
                }
                // Thrown when no port has the requested address.
                throw new ArgumentException("The given port address was not found.",
                    "portAddress");
            }
        }
    }
}
