/*
 * Whether a pin acts as an input or an output.
 */
namespace DortaTor.Hardware.Ports
{
    public enum PinDirection
    {
        Input,
        Output
    }
}
