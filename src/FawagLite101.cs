using System;
using System.Linq;

using Communication.Core;
using Communication.Neo;

using Modules.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Kasa Fawag Lite 1.01
	/// </summary>
	public class FawagLite101 : Bingo403
	{
		#region Properties

		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Only FAWAG LITE names, which Bingo403 excludes. There is no version limit.
			return (from a in POSLink.SupportedDevices where a.Name.Contains("FAWAG LITE") select a).ToArray();
		}

		#endregion Properties
	}
}
