/*
 * Link for one protocol name that serves one version each of two model families; Create returns a
 * new instance as a Link.
 */
using Communication.Core;

namespace Communication.Neo
{
    /// <summary>
    /// The NEO 1.03 protocol.
    /// </summary>
    public class Neo103Link : LinkBase
    {
        public Neo103Link()
            : base("NEO 1.03",
                new DeviceVersion("NEO", 1, 3),
                new DeviceVersion("COMBO", 1, 3))
        {
        }

        public static Link Create()
        {
            return new Neo103Link();
        }
    }
}
