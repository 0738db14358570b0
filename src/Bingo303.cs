using System;
using System.Linq;

using Communication.Neo;
using Communication.Core;

using Modules.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Kasa fiskalna Bingo303.
	/// </summary>
	public class Bingo303 : Bingo302
	{
		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// This complements Bingo302, which takes minor versions below 3. BINGO HS devices with
			// minor version 3 or more land here.
			return (from a in POSLink.SupportedDevices
			        where a.Name.Contains("BINGO HS") && a.MinorVersion >= 3
			        select a).ToArray();
		}
	}
}
