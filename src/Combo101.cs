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
	/// Kasa Combo Neo 1.01
	/// </summary>
	public class Combo101 : Neo101
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		public Combo101()
		{
			strName = Neo101Link.Create().Name;
		}

		/// <summary>
		/// Obiekt reprezentujący łącze kasy.
		/// </summary>
		public override Link POSLink
		{
			get
			{
				return Neo101Link.Create();
			}
		}

		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Same COMBO filter as Combo102. The Neo101 link decides which devices are listed.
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
			// list[1] is the 0 filler and is skipped. list[2..3] fill columns 1 and 2.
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
			// This filler sits between column 0 and columns 1 to 2, so the read side skips index
			// 1.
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
			// This copies no more than the shorter of the reply and the column count.
			int num = Math.Min( list.Count, row.Table.Columns.Count );
			// A four-item reply whose fourth value is 0 resets columns 4 to 6 to their defaults.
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
			// Only columns 0 to 2 are sent for a three-column table. Columns 4 to 6 go only when
			// column 3 is 1 and at least 7 columns exist.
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
