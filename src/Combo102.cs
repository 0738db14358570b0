using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Communication.Core;
using Communication.Neo;

using Modules.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Klasa reprezentujaca kasy combo
	/// </summary>
	public class Combo102 : Neo102
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		public Combo102()
		{
			strName = Neo102Link.Create().Name;
		}

		/// <summary>
		/// Obiekt reprezentujący łącze kasy.
		/// </summary>
		public override Link POSLink
		{
			get
			{
				return Neo102Link.Create();
			}
		}

		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Any device whose name contains COMBO matches. Which devices exist depends on the
			// link's list.
			return (from a in POSLink.SupportedDevices where a.Name.Contains("COMBO") select a).ToArray();
		}

		/// <summary>
		/// Reads row from list of bytes.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">List of bytes as properties of fiscal printer.</param>
		/// <returns>True if deserialization is possible otherwise false.</returns>
		protected override bool ReadPrintCfgRow( DataRow row, IList<object> list )
		{
			DataSetHelper.CopyToRow(row, 0, list, 0, 1);
			// list[1] is the 0 filler written by WritePrintCfgRow. list[0] goes to column 0, and
			// list[2..3] go to columns 1 and 2.
			DataSetHelper.CopyToRow(row, 1, list, 2, 2);
			return true;
		}

		/// <summary>
		/// Converts row to list of bytes.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">Destination list.</param>
		/// <returns>Converted row as list of bytes.</returns>
		protected override IList<object> WritePrintCfgRow( DataRow row, IList<object> list )
		{
			// nadaj 'Wszystkie drukarki obsługują opakowania'
			DataSetHelper.CopyToList(row, 0, list, 1);
			// A filler 0 after the first setting. The next two columns follow it, making four
			// items in all.
			list.Add(0);
			// nadaj 'Drukarka opakowań włączona'
			DataSetHelper.CopyToList(row, 1, list, 2);
			return list;
		}

		/// <summary>
		/// Reads row from list of bytes.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">List of bytes as properties of fiscal printer.</param>
		/// <returns>True if deserialization is possible otherwise false.</returns>
		protected override bool ReadPcCfgRow( DataRow row, IList<object> list )
		{
			// Only as many values are copied as both the reply and the table can hold. Extra
			// columns keep their current values.
			int num = Math.Min( list.Count, row.Table.Columns.Count );
			// If the reply has exactly four values and the fourth is 0, columns 4 to 6 are reset
			// to their defaults. This keeps values from an earlier read from remaining.
			DataSetHelper.CopyToRow(row, 0, list, 0, num);
			// Brak nazwy stanowiska
			if ( num == 4 && Convert.ToInt32( list[3] ) == 0 && row.Table.Columns.Count >= 7 )
				for ( int i=4; i<7; i++ ) row[ i ] = row.Table.Columns[ i ].DefaultValue;
			return true;
		}

		/// <summary>
		/// Converts row to list of bytes.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">Destination list.</param>
		/// <returns>Converted row as list of bytes.</returns>
		protected override IList<object> WritePcCfgRow( DataRow row, IList<object> list )
		{
			// Dostęp tylko do napisów
			DataSetHelper.CopyToList(row, 0, list, 3);

			// Wybór nazwy stanowiska
			int num = row.Table.Columns.Count;
			// A three-column table sends three values. Column 3 follows when it exists. Columns 4
			// to 6 are added only when column 3 equals 1 and the table has at least 7 columns. The
			// list therefore has 3, 4 or 7 items.
			if ( num > 3)
			{
				DataSetHelper.CopyToList(row, 3, list, 1);
				if ( Convert.ToInt32( row[3]) == 1 && num >= 7 ) // Tak
				{
					DataSetHelper.CopyToList(row, 4, list, 3);
				}
			}
			
			return list;
		}
	}
}
