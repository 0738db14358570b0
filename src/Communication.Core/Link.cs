namespace Communication.Core
{
    /// <summary>
    /// The protocol of a family of registers and the register versions that speak it.
    /// </summary>
    public abstract class Link
    {
        public abstract string Name { get; }

        public abstract DeviceVersion[] SupportedDevices { get; }
    }
}
