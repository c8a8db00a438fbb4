/*
 * Two I2C bus speed choices, with implicit values zero and one.
 */
namespace DortaTor.Hardware.Protocols.I2C
{
    public enum I2CSpeed
    {
        LOW_SPEED,
        HIGH_SPEED
    };
}
