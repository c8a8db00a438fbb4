/*
 * I2C error codes; the one code defined here is a negative integer.
 */
namespace DortaTor.Hardware.Protocols.I2C
{
    public enum ERRORS
    {
        ERROR_NO_HANDLE = -55,
    };
}
