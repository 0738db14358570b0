/*
 * Link for one protocol name that serves five register versions drawn from four model names;
 * Create returns a new instance typed as the Link base.
 */
using Communication.Core;

namespace Communication.Neo
{
    /// <summary>
    /// The NEO XL EJ 2.01 protocol.
    /// </summary>
    public class NeoXLEJ201Link : LinkBase
    {
        public NeoXLEJ201Link()
            : base("NEO XL EJ 2.01",
                new DeviceVersion("NEO XL EJ", 2, 1),
                new DeviceVersion("NEO XL EJ", 3, 1),
                new DeviceVersion("NEO XL", 3, 2),
                new DeviceVersion("REVO", 1, 1),
                new DeviceVersion("ERGO", 1, 1))
        {
        }

        public static Link Create()
        {
            return new NeoXLEJ201Link();
        }
    }
}
