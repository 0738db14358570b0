/*
 * Link for one protocol name that serves four register versions across two model families; Create
 * builds a new instance typed as the Link base.
 */
using Communication.Core;

namespace Communication.Neo
{
    /// <summary>
    /// The BINGO HS 3.02 protocol.
    /// </summary>
    public class Bingo302Link : LinkBase
    {
        public Bingo302Link()
            : base("BINGO HS 3.02",
                new DeviceVersion("BINGO HS", 3, 2),
                new DeviceVersion("BINGO HS", 3, 3),
                new DeviceVersion("MOBILE", 1, 3),
                new DeviceVersion("MOBILE", 1, 5))
        {
        }

        public static Link Create()
        {
            return new Bingo302Link();
        }
    }
}
