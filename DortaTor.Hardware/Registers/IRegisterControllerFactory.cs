/*
 * Creates the controller used to read and write registers.
 */
namespace DortaTor.Hardware.Registers
{
    public interface IRegisterControllerFactory
    {
        IRegisterController CreateRegisterController();
    }
}
