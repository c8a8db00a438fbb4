/*
 * Reads the application configuration XML and keeps the Uri attribute of its RegisterMap child,
 * which names the register-map document to load. The string constructor loads the file and defers
 * to the element constructor; the child name is matched without a namespace.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;

using DortaTor.Common;
using DortaTor.Common.Xml;
using AD9914.Models;

namespace AD9914.ViewModels
{
    public class ConfigurationViewModel : ModelBase
    {
        public ConfigurationViewModel(XElement configElement)
            : base("Application Configuration", "")
        {
           
            // Get the RegisterMap subdocument
            XElement registerMapElement = configElement.Element("RegisterMap");
            this.RegisterMapUri = XAttributeReader.ReadString(registerMapElement, "Uri");
           
        }

        public ConfigurationViewModel(string xmlUri)
            : this(XElement.Load(xmlUri))
        {
        }

        #region public properties ...
        public string RegisterMapUri { get; private set; }
        #endregion // public properties
    }
}
