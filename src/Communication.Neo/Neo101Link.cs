/*
 * Link for one protocol name that serves one version each of two model families; Create returns a
 * new instance as a Link.
 */
using Communication.Core;

namespace Communication.Neo
{
    /// <summary>
    /// The NEO 1.01 protocol.
    /// </summary>
    public class Neo101Link : LinkBase
    {
        public Neo101Link()
            : base("NEO 1.01",
                new DeviceVersion("NEO", 1, 1),
                new DeviceVersion("COMBO", 1, 1))
        {
        }

        public static Link Create()
        {
            return new Neo101Link();
        }
    }
}
