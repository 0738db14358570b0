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
	/// Klasa reprezentująca kasę 'BINGO HS 3.02'
	/// </summary>
	public class Bingo302 : Neo103
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		public Bingo302()
		{
			strName = Bingo302Link.Create().Name;
		}

		/// <summary>
		/// Obiekt reprezentujący łącze kasy.
		/// </summary>
		public override Link POSLink
		{
			get
			{
				return Bingo302Link.Create();
			}
		}

		/// <summary>
		/// Tablica obsługiwanych wersji kas.
		/// </summary>
		/// <returns>An array of device versions</returns>
		public override DeviceVersion[] GetSupportedDevices()
		{
			// Only minor versions below 3 are matched here. Bingo303 takes minor version 3 and up,
			// so the two classes split the BINGO HS devices between them.
			return (from a in POSLink.SupportedDevices where a.Name.Contains("BINGO HS") && a.MinorVersion < 3 select a).ToArray();
		}

		/// <summary>
		/// Opisy schematów poączeń kas z urządzeniami.
		/// </summary>
		public override List<CableSchemaDescription> CableSchemas
		{
			get
			{
				return new List<CableSchemaDescription>()
				{
					CableSchemaDescription.GetSchema(typeof(Bingo302), "images.BingoKomputer.gif",
				                                 "Komputer", "Kabel łączący komputer z kasami\nPOSNET BINGO, ECR, PREFEKT, MOBILE"),
					CableSchemaDescription.GetSchema(typeof(Bingo302), "images.BingoSkaner.gif",
					                                 "Skaner", "Kabel łączący kasę ze skanerem"),
					CableSchemaDescription.GetSchema(typeof(Bingo302), "images.BingoAngel.gif",
					                                 "Waga Angel", "Kabel łączący kasę z wagą ANGEL"),
					CableSchemaDescription.GetSchema(typeof(Bingo302), "images.BingoBerkel.gif",
					                                 "Waga Berkel", "Kabel łączący kasę z wagą BERKEL")
				};
			}
		}

		/// <summary>
		/// List of tables without neo inheritance
		/// </summary>
		protected override List<string> DontInheritTables
		{
			get
			{
				List<string> tables = new List<string>
				{
					STORECFGTABLE,
					"PluStoreClr",
					"PackStoreClr",
					PLUSTORETABLE,
					"packStore",
					"bufParCfg",
					"userAuthParams",
					"discntParams",
					PRICEVERCFGTABLE,
					"advCfg",
					BUFPARTABLE,
					"extPrnParams",
					"monTrans",
					TIMEDISCOUNTSTABLE,
					EANTABLE,
					ZESTAWTABLE,
					ADVTABLE
				};
				// This model's own tables come first and the base class list is appended after
				// them. Duplicates are kept.
				tables.AddRange(base.DontInheritTables);
				return tables;
			}
		}

		/// <summary>
		/// Reads row from list of bytes.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">List of bytes as properties of fiscal printer.</param>
		/// <returns>True if deserialization is possible otherwise false.</returns>
		protected override bool ReadPrintCfgRow(DataRow row, IList<object> list)
		{
			// The device list holds setting, 0, setting, 0 (see WritePrintCfgRow). Positions 0 and
			// 2 are read into columns 0 and 1, and the fillers are skipped.
			DataSetHelper.CopyToRow(row, 0, list, 0, 1);
			DataSetHelper.CopyToRow(row, 1, list, 2, 1);
			return true;
		}

		/// <summary>
		/// Converts row to list of bytes.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">Destination list.</param>
		/// <returns>Converted row as list of bytes.</returns>
		protected override IList<object> WritePrintCfgRow(DataRow row, IList<object> list)
		{
			// nadaj 'Wszystkie drukarki obsługują opakowania'
			DataSetHelper.CopyToList(row, 0, list, 1);
			// A 0 filler follows each setting, so the list has four items and the settings sit at
			// 0 and 2.
			list.Add(0);
			// nadaj 'Drukarka opakowań włączona'
			DataSetHelper.CopyToList(row, 1, list, 1);
			list.Add(0);
			return list;
		}

		/// <summary>
		/// Converts row to destination list.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">Destination list.</param>
		/// <returns>List of values.</returns>
		protected override IList<object> WriteCashiersRow( DataRow row, IList<object> list )
		{
			//'Hasła operatorów'
			DataSetHelper.CopyToList(row, 0, list, 3);
			// Two empty strings pad positions 3 and 4. This puts rights at index 5 and extra
			// rights at 6, where ReadCashiersRow expects them.
			list.Add( "" );
			list.Add( "" );

			//'Uprawnienia'
			int rights = 0;
			int mask = 1;

			// Columns 3 to 19 become bits 0 to 16. For example, if only columns 3 and 5 are true,
			// the value is 1 + 4 = 5. Each column must hold a bool, or the cast throws.
			for ( int i=0; i<17; i++ )
			{
				rights += (bool) row[ 3+i ] ? mask : 0;
				mask <<= 1;
			}
			list.Add( rights );

			//'Dodatkowe uprawnienia'
			int extRights = 0;
			mask = 1;

			// Columns 20 to 24 become bits 0 to 4 of the extra rights value.
			for ( int i=0; i<5; i++ )
			{
				extRights += (bool) row[ 20+i ] ? mask : 0;
				mask <<= 1;
			}
			list.Add( extRights );

			//'Numery sekcji'
			DataSetHelper.CopyToList(row, 25, list, 2);
			return list;
		}
		
		/// <summary>
		/// Reads row from list of objects.
		/// </summary>
		/// <param name="row">Row with elements</param>
		/// <param name="list">Source list</param>
		/// <returns>True if deserialization is possible otherwise false.</returns>
		protected override bool ReadCashiersRow( DataRow row, IList<object> list )
		{
			//'Hasła operatorów'
			DataSetHelper.CopyToRow(row, 0, list, 0, 3);

			//'Uprawnienia'
			int rights = Convert.ToInt32( list[5] );
			// list[3] and list[4] are the padding strings and are not read. Bit k of list[5] sets
			// column 3 + k.
			int mask = 1;

			for ( int i=0; i<17; i++ )
			{
				row[ 3+i ] = (rights & mask) == mask;
				mask <<= 1;
			}

			//'Dodatkowe uprawnienia'
			rights = Convert.ToInt32( list[6] );
			// Bit k of list[6] sets column 20 + k. The two section numbers then come from list[7]
			// and list[8].
			mask = 1;

			for ( int i=0; i<5; i++ )
			{
				row[ 20+i ] = (rights & mask) == mask;
				mask <<= 1;
			}

			//'Numery sekcji'
			DataSetHelper.CopyToRow(row, 25, list, 7, 2);
			return true;
		}

		/// <summary>
		/// Reads row from list of objects.
		/// </summary>
		/// <param name="row">Row with elements</param>
		/// <param name="list">Source list</param>
		/// <returns>True if deserialization is possible otherwise false.</returns>
		protected override bool ReadDiscountsRow(DataRow row, IList<object> list)
		{
			// The list order differs from the column order. List items 2 and 3 go to columns 3 and
			// 4, and the type at list[4] goes to column 2.
			DataSetHelper.CopyToRow(row, 0, list, 0, 2);
			DataSetHelper.CopyToRow(row, 3, list, 2, 2);
			DataSetHelper.CopyToRow(row, 2, list, 4, 1);

			// Type 0 fills columns 5 and 6, and type 2 fills columns 7 and 8, both from
			// list[5..6]. Type 1 is rejected. Any other type keeps only the common fields.
			switch ( Convert.ToInt32( list[4] ) )
			{
				case 0: // 'rGeneral rabat/narzut'
					DataSetHelper.CopyToRow(row, 5, list, 5, 2);
					break;
				case 1: // 'rPerLine rabat/narzut procentowy na pozycji'
					return false;
				case 2: // 'rFlat rabat/narzut kwotowy na pozycji'
					DataSetHelper.CopyToRow(row, 7, list, 5, 2);
					break;
			}
			return true;
		}

		/// <summary>
		/// Converts row to destination list.
		/// </summary>
		/// <param name="row">Row of config.</param>
		/// <param name="list">Destination list.</param>
		/// <returns>List of values.</returns>
		protected override IList<object> WriteDiscountsRow( DataRow row, IList<object> list )
		{
			DataSetHelper.CopyToList(row, row.Table.TableName, list, "neoType", "id_unique", "name");
			// This is an unboxing cast, so column 2 must hold an int exactly.
			int type = (int) row[2];

			int val = 0;

			switch ( type )
			{
				case 0: // 'rGeneral rabat/narzut'
					val = (int) row[5];

					// Bit 4 (16) and bit 0 (1) of column 5 are sent as two booleans. For example,
					// 17 gives true, true and 16 gives true, false.
					list.Add( (val & 16) == 16 );
					list.Add( (val & 1) == 1 );

					list.Add( row[6] );
					break;
				case 1: // 'rPerLine rabat/narzut procentowy na pozycji'
					// Null means the row cannot be written. This mirrors ReadDiscountsRow
					// returning false for the same type.
					return null;
				case 2: // 'rFlat rabat/narzut kwotowy na pozycji'
					DataSetHelper.CopyToList(row, row.Table.TableName, list, "wartoscM", "wartoscN");
					break;
			}

			// These two flags follow every type except the rejected one.
			DataSetHelper.CopyToList(row, row.Table.TableName, list, "zNarzutami", "zRabatami");
			return list;
		}

		/// <summary>
		/// Gets list with all items of PLU row
		/// </summary>
		/// <param name="row">Row with elements</param>
		/// <returns>List filled with items from PLU row</returns>
		protected override IList<object> GetPLUList( DataRow row )
		{
			IList<object> items = new List<object>();

			DataSetHelper.CopyToList(row, row.Table.TableName, items, "id_unique", "name", "KodKreskowy", "price");
			// A fixed 0.00 goes right after the price.
			items.Add(0.00);
			DataSetHelper.CopyToList(row, row.Table.TableName, items, "packNr", "jmNr", "rabat", "groupNR", "ptu", "plu_formatIlosci", "constPrice", "rabat_flaga");
			// A fixed false closes every PLU item.
			items.Add(false);

			return items;
		}

		protected override IList<object> GetZestawList(DataTable zawZest, DataRow row)
		{
			IList<object> items = new List<object>();

			DataSetHelper.CopyToList(row, row.Table.TableName, items, "id_unique", "name", "KodKreskowy");
			items.Add(0.00);
			DataSetHelper.CopyToList(row, row.Table.TableName, items, "rabat", "groupNR", "rabat_flaga");
			items.Add(false);


			// Each component whose first column equals this set's first column appends a numer,
			// ilosc, cena triplet. The item therefore grows by three values per component.
			foreach(DataRow rowZ in zawZest.Select(zawZest.Columns[0].ColumnName + " = '" + row[0] + "'"))
				DataSetHelper.CopyToList(rowZ,zawZest.TableName,items,"numer","ilosc","cena");
			return items;
		}

		/// <summary>
		/// Sends all rows of PLU table.
		/// </summary>
		/// <param name="dataSet">DataSet with defined PLU.PLUSTORE tables.</param>
		/// <param name="pluTable">PLU table.</param>
		protected override CommResult SendAllPLU(DataSet dataSet, DataTable pluTable)
		{
			List<IList<object>> pluRangeList = new List<IList<object>>();
			List<int> exchangeNumber = new List<int>();

			string columnName = DataSetHelper.GetColumnName(PLUTABLE, TYPECOLUMN);

			// num counts every row, including skipped ones. exchangeNumber therefore maps the n-th
			// sent item to its 1-based row position. Example: types 0, 1, 0 send rows 1 and 3, so
			// a failure at exchange 2 is reported as 3.
			int num = 1;

			foreach ( DataRow row in pluTable.Rows )
			{
				int type = (int) row[ columnName];
				if (type == 0) // Nie wysyłaj dodatkowych info typu PACK
				{
					pluRangeList.Add( GetPLUList( row ) );
					exchangeNumber.Add( num );
				}
				num++;
			}

			// A table with no type 0 rows sends nothing and reports success.
			if ( pluRangeList.Count > 0 ) // Bulk write
			{
				CommResult result;
				// All items go in one call. On failure, the exchange count is translated from
				// sent-item order to table row order.
				if (!(result=Send(ordersSend[PLUTABLE], pluRangeList)).IsSuccess)
				{
					// Ustaw właściwy numer wymiany sesji numerycznej
					if (result.Exchanges > 0) result.Exchanges = exchangeNumber[result.Exchanges - 1];
					return result;
				}
			}
			return CommResult.GetSuccess(); 
		}

		protected override DataSet GetAllPLU(DataSet dataSet, List<IList<object>> list)
		{
			DataSet ret = new DataSet();

			// Only the PLU table is returned. The other tables in dataSet are not read.
			DataTable plu = ReadPLUS(dataSet.Tables[PLUTABLE], list);
			ret.Tables.Add(plu);

			return ret;
		}

		/// <summary>
		/// Reads row from list of objects.
		/// </summary>
		/// <param name="row">Fiscal printer data table row.</param>
		/// <param name="items">An array of bytes.</param>
		/// <returns>True if deserialization is possible otherwise false.</returns>
		protected override bool ReadPLURow(DataRow row, IList<object> items)
		{
			// items[TYPEPOSITION] selects the layout. With 0, items 4 to 13 go to columns 3 to 12.
			// With 1, item 4 goes to column 3 and items 5 to 7 go to columns 10 to 12. Any other
			// value writes only nothing and still returns true.
			switch((int) items[TYPEPOSITION])
			{
				case 0:
					DataSetHelper.CopyToRow(row, 0, items, 0, 3);
					DataSetHelper.CopyToRow(row, 3, items, 4, 10);
					break;
				case 1:
					DataSetHelper.CopyToRow(row, 0, items, 0, 3);
					DataSetHelper.CopyToRow(row, 3, items, 4, 1);
					DataSetHelper.CopyToRow(row, 10, items, 5, 3);
					break;
			}
			return true;
		}

		/// <summary>
		/// Sends the header to fiscal printer.
		/// </summary>
		/// <param name="table">A data table.</param>
		/// <returns>True if successful, otherwise false.</returns>
		protected override CommResult SendHeader(DataTable table)
		{
			IList<object> data = new List<object>();

			foreach(DataRow row in table.Rows)
			{
				bool verticalStretch = (bool) DataSetHelper.GetValue(DataSetHelper.GetColumnName(table.TableName, "verticalStretch"), row, false);
				string content = (string) DataSetHelper.GetValue(DataSetHelper.GetColumnName(table.TableName, "content"), row, string.Empty);
				// 2 is the vertical stretch attribute. All header lines are packed into one flat
				// list of attribute/text pairs and sent as a single record.
				data.Add(verticalStretch ? 2 : 0 );
				data.Add(content);
			}
			return Send(ordersSend[table.TableName], new List<IList<object>>() { data });
		}

		/// <summary>
		/// Gets the header.
		/// </summary>
		/// <param name="intab">SHeader table from dataset , table where data should  be  updated </param>
		/// <returns>Fills data table with header information.</returns>
		protected override DataTable GetHeader(DataTable intab)
		{
			const int ATTRIBSIZE = 2;
			List<IList<object>> list = Get(ordersReadAll[intab.TableName], null);
			// The number of rows comes from the copied dataSet table. The device reply only fills
			// them in.
			DataTable tab = dataSet.Tables[intab.TableName].Copy();
			// Only the first reply list is used. If the reply is empty, First throws.
			IList<object> items = list.First();
			for(int i = 0; i < tab.Rows.Count; i++)
			{
				bool verticalStretch = false;
				string content = string.Empty;
				// Lines beyond the end of the reply are set to empty text with no stretch instead
				// of failing.
				if( (ATTRIBSIZE * i + 1) < items.Count)
				{
					verticalStretch = (Convert.ToInt32(items[ATTRIBSIZE * i]) & 2) == 2;
					content = (string) items[ATTRIBSIZE * i + 1];
				}
				tab.Rows[i]  [ DataSetHelper.GetColumnName(intab.TableName, "content") ]   = content;
				tab.Rows[i]  [ DataSetHelper.GetColumnName(intab.TableName, "verticalStretch") ]   = verticalStretch;
			}
			return tab;
		}
	}
}
