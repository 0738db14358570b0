/*
 * Extends the NeoXLEJ201 handling for REVO devices. It routes table names to special readers and
 * writers in GetAll and SendAll, and computes per-PLU sales statistics. It also converts PLU, set,
 * multipack, cashier and key records between DataTable rows and the device's field lists. On
 * write, SendAllPLU sorts rows by type into separate batches and sends them in a fixed order,
 * stopping at the first failure. On read, GetAllPLU fetches set contents and then builds the PLU,
 * extra-barcode and set tables. Cashier permissions are packed into two bitmasks on write and
 * unpacked on read.
 */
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
    /// Klasa obsługująca urządzenia POS wykorzystujące protokół XL-EJ201 w wersji Ujednoliconej
    /// </summary>
    public class Revo101 : NeoXLEJ201
    {
        #region Operations and members
        /// <summary>
        /// Order name for multipack (type 3) batches in SendAllPLU. Unlike the other batches, it is
        /// used directly rather than looked up in ordersSend.
        /// </summary>
        protected const string WIELOPAKSENDORDER = "MultipackSend";
        #endregion

        #region Public methods
        public override DeviceVersion[] GetSupportedDevices()
        {
            // Keeps only supported devices whose name contains the exact, case-sensitive text
            // REVO. The result is an empty array when none match.
            return POSLink.SupportedDevices.Where(a => a.Name.Contains("REVO")).ToArray();
        }
        #endregion

        protected override List<string> DontInheritTables
        {
            get
            {
                // Extends the base exclusion list with discntParams, so that table is not
                // inherited from the parent configuration.
                List<string> tables = base.DontInheritTables;
                tables.Add("discntParams");
                return tables;
            }
        }

        /// <summary>
        /// Dispatches by table name. Names not listed here fall through to the base implementation
        /// unchanged.
        /// </summary>
        protected override DataTable GetAll(DataTable table, string what)
        {
            if (what == "discntCardAuthCfg")
                return ReadFromList(table, ordersReadAll[what], ReadDiscntCardAuthRow);
            if (what == "pcconnParams")
                return ReadFromList(table, ordersReadAll[what]);
            if (what == "authTerminalCodes")
            {
                return ReadAuthTerminalCodes(table, what);
            }
            if (what == "bufParCfg")
                return ReadBufParCfg(table, what);
            if (what == "reminders")
                return ReadFromList(table, ordersReadAll[what]);
            if (what == "remoteLogin")
                return ReadRemoteLogin(table, what);
            if (what == "pluStats")
            {
                return ReadPluStats(table, false);
            }
            if (what == "pluStatsZero")
            {
                // The zeroing variant ignores the passed table and uses the pluStats template from
                // the data set, so both names return tables with the same layout.
                return ReadPluStats(dataSet.Tables["pluStats"], true);
            }

            return base.GetAll(table, what);
        }
        /// <summary>
        /// Funkcja odczytująca z Urządzenia na podstawie struktury tabeli
        /// </summary>
        /// <param name="tab">Tabela z prawdziwego XMLa</param>
        /// <param name="what">Co czytamy</param>
        /// <returns>Tabela z danymi z Urządzenia do XMLa</returns>
        protected virtual DataTable ReadBufParCfg(DataTable tab, string what)
        {
            // The first column of the template's first row is the account type key, and an empty
            // string is used when it is null. The template must have at least one row, otherwise
            // Rows[0] throws.
            object accountType = tab.Rows[0].IsNull(0) ? string.Empty : tab.Rows[0][0];
            List<IList<object>> list = Get(ordersReadAll["bufParCfg"],
                new List<IList<object>>() { new List<object>() { accountType } });

            // Copying and then clearing keeps the template schema and drops its placeholder data.
            DataTable retTable = tab.Copy();
            retTable.Rows.Clear();
            // The reply carries no key, so the account type is prepended to put it in column 0 as
            // the template expects. This assumes the device returned at least one record.
            list[0].Insert(0, accountType);
            ListToDataTable(list, retTable);
            return retTable;
        }

        /// <summary>
        /// Funkcja odczytująca z Urządzenia na podstawie struktury tabeli
        /// </summary>
        /// <param name="tab">Tabela z prawdziwego XMLa</param>
        /// <param name="what">Co czytamy</param>
        /// <returns>Tabela z danymi z Urządzenia do XMLa</returns>
        protected virtual DataTable ReadRemoteLogin(DataTable tab, string what)
        {
            // The plain table read: one row per reply record, in the template's layout.
            return base.GetAll(tab, what);
        }
        /// <summary>
        /// Funkcja odczytująca z urządzenia na podstawie struktury tabeli
        /// </summary>
        /// <param name="tab">Tabela z prawdziwego XMLa</param>
        /// <param name="zero">Czy przed odczytem należy wyzerować statystyki zmienia</param>
        /// <returns>Tabela z danymi z urzdzenia do XMLa</returns>
        protected virtual DataTable ReadPluStats(DataTable tab, bool zero)
        {
            try
            {
                // All PLU definitions are read first, both to build one statistics request per PLU
                // and to resolve names and groups later.
                List<IList<object>> list = Get(ordersReadAll[PLUTABLE]);
                List<IList<object>> parameters = new List<IList<object>>();

                var pluDefinitionsMap = new Dictionary<int, IList<object>>();

                foreach (var pluItem in list)
                {
                    parameters.Add(new List<object>() { pluItem[0], zero });
                    // Keyed by PLU number. A later definition with the same number replaces an
                    // earlier one.
                    pluDefinitionsMap[Convert.ToInt32(pluItem[0])] = pluItem;
                }

                DataTable retTable;
                // Each request record is the PLU number plus the zero flag, so one order returns
                // or resets the statistics of every defined PLU.
                List<IList<object>> listResult = Get("PLUSTATREAD", parameters);

                // Clone copies only the schema, so the result holds just the rows built below.
                retTable = tab.Clone();
                double valueSum = 0;
                foreach (IList<object> item in listResult)
                {
                    int plu = Convert.ToInt32(item[0]);
                    double value = Convert.ToDouble(item[1]);
                    double count = Convert.ToDouble(item[2]);
                    // Average value per item, rounded to two places, is 0 when the count is 0. For
                    // example, value 10.00 and count 3 give 3.33.
                    double average = Math.Round(count != 0 ? value / count : 0, 2);
                    // Every PLU in the reply must have a definition, otherwise the dictionary
                    // lookup throws and the catch below logs and rethrows.
                    var pluDefinition = pluDefinitionsMap[plu];
                    var pluName = Convert.ToString(pluDefinition[1]);
                    var pluGroup = Convert.ToString(pluDefinition[2]);
                    valueSum += value;

                    // The share column starts at 0.0 and is filled in once the total value is
                    // known.
                    retTable.Rows.Add(new object[] { plu, pluName, pluGroup, value, count, average, 0.0 });
                }

                if (valueSum != 0)
                {
                    foreach (DataRow row in retTable.Rows)
                    {
                        // The share is the percentage of the total value. For example, values 30
                        // and 10 give 75.00 and 25.00. When the total is 0 every share stays 0.
                        row[6] = Math.Round((double)row[3] * 100.0 / valueSum, 2);
                    }
                }

                return retTable;
            }
            catch (Exception ex)
            {
                POSClient.Log.Error("Error during reading stats", ex);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        private DataTable ReadAuthTerminalCodes(DataTable tab, string tableName)
        {
            List<IList<object>> list = Get(ordersReadAll[tableName]);
            DataTable retTable = tab.Copy();
            // Only the first five fields of the first reply record go into the first row. Other
            // columns keep the template's values.
            DataSetHelper.CopyToRow(retTable.Rows[0], 0, list[0], 0, 5);
            return retTable;
        }

        protected virtual CommResult WriteAuthTerminalCodes(DataTable table, string tableName)
        {
            IList<object> lista = new List<object>();
            // Only column 5 of the first row is sent, as a single one-field record.
            lista.Add(table.Rows[0][5]);
            return Send(ordersSend[tableName], new List<IList<object>>() { lista });
        }

        protected virtual DataTable GetStatus(DataTable tab)
        {
            List<IList<object>> list = Get(ordersReadAll[STATUSTABLE]);
            DataTable retTable = tab.Copy();
            DataRow row = retTable.Rows[0];
            int index = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // The first record is copied whole from column 0. Later records are added with 2
                // as the last argument, and the offset advances by their length minus 2. For
                // example, records of 4 and 5 fields fill columns 0–3 and then 4–6.
                DataSetHelper.AddListToRow(row, list[i], index, i == 0 ? 0 : 2);
                index += i == 0 ? list[i].Count : list[i].Count - 2;
            }
            return retTable;
        }

        private void ReadDiscntCardAuthRow(List<IList<object>> resultList, List<IList<object>> names)
        {
            // Pairs reply records with request records by position. Extra entries in the longer
            // list are left as they are.
            for (int i = 0; i < Math.Min(resultList.Count, names.Count); i++)
            {
                // The request's first field is the key the reply lacks, so it becomes field 0 of
                // the row.
                resultList[i].Insert(0, names[i][0]);
            }
        }

        protected override CommResult SendAll(DataTable table, string where)
        {
            if (where == "discntCardAuthCfg")
                return SendTable(table, WriteDiscntCardAuthRow);
            if (where == "authTerminalCodes")
            {
                return WriteAuthTerminalCodes(table, where);
            }
            if (where == "bufParCfg")
                return WriteBufParCfg(table);
            return base.SendAll(table, where);
        }

        protected virtual CommResult WriteBufParCfg(DataTable table)
        {
            DataRow row = table.Rows[0];
            IList<object> list = new List<object>();
            // The record is built from five fields starting at column 1, followed by column 0.
            // This is the opposite placement from ReadBufParCfg, which prepends the account type.
            DataSetHelper.CopyToList(row, 1, list, 5);
            DataSetHelper.CopyToList(row, 0, list, 1);

            return Send(ordersSend["bufParCfg"], new List<IList<object>>() { list });
        }

        protected virtual IList<object> WriteDiscntCardAuthRow(DataRow row, IList<object> list)
        {
            // Column 2 must hold a boxed int, or the cast throws. It leads the record, and its
            // value decides whether the extra fields are sent.
            int tableInd = (int)row[2];
            list.Add(tableInd);
            DataSetHelper.CopyToList(row, 0, list, 2);
            list.Add((int)row[3]);
            if (tableInd == 2)
                DataSetHelper.CopyToList(row, 4, list, 3);
            return list;
        }

        /// <summary>
        /// Funkcja pobiera rekord wielopaku z bazy
        /// </summary>
        /// <param name="row">wiersz tabeli wielopaków</param>
        /// <returns>lista z danymi na stan urządzenia</returns>
        protected virtual IList<object> GetWielopakList(DataRow row)
        {
            IList<object> list = new List<object>();
            // Fields are taken by logical column name through the table's column mapping. The
            // array order is the field order of the multipack record.
            DataSetHelper.CopyToList(row, row.Table.TableName, list, new string[] {
                "id_unique", "name", "KodKreskowy", "price", "wielopakIlosc", "PLUNr", 
                "minMagazyn", "packNr", "jmNr", "rabat", "groupNR", "ptu", "constPrice",
                "rabat_flaga", "notatnik"});
            return list;
        }

        protected override CommResult SendAllPLU(DataSet dataSet, DataTable pluTable)
        {
            List<IList<object>> plus = new List<IList<object>>();
            List<IList<object>> zestawy = new List<IList<object>>();
            List<IList<object>> kody = new List<IList<object>>();
            List<IList<object>> ceny = new List<IList<object>>();
            List<IList<object>> wielopaki = new List<IList<object>>();

            List<int> pluindmap = new List<int>();
            List<int> kodyindmap = new List<int>();
            List<int> cenyindmap = new List<int>();
            List<int> zestawindmap = new List<int>();
            List<int> wielopakindmap = new List<int>();

            var type = DataSetHelper.GetColumnName(PLUTABLE, TYPECOLUMN);
            // Row numbers start at 1 and increase for every row, including types that are skipped,
            // so the index maps hold 1-based positions in pluTable.
            int i = 1;
            foreach (DataRow row in pluTable.Rows)
            {
                // Types 0 (PLU), 1 (set) and 3 (multipack) are collected. Other types produce no
                // record but still use up a row number.
                switch ((int)row[type])
                {
                    case 0:
                        plus.Add(GetPLUList(row));
                        AddKodyDodatkowe(dataSet.Tables[EANTABLE], row, kody, ceny);
                        pluindmap.Add(i);
                        // The barcode and price records this PLU added map back to its row.
                        while (kodyindmap.Count < kody.Count)
                            kodyindmap.Add(i);
                        while (cenyindmap.Count < ceny.Count)
                            cenyindmap.Add(i);
                        break;
                    case 1:
                        zestawy.Add(GetZestawList(dataSet.Tables[ZESTAWTABLE], row));
                        zestawindmap.Add(i);
                        break;
                    case 3:
                        wielopaki.Add(GetWielopakList(row));
                        wielopakindmap.Add(i);
                        break;
                }
                ++i;
            }
            if (plus.Count > 0)
            {
                CommResult res = Send(ordersSend[PLUTABLE], plus);
                if (!res.IsSuccess)
                {
                    if (res.Exchanges > 0)
                        res.Exchanges = pluindmap[res.Exchanges - 1];
                    return res;
                }
            }
            // Batches go out in the order PLUs, barcodes, barcode prices, sets, then multipacks.
            // The first failure returns at once, so later batches are not sent.
            if (kody.Count > 0)
            {
                CommResult res = Send(ordersSend[EANTABLE], kody);
                if (!res.IsSuccess)
                {
                    if (res.Exchanges > 0)
                        res.Exchanges = kodyindmap[res.Exchanges - 1];
                    return res;
                }
            }
            // ceny only gains entries together with kody, so the kody check also guards this send.
            if (kody.Count > 0)
            {
                CommResult res = Send("BarcodePriceSet", ceny);
                if (!res.IsSuccess)
                {
                    if (res.Exchanges > 0)
                        res.Exchanges = cenyindmap[res.Exchanges - 1];
                    return res;
                }
            }
            if (zestawy.Count > 0)
            {
                CommResult res = Send(ordersSend[ZESTAWTABLE], zestawy);
                if (!res.IsSuccess)
                {
                    if (res.Exchanges > 0)
                        res.Exchanges = zestawindmap[res.Exchanges - 1];
                    return res;
                }
            }
            if (wielopaki.Count > 0)
            {
                CommResult res = Send(WIELOPAKSENDORDER, wielopaki);
                if (!res.IsSuccess)
                {
                    if (res.Exchanges > 0)
                        res.Exchanges = wielopakindmap[res.Exchanges - 1];
                    return res;
                }
            }
            return CommResult.GetSuccess();
        }

        protected virtual void AddKodyDodatkowe(DataTable zawDodatkowe, DataRow row, List<IList<object>> kodyDodatkowe, List<IList<object>> cenyDodatkowe)
        {
            // ścieżki ewakuacyjne, gdy nie zawiera kodów dodatkowych i trzeba pominąć
            DataRow[] rows = zawDodatkowe.Select(zawDodatkowe.Columns[0].ColumnName + " = '" + row[0] + "'");
            // A PLU with no extra barcodes adds nothing to either list.
            if (rows.Length == 0)
                return;

            IList<object> lista = new List<object>();
            // One barcode record per PLU starts with its id and main barcode, and each extra
            // barcode is appended after them.
            DataSetHelper.CopyToList(row, row.Table.TableName, lista, new string[] { "id_unique", "KodKreskowy" });

            string tablename = zawDodatkowe.TableName;
            foreach (DataRow dr in rows)
            {
                DataSetHelper.CopyToList(dr, tablename, lista, new string[] { "KodKreskowy" });
                IList<object> item = new List<object>();
                DataSetHelper.CopyToList(dr, tablename, item, new string[] { "KodKreskowy" });
                object value = dr[DataSetHelper.GetColumnName(tablename, "price")];
                // A price record is the barcode, a flag that is true when the price is positive,
                // and the price. For example, a PLU with two extra barcodes yields one record [id,
                // main, ean1, ean2] and two price records. The price column must hold a double for
                // the cast.
                item.Add((double)value > 0);
                item.Add(value);
                cenyDodatkowe.Add(item);
            }

            kodyDodatkowe.Add(lista);
        }

        protected override DataSet GetAllPLU(DataSet dataSet, List<IList<object>> list)
        {
            // Zestawy
            List<IList<object>> zestawList = list.FindAll(delegate(IList<object> elem)
            {
                // Int32.Equals(object) is true only for a boxed int 1, so the type field must be an
                // int for a set to be found.
                return 1.Equals(elem[TYPEPOSITION]);
            });
            List<IList<object>> wynikZestawy;
            if (zestawList.Count > 0)
            {
                // The set records themselves serve as the request parameters for reading set
                // contents. The order is skipped when there are no sets.
                wynikZestawy = Get(ordersReadAll[ZESTAWTABLE], zestawList);
            }
            else
            {
                wynikZestawy = new List<IList<object>>();
            }
            // The result holds three tables, in the order PLUs, extra barcodes, set contents.
            DataSet result = new DataSet();
            DataTable plu = ReadPLUS(dataSet.Tables[PLUTABLE], list);
            DataTable codes = ReadKodyDodatkowe(dataSet.Tables[EANTABLE], list);
            DataTable sets = ReadZawartoscZestawow(dataSet.Tables[ZESTAWTABLE], wynikZestawy);

            result.Tables.Add(plu);
            result.Tables.Add(codes);
            result.Tables.Add(sets);
            return result;
        }

        protected override DataTable ReadKodyDodatkowe(DataTable dataTable, List<IList<object>> list)
        {
            HashSet<string> eansWithMultiData = new HashSet<string>();
            // Only plain PLU records (type 0) with a positive extra-barcode count are scanned.
            // Their extra barcodes start at field 15.
            foreach (IList<object> elem in list.Where(elem => (int)elem[TYPEPOSITION] == 0 && (int)elem[EANCOUNTPOSITION] > 0))
            {
                var extraCodesCount = (int)elem[EANCOUNTPOSITION];
                for (int i = 0; i < extraCodesCount; i++)
                {
                    // The set removes duplicates, so a barcode shared by several PLUs is requested
                    // only once.
                    eansWithMultiData.Add((string)elem[15 + i]);
                }
            }
            var eanRequests = eansWithMultiData.Select(ean => (IList<object>)new List<object> { ean }).ToList();
            var retList = eanRequests.Count > 0
                ? Get("BarcodePriceGet", eanRequests)
                : new List<IList<object>>();

            DataTable retTable = dataTable.Copy();
            retTable.Rows.Clear();

            // Replies are matched to requests by position, so a count mismatch makes the pairing
            // unusable. An empty table is returned and the error is logged.
            if (eanRequests.Count != retList.Count)
            {
                POSClient.Log.Error("Odczytaną inną liczbę kodów dodatkowych niż zażądano.");
                return retTable;
            }

            var eanPrices = new Dictionary<string, double>();
            for (int i = 0; i < eanRequests.Count; i++)
            {
                var ean = eanRequests[i][0].ToString();
                var resultElem = retList[i];
                // Reply field 0 says whether the barcode has its own price, and field 1 is that
                // price. Without the flag, the price is 0.
                eanPrices[ean] = (bool) resultElem[0] ? (double) resultElem[1] : 0.0;
            }

            foreach (IList<object> elem in list)
            {
                if ((int)elem[TYPEPOSITION] == 0)
                {
                    var extraCodesCount = (int)elem[EANCOUNTPOSITION];
                    for (int i = 0; i < extraCodesCount; i++)
                    {
                        DataRow row = retTable.NewRow();
                        // Each row holds the PLU id, one extra barcode and its looked-up price.
                        // There is one row per barcode per PLU, even when a barcode repeats across
                        // PLUs.
                        DataSetHelper.CopyToRow(row, 0, elem, 0, 1);
                        DataSetHelper.CopyToRow(row, 1, elem, 15 + i, 1);
                        var ean = elem[15 + i].ToString();
                        double newPrice;
                        if (!eanPrices.TryGetValue(ean, out newPrice))
                        {
                            // A barcode missing from the price map gets price 0.
                            newPrice = 0.0;
                        }
                        row[2] = newPrice;
                        retTable.Rows.Add(row);
                    }
                }
            }
            return retTable;
        }

        protected override bool ReadPLURow(DataRow row, IList<object> items)
        {
            // items[TYPEPOSITION] is the record type. Type 2 records produce no row.
            int type = (int)items[TYPEPOSITION];
            if (type == 2)
                return false;

            if (type == 0)
                DataSetHelper.CopyToRow(row, 0, items, 0, EANCOUNTPOSITION);
            else if (type == 1)
            {
                DataSetHelper.CopyToRow(row, 0, items, 0, 5);
                // A set record fills columns 0–4, and its fields 5–7 go to columns 11–13.
                DataSetHelper.CopyToRow(row, 11, items, 5, 3);
            }
            else if (type == 3)
            {
                // Multipack fields are placed in pieces: fields 0–6 go to columns 0–6, 7–8 to
                // 14–15, 9–10 to 7–8, 11 to 10, and 12–14 to 11–13.
                DataSetHelper.CopyToRow(row, 0, items, 0, 7);
                DataSetHelper.CopyToRow(row, 14, items, 7, 2);
                DataSetHelper.CopyToRow(row, 7, items, 9, 2);
                DataSetHelper.CopyToRow(row, 10, items, 11, 1);
                DataSetHelper.CopyToRow(row, 11, items, 12, 3);
            }
            // For every type that produces a row, the record's last field goes to column 16.
            DataSetHelper.CopyToRow(row, 16, items, items.Count - 1, 1);
            return true;
        }

        protected override IList<object> WriteCashiersRow(DataRow row, IList<object> list)
        {
            DataSetHelper.CopyToList(row, 0, list, 3);
            // The two empty fields sit at positions 3 and 4 of the record. ReadCashiersRow skips
            // these positions.
            list.Add(string.Empty);
            list.Add(string.Empty);
            int sum = 0;
            int mask = 1;
            for (int i = 0; i < 17; i++)
            {
                // Columns 3–18 map to bits 0–15. The extra shift sends column 19 to bit 17, so bit
                // 16 is never set. For example, columns 3 and 19 true give 1 + 131072 = 131073.
                if (i == 16)
                    mask <<= 1;
                sum += ((bool)row[3 + i]? mask : 0);
                mask <<= 1;
            }
            list.Add(sum);
            sum = 0;
            mask = 1;
            // The second mask maps columns 20–24 to bits 0–4.
            for (int i = 0; i < 5; i++)
            {
                sum += ((bool)row[20 + i]? mask : 0);
                mask <<= 1;
            }
            list.Add(sum);
            // The record ends with columns 25–27, for ten fields in all.
            DataSetHelper.CopyToList(row, 25, list, 3);
            return list;
        }

        protected override bool ReadCashiersRow(DataRow row, IList<object> list)
        {
            DataSetHelper.CopyToRow(row, 0, list, 0, 3);
            // Field 5 holds the first permission mask, unpacked with the same bit layout that
            // WriteCashiersRow uses, so bit 16 is never read.
            int value = Convert.ToInt32(list[5]);
            int mask = 1;
            for (int i = 0; i < 17; i++)
            {
                if (i == 16)
                    mask <<= 1;
                row[3 + i] = (value & mask) == mask;
                mask <<= 1;
            }
            value = Convert.ToInt32(list[6]);
            mask = 1;
            for (int i = 0; i < 5; i++)
            {
                row[20 + i] = (value & mask) == mask;
                mask <<= 1;
            }
            // Fields 7–9 go back to columns 25–27.
            DataSetHelper.CopyToRow(row, 25, list, 7, 3);
            return true;
        }

        protected override bool ReadKeysRow(DataRow row, IList<object> list)
        {
            // Records whose field 1 is 5 and whose field 2 is 1 or 21 become the synthetic key
            // types 5001 and 5021. All others are handled by the base class.
            if (Convert.ToInt32(list[1]) == 5)
            {
                int typeInd = Convert.ToInt32(list[2]);
                if (typeInd == 1)
                {
                    DataSetHelper.CopyToRow(row, 0, list, 0, 1); // Lp.
                    row[1] = 5001; // Typ klawisza
                    DataSetHelper.CopyToRow(row, 24, list, 3, 1);
                    // A four-field record has no authorisation name, so column 25 is set to an
                    // empty string.
                    if (list.Count > 4)
                        DataSetHelper.CopyToRow(row, 25, list, 4, 1);
                    else
                        row[25] = string.Empty;
                    return true;
                }
                if (typeInd == 21)
                {
                    DataSetHelper.CopyToRow(row, 0, list, 0, 1); // Lp.
                    row[1] = 5021; // Typ klawisza
                    DataSetHelper.CopyToRow(row, 26, list, 3, 1); // Typ backupu
                    return true;
                }
            }
            return base.ReadKeysRow(row, list);
        }

        protected override IList<object> WriteKeysRow(DataRow row, IList<object> list)
        {
            // Column 1 must hold a boxed int for the cast. The record begins with the synthetic
            // type itself, followed by the key number from column 0.
            int type = (int)row[1];
            if (type == 5001)
            {
                list.Add(type);
                list.Add(row[0]);
                DataSetHelper.CopyToList(row, KEYSTABLE, list, new string[] {
                    "authType", "authName", });
                return list;
            }
            if (type == 5021)
            {
                list.Add(type);
                list.Add(row[0]);
                DataSetHelper.CopyToList(row, KEYSTABLE, list, new string[] { "backupType" });
                return list;
            }

            // Key types other than 5001 and 5021 use the base record layout.
            return base.WriteKeysRow(row, list);
        }
    }
}
