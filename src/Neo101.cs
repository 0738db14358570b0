/*
 * Adapts the generic POS client to devices whose names contain NEO, reached through the Neo101
 * link. GetAll, SendAll, SendSelected and GetRange compare the table name against the constants
 * below and either handle it here or pass it to the base class. Most tables go through GetTable or
 * SendTable, which pair a device order looked up by table name in ordersReadAll or ordersSend with
 * a per-row delegate converting between a DataRow and the flat object list the device exchanges.
 * Single-row settings tables use GetOrderSequence and SendOrderSequence, which spread one row over
 * several records. The PLU table is special: a read returns PLU, barcode and set tables together,
 * and a send issues up to three orders in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using log4net;
using Communication.Core;
using Communication.Neo;
using Modules.Core;

namespace Modules.NEO
{
    /// <summary>
    /// Each override tests the table name first and falls through to the base class for any name it
    /// does not handle, so adding a table means adding a branch to both the read and the send
    /// dispatch.
    /// </summary>
    [AvailableInLite()]
    public class Neo101 : Modules.Core.POSClient
    {
        #region fields

        /// <summary>
        /// Device-side sentinels for two special PTU entries. GetPTU turns them into 100 and 101,
        /// and SendPTU turns 100 and 101 back into them. Ordinary values travel in hundredths, so
        /// 23 is sent as 2300.
        /// </summary>
        public const double PTUNEOZWVALUE = 0xFFFE;
        public const double PTUNEONAVALUE = 0xFFFF;

        /// <summary>
        /// Id codes that WriteKeysReportRow passes to WritePLUReportRow as the id item of a report
        /// record.
        /// </summary>
        protected const int IDRAP_PELNY = 0;
        protected const int IDRAP_SKROCONY = 1;
        protected const int IDRAP_ZESTAWY = 2;
        protected const int IDRAP_STANYMAG = 3;
        protected const int IDRAP_BRAKIMAG = 4;

        /// <summary>
        /// Type codes that GetTYPRAP returns for a report number, depending on its range.
        /// </summary>
        protected const int TYPRAP_BAZ = 0;
        protected const int TYPRAP_ZER = 1;
        protected const int TYPRAP_STAT = 2;

        /// <summary>
        /// Table names that key both the dispatch in GetAll and SendAll and the ordersReadAll and
        /// ordersSend lookups, so each must match the DataSet table name exactly.
        /// </summary>
        public const string PACKTABLE = "packs";
        public const string BUFPARTABLE = "bufPar";
        public const string ADVTABLE = "adv";
        public const string FORMEANTABLE = "formEAN";
        public const string KEYSTABLE = "keys";
        public const string DISCOUNTSTABLE = "discounts";
        public const string PAYFORMSTABLE = "payForms";
        public const string CASHIERSTABLE = "cashiers";
        public const string STATUSTABLE = "status";

        public const string AUTHTABLE = "auth";                //only send
        public const string DATETIMETABLE = "DateTime";
        public const string HEADERTABLE = "header";
        public const string FOOTERTABLE = "footer";             //Alias  Header
        public const string PTUTABLE = "PTU";
        public const string PLUTABLE = "PLUcodes";
        public const string ZESTAWTABLE = "PLUZestaw";
        /// <summary>
        /// Filled from the PLU records themselves in ReadKodyDodatkowe and sent by SendAllPLU, so
        /// GetAll has no branch of its own for it.
        /// </summary>
        public const string EANTABLE = "PLUEAN";         //no can get

        public const string DISPCFGTABLE = "displayParams";
        public const string PORTCFGTABLE = "portParams";
        public const string PRICEVERCFGTABLE = "priceVerParams";
        public const string STORECFGTABLE = "storeParams";      //only send
        public const string PLUSTORETABLE = "pluStore";         //only send
        public const string PRINTCFGTABLE = "printParams";
        public const string PCCFGTABLE = "pcParams";

        /// <summary>
        /// Positions inside a PLU record read from the device. Index 4 holds the record type, where
        /// 0 is a plain PLU and 1 a set. Index 14 holds how many extra barcodes follow from index
        /// 15. EANCOUNTPOSITION is also reused as the count of flag columns in the cashier
        /// conversion.
        /// </summary>
        protected const int TYPEPOSITION = 4;
        protected const int EANCOUNTPOSITION = 14;
        protected const string TYPECOLUMN = "typ";
        protected const int NEOTYPEPOSITION = 2;
        #endregion fields

        #region constructors
        /// <summary>
        /// Takes strName from the name that Neo101Link.Create() reports, the same call POSLink
        /// makes.
        /// </summary>
        public Neo101()
            : base()
        {
            strName = Neo101Link.Create().Name;
        }
        
        #endregion constructors

        #region public props
        /// <summary>
        /// Calls Neo101Link.Create on every access instead of keeping the result in a field.
        /// </summary>
        public override Link POSLink {
            get
            {
                return Neo101Link.Create();
            }
        }

        /// <summary>
        /// Offers exactly one cable schema, built from an embedded image resource and display text.
        /// </summary>
        public override List<CableSchemaDescription> CableSchemas {
            get {
                return new List<CableSchemaDescription>()
                {
                    CableSchemaDescription.GetSchema(typeof(Neo101), "images.NeoKomputer.gif", "Komputer", "Kabel łączący komputer z kasami NEO oraz COMBO")
                };
            }
        }

        /// <summary>
        /// Narrows the link's device list to entries whose Name contains "NEO". string.Contains is
        /// ordinal, so the match is case-sensitive.
        /// </summary>
        public override DeviceVersion[] GetSupportedDevices()
        {
            return POSLink.SupportedDevices.Where(a => a.Name.Contains("NEO")).ToArray();
        }
        #endregion public props

        #region public methods

        #region Get operations
        /// <summary>
        /// Only the PLU table is read into a whole DataSet, because one PLU read produces the PLU,
        /// barcode and set tables together.
        /// </summary>
        public override DataSet GetAll(DataSet dataSet, string what)
        {
            if (what == PLUTABLE)
            {
                return GetAllPLU(dataSet);
            }
            else
                return base.GetAll(dataSet, what);
        }

        /// <summary>
        /// HEADERTABLE and FOOTERTABLE share GetHeader. Display and price-checker settings go
        /// through GetOrderSequence because each is one row held in several device records. Other
        /// names fall to the base class.
        /// </summary>
        protected override DataTable GetAll(DataTable tab, string what)
        {
            if (what == PTUTABLE)
            {
                return GetPTU(tab);
            }
            else if (what == HEADERTABLE || what == FOOTERTABLE)
            {
                return GetHeader(tab);
            }
            else if (what == DATETIMETABLE)
            {
                return GetDateTime(tab);
            }
            else if (what == STATUSTABLE)
            {
                return GetStatus(tab);
            }
            else if (what == CASHIERSTABLE)
            {
                return GetTable(tab, ReadCashiersRow);
            }
            else if (what == PAYFORMSTABLE)
            {
                return GetTable(tab, ReadPayFormsRow);
            }
            else if (what == DISCOUNTSTABLE)
            {
                return GetTable(tab, ReadDiscountsRow);
            }
            else if (what == KEYSTABLE)
            {
                return GetTable(tab, ReadKeysRow);
            }
            else if (what == FORMEANTABLE)
            {
                return GetTable(tab, ReadEANFormRow);
            }
            else if (what == ADVTABLE)
            {
                return GetTable(tab, ReadAdvRow);
            }
            else if (what == BUFPARTABLE)
            {
                return GetTable(tab, ReadBufParRow);
            }
            else if (what == DISPCFGTABLE)
            {
                return GetOrderSequence(tab);
            }
            else if (what == PORTCFGTABLE)
            {
                return GetTable(tab, ReadPortCfgRow);
            }
            else if (what == PRICEVERCFGTABLE)
            {
                return GetOrderSequence(tab);
            }
            else if (what == PRINTCFGTABLE)
            {
                return GetTable(tab, ReadPrintCfgRow);
            }            
            else if (what == PCCFGTABLE)
            {
                return GetTable(tab, ReadPcCfgRow);
            }
            else
                return base.GetAll(tab, what);
        }

        #endregion Get operations

        #region Send operations
        /// <summary>
        /// The PLU table is sent with the whole DataSet so that SendAllPLU can pull matching rows
        /// from EANTABLE and ZESTAWTABLE.
        /// </summary>
        public override CommResult SendAll(DataSet dataSet, string where)
        {
			if (where == PLUTABLE)
			{
				return SendAllPLU(dataSet, dataSet.Tables[PLUTABLE]);
			}
			else
				return base.SendAll(dataSet, where);
        }
        
        /// <summary>
        /// The counts given to SendOrderSequence say how many consecutive columns of the single row
        /// go into each record. For display settings, 4 and 3 put columns 0-3 in the first record
        /// and columns 4-6 in the second.
        /// </summary>
        protected override CommResult SendAll(DataTable table, string where)
        {
			if (where == PTUTABLE)
			{
				return SendPTU(table);
			}
			else if (where == HEADERTABLE || where == FOOTERTABLE)
			{
				return SendHeader(table);
			}
			else if (where == AUTHTABLE)
			{
                return SendAuth(table);
			}
            else if (where == CASHIERSTABLE)
            {
                return SendTable(table, WriteCashiersRow);
            }
            else if (where == PAYFORMSTABLE)
            {
                return SendTable(table, WritePayFormsRow);
            }
            else if (where == DISCOUNTSTABLE)
            {
                return SendTable(table, WriteDiscountsRow);
            }
            else if (where == KEYSTABLE)
            {
                return SendTable(table, WriteKeysRow);
            }
            else if (where == FORMEANTABLE)
            {
                return SendTable(table, WriteEANFormRow);
            }
            else if (where == ADVTABLE)
            {
                return SendTable(table, WriteAdvRow);
            }
            else if (where == DISPCFGTABLE)
            {
                return SendOrderSequence(table, 4, 3);
            }
            else if (where == PORTCFGTABLE)
            {
                return SendTable(table, WritePortCfgRow);
            }
            else if (where == PRICEVERCFGTABLE)
            {
                return SendOrderSequence(table, 5, 7);
            }
            else if (where == STORECFGTABLE)
            {
                return SendOrderSequence(table, 3, 3);
            }
            else if (where == PLUSTORETABLE)
            {
                return SendTable(table, WritePluStoreRow);
            }
            else if (where == PRINTCFGTABLE)
            {
                return SendTable(table, WritePrintCfgRow);
            }
            else if (where == PCCFGTABLE)
            {
                return SendTable(table, WritePcCfgRow);
            }
			else
				return base.SendAll(table, where);
        }

        /// <summary>
        /// Builds one record per row through the delegate and sends them all in one call, under the
        /// order registered for the table's name. A delegate that returns null drops its row, as
        /// WriteKeysRow does for key type 0.
        /// </summary>
        protected virtual CommResult SendTable(DataTable table, SendRowProcessDelegate rowProcess)
        {
            List<IList<object>> items = new List<IList<object>>();
            foreach (DataRow row in table.Rows)
            {
                IList<object> item = rowProcess(row, new List<object>());
                if (item != null)
                {
                    items.Add(item);
                }
            }
			
            return Send(ordersSend[table.TableName], items);
        }

        /// <summary>
        /// Reads all records for the table into a copy of it. Clear removes the copied rows but
        /// keeps the columns, so the result holds only device data. A record becomes a row only
        /// when the delegate returns true, which lets ReadBufParRow skip short records.
        /// </summary>
        protected virtual DataTable GetTable(DataTable tab, ReadRowProcessDelegate rowProcess)
        {
			List<IList<object>> list = base.Get(ordersReadAll[tab.TableName]);
			DataTable result = tab.Copy();
			result.Clear();
			
			foreach (IList<object> items in list)
			{
                DataRow row = result.NewRow();
			    if(rowProcess(row, items))
					result.Rows.Add(row);
			}
			return result;
        }

        /// <summary>
        /// Reads every record for the table and hands them all to MergeListsIntoRow to shape into
        /// the table's row. SendOrderSequence splits such a row back into records by column counts.
        /// </summary>
        protected virtual DataTable GetOrderSequence(DataTable table)
		{
			List<IList<object>> list = base.Get(ordersReadAll[table.TableName]);
			return table.MergeListsIntoRow(list);
		}

		/// <summary>
		/// Uses only the first row, so a table with no rows throws on Rows[0]. The counts are laid
		/// end to end over the columns. With 5 and 7, the first record gets columns 0-4 and the
		/// second gets columns 5-11.
		/// </summary>
		protected virtual CommResult SendOrderSequence(DataTable table, params int[] counts)
		{
			var items = new List<IList<object>>();
			var row = table.Rows[0];
			int start = 0;
			foreach (int count in counts)
			{
				var slice = new List<object>(count);
				row.CopyToList(start, slice, count);
				start += count;
				items.Add(slice);
			}			
            return Send(ordersSend[table.TableName], items);
		}

        /// <summary>
        /// Copies as many leading values as both the record and the row can hold, so a record
        /// longer or shorter than the table's columns still loads.
        /// </summary>
        protected virtual bool ReadPcCfgRow(DataRow row, IList<object> list)
        {	
        	int n = Math.Min(list.Count, row.Table.Columns.Count);
            row.CopyToRow(0, list, 0, n);
            return true;
        }

        /// <summary>
        /// Sends the first three columns followed by four zeros, giving a seven-item record.
        /// </summary>
        protected virtual IList<object> WritePcCfgRow(DataRow row, IList<object> list)
        {
           row.CopyToList(0, list, 3);
           for(int i = 0; i < 4; i++)
           		list.Add(0);
           return list;
        }
        
        /// <summary>
        /// Loads only the first three values, matching the three columns that WritePrintCfgRow
        /// sends.
        /// </summary>
        protected virtual bool ReadPrintCfgRow(DataRow row, IList<object> list)
        {	
            row.CopyToRow(0, list, 0, 3);
            return true;
        }

        /// <summary>
        /// Three columns plus one trailing zero make a four-item record.
        /// </summary>
        protected virtual IList<object> WritePrintCfgRow(DataRow row, IList<object> list)
        {
           row.CopyToList(0, list, 3);
           list.Add(0);
           return list;
        }
        
        /// <summary>
        /// Sends columns 0 and 2 and leaves out column 1.
        /// </summary>
        protected virtual IList<object> WritePluStoreRow(DataRow row, IList<object> list)
        {
        	row.CopyToList(0, list, 1);
        	row.CopyToList(2, list, 1);
            return list;
        }
                
        /// <summary>
        /// The first nine values load straight into columns 0-8. The tenth goes to column 9 only
        /// when column 0 holds 5 and both the record and the table reach that far.
        /// </summary>
        protected virtual bool ReadPortCfgRow(DataRow row, IList<object> list)
        {
            row.CopyToRow(0, list, 0, 9);
            if (list.Count > 9 && row.Table.Columns.Count > 9)
            {
                int typ = Convert.ToInt32(list[0]);
                if (typ == 5)
                    row.CopyToRow(9, list, 9, 1);
            }
            return true;
        }

        protected virtual IList<object> WritePortCfgRow(DataRow row, IList<object> list)
        {
            // Column 2 is not sent. Column 9 follows only when the port type in column 0 is 5.
            row.CopyToList(0, list, 2);
            // Columns 3-8 follow columns 0-1 directly, so record items 2-7 carry columns 3-8.
            row.CopyToList(3, list, 6);

            if (row.Table.Columns.Count > 9)
            {
                int typ = Convert.ToInt32(row[0]);
                if (typ == 5)
                    row.CopyToList(9, list, 1);
            }
            return list;
        }

        /// <summary>
        /// Records of four or fewer items are dropped. Longer ones are copied whole, starting at
        /// column 0.
        /// </summary>
        protected virtual bool ReadBufParRow(DataRow row, IList<object> list)
        {
            if (list.Count > 4)
            {
                row.CopyToRow(0, list, 0, list.Count);
                return true;
            }
            else
                return false;
        }
         
        /// <summary>
        /// Item 0 goes to column 0, and item 1 is never read. From item 2 on, items come in groups
        /// of six and the third of each group is skipped. Items 2, 3, 5, 6, 7, 8, 9 and 11
        /// therefore fill columns 1 to 8.
        /// </summary>
        protected virtual bool ReadAdvRow(DataRow row, IList<object> list)
		{
            row.CopyToRow(0, list, 0, 1);
			int offset = 1;
			for (int i = 2; i < list.Count; i++)
			{
				if((i - 2) % 6 == 2)
					continue;
				
                row.CopyToRow(offset++, list, i, 1);
			}
			return true;
		}
		
        /// <summary>
        /// Writes column 0, then every later column in order, adding false after columns 2, 7, 12
        /// and so on, where (i - 1) % 5 == 1. Each run of five columns thus gains one placeholder.
        /// </summary>
        protected virtual IList<object> WriteAdvRow(DataRow row, IList<object> list)
        {
            row.CopyToList(0, list, 1);
            for (int i = 1; i < row.Table.Columns.Count; i++)
            {
                list.Add(row[i]);
                if ((i - 1) % 5 == 1)
                    list.Add(false);
            }
            return list;
        }

		/// <summary>
		/// Column 0 is copied. Record item 1 is a string turned, character by character, into the
		/// letters the table shows: 0 to P, 1 to C, 2 to I, 3 to Z, 4 to K, 5 to k, 8 to E and 9 to
		/// _. Any other character is kept. A record with fewer than two items throws at list[1].
		/// </summary>
		protected virtual bool ReadEANFormRow(DataRow row, IList<object> list)
		{
            row.CopyToRow(0, list, 0, 1);
			char[] array = list[1].ToString().ToCharArray();
			for (int i = 0; i < array.Length; i++)
			{
				char c = array[i];
				switch (array[i])
				{
					case '0':
						c = 'P';
						break;
					case '1':
						c = 'C';
						break;
					case '2':
						c = 'I';
						break;
					case '3':
						c = 'Z';
						break;
					case '4':
						c = 'K';
						break;
					case '5':
						c = 'k';
						break;
					case '8':
						c = 'E';
						break;
					case '9':
						c = '_';
						break;
				}
				array[i] = c;
			}
			row[1] = new string(array);
			return true;
		}

        /// <summary>
        /// Applies the reverse letter map to column 1 and appends the result after column 0.
        /// Characters outside the map, including 6 and 7, pass through unchanged.
        /// </summary>
        protected virtual IList<object> WriteEANFormRow(DataRow row, IList<object> list)
		{
			row.CopyToList(0, list, 1);
			char[] array = row[1].ToString().ToCharArray();
			for (int i = 0; i < array.Length; i++)
			{
				char c = array[i];
				switch (array[i])
				{
					case 'P':
						c = '0';
						break;
					case 'C':
						c = '1';
						break;
					case 'I':
						c = '2';
						break;
					case 'Z':
						c = '3';
						break;
					case 'K':
						c = '4';
						break;
					case 'k':
						c = '5';
						break;
					case 'E':
						c = '8';
						break;
					case '_':
						c = '9';
						break;
				}
				array[i] = c;
			}
			list.Add(new string(array));
			return list;
		}

        /// <summary>
        /// For the key type in item 1, transTab gives the first column for that type's parameters
        /// and lenTab how many items from position 2 go there. Type 4, for example, puts items 2-4
        /// into columns 7-9. For type 7, the report number in item 4 selects a further column and
        /// count from reportTab and typReportTab. Report 1 puts item 5 into column 16. Types must
        /// lie in 0-8 and reports in 0-10, the lengths of these arrays.
        /// </summary>
        protected virtual bool ReadKeysRow(DataRow row, IList<object> list)
        {
            int[] transTab = new int[] { 2, 2, 5, 6, 7, 10, 12, 13, 22 };
            int[] lenTab = new int[] { 0, 3, 1, 1, 3, 2, 1, 3, 1 };
            int[] reportTab = new int[] { 0, 16, 17, 0, 19, 20, 0, 21, 0, 0, 0 };
            int[] typReportTab = new int[] { 0, 1, 2, 0, 1, 1, 0, 1, 0, 0, 0 };

            row.CopyToRow(0, list, 0, 2);
            int type = Convert.ToInt32(list[1]);
            row.CopyToRow(transTab[type], list, 2, lenTab[type]);

            if (type == 7)
            {
                int report = Convert.ToInt32(list[4]);
                row.CopyToRow(reportTab[report], list, 5, typReportTab[report]);
            }
            return true;
        }

        /// <summary>
        /// The record starts with the key type times 100 (type 7 gives 700), then column 0. Types
        /// 1-6 and 8 append named columns. Type 0 returns null so SendTable skips the row. Type 7
        /// is finished by WriteKeysReportRow, which replaces item 0. A type outside 0-8 is sent
        /// with only those two items. The cast needs column 1 to hold a boxed int.
        /// </summary>
        protected virtual IList<object> WriteKeysRow(DataRow row, IList<object> list)
        {
            int type = (int)row[1];
            list.Add(type * 100);
            list.Add(row[0]);
            switch (type)
            {
                case 0:
                    return null;

                case 1:
                    row.CopyToList(KEYSTABLE, list, "ssNrPLU", "ssIlosc", "ssNrFP");
                    break;

                case 2:
                    row.CopyToList(KEYSTABLE, list, "rNumer");
                    break;

                case 3:
                    row.CopyToList(KEYSTABLE, list, "fpNrFP");
                    break;

                case 4:
                    row.CopyToList(KEYSTABLE, list, "oNrOpak", "oIlosc", "oTyp");
                    break;

                case 5:
                    row.CopyToList(KEYSTABLE, list, "fTyp", "fParametr");
                    break;

                case 6:
                    row.CopyToList(KEYSTABLE, list, "zrNumer");
                    break;

                case 7:
                    return WriteKeysReportRow(row, list);

                case 8:
                    row.CopyToList(KEYSTABLE, list, "pwNrFP");
                    break;
            }
            return list;
        }

        /// <summary>
        /// Maps a report number to its type by range: below 50 gives TYPRAP_STAT, 50 to 99 gives
        /// TYPRAP_ZER, and 100 or above gives TYPRAP_BAZ. For example, 52 yields TYPRAP_ZER.
        /// </summary>
        protected virtual int GetTYPRAP(int rapID)
        {
            if (rapID < 50)
                return TYPRAP_STAT;
            else if (rapID < 100)
                return TYPRAP_ZER;
            else
                return TYPRAP_BAZ;
        }

        /// <summary>
        /// Chooses the record layout from rapID. Ids that share a case, such as 3, 55 and 108,
        /// build the same record and differ only in the type GetTYPRAP returns. nrRapDz is the
        /// column index of rapDziedzina, which the Simple writers read to choose between
        /// rapDzJedenRek and 0. An unlisted rapID returns null, so the key row is not sent.
        /// </summary>
        protected virtual IList<object> WriteKeysReportRow(DataRow row, IList<object> list)
        {
            // This is the 700 that WriteKeysRow placed in item 0. WritePLUReportRow adds the kind
            // from column 16 to it, and WriteCashierReportRow keeps it when the kind matches none
            // of its cases.
            int report = (int)list[0];
            int rapID = (int)row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapID")];
            int rapZakres = (int)row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapZakres")];
            int nrRapDz = row.Table.Columns.IndexOf(Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDziedzina"));
            switch (rapID)
            {
                case  1:
                case 50:
                case 100:
                    return WritePLUReportRow(report, IDRAP_PELNY, GetTYPRAP(rapID), rapZakres, row, list);
                case 101:
                    return WritePLUReportRow(report, IDRAP_SKROCONY, GetTYPRAP(rapID), rapZakres, row, list);
                case 200:
                    return WritePLUReportRow(report, IDRAP_STANYMAG, GetTYPRAP(rapID), rapZakres, row, list);
                case 202:
                    return WritePLUReportRow(report, IDRAP_BRAKIMAG, GetTYPRAP(rapID), rapZakres, row, list);
                case 210:
                    // Report 210 sends type 0, range 0 and one extra 0 under code 721.
                    return WriteValuesReportRow(721, row, list, 0, 0, 0);
                    
                case 2:
                case 51:
                case 102:
                    return WritePLUReportRow(report, IDRAP_ZESTAWY, GetTYPRAP(rapID), rapZakres, row, list);
                case 3:
                case 55:
                case 108:
                    return WriteCashierReportRow(report, GetTYPRAP(rapID), rapZakres, row, list);                    
                case 4:
                case 52:
                case 103:
                    return WriteSimpleDbReportRow(nrRapDz, 706, GetTYPRAP(rapID), rapZakres, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);
                case 5:
                case 53:
                case 104:
                    // The value sent for this report is rapDzRabat plus 65280, not the raw column.
                    return WriteSimpleDbReportRow(nrRapDz, 708, GetTYPRAP(rapID), rapZakres, (int)row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzRabat")] + 65280, row, list);
                case 6:
                case 54:
                case 105:
                    return WriteSimpleDbReportRow(nrRapDz, 709, GetTYPRAP(rapID), rapZakres, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);
                case 10:
                case 60:
                case 107:
                    return WriteSimpleDbReportRow(nrRapDz, 714, GetTYPRAP(rapID), rapZakres, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);
                case 11:
                case 61:
                    // Reports 11 and 12 share code 715 and differ only in the id item, 0 or 1.
                    return WriteSimpleIdDbReportRow(nrRapDz, 715, 0, GetTYPRAP(rapID), rapZakres, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);
                case 12:
                case 62:
                    return WriteSimpleIdDbReportRow(nrRapDz, 715, 1, GetTYPRAP(rapID), rapZakres, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);                    
                case 20:
                case 70:
                    return WriteValuesReportRow(734, row, list, GetTYPRAP(rapID), rapZakres);
                case 106:
                    return WriteSimpleIdDbReportRow(nrRapDz, 713, 0, TYPRAP_BAZ, rapZakres, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);
                case 109:
                    return WriteSimpleDbReportRow(nrRapDz, 710, TYPRAP_BAZ, 0, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);
                case 110:
                    return WriteSimpleDbReportRow(nrRapDz, 711, TYPRAP_BAZ, 0, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);
                case 111:
                    return WriteSimpleDbReportRow(nrRapDz, 712, TYPRAP_BAZ, 0, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);
                case 112:
                    return WriteSimpleDbReportRow(nrRapDz, 716, TYPRAP_BAZ, 0, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);
                case 114:
                    return WriteSimpleDbReportRow(nrRapDz, 717, TYPRAP_BAZ, 0, row[Modules.Core.DataSetHelper.GetColumnName(KEYSTABLE, "rapDzJedenRek")], row, list);

                case 7:
                case 113:
                case 116:
                case 118:
                case 201:
                case 203:
                case 250:
                case 300:
                case 301:
                case 302:
                case 310:
                case 350:
                case 400:
                case 1000:
                case 1100:
                case 1200:
                    // These reports take no parameters. The record is just the code 7000 + rapID
                    // followed by column 0, so report 113 is sent as 7113.
                    return GetOrderNoParams(rapID, list);

                default:
                    return null;
            }
        }
                
        /// <summary>
        /// Overwrites only item 0 and leaves column 0 in item 1, where WriteKeysRow put it.
        /// </summary>
        protected virtual IList<object> GetOrderNoParams(int rapID, IList<object> list)
        {
        	list[0] = 7000 + rapID;
            return list;
        }
        
        /// <summary>
        /// Appends type and range, then any extra values, and finally sets item 0 to the given
        /// code. For code 734 the record reads: code, column 0, type, range.
        /// </summary>
        protected virtual IList<object> WriteValuesReportRow(int typTrans, DataRow row, IList<object> list, int typ, int zakres, params object[] values)
        {
            list.Add(typ);
            list.Add(zakres);
            foreach(var value in values)
            {
            	list.Add(value);
            }
            list[0] = typTrans;
            return list;
        }
        
        /// <summary>
        /// The record becomes: code, column 0, type, range, then jedenRekord, or 0 when the column
        /// at dziedzinaPos holds 0. That column must hold a boxed int for the cast to succeed.
        /// </summary>
        protected virtual IList<object> WriteSimpleDbReportRow(int dziedzinaPos, int typTrans, int typ, int zakres, object jedenRekord, DataRow row, IList<object> list)
        {
            int areDziedziny = (int)row[dziedzinaPos];
            list.Add(typ);
            list.Add(zakres);
            list.Add(areDziedziny == 0 ? 0 : jedenRekord);
            list[0] = typTrans;
            return list;
        }

        /// <summary>
        /// Builds the same record as WriteSimpleDbReportRow, with an extra id item inserted before
        /// the type.
        /// </summary>
        protected virtual IList<object> WriteSimpleIdDbReportRow(int dziedzinaPos, int typTrans, int id, int typ, int zakres, object jedenRekord, DataRow row, IList<object> list)
        {
            int areDziedziny = (int)row[dziedzinaPos];
            list.Add(id);
            list.Add(typ);
            list.Add(zakres);
            list.Add(areDziedziny == 0 ? 0 : jedenRekord);
            list[0] = typTrans;
            return list;
        }

        /// <summary>
        /// Reads the kind from column 16. Kinds 0 and 1 send code 707 with the range and then
        /// either 0 or rapDzJedenRek. Kind 10 sends code 718 with only the type. Any other kind
        /// keeps the incoming code and carries just the type.
        /// </summary>
        protected virtual IList<object> WriteCashierReportRow(int typTrans, int typ, int zakres, DataRow row, IList<object> list)
        {
            int cashierType = (int)row[16];
            list.Add(typ);
            switch (cashierType)
            {
                case 0:
                    list.Add(zakres);
                    list.Add(0);
                    typTrans = 707;
                    break;
                case 1:
                    list.Add(zakres);
                    row.CopyToList(KEYSTABLE, list, "rapDzJedenRek");
                    typTrans = 707;
                    break;

                case 10:
                    typTrans = 718;
                    break;
            }
            list[0] = typTrans;
            return list;
        }

        /// <summary>
        /// Appends id, type and range, then parameters for the kind in column 16: a single 0 for
        /// kind 0, one value for kinds 1, 4 and 5, and a start and end pair for kind 2. Other kinds
        /// add nothing. The code is the base code plus the kind, so 700 with kind 2 gives 702.
        /// </summary>
        protected virtual IList<object> WritePLUReportRow(int typTrans, int id, int typ, int zakres, DataRow row, IList<object> list)
        {
            int pluType = (int)row[16];
            list.Add(id);
            list.Add(typ);
            list.Add(zakres);
            switch (pluType)
            {
                case 0:
                    list.Add(0);
                    break;
                case 1:
                    row.CopyToList(KEYSTABLE, list, "rapDzJedenRek");
                    break;
                case 2:
                    row.CopyToList(KEYSTABLE, list, "rapDzPocz", "rapDzKonc");
                    break;
                case 4:
                    row.CopyToList(KEYSTABLE, list, "rapDzGrupa");
                    break;
                case 5:
                    row.CopyToList(KEYSTABLE, list, "rapDzStawka");
                    break;
            }
            list[0] = typTrans + pluType;
            return list;
        }
        
        /// <summary>
        /// Items 0-1 go to columns 0-1, items 2-3 to columns 3-4, and item 4, the kind, to column
        /// 2. The kind then decides where the rest lands. Kind 0 puts two items into columns 5-6.
        /// Kind 1 puts everything left into columns 7 onward. Kind 2 puts two items into columns
        /// 21-22. Other kinds load nothing more.
        /// </summary>
        protected virtual bool ReadDiscountsRow(DataRow row, IList<object> list)
        {
            row.CopyToRow(0, list, 0, 2);
            row.CopyToRow(3, list, 2, 2);
            row.CopyToRow(2, list, 4, 1);
            switch (Convert.ToInt32(list[4]))
            {
                case 0:
                    row.CopyToRow(5, list, 5, 2);
                    break;
                case 1:
                    row.CopyToRow(7, list, 5, list.Count - 5);
                    break;
                case 2:
                    row.CopyToRow(21, list, 5, 2);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Writes neoType, id_unique and name by column name, then values that depend on the kind
        /// in column 2. For kinds 0 and 1, the flags column (5 or 7) becomes two booleans for bit
        /// 16 and bit 1; a value of 17 gives true, true. These are followed by column 6 for kind 0,
        /// or by the thirteen columns 8-20 for kind 1. zNarzutami and zRabatami end every record.
        /// </summary>
        protected virtual IList<object> WriteDiscountsRow(DataRow row, IList<object> list)
        {
            row.CopyToList(row.Table.TableName, list, "neoType", "id_unique", "name");
            int type = (int)row[2];
            int typParam = 0;
            switch (type)
            {
                case 0:
                    typParam = (int)row[5];
                    list.Add((typParam & 16) == 16);
                    list.Add((typParam & 1) == 1);
                    list.Add(row[6]);
                    break;
                case 1:
                    typParam = (int)row[7];
                    list.Add((typParam & 16) == 16);
                    list.Add((typParam & 1) == 1);
                    row.CopyToList(8, list, 13);
                    break;
                case 2:
                    row.CopyToList(row.Table.TableName, list, "wartoscM", "wartoscN");
                    break;
            }
            row.CopyToList(row.Table.TableName, list, "zNarzutami", "zRabatami");
            return list;
        }

        /// <summary>
        /// Columns 3-5 are booleans packed into one status number, with column 3 as bit 0, column 4
        /// as bit 1 and column 5 as bit 2. For example, true, false, true gives 5. Columns 6-7
        /// follow, making a six-item record.
        /// </summary>
        protected virtual IList<object> WritePayFormsRow(DataRow row, IList<object> list)
        {
            row.CopyToList(0, list, 3);
            int status = 0;
            int single = 1;
            for(int i = 0; i < 3; i++)
            {
                status += (bool)row[3 + i] ? single : 0;
                single *= 2;
            }
            list.Add(status);
            row.CopyToList(6, list, 2);
            return list;
        }

        /// <summary>
        /// Unpacks item 3 back into the boolean columns 3-5 using the same bit order, then copies
        /// items 4-5 into columns 6-7.
        /// </summary>
        protected virtual bool ReadPayFormsRow(DataRow row, IList<object> list)
        {
            row.CopyToRow(0, list, 0, 3);
            int status = Convert.ToInt32(list[3]);
            int single = 1;
            for(int i = 0; i < 3; i++)
            {
                row[3 + i] = ((status & single) == single);
                single *= 2;
            }
            row.CopyToRow(6, list, 4, 2);
            return true;
        }

        /// <summary>
        /// Packs columns 5-18 (EANCOUNTPOSITION, so fourteen of them) into rabatQuota, with column
        /// 5 as bit 0. Columns 19-23 go into narzutQuota the same way. If only columns 5 and 7 are
        /// true, rabatQuota is 5. Column 24 ends the record. Each of these columns must hold a
        /// bool, because the casts unbox.
        /// </summary>
        protected virtual IList<object> WriteCashiersRow(DataRow row, IList<object> list)
        {
            row.CopyToList(0, list, 5);
            int rabatQuota = 0;
            int single = 1;
            for (int i = 0; i < EANCOUNTPOSITION; i++)
            {
                rabatQuota += (bool)row[5 + i] ? single : 0;
                single *= 2;
            }
            list.Add(rabatQuota);

            int narzutQuota = 0;
            single = 1;
            for (int i = 0; i < 5; i++)
            {
                narzutQuota += (bool)row[19 + i] ? single : 0;
                single *= 2;
            }
            list.Add(narzutQuota);
            row.CopyToList(24, list, 1);
            return list;

        }
        
        /// <summary>
        /// Unpacks item 5 into columns 5-18 and item 6 into columns 19-23 using the same bit order,
        /// then copies item 7 into column 24.
        /// </summary>
        protected virtual bool ReadCashiersRow(DataRow row, IList<object> list)
        {
            row.CopyToRow(0, list, 0, 5);
            int rabatQuota = Convert.ToInt32(list[5]);
            int single = 1;
            for (int i = 0; i < EANCOUNTPOSITION; i++)
            {
                row[5 + i] = ((rabatQuota & single) == single);
                single *= 2;
            }

            int narzutQuota = Convert.ToInt32(list[6]);
            single = 1;
            for (int i = 0; i < 5; i++)
            {
                row[19 + i] = ((narzutQuota & single) == single);
                single *= 2;
            }
            row.CopyToRow(24, list, 7, 1);

            return true;
        }

        /// <summary>
        /// Fills the first row of a copy of the table from every status record in turn.
        /// AddListToRow receives a running column offset and 0 or 2 as its last argument. The
        /// offset grows by the full item count after the first record and by the count minus two
        /// after each later one. Records of 5 and 4 items therefore start at columns 0 and 5.
        /// </summary>
        protected virtual DataTable GetStatus(DataTable tab)
        {
            List<IList<object>> statusList = base.Get(ordersReadAll[STATUSTABLE]);
            DataTable result = tab.Copy();
            DataRow row = result.Rows[0];

            int i = 0;
            for (int j = 0; j < statusList.Count; j++)
            {
                row.AddListToRow(statusList[j], i, j == 0 ? 0 : 2);
                i += j == 0 ? statusList[j].Count : statusList[j].Count - 2;
            }
            return result;
        }

        /// <summary>
        /// Sends a one-item record holding column 1 of the first row.
        /// </summary>
        protected virtual CommResult SendAuth(DataTable table)
        {
            IList<object> row = new List<object>();
            row.Add(table.Rows[0][1]);
            return Send(ordersSend[AUTHTABLE], new List<IList<object>>() { row });
        }

        /// <summary>
        /// The result is a copy of DATETIMETABLE taken from the dataSet field. Cell 0 of its first
        /// row is set from item 8 of the first record read.
        /// </summary>
        protected virtual DataTable GetDateTime(DataTable intab)
        {
            List<IList<object>> list = base.Get(ordersReadAll[DATETIMETABLE]);
            DataTable result = dataSet.Tables[DATETIMETABLE].Copy();
            result.Rows[0][0] = list.First()[8];
            return result;
        }

        /// <summary>
        /// Packs all lines into one record as pairs of a style number and a text. Bold adds 1 and
        /// underline adds 4, so a line with both gets 5. GetValue is given false and String.Empty
        /// as fallbacks.
        /// </summary>
        protected virtual CommResult SendHeader(DataTable table)
		{
			IList<object> row = new List<object>();
			foreach (DataRow item in table.Rows)
			{
				bool bold = (bool)DataSetHelper.GetValue(table.TableName.GetColumnName("bold"), item, false);
				bool underline = (bool)DataSetHelper.GetValue(table.TableName.GetColumnName("underline"), item, false);
				string content = (string)DataSetHelper.GetValue(table.TableName.GetColumnName("content"), item, String.Empty);
                row.Add((bold ? 1 : 0) + (underline ? 4 : 0));
				row.Add(content);
			}
			return Send(ordersSend[table.TableName], new List<IList<object>>() { row });
		}
		
		/// <summary>
		/// Reads the pairs of the first record back. Row i takes its style from item 2i and its
		/// text from item 2i+1, testing bit 1 for bold and bit 4 for underline. Rows beyond the
		/// record's pairs get empty text and no styling, so the table keeps the row count of the
		/// dataSet copy.
		/// </summary>
		protected virtual DataTable GetHeader(DataTable intab)
		{
			List<IList<object>> list = base.Get(ordersReadAll[intab.TableName]);
			DataTable result = dataSet.Tables[intab.TableName].Copy();
			IList<object> items = list.First();
			for (int i = 0; i < result.Rows.Count; i++)
			{
				bool bold = false;
				bool underline = false;
				string content = String.Empty;
				if ((2 * i + 1) < items.Count)
				{
                    int val = Convert.ToInt32(items[2 * i]);
					underline = (val & 4) == 4;
					bold = (val & 1) == 1;
					content = (string)items[2 * i + 1];
				}
                result.Rows[i][intab.TableName.GetColumnName("content")] = content;
                result.Rows[i][intab.TableName.GetColumnName("bold")] = bold;
                result.Rows[i][intab.TableName.GetColumnName("underline")] = underline;
			}
			return result;
		}
		
		/// <summary>
		/// Values are stored in hundredths, so 2300 becomes 23, and the two sentinels become 100
		/// and 101 instead. Item i fills column i of the first row.
		/// </summary>
		protected virtual DataTable GetPTU(DataTable intab)
        {
            List<IList<object>> list = base.Get(ordersReadAll[PTUTABLE]);
            DataTable result = dataSet.Tables[PTUTABLE].Copy();
            IList<object> items = list.First();
            DataRow row = result.Rows[0];
            for (int i = 0; i < items.Count; i++)
            {
                double val = Convert.ToDouble(items[i]);
                double val1 = val / 100;
                if (val == PTUNEOZWVALUE)
                {
                    val1 = 100;
                }
                else if (val == PTUNEONAVALUE)
                {
                    val1 = 101;
                }
                row[i] = val1;
            }
            return result;
        }

        /// <summary>
        /// Stamps the send with the local current time.
        /// </summary>
        protected virtual CommResult SendPTU(DataTable dataTable)
        {
            return SendPTU(dataTable, DateTime.Now);
        }

        /// <summary>
        /// The record starts with the date, followed by each column of the first row times 100; 8.5
        /// is sent as 850. Only values exactly equal to 100 or 101 are replaced by the sentinels.
        /// </summary>
        public virtual CommResult SendPTU(DataTable dataTable, DateTime date)
        {
            IList<object> items = new List<object>();
            items.Add(date);
            foreach (object item in dataTable.Rows[0].ItemArray)
            {
                double val = Convert.ToDouble(item);
                double val1 = val * 100;
                if (val == 100)
                {
                    val1 = PTUNEOZWVALUE;
                }
                else if (val == 101)
                {
                    val1 = PTUNEONAVALUE;
                }
                items.Add(val1);
            }
            return Send(ordersSend[PTUTABLE], new List<IList<object>>() { items });
        }

        /// <summary>
        /// Splits rows by the typ column. Type 0 rows yield a PLU record and possibly a barcode
        /// record, type 1 rows yield a set record, and other types yield nothing. plusIndex,
        /// eanIndex and setsIndex hold the 1-based row behind each record, so a failed send's
        /// Exchanges value n can be replaced by the row of its n-th record. If rows 1 and 3 are
        /// PLUs and the PLU send reports 2, the result reports row 3.
        /// </summary>
        protected virtual CommResult SendAllPLU(DataSet dataSet, DataTable pluTable)
        {
            List<IList<object>> plusList = new List<IList<object>>();
            List<IList<object>> setsList = new List<IList<object>>();
            List<IList<object>> eanList = new List<IList<object>>();
            List<int> plusIndex = new List<int>();
            List<int> eanIndex = new List<int>();
            List<int> setsIndex = new List<int>();

            string typeColumn = PLUTABLE.GetColumnName(TYPECOLUMN);

            int i = 1;
            foreach (DataRow plu in pluTable.Rows)
            {
                switch ((int)plu[typeColumn])
                {
                    case 0:
                        plusList.Add(GetPLUList(plu));
                        AddKodyDodatkowe(dataSet.Tables[EANTABLE], plu, eanList);
                        plusIndex.Add(i);
                        // Only a PLU with extra barcodes adds a record to eanList.
                        while (eanIndex.Count < eanList.Count)
                            eanIndex.Add(i);
                        break;

                    case 1:
                        setsList.Add(GetZestawList(dataSet.Tables[ZESTAWTABLE], plu));
                        setsIndex.Add(i);
                        break;
                }
                i++;
            }

            CommResult result;
            // Order matters: barcodes go only after the PLU send succeeds or was skipped, and sets
            // only after both.
            if (plusList.Count > 0 && !(result = Send(ordersSend[PLUTABLE], plusList)).IsSuccess)
            {
                // An Exchanges value of 0 is left as it is, since there is no record to map it to.
                if (result.Exchanges > 0)
                    result.Exchanges = plusIndex[result.Exchanges - 1];
                return result;
            }
            if (eanList.Count > 0 && !(result = Send(ordersSend[EANTABLE], eanList)).IsSuccess)
            {
                // Barcode records are mapped through eanIndex, the rows of the PLUs that carry
                // them.
                if (result.Exchanges > 0)
                    result.Exchanges = eanIndex[result.Exchanges - 1];
                return result;
            }
            if (setsList.Count > 0 && !(result = Send(ordersSend[ZESTAWTABLE], setsList)).IsSuccess)
            {
                if (result.Exchanges > 0)
                    result.Exchanges = setsIndex[result.Exchanges - 1];
                return result;
            }
            
            // Reached only when every non-empty list was sent. With no type 0 or 1 rows, it
            // succeeds without any exchange.
            return CommResult.GetSuccess();
        }

        /// <summary>
        /// Finds barcode rows whose first column equals the PLU's first column, compared as text,
        /// with single quotes doubled for the Select filter. If any match, one record is added:
        /// id_unique, the main KodKreskowy, then the KodKreskowy of each match. A PLU without
        /// matches adds nothing.
        /// </summary>
        protected virtual void AddKodyDodatkowe(DataTable zawDodatkowe, DataRow row, List<IList<object>> kodyDodatkowe)
        {
            DataRow[] eanRows = zawDodatkowe.Select(zawDodatkowe.Columns[0].ColumnName + " = '" + row[0].ToString().Replace("'", "''") + "'");
            if (eanRows.Length == 0)
                return;

            IList<object> list = new List<object>();
            row.CopyToList(row.Table.TableName, list, "id_unique", "KodKreskowy");
            foreach (DataRow eanRow in eanRows)
            {
                eanRow.CopyToList(zawDodatkowe.TableName, list, "KodKreskowy");
            }
            kodyDodatkowe.Add(list);
        }

        /// <summary>
        /// Builds the set header from seven named columns plus false, then appends numer, ilosc and
        /// cena for each ZESTAWTABLE row whose first column matches. A set with n contents gives 8
        /// + 3n items.
        /// </summary>
        protected virtual IList<object> GetZestawList(DataTable zawZest, DataRow row)
        {
            IList<object> list = new List<object>();
            row.CopyToList(row.Table.TableName, list, "id_unique", "name", "KodKreskowy", "minMagazyn", "rabat", "groupNR", "rabat_flaga");
            list.Add(false);
            foreach (var sRow in zawZest.Select(zawZest.Columns[0].ColumnName + " = '" + row[0].ToString().Replace("'", "''") + "'"))
            {
                sRow.CopyToList(zawZest.TableName, list, "numer", "ilosc", "cena");
            }
            

            return list;
        }

        /// <summary>
        /// Thirteen named columns plus a trailing false, so each PLU record has 14 items.
        /// </summary>
        protected virtual IList<object> GetPLUList(DataRow row)
        {
            IList<object> list = new List<object>();
            row.CopyToList(row.Table.TableName, list, "id_unique", "name", "KodKreskowy", "price", "minMagazyn", 
                "packNr", "jmNr", "rabat", "groupNR", "ptu", "plu_formatIlosci", "constPrice", "rabat_flaga");
            list.Add(false);
            return list;
        }

        #endregion Send operations

        #region Selected operation
        /// <summary>
        /// Sends only the selected rows, but still takes barcode and set contents from the full
        /// dataSet.
        /// </summary>
        public override CommResult SendSelected(DataSet dataSet, DataTable selected, string where)
        {
        	if (where == PLUTABLE)
        	{
				return SendAllPLU(dataSet, selected);
        	}
        	else
                return base.SendSelected(dataSet, selected, where);
        }
        #endregion

        #region Range operations
        public override DataSet GetRange(DataSet dataSet, int start, int end, string what)
        {
            if (what == PLUTABLE)
            {
                return GetRangePLU(dataSet, start, end);
            }
            else
                return base.GetRange(dataSet, start, end, what);
        }
        
        /// <summary>
        /// Reads records from start to end through the range order, then converts them like a full
        /// read, including the follow-up read of set contents.
        /// </summary>
        protected virtual DataSet GetRangePLU(DataSet dataSet, int start, int end)
        {
            List<IList<object>> list = base.GetRange(ordersReadRange[PLUTABLE], start, end);
            return GetAllPLU(dataSet, list);
        }
        #endregion
        #endregion public methods
        
        #region protected methods

        protected virtual DataSet GetAllPLU(DataSet dataSet)
        {
            List<IList<object>> plusList = base.Get(ordersReadAll[PLUTABLE]);
            return GetAllPLU(dataSet, plusList);
        }

        /// <summary>
        /// Records with 1 at TYPEPOSITION are sent back to the device to read their contents, so a
        /// second exchange happens only when at least one set is present. 1.Equals matches only a
        /// boxed int 1. Each of the three tables is filled from a copy of the matching template
        /// table.
        /// </summary>
        protected virtual DataSet GetAllPLU(DataSet dataSet, List<IList<object>> list)
        {
            List<IList<object>> setRecords = list.FindAll(elem => {return 1.Equals(elem[TYPEPOSITION]);});
            List<IList<object>> setsList;
            if (setRecords.Count > 0)
            {
                setsList = base.Get(ordersReadAll[ZESTAWTABLE], setRecords);
            }
            else
            {
                setsList = new List<IList<object>>();
            }

            DataSet result = new DataSet();
            DataTable pluTable = ReadPLUS(dataSet.Tables[PLUTABLE], list);
            DataTable eanTable = ReadKodyDodatkowe(dataSet.Tables[EANTABLE], list);
            DataTable setTable = ReadZawartoscZestawow(dataSet.Tables[ZESTAWTABLE], setsList);
            // Tables made by Copy belong to no DataSet, which is why they can be added to the new
            // one.
            result.Tables.Add(pluTable);
            result.Tables.Add(eanTable);
            result.Tables.Add(setTable);

            return result;
        }

        /// <summary>
        /// Each record is item 0 followed by triples. (Count - 1) / 3 triples each become a row
        /// holding item 0 and that triple, so a 7-item record gives two rows. Integer division
        /// drops a trailing partial triple.
        /// </summary>
        protected virtual DataTable ReadZawartoscZestawow(DataTable dataTable, List<IList<object>> zawartoscZestawow)
        {
            DataTable setTable = dataTable.Copy();
            setTable.Rows.Clear();

            foreach (IList<object> items in zawartoscZestawow)
            {
                int count = (items.Count - 1) / 3;
                for (int i = 0; i < count; i++)
                {
                    DataRow row = setTable.NewRow();
                    row.CopyToRow(0, items, 0, 1);
                    row.CopyToRow(1, items, 1 + 3 * i, 3);
                    setTable.Rows.Add(row);
                }
            }
            return setTable;
        }

        /// <summary>
        /// For each type 0 record, item 14 gives how many extra barcodes follow from item 15. Each
        /// becomes a row of item 0 plus that barcode, so a count of 2 reads items 15 and 16. Set
        /// records contribute no rows.
        /// </summary>
        protected virtual DataTable ReadKodyDodatkowe(DataTable dataTable, List<IList<object>> list)
        {
            DataTable eanTable = dataTable.Copy();
            eanTable.Rows.Clear();

            foreach (IList<object> items in list)
            {
                if ((int)items[TYPEPOSITION] == 0)
                {
                    int count = (int)items[EANCOUNTPOSITION];
                    for (int i = 0; i < count; i++)
                    {
                        DataRow row = eanTable.NewRow();
                        row.CopyToRow(0, items, 0, 1);
                        row.CopyToRow(1, items, 15 + i, 1);
                        eanTable.Rows.Add(row);
                    }
                }
            }
            return eanTable;
        }
        
        /// <summary>
        /// Type 0 records fill columns 0-13 from items 0-13, leaving the barcode count and barcodes
        /// to ReadKodyDodatkowe. Type 1 records fill columns 0-4, then items 5-7 go into columns
        /// 11-13. The method always returns true, so a record of any other type still yields an
        /// empty row.
        /// </summary>
        protected virtual bool ReadPLURow(DataRow row, IList<object> items)
        {
            switch ((int)items[TYPEPOSITION])
            {
                case 0:
                    {
                        row.CopyToRow(0, items, 0, EANCOUNTPOSITION);
                        break;
                    }
                case 1:
                    {
                        row.CopyToRow(0, items, 0, 5);
                        row.CopyToRow(11, items, 5, 3);
                        break;
                    }
            }
            return true;
        }
        
        /// <summary>
        /// Clears the copied template rows so the table holds only the device's records.
        /// </summary>
        protected virtual DataTable ReadPLUS(DataTable dataTable, List<IList<object>> list)
        {
            DataTable pluTable = dataTable.Copy();
            pluTable.Rows.Clear();
            
            foreach(IList<object> items in list)
            {
                DataRow row = pluTable.NewRow();
                if(ReadPLURow(row, items))
                    pluTable.Rows.Add(row);
            }
            return pluTable;
        }

        /// <summary>
        /// After a successful base import of a PLU or pack row, a KodKreskowy of thirteen zeros is
        /// replaced with an empty string.
        /// </summary>
        public override bool ImportRow(DataRow row, string tableName)
		{
			bool ret = base.ImportRow(row, tableName);
			if (ret)
			{
				if (tableName == PLUTABLE || tableName == PACKTABLE)
				{
					string column = tableName.GetColumnName("KodKreskowy");
					if (row[column].ToString() == "0000000000000")
                        row[column] = String.Empty;
				}
			}
			return ret;
		}

        /// <summary>
        /// The PLU count also includes the barcode and set tables, because PLU reads and sends fill
        /// all three.
        /// </summary>
        public override int GetWarningsCount(string tableName)
        {
            if (tableName == PLUTABLE)
                return base.GetWarningsCount(PLUTABLE) + base.GetWarningsCount(EANTABLE) + base.GetWarningsCount(ZESTAWTABLE);
            return base.GetWarningsCount(tableName);
        }

        /// <summary>
        /// Combines the same three tables as GetWarningsCount.
        /// </summary>
        public override int GetInfosCount(string tableName)
        {
            if (tableName == PLUTABLE)
                return base.GetInfosCount(PLUTABLE) + base.GetInfosCount(EANTABLE) + base.GetInfosCount(ZESTAWTABLE);
            return base.GetInfosCount(tableName);
        }

        /// <summary>
        /// Builds a display row from the column definitions. For type 1 rows, ptu and price show
        /// dashes; other rows convert them through ConvertPTU and ConvertPrice. All other columns
        /// are copied unchanged, and the array follows the definitions' order.
        /// </summary>
        protected override void AddPLURow(DataTable pluTable, DataRow row, ColumnDefinition[] columnDefinitions)
        {
            int type = (int)row[PLUTABLE.GetColumnName(TYPECOLUMN)];
            object[] conversion = columnDefinitions.Select<ColumnDefinition, object>(column =>
                {
                    switch (column.Name)
                    {
                        case "ptu":
                            if (type == 1)
                                return "--";
                            return ConvertPTU(row[column.ColumnName]);
                        case "price":
                            if (type == 1)
                                return "--------";
                            else
                                return ConvertPrice(row[column.ColumnName]);
                    }
                    return row[column.ColumnName];
                }).ToArray();            
            pluTable.Rows.Add(conversion);
        }
        #endregion protected methods
    }
}
