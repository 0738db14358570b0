using System;
using System.Linq;

using Communication.Core;
using Communication.Neo;

using Modules.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Klasa opisująca kasę Mobile HS EJ wersja 1.02.
	/// </summary>
	public class MobileHSEJ102 : MobileHSEJ101
	{
		#region Properties
	
		/// <summary>
		/// Obsługiwane wersje.
		/// </summary>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// MOBILE HS EJ names with minor version 2 or higher.
			return (from a in POSLink.SupportedDevices where a.Name.Contains("MOBILE HS EJ") && a.MinorVersion >= 2 select a).ToArray();
		}

		#endregion // Properties
	}
}
