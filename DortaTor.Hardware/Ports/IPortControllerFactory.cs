/*
 * Creates port controllers; port protocols inherit this, so each one can supply its own.
 */
namespace DortaTor.Hardware.Ports
{
    public interface IPortControllerFactory
    {
        IPortController CreatePortController();
    }
}
