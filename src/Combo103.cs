using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Communication.Core;
using Modules.Core;

namespace Modules.NEO
{
	/// <summary>
	/// Kasa Combo Neo 1.03
	/// </summary>
	public class Combo103 : Neo103
	{
		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Any name containing COMBO matches, with no version limit.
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
			// Index 1 holds the 0 filler from the write side. Indexes 2 and 3 map to columns 1 and
			// 2.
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
			// This filler keeps the layout at four items: setting, 0, setting, setting.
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
			// A short reply fills only the leading columns.
			int num = Math.Min( list.Count, row.Table.Columns.Count );
			// Four values with a 0 last reset columns 4 to 6 to their defaults.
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
			// The list is 3, 4 or 7 items long, depending on column count and whether column 3
			// equals 1.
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
