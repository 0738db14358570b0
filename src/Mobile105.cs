using System;
using System.Linq;
using Communication.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Kasa Mobile 1.05.
	/// </summary>
	public class Mobile105 : Mobile103
	{
		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Names containing MOBILE with minor version 5 or higher. Lower minor versions stay
			// with the base class.
			return (from a in POSLink.SupportedDevices where a.Name.Contains("MOBILE") && a.MinorVersion >= 5 select a).ToArray();
		}
	}
}
