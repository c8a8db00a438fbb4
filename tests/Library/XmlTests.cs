/*
 * Checks the XML helpers: attribute reading with defaults, attribute writing that leaves out
 * default values, object creation from elements through XActivator and TypeFinder, and the XML
 * round trip of WebResource.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

using DortaTor.Common;
using DortaTor.Common.Net;
using DortaTor.Common.Xml;

using Xunit;

namespace AD9914.Tests.Library
{
    public class XmlTests
    {
        [Fact]
        public void AttributeReaderUsesDefaultsAndNamesTheMissingAttribute()
        {
            XElement element = XElement.Parse("<E Count=\"12\" Name=\"n\"/>");
            Assert.Equal(12, XAttributeReader.ReadAttribute<int>(element, "Count", Convert.ToInt32));
            // A missing attribute gives the default when one is passed, and an ArgumentException
            // naming the attribute when none is.
            Assert.Equal(3, XAttributeReader.ReadAttribute<int>(element, "Other", Convert.ToInt32, 3));
            Assert.Equal("n", XAttributeReader.ReadString(element, "Name", "d"));
            Assert.Equal("d", XAttributeReader.ReadString(element, "Nope", "d"));
            ArgumentException error = Assert.Throws<ArgumentException>(() => XAttributeReader.ReadString(element, "Nope"));
            Assert.Contains("Nope", error.Message);
            Assert.Throws<ArgumentException>(() => XAttributeReader.ReadAttribute<int>(element, "Nope", Convert.ToInt32));
        }

        [Fact]
        public void AttributeWriterLeavesOutDefaults()
        {
            XElement element = new XElement("E");
            // An attribute equal to its default is not written; with no default it is always
            // written.
            XAttributeWriter.WriteAttribute(element, "A", 5, 5, v => v.ToString());
            XAttributeWriter.WriteAttribute(element, "B", 6, 5, v => v.ToString());
            XAttributeWriter.WriteString(element, "C", "x", "x");
            XAttributeWriter.WriteString(element, "D", "y");
            Assert.Null(element.Attribute("A"));
            Assert.Equal("6", (string)element.Attribute("B"));
            Assert.Null(element.Attribute("C"));
            Assert.Equal("y", (string)element.Attribute("D"));
        }

        [Fact]
        public void XActivatorCreatesTheNamedTypeThroughTypeFinder()
        {
            // The element name gives the type name, and the Assembly and Namespace attributes
            // locate the type; the other attributes fill the instance.
            XElement list = XElement.Parse(
                "<List><WebResource Assembly=\"DortaTor.Common.dll\" Namespace=\"DortaTor.Common.Net\" Name=\"Page\"" +
                " ResourceUri=\"http://localhost/page\"/></List>");

            WebResource resource = XActivator.CreateInstanceList<WebResource>(list)[0];
            Assert.Equal("Page", resource.Name);
            // An absent Description becomes an empty string.
            Assert.Equal("", resource.Description);
            Assert.Equal(new Uri("http://localhost/page"), resource.ResourceUri);

            // An element without an Assembly attribute throws ArgumentNullException; an element
            // naming no type in the assembly throws InvalidOperationException.
            Assert.Throws<ArgumentNullException>(() => XActivator.CreateInstance<WebResource>(XElement.Parse("<WebResource Namespace=\"x\"/>")));
            Assert.Throws<InvalidOperationException>(() => XActivator.CreateInstance<WebResource>(
                XElement.Parse("<Missing Assembly=\"DortaTor.Common.dll\" Namespace=\"DortaTor.Common.Net\"/>")));
            // WebResource is among the assembly's types that implement IExternalResource.
            Assert.Contains(typeof(WebResource), TypeFinder.GetDerivedTypes(typeof(WebResource).Assembly, typeof(IExternalResource)));
        }

        [Fact]
        public void WebResourceRoundTripsThroughXml()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WebResource));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, new WebResource("Board", "Eval board", new Uri("http://localhost/a%20b")));

            WebResource read = (WebResource)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal("Board", read.Name);
            Assert.Equal("Eval board", read.Description);
            // The URI keeps its escaped form through the round trip.
            Assert.Equal("http://localhost/a%20b", read.ResourceUri.OriginalString);

            // A resource without a URI round-trips too.
            StringWriter noUriWriter = new StringWriter();
            serializer.Serialize(noUriWriter, new WebResource { Name = "NoUri" });
            WebResource noUri = (WebResource)serializer.Deserialize(new StringReader(noUriWriter.ToString()));
            Assert.Equal("NoUri", noUri.Name);
            // A null URI comes back null.
            Assert.Null(noUri.ResourceUri);

            // Inside a larger document the reader ends past the resource's element.
            XmlReader reader = XmlReader.Create(new StringReader("<List><WebResource Name=\"a\"><x/></WebResource><Next/></List>"));
            reader.ReadToDescendant("WebResource");
            ((IXmlSerializable)new WebResource()).ReadXml(reader);
            // ReadXml consumes the whole element, child included, and leaves the reader on the
            // next sibling.
            Assert.Equal("Next", reader.LocalName);

            // When built from an element, Name is required and ResourceUri is optional.
            Assert.Null(new WebResource(XElement.Parse("<W Name=\"n\"/>")).ResourceUri);
            Assert.Throws<ArgumentException>(() => new WebResource(XElement.Parse("<W/>")));
        }
    }
}
