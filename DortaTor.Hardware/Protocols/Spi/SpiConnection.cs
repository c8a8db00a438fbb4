/*
 * Chooses between three-wire and four-wire SPI connections.
 */
namespace DortaTor.Hardware.Protocols.Spi
{
    public enum SpiConnection
    {
        ThreeWire,
        FourWire
    };
}
