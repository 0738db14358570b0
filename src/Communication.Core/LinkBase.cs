/*
 * Base link that keeps a protocol name and the register versions it serves, and returns both
 * through the overridden Link properties.
 */
namespace Communication.Core
{
    /// <summary>
    /// A link that holds its name and its register versions.
    /// </summary>
    public class LinkBase : Link
    {
        private readonly string name;
        private readonly DeviceVersion[] supportedDevices;

        /// <summary>
        /// The params array is stored and returned as is, never copied.
        /// </summary>
        public LinkBase(string name, params DeviceVersion[] supportedDevices)
        {
            this.name = name;
            this.supportedDevices = supportedDevices;
        }

        public override string Name
        {
            get
            {
                return name;
            }
        }

        public override DeviceVersion[] SupportedDevices
        {
            get
            {
                return supportedDevices;
            }
        }
    }
}
