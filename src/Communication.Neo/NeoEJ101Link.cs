/*
 * Link for one protocol name that serves a single register version; Create returns a new instance
 * typed as Link.
 */
using Communication.Core;

namespace Communication.Neo
{
    /// <summary>
    /// The NEO EJ 1.01 protocol.
    /// </summary>
    public class NeoEJ101Link : LinkBase
    {
        public NeoEJ101Link()
            : base("NEO EJ 1.01",
                new DeviceVersion("NEO EJ", 1, 1))
        {
        }

        public static Link Create()
        {
            return new NeoEJ101Link();
        }
    }
}
