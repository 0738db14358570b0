/*
 * Link for one protocol name that serves seven register versions from several model families, so
 * one protocol covers models with different names; Create returns a new instance as a Link.
 */
using Communication.Core;

namespace Communication.Neo
{
    /// <summary>
    /// The MOBILE HS EJ 1.01 protocol.
    /// </summary>
    public class MobileHSEJ101Link : LinkBase
    {
        public MobileHSEJ101Link()
            : base("MOBILE HS EJ 1.01",
                new DeviceVersion("MOBILE HS EJ", 1, 1),
                new DeviceVersion("MOBILE HS EJ", 1, 2),
                new DeviceVersion("MOBILE HS", 2, 1),
                new DeviceVersion("BINGO HS EJ", 4, 1),
                new DeviceVersion("BINGO HS EJ", 4, 3),
                new DeviceVersion("BINGO HS EJ FAWAG LITE", 1, 3),
                new DeviceVersion("BINGO HS XL EJ", 1, 1))
        {
        }

        public static Link Create()
        {
            return new MobileHSEJ101Link();
        }
    }
}
