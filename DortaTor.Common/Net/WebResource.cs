/*
 * A named, described pointer to a resource URI that can be built from values, from an XElement, or
 * through IXmlSerializable. The XElement path requires a Name attribute, defaults Description to
 * an empty string and leaves the URI null when it is absent; the serializer path reads and writes
 * the same three attributes. A schema embedded in the assembly is loaded once in the static
 * constructor and returned by GetSchema.
 */
#region Using Directives

using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

using DortaTor.Common.Xml;

#endregion

namespace DortaTor.Common.Net
{
    public class WebResource : IExternalResource, IXmlSerializable
    {
        #region Constructors

        public WebResource(string name, string description, Uri resourceUri)
        {
            _name = name;
            _description = description;
            _resourceUri = resourceUri;
        }

        public WebResource(XElement element)
        {
            _name = XAttributeReader.ReadString(element, "Name");
            _description = XAttributeReader.ReadString(element, "Description", "");
            _resourceUri = _ReadUri(element);

            return;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless form; it then calls ReadXml to fill the fields.
        /// </summary>
        public WebResource()
        {
            _name = "";
            _description = "";
            _resourceUri = null;
        }

        static WebResource()
        {
            // GetManifestResourceStream(Type, name) looks the resource up under the type's
            // namespace, so the .xsd must be embedded under this class's namespace.
            Type tWebResource = typeof(WebResource);
            using System.IO.Stream schemaStream = tWebResource.Assembly.GetManifestResourceStream(tWebResource, "WebResource.xsd");
            // The handler turns any schema problem into an exception, and an exception in a static
            // constructor surfaces as TypeInitializationException on first use of the type.
            _schema = XmlSchema.Read(schemaStream,
                           delegate(Object o, ValidationEventArgs e) { throw e.Exception; });
        }

        #endregion

        #region Public Properties

        public Uri ResourceUri
        {
            get
            {
                return _resourceUri;
            }
            set
            {
                _resourceUri = value;

                return;
            }
        }

        #endregion

        #region IDisplayInfo Members

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;

                return;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;

                return;
            }
        }

        #endregion

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return _schema;
        }

        /// <summary>
        /// As with the XElement constructor, a missing ResourceUri attribute leaves the URI null.
        /// The reader ends past this element, so the content after it is read next.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Unlike the XElement constructor, a missing Name or Description comes back null here
            // instead of throwing or becoming an empty string.
            _name = reader.GetAttribute("Name");
            _description = reader.GetAttribute("Description");
            string sUri = reader.GetAttribute("ResourceUri");
            // new Uri throws UriFormatException for text that is not a valid absolute URI.
            _resourceUri = (sUri != null) ? new Uri(sUri) : null;
            reader.Skip();

            return;
        }

        /// <summary>
        /// Writes OriginalString so the URI text round-trips as it was given rather than in
        /// canonical form; a null URI writes no ResourceUri attribute.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Name", _name);
            writer.WriteAttributeString("Description", _description);
            if (_resourceUri != null)
            {
                writer.WriteAttributeString("ResourceUri", _resourceUri.OriginalString);
            }

            return;
        }

        #endregion

        #region Private Methods

        private static Uri _ReadUri(XElement element)
        {
            // A null default makes the attribute optional: the method returns null only when the
            // attribute is absent.
            string sUri = XAttributeReader.ReadString(element, "ResourceUri", null);

            if (sUri != null)
            {
                return new Uri(sUri);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Private Fields

        static private XmlSchema _schema;

        private string _name;
        private string _description;
        private Uri _resourceUri;

        #endregion
    }
}
