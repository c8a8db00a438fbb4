/*
 * Checks GPIO ports and pin groups: how directions and data move between a port, its pins and the
 * groups built on them, and how XML loaders create pin groups and map them onto port pins for a
 * matching product. A direction bit of 1 marks an output pin, as the constructor's direction
 * vector and the pin checks show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using DortaTor.Common;
using DortaTor.Hardware.Ports;
using DortaTor.Hardware.Products;
using DortaTor.Hardware.Protocols.Gpio;

using Xunit;

namespace AD9914.Tests.Library
{
    public class PortTests
    {
        /// <summary>
        /// Minimal product family that only supplies the family ID a ProductInfo needs for mapping;
        /// it builds no products.
        /// </summary>
        private class Family : ProductFamily
        {
            public Family(string familyID) : base(new ProductFamilyInfo(familyID, "", "", null)) { }

            public override Product CreateProduct(ProductInfo productInfo)
            {
                return null;
            }
        }

        [Fact]
        public void PortDirectionsChangeEachPinWithOneEvent()
        {
            // The arguments after the description are width, port index, data and direction;
            // direction 0x0F makes pins 0..3 outputs and pins 4..7 inputs.
            CompositePort port = new CompositePort("A", "", 8, 0, new BitVector(8, 0x81), new BitVector(8, 0x0F));
            Assert.Equal(0x81, (int)port.Data);
            Assert.Equal(PinDirection.Output, ((Pin)port.GetPin(3)).Direction);
            Assert.Equal(PinDirection.Input, ((Pin)port.GetPin(4)).Direction);

            int events = 0;
            port.DirectionChanged += (s, e) => events++;
            // Changing four pins at once raises one event, and writing the same vector again
            // raises none.
            port.Direction = new BitVector(8, 0xF0);
            Assert.Equal(1, events);
            Assert.Equal(0xF0, (int)port.Direction);
            port.Direction = new BitVector(8, 0xF0);
            Assert.Equal(1, events);

            ((Pin)port.GetPin(0)).Direction = PinDirection.Output;
            Assert.Equal(2, events);
            Assert.Equal(0xF1, (int)port.Direction);

            // A shorter vector sets the pins it covers and makes the others inputs.
            port.Direction = new BitVector(4, 0x3);
            Assert.Equal(3, events);
            Assert.Equal(0x03, (int)port.Direction);
        }

        [Fact]
        public void PinGroupDirectionIsOneForAllItsPins()
        {
            CompositePort port = new CompositePort("A", "", 8, 0, new BitVector(8), new BitVector(8));
            // The group's name is null, so Name falls back to its ID.
            PinGroup group = new PinGroup("PS", null, "", 2);
            group.AddField(0, port.GetPin(5));
            group.AddField(1, port.GetPin(6));
            Assert.Equal("PS", group.Name);
            Assert.Equal(PinDirection.Input, group.Direction);

            int groupEvents = 0, portEvents = 0;
            group.DirectionChanged += (s, e) => groupEvents++;
            port.DirectionChanged += (s, e) => portEvents++;
            // The group holds port pins 5 and 6, so making them outputs gives 0x60.
            group.Direction = PinDirection.Output;
            Assert.Equal(1, groupEvents);
            Assert.Equal(0x60, (int)port.Direction);

            // A group with any output pin reads as an output group.
            ((Pin)port.GetPin(6)).Direction = PinDirection.Input;
            Assert.Equal(PinDirection.Output, group.Direction);

            // Setting a mixed group reaches every pin; a mixed vector sets each pin to its bit.
            group.Direction = PinDirection.Output;
            Assert.Equal(0x60, (int)port.Direction);
            ((IPinField)group).Direction = new BitVector(2, 0x2);
            Assert.Equal(0x40, (int)port.Direction);

            group.Data = new BitVector(2, 0x3);
            Assert.Equal(0x60, (int)port.Data);
        }

        [Fact]
        public void LoaderAndMapperPutPinGroupsOnPortPins()
        {
            // Length defaults to 1 and Name is optional.
            XNamespace pins = "DortaTor/Hardware/Ports/XPinGroupLoader.xsd";
            XElement loaderElement = new XElement(pins + "XPinGroupLoader", new XElement(pins + "PinGroups",
                new XElement(pins + "PinGroup", new XAttribute("ID", "RESET")),
                new XElement(pins + "PinGroup", new XAttribute("ID", "PS"), new XAttribute("Name", "Profile"), new XAttribute("Length", 3)),
                new XElement(pins + "PinGroup", new XAttribute("ID", "UNMAPPED"))));
            List<PinGroup> groups = new XPinGroupLoader(loaderElement).PinGroups.ToList();
            Assert.Equal(new[] { "RESET", "PS", "UNMAPPED" }, groups.Select(g => g.ID));
            Assert.Equal(new[] { 1, 3, 1 }, groups.Select(g => g.Length));
            Assert.Equal("Profile", groups[1].Name);
            // A loader without a PinGroups element yields no groups.
            Assert.Empty(new XPinGroupLoader(new XElement(pins + "XPinGroupLoader")).PinGroups);

            XNamespace gpio = "DortaTor/Hardware/Protocols/Gpio/XGpioMapper.xsd";
            XElement mapperElement = XElement.Parse(
                "<XGpioMapper xmlns=\"" + gpio.NamespaceName + "\"><HardwareRef FamilyID=\"DDS\" HardwareID=\"AD9914\"/><GpioMaps>" +
                "<GpioMap PinGroupID=\"RESET\"><PinMap Port=\"1\" Pin=\"7\"/></GpioMap>" +
                "<GpioMap PinGroupID=\"PS\"><PinMap Port=\"0\" Pin=\"2\"/><PinMap Port=\"0\" Pin=\"3\"/><PinMap Port=\"1\" Pin=\"0\"/></GpioMap>" +
                "</GpioMaps></XGpioMapper>");
            // Every pin on both ports starts as an output.
            CompositePort port0 = new CompositePort("A", "", 8, 0, new BitVector(8), new BitVector(8, 0xFF));
            CompositePort port1 = new CompositePort("B", "", 8, 1, new BitVector(8), new BitVector(8, 0xFF));
            XGpioMapper mapper = new XGpioMapper(mapperElement, new IPort[] { port0, port1 });

            // MapPins returns null unless both the family ID and the hardware ID match the
            // mapper's HardwareRef.
            Assert.Null(mapper.MapPins(new ProductInfo(new Family("DDS"), "AD9915"), groups));
            Assert.Null(mapper.MapPins(new ProductInfo(new Family("HSC"), "AD9914"), groups));
            List<PinGroup> mapped = mapper.MapPins(new ProductInfo(new Family("DDS"), "AD9914"), groups).ToList();
            // UNMAPPED has no GpioMap, so it is left out.
            Assert.Equal(new[] { "RESET", "PS" }, mapped.Select(g => g.ID));

            // PS 0x5 is 101: bit 0 sets port 0 pin 2, bit 1 clears port 0 pin 3 and bit 2 sets
            // port 1 pin 0; RESET sets port 1 pin 7, giving 0x04 and 0x81.
            mapped[1].Data = new BitVector(3, 0x5);
            mapped[0].Data = new BitVector(1, 1);
            Assert.Equal(0x04, (int)port0.Data);
            Assert.Equal(0x81, (int)port1.Data);

            XElement badPort = XElement.Parse("<XGpioMapper xmlns=\"" + gpio.NamespaceName + "\"><HardwareRef FamilyID=\"DDS\" HardwareID=\"AD9914\"/>" +
                "<GpioMaps><GpioMap PinGroupID=\"RESET\"><PinMap Port=\"9\" Pin=\"0\"/></GpioMap></GpioMaps></XGpioMapper>");
            // A PinMap naming a port index that none of the given ports has fails when the mapper
            // is built.
            Assert.Throws<ArgumentException>(() => new XGpioMapper(badPort, new IPort[] { port0 }));
        }
    }
}
