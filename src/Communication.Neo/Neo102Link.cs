/*
 * Link for one protocol name that serves one version each of two model families; Create returns a
 * new instance as a Link.
 */
using Communication.Core;

namespace Communication.Neo
{
    /// <summary>
    /// The NEO 1.02 protocol.
    /// </summary>
    public class Neo102Link : LinkBase
    {
        public Neo102Link()
            : base("NEO 1.02",
                new DeviceVersion("NEO", 1, 2),
                new DeviceVersion("COMBO", 1, 2))
        {
        }

        public static Link Create()
        {
            return new Neo102Link();
        }
    }
}
