/*
 * Builds the software and hardware register maps, plus a dictionary of named bit groups, from a
 * register-map XML document and any documents it merges in. The static constructor reads the
 * target namespace from an embedded schema, and every element lookup is qualified with it. Loading
 * recurses into merged maps first, then adds this document's bit groups and registers, so merged
 * content precedes local content. Each register is created once as a CompositeRegister for the
 * software map and wrapped in a HardwareRegister for the hardware map, keeping both lists the same
 * length and order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using System.IO;

using DortaTor.Common;
using DortaTor.Common.BitFields;
using DortaTor.Common.DataFields;
using DortaTor.Common.Xml;
using DortaTor.Hardware.Registers;

namespace AD9914.Registers
{
    public class MemoryMap : IDisplayInfo
    {
        private static XNamespace _namespace;

        public MemoryMap(XElement regMapElement)
        {
            List<IRegister> swRegList = new List<IRegister>();
            List<IRegister> hwRegList = new List<IRegister>();
            Dictionary<string, BitGroup> bitGroupDict = new Dictionary<string, BitGroup>();

            _LoadFromElement(regMapElement, bitGroupDict, swRegList, hwRegList);

            this.BitGroupDict = bitGroupDict;
            this.SoftwareMap = new RegisterMap("Software registers", "", swRegList); 
            this.HardwareMap = new RegisterMap("Hardware registers", "", hwRegList);
        }

        public MemoryMap(string xmlUri)
            : this(XElement.Load(xmlUri))
        {
        }


        static MemoryMap()
        {
            // The schema is an embedded resource named relative to RegisterMap's namespace; any
            // schema read error is rethrown, which fails type initialization and so every later
            // use of MemoryMap.
            Type t = typeof(RegisterMap);
            using Stream schemaStream = Assembly.GetAssembly(t).GetManifestResourceStream(t, "RegisterMap.xsd");
            XmlSchema schema = XmlSchema.Read(schemaStream,
                delegate(object o, ValidationEventArgs e) { throw e.Exception; });
            _namespace = schema.TargetNamespace;
        }


        #region public properties ...
        public IEnumerable<BitGroup> BitGroups { get { return this.BitGroupDict.Values; } }
        public Dictionary<string, BitGroup> BitGroupDict { get; private set; }
        public IRegisterMap SoftwareMap { get; private set; }
        public IRegisterMap HardwareMap { get; private set; }
        #endregion // public properties

        #region factory methods ...
        private static void _LoadFromElement(
            XElement regMapElement,
            Dictionary<string, BitGroup> bitGroupDict,
            List<IRegister> swRegList,
            List<IRegister> hwRegList)
        {
            // Merged maps load depth-first into the same dictionary and lists; a relative Uri is
            // resolved against the entry assembly's directory rather than the current directory.
            XElement mergeMapsElement = regMapElement.Element(_namespace + "MergeMaps");
            if (mergeMapsElement != null)
                foreach (XElement mergeElement in mergeMapsElement.Elements(_namespace + "MergeMap"))
                {
                    string uri = XAttributeReader.ReadString(mergeElement, "Uri");
                    if (!Path.IsPathRooted(uri))
                        uri = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), uri);
                    _LoadFromElement(XElement.Load(uri), bitGroupDict, swRegList, hwRegList);
                }

            // A BitGroups element is required; Name defaults to the ID and Length to 1, and an ID
            // repeated across this and merged documents makes Dictionary.Add throw.
            foreach (XElement bitGroupElement in regMapElement.Element(_namespace + "BitGroups").Elements(_namespace + "BitGroup"))
            {
                string id = XAttributeReader.ReadString(bitGroupElement, "ID");
                BitGroup bitGroup = new BitGroup(XAttributeReader.ReadString(bitGroupElement, "Name", id),
                                                 XAttributeReader.ReadString(bitGroupElement, "Description", ""),
                                                 XAttributeReader.ReadAttribute(bitGroupElement, "Length", Convert.ToInt32, 1));
                bitGroupDict.Add(id, bitGroup);
            }

            foreach (XElement regElement in regMapElement.Element(_namespace + "Registers").Elements(_namespace + "Register"))
            {
                CompositeRegister reg = new CompositeRegister(XAttributeReader.ReadString(regElement, "Name"),
                                                              XAttributeReader.ReadString(regElement, "Description", ""),
                                                              XAttributeReader.ReadAttribute(regElement, "Length", Convert.ToInt32,1),
                                                              Convert.ToInt32(XAttributeReader.ReadString(regElement, "Address"), 16));
                // Address and DefaultData are hexadecimal strings; DefaultData is parsed to the
                // register's Length and defaults to zero.
                BitVector defaultData = BitVector.Parse(XAttributeReader.ReadString(regElement, "DefaultData", "0"), 16, reg.Length);

                foreach (XElement bitGroupRefElement in regElement.Elements(_namespace + "BitGroupRef"))
                {
                    SimpleBitField bitField;
                    string bitGroupId = XAttributeReader.ReadString(bitGroupRefElement, "ID");
                    int regStartBit = XAttributeReader.ReadAttribute(bitGroupRefElement, "Offset", Convert.ToInt32);
                    if (bitGroupDict.ContainsKey(bitGroupId))
                    {
                        BitGroup bitGroup = bitGroupDict[bitGroupId];
                        int groupHigh = XAttributeReader.ReadAttribute(bitGroupRefElement, "High", Convert.ToInt32, bitGroup.Length - 1);
                        int groupLow = XAttributeReader.ReadAttribute(bitGroupRefElement, "Low", Convert.ToInt32, 0);

                        // High and Low select part of the group, placed at Offset in the register;
                        // for example group Length 8, High 7, Low 4, Offset 10 gives regEndBit 13,
                        // so register bits 13..10 take their default from defaultData[13,10] and
                        // map to group bits 7..4.
                        int regEndBit = groupHigh - groupLow + regStartBit;
                        bitField = new SimpleBitField(bitGroup.Name, bitGroup.Description, defaultData[regEndBit, regStartBit]);
                        // The same SimpleBitField instance is added to both the group and the
                        // register.
                        bitGroup.AddFullField(groupLow, bitField);
                        reg.AddFullField(regStartBit, bitField);
                    }
                    else
                    {
                        // An ID with no matching group yields an "Open" field starting at Offset
                        // whose width is High+1 bits, High defaulting to 0; for example High 2 at
                        // Offset 5 covers bits 7..5. It joins no group.
                        int high = XAttributeReader.ReadAttribute(bitGroupRefElement, "High", Convert.ToInt32, 0);
                        int low = 0;
                        int regEndBit = high - low + regStartBit;
                        bitField = new SimpleBitField("Open", "", defaultData[regEndBit, regStartBit]);
                        reg.AddFullField(regStartBit, bitField);
                    }
                }
                swRegList.Add(reg);
                hwRegList.Add(new HardwareRegister(reg));
            }
        }
        #endregion // factory methods

        public string Name { get; private set; }
        public string Description { get; private set; }
    }
}
