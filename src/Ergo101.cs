using System;
using System.Linq;

using Communication.Core;
using Communication.Neo;

using Modules.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Klasa reprezentująca kasę 'Ergo wersja 1.01'
	/// </summary>
	public class Ergo101 : Revo101
	{
		#region Properties

		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Any device name containing ERGO matches. All other behaviour comes from Revo101.
			return (from a in POSLink.SupportedDevices where a.Name.Contains("ERGO") select a).ToArray();
		}

		#endregion Properties
	}
}
