/*
 * Inherits all of Bingo401's reading and writing and only changes which reported device versions
 * the class claims.
 */
using System;
using System.Linq;

using Communication.Core;

namespace Modules.NEO
{
	public class Bingo403 : Bingo401 // Mobile HSEJ 1.02
	{
		#region properties

		public override DeviceVersion[] GetSupportedDevices()
		{
			// Complements Bingo401, which takes minor versions below 3; FAWAG LITE devices are
			// left to FawagLite101.
			return (from a in POSLink.SupportedDevices
			        where a.Name.Contains("BINGO HS EJ") && a.MinorVersion >= 3 && !a.Name.Contains("FAWAG LITE")
			        select a).ToArray();
		}

		#endregion properties
	}
}
