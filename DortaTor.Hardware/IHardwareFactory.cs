namespace DortaTor.Hardware
{
    /// <summary>
    /// When implemented by a class, provides a method for creating a hardware object.
    /// </summary>
    public interface IHardwareFactory
    {
        /// <summary>
        /// Creates a hardware object.
        /// </summary>
        /// <param name="hardwareInfo">An <see cref="IHardwareInfo"/>
        /// object</param>
        /// <returns>An <see cref="IHardware"/> object is found; otherwise, null.</returns>
        IHardware CreateHardware(IHardwareInfo hardwareInfo);
    }
}
