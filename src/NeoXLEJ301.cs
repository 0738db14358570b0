using System;
using System.Linq;

using Communication.Core;
using Communication.Neo;

using Modules.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Klasa reprezentująca kasę 'NEO XL EJ 3.01'
	/// </summary>
	public class NeoXLEJ301 : Revo101
	{
		#region Properties

		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// NEO XL EJ names with major version above 2 match. So does any device whose display
			// name is exactly NEO XL 3.02, ignoring case.
			return (from a in POSLink.SupportedDevices where (a.Name.Contains("NEO XL EJ") && a.MajorVersion > 2) || a.DisplayName.Equals("NEO XL 3.02", StringComparison.OrdinalIgnoreCase) select a).ToArray();
		}

		#endregion Properties
	}
}
