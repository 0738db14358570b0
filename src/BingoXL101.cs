using System;
using System.Linq;

using Communication.Core;
using Communication.Neo;

using Modules.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Klasa reprezentująca kasę 'Bingo XL EJ 1.01'
	/// </summary>
	public class BingoXL101 : Bingo401
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		public BingoXL101()
		{
			// This uses the same Mobile HS EJ link as Bingo401.
			strName = MobileHSEJ101Link.Create().Name;
		}
		/// <summary>
		/// Obiekt reprezentujący łącze kasy.
		/// </summary>
		public override Link POSLink
		{
			get
			{
				return MobileHSEJ101Link.Create();
			}
		}

		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Any name containing "BINGO HS XL EJ" matches, whatever its version.
			return (from a in POSLink.SupportedDevices where a.Name.Contains("BINGO HS XL EJ") select a).ToArray();
		}
	}
}
