using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Communication.Core;
using System.Data.Common;
using Communication.Neo;
using Modules.Core;
using log4net;

namespace Modules.NEO
{
    /// <summary>
    /// Moduł do obsługi wagi ZENTETO z oprogramowaniem NEO w wersji 1.02.
    /// </summary>
    public class Neo102 : Neo101
    {
        /// <summary>
        /// tabela z czasowymi upustami
        /// </summary>
        public const String TIMEDISCOUNTSTABLE = "timeDiscounts";

        /// <summary>
        /// Order name for sending ePLU records; unlike the other tables it is fixed here and not
        /// looked up in ordersSend.
        /// </summary>
        protected const String EPLUSSENDORDER = "EPLUSend";

        /// <summary>
        /// konstruktor modułu
        /// </summary>
        public Neo102()
        {
            strName = Neo102Link.Create().Name;
        }

        /// <summary>
        /// właściwość linku komunikacyjnego
        /// </summary>
        public override Link POSLink
        {
            get
            {
                return Neo102Link.Create();
            }
        }

        /// <summary>
        /// metoda odczytu danych
        /// </summary>
        /// <param name="tab">tabela z szablonem danych</param>
        /// <param name="what">nazwa tabeli do odczytania</param>
        /// <returns>odczytane dane</returns>
        protected override DataTable GetAll(DataTable tab, String what)
        {
            // Time discounts are handled only from this version on; every other table name falls
            // through to the base implementation.
            if (what == TIMEDISCOUNTSTABLE)
            {
                return GetTable(tab, ReadTimeDiscountsRow);
            }
            else
            return base.GetAll(tab, what);
        }

        /// <summary>
        /// metoda wysyłania danych
        /// </summary>
        /// <param name="table">tabela z danymi</param>
        /// <param name="where">nazwa tabeli</param>
        /// <returns>wynik operacji</returns>
        protected override CommResult SendAll(DataTable table, string where)
        {
            if (where == TIMEDISCOUNTSTABLE)
            {
                return SendTable(table, WriteTimeDiscountsRow);
            }
            else
                return base.SendAll(table, where);
        }

        /// <summary>
        /// metoda odczytująca rząd tabeli z klawiszami
        /// </summary>
        /// <param name="row">rząd tabeli z klawiszami</param>
        /// <param name="list">lista odczytana z poli</param>
        /// <returns>true w przypadku odczytania prawidłowej liczby pól</returns>
        protected override Boolean ReadKeysRow(DataRow row, IList<object> list)
        {
            // The tables are indexed by key type (list[1]) and must cover types 0 to 8; any other
            // type throws IndexOutOfRangeException. copyTo is the first target column and
            // copyCount the number of fields after the first two, e.g. type 1 copies list[2..5]
            // into columns 2..5, and type 0 copies nothing.
            Int32[] copyTo = new Int32[] { 2, 2, 6, 7, 8, 11, 13, 14, 23 };
            Int32[] copyCount = new Int32[] { 0, 4, 1, 1, 3, 2, 1, 3, 1 };
            // Extended-key tables are indexed by the status in list[4] (0 to 10). Status 1 puts
            // list[5] in column 17, and status 2 puts list[5..6] in columns 18..19. Statuses with
            // a count of 0 add nothing.
            Int32[] extCopyTo = new Int32[] { 0, 17, 18, 0, 20, 21, 0, 22, 0, 0, 0 };
            Int32[] extCopyCount = new Int32[] { 0, 1, 2, 0, 1, 1, 0, 1, 0, 0, 0 };

            //mapowanie przycisków
            DataSetHelper.CopyToRow(row, 0, list, 0, 2);
            Int32 ssType = Convert.ToInt32(list[1]);
            DataSetHelper.CopyToRow(row, copyTo[ssType], list, 2, copyCount[ssType]);
            
            //mapowanie przycisków wydłużonych
            if (ssType == 7)
            {
                Int32 ssStatus = Convert.ToInt32(list[4]);
                DataSetHelper.CopyToRow(row, extCopyTo[ssStatus], list, 5, extCopyCount[ssStatus]);
            }
                
            // The field count is not checked, so this always reports success.
            return true;
        }

        /// <summary>
        /// metoda zapisująca list pól klawiszy
        /// </summary>
        /// <param name="row">rząd tabeli z klawiszami</param>
        /// <param name="list">lista zapisanych parametrów</param>
        /// <returns>lista pól do wysłania</returns>
        protected override IList<Object> WriteKeysRow(DataRow row, IList<Object> list)
        {
            // This is an unboxing cast, so the column must hold a boxed Int32 exactly.
            Int32 type = (Int32)row[1];            
            if (type == 1)
            {
                // Type 1 goes out as 100. Field order is type, key number, PLU number, quantity,
                // payment form, weighed flag.
                list.Add(type * 100);
                list.Add(row[0]);
                DataSetHelper.CopyToList(row, KEYSTABLE, list, new String[] { "ssNrPLU" });
                // Weighed items always send a quantity of 0 instead of the stored one.
                if (Convert.ToBoolean(row[DataSetHelper.GetColumnName(KEYSTABLE, "ssWazony")]))
                    list.Add((Double)0);
                else
                    DataSetHelper.CopyToList(row, KEYSTABLE, list, new String[] { "ssIlosc" });
                DataSetHelper.CopyToList(row, KEYSTABLE, list, new String[] { "ssNrFP", "ssWazony" });
                return list;
            }
            return base.WriteKeysRow(row, list);
        }

        /// <summary>
        /// metoda odczytująca rząda tabeli czasowych upustów
        /// </summary>
        /// <param name="row">rząd tabeli</param>
        /// <param name="list">lista odczytanych parametrów</param>
        /// <returns>true w przypadku prawidłowego odczytu parametrów</returns>
        protected virtual bool ReadTimeDiscountsRow(DataRow row, IList<object> list)
        {
            // Fields 3 and 4 are full date-times. Each is split into a date column at midnight (3
            // or 5) and a time column (4 or 6) that keeps only hour and minute on day one of year
            // 1. Seconds are dropped.
            DataSetHelper.CopyToRow(row, 0, list, 0, 3);
            for (Int32 i = 0; i < 2; i++)
            {
                DateTime date = (DateTime)list[3 + i];
                row[3 + 2 * i] = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                row[4 + 2 * i] = new DateTime(1, 1, 1, date.Hour, date.Minute, 0);
            }
            return true;
        }

        /// <summary>
        /// metoda zapisująca rząd listy czasowych upustów
        /// </summary>
        /// <param name="row">rząd tabeli</param>
        /// <param name="list">lista pól do wysłania</param>
        /// <returns>lista pól do wysłania</returns>
        protected virtual IList<Object> WriteTimeDiscountsRow(DataRow row, IList<Object> list)
        {
            // This is the reverse of the read. The date part of column 3+2i is joined with the
            // time of column 4+2i. Both columns must hold DateTime, because DBNull fails the cast.
            DataSetHelper.CopyToList(row, 0, list, 3);
            for (Int32 i = 0; i < 2; i++)
            {
                DateTime date = (DateTime)row[3 + 2 * i];
                DateTime time = (DateTime)row[4 + 2 * i];
                list.Add(new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second));
            }
            return list;
        }

        /// <summary>
        /// metoda zapisująca rząd tabeli form płatności
        /// </summary>
        /// <param name="row">rząd tabeli</param>
        /// <param name="list">lista wysyłanych pól</param>
        /// <returns>lista pól do wysłania</returns>
        protected override IList<Object> WritePayFormsRow(DataRow row, IList<Object> list)
        {
            DataSetHelper.CopyToList(row, 0, list, 3);
            // Flag columns 3..6 are packed into bits 0..3. For example true, false, true, false
            // gives 1 + 4 = 5.
            Int32 bitField = 0;
            Int32 offset = 1;
            for (Int32 i = 0; i < 4; i++)
            {
                bitField += ((bool)row[3 + i]) ? offset : 0;
                offset <<= 1;
            }
            list.Add(bitField);
            // Columns 7 and 8 follow the bit field.
            DataSetHelper.CopyToList(row, 7, list, 2);
            return list;
        }

        /// <summary>
        /// metoda odczytująca rząd tabeli form płatności
        /// </summary>
        /// <param name="row">rząd tabeli</param>
        /// <param name="list">lista odczytanych pól</param>
        /// <returns>true w przypadku prawidłowego odczytu parametrów</returns>
        protected override Boolean ReadPayFormsRow(DataRow row, IList<Object> list)
        {
            DataSetHelper.CopyToRow(row, 0, list, 0, 3);
            // The bit field in list[3] is unpacked into columns 3..6, and any bit above bit 3 is
            // ignored. list[4..5] then fill columns 7..8.
            Int32 bitField = Convert.ToInt32(list[3]);
            Int32 offset = 1;
            for (Int32 i = 0; i < 4; i++)
            {
                row[3 + i] = (bitField & offset) == offset;
                offset <<= 1;
            }
            DataSetHelper.CopyToRow(row, 7, list, 4, 2);
            return true;
        }

        /// <summary>
        /// metoda zapisująca rząd tabeli kasjerów
        /// </summary>
        /// <param name="row">rząd tabeli</param>
        /// <param name="list">lista wysyłanych pól</param>
        /// <returns>lista pól do wysłania</returns>
        protected override IList<Object> WriteCashiersRow(DataRow row, IList<Object> list)
        {
            DataSetHelper.CopyToList(row, 0, list, 5);
            // The 17 flag columns 5..21 become bits 0..16, so the value is at most 131071.
            Int32 bitField = 0;
            Int32 offset = 1;
            for (Int32 i = 0; i < 17; i++)
            {
                bitField += ((bool)row[5 + i]) ? offset : 0;
                offset <<= 1;
            }
            list.Add(bitField);
            // The second field packs the 5 flag columns 22..26 into bits 0..4, so the value is at
            // most 31.
            bitField = 0;
            offset = 1;
            for (Int32 i = 0; i < 5; i++)
            {
                bitField += ((bool)row[22 + i]) ? offset : 0;
                offset <<= 1;
            }
            list.Add(bitField);
            DataSetHelper.CopyToList(row, 27, list, 2);
            return list;
        }

        /// <summary>
        /// metoda odczytująca rząd tabeli kasjerów
        /// </summary>
        /// <param name="row">rząd tabeli</param>
        /// <param name="list">lista odczytanych pól</param>
        /// <returns>true w przypadku prawidłowego odczytu parametrów</returns>
        protected override Boolean ReadCashiersRow(DataRow row, IList<Object> list)
        {
            DataSetHelper.CopyToRow(row, 0, list, 0, 5);
            // This reverses the write: list[5] fills columns 5..21, list[6] fills columns 22..26,
            // and list[7..8] fill columns 27..28. Higher bits are ignored.
            Int32 bitField = Convert.ToInt32(list[5]);
            Int32 offset = 1;
            for (Int32 i = 0; i < 17; i++)
            {
                row[5 + i] = (bitField & offset) == offset;
                offset <<= 1;
            }
            bitField = Convert.ToInt32(list[6]);
            offset = 1;
            for (Int32 i = 0; i < 5; i++)
            {
                row[22 + i] = (bitField & offset) == offset;
                offset <<= 1;
            }
            DataSetHelper.CopyToRow(row, 27, list, 7, 2);
            return true;
        }        
      
        /// <summary>
        /// metoda wysyłająca tabelę PLU
        /// </summary>
        /// <param name="dataSet">zbiór tabel na wagę</param>
        /// <param name="pluTable">tabela PLU do wysłania</param>
        /// <returns>wynik komunikacji</returns>
        protected override CommResult SendAllPLU(DataSet dataSet, DataTable pluTable)
        {
            List<IList<Object>> plu = new List<IList<Object>>();
            List<IList<Object>> e_plu = new List<IList<Object>>();
            List<IList<Object>> kody = new List<IList<Object>>();
            List<IList<Object>> zest = new List<IList<Object>>();
            // The translators map a record's 1-based position in its batch back to its 1-based row
            // position in pluTable. With row types 1, 0, 0, rowsTranslator is [2, 3]. If the PLU
            // batch fails at exchange 2, the report becomes row 3.
            List<Int32> rowsTranslator = new List<Int32>();
            List<Int32> kody_rowsTranslator = new List<Int32>();
            List<Int32> eplu_rowsTranslator = new List<Int32>();
            List<Int32> zest_rowsTranslator = new List<Int32>();
            String typeColumnName = DataSetHelper.GetColumnName(PLUTABLE, TYPECOLUMN);
            Int32 j = 1;
            foreach (DataRow row in pluTable.Rows)
            {
                // Type 0 is a plain PLU with its extra barcodes, type 1 is a set, and type 2 is an
                // ePLU. Rows of any other type are skipped but still advance j, so later row
                // numbers stay aligned.
                switch ((Int32)row[typeColumnName])
                {
                    case 0:
                        plu.Add(GetPLUList(row));
                        AddKodyDodatkowe(dataSet.Tables[EANTABLE], row, kody);
                        rowsTranslator.Add(j);
                        // Only a PLU with extra barcodes adds a record to kody.
                        while (kody_rowsTranslator.Count < kody.Count)
                            kody_rowsTranslator.Add(j);
                        break;
                    case 1:
                        zest.Add(GetZestawList(dataSet.Tables[ZESTAWTABLE], row));
                        zest_rowsTranslator.Add(j);
                        break;
                    case 2:
                        e_plu.Add(GetEPLUList(row));
                        eplu_rowsTranslator.Add(j);
                        break;
                }
                j++;
            }
            CommResult cr;
            // Batches go out in a fixed order: PLU, extra barcodes, sets, ePLU. The first failure
            // returns at once and later batches are not sent. Empty batches are skipped, so a
            // table with nothing to send succeeds without any exchange.
            if (plu.Count > 0)
            {
                cr = Send(ordersSend[PLUTABLE], plu);
                if (!cr.IsSuccess)
                {
                    // An Exchanges value of 0 names no record, so it is returned unchanged.
                    if (cr.Exchanges > 0)
                        cr.Exchanges = rowsTranslator[cr.Exchanges - 1];
                    return cr;
                }
            }
            if (kody.Count > 0)
            {
                cr = Send(ordersSend[EANTABLE], kody);
                if (!cr.IsSuccess)
                {
                    if (cr.Exchanges > 0)
                        cr.Exchanges = kody_rowsTranslator[cr.Exchanges - 1];
                    return cr;
                }
            }
            if (zest.Count > 0)
            {
                cr = Send(ordersSend[ZESTAWTABLE], zest);
                if (!cr.IsSuccess)
                {
                    if (cr.Exchanges > 0)
                        cr.Exchanges = zest_rowsTranslator[cr.Exchanges - 1];
                    return cr;
                }
            }
            if (e_plu.Count > 0)
            {
                cr = Send(EPLUSSENDORDER, e_plu);
                if (!cr.IsSuccess)
                {
                    if (cr.Exchanges > 0)
                        cr.Exchanges = eplu_rowsTranslator[cr.Exchanges - 1];
                    return cr;
                }
            }
            return CommResult.GetSuccess();
        }

        /// <summary>
        /// metoda przydająca dane do wysłania o kodach dodatkowych
        /// </summary>
        /// <param name="zawDodatkowe">tabela z kodami dodatkowymi</param>
        /// <param name="row">wiersz tabeli PLU</param>
        /// <param name="kodyDodatkowe">kolekcja obiektów do wysłania</param>
        protected override void AddKodyDodatkowe(DataTable zawDodatkowe, DataRow row, List<IList<Object>> kodyDodatkowe)
        {
            // Extra barcodes are matched on the first column. Single quotes are doubled so the
            // value stays one string literal in the Select filter.
            DataRow[] rows = zawDodatkowe.Select(zawDodatkowe.Columns[0].ColumnName + " = '" + Convert.ToString(row[0]).Replace("'", "''") + "'");
            // A PLU without extra barcodes adds no record at all.
            if (rows.Length == 0)
                return;
            IList<Object> list = new List<Object>();
            DataSetHelper.CopyToList(row, row.Table.TableName, list, new String[] { "id_unique", "KodKreskowy" });
            // One variable-length record holds the PLU id and main barcode followed by every extra
            // barcode.
            foreach (DataRow addRow in rows)
            {
                DataSetHelper.CopyToList(addRow, zawDodatkowe.TableName, list, new String[] { "KodKreskowy" });
            }
            kodyDodatkowe.Add(list);
        }

        /// <summary>
        /// metoda przydająca dane do wysłania o zestawie
        /// </summary>
        /// <param name="zawZest">tabela zawartości zestawu</param>
        /// <param name="row">wiersz tabeli PLU</param>
        /// <returns>lista pól do wysłania</returns>
        protected override IList<Object> GetZestawList(DataTable zawZest, DataRow row)
        {
            IList<Object> list = new List<Object>();
            DataSetHelper.CopyToList(row, row.Table.TableName, list, new String[] { "id_unique", "name", "KodKreskowy", "minMagazyn", "rabat", "groupNR", "rabat_flaga", "notatnik" });
            // Each component adds a number, quantity and price triple after the header fields. A
            // set with no components sends only the header.
            foreach (DataRow addRow in zawZest.Select(zawZest.Columns[0].ColumnName + " = '" + Convert.ToString(row[0]).Replace("'", "''") + "'"))
            {
                DataSetHelper.CopyToList(addRow, zawZest.TableName, list, new String[] { "numer", "ilosc", "cena" });
            }
            return list;
        }

        /// <summary>
        /// metoda przydająca dane do wysłania o PLU
        /// </summary>
        /// <param name="row">wiersz tabeli PLU</param>
        /// <returns>lista pól do wysłania</returns>
        protected override IList<Object> GetPLUList(DataRow row)
        {
            IList<Object> list = new List<Object>();
            // The order of these names is the order of fields on the wire.
            DataSetHelper.CopyToList(row, row.Table.TableName, list, new String[] { "id_unique", "name", "KodKreskowy", "price", "minMagazyn", "packNr", "jmNr", "rabat", "groupNR", "ptu", "plu_formatIlosci", "constPrice", "rabat_flaga", "notatnik" });
            return list;
        }

        /// <summary>
        /// metoda przydająca dane do wysłania o PLU
        /// </summary>
        /// <param name="row">wiersz tabeli PLU</param>
        /// <returns>lista pól do wysłania</returns>
        protected virtual IList<Object> GetEPLUList(DataRow row)
        {
            IList<Object> list = new List<Object>();
            DataSetHelper.CopyToList(row, row.Table.TableName, list, new String[] { "id_unique", "name", "KodKreskowy", "jmNr", "rabat", "groupNR", "ptu", "ePLUNr", "rabat_flaga", "notatnik" });
            return list;
        }
        
        /// <summary>
        /// metoda odczytująca dane w PLU
        /// </summary>
        /// <param name="dataSet">zbiór tabel z wagi</param>
        /// <param name="list">lista odczytanych parametrów</param>
        /// <returns>zbiór tabel odczytanych z wagi</returns>
        protected override DataSet GetAllPLU(DataSet dataSet, List<IList<Object>> list)
        {
            // The match needs a boxed Int32 of 1 in field 4, because 1.Equals is false for other
            // numeric types. Set contents are requested only when at least one set exists, with
            // those records as parameters.
            List<IList<Object>> zId = list.FindAll(elem => 1.Equals(elem[TYPEPOSITION]));
            List<IList<Object>> zest;
            if (zId.Count > 0)
                zest = Get(ordersReadAll[ZESTAWTABLE], zId, null);
            else
                zest = new List<IList<Object>>();
            DataSet ds = new DataSet();
            DataTable plu = ReadPLUS(dataSet.Tables[PLUTABLE], list);
            DataTable kod = ReadKodyDodatkowe(dataSet.Tables[EANTABLE], list);
            DataTable zestaw = ReadZawartoscZestawow(dataSet.Tables[ZESTAWTABLE], zest);
            // Tables are added in the order PLU, extra barcodes, set contents.
            ds.Tables.Add(plu);
            ds.Tables.Add(kod);
            ds.Tables.Add(zestaw);
            return ds;
        }

        /// <summary>
        /// metoda odczytująca wiersz PLU
        /// </summary>
        /// <param name="row">wiersz do odczytu</param>
        /// <param name="items">lista odczytanych pól</param>
        /// <returns>wynik operacji</returns>
        protected override Boolean ReadPLURow(DataRow row, IList<Object> items)
        {
            // Field 4 holds the PLU type and must be a boxed Int32 for the cast. A type other than
            // 0, 1 or 2 copies only the last field.
            switch ((Int32)items[TYPEPOSITION])
            {
                case 0:
                    DataSetHelper.CopyToRow(row, 0, items, 0, EANCOUNTPOSITION);
                    break;
                case 1:
                    // A set keeps fields 0..4, and fields 5..7 go to columns 11..13.
                    DataSetHelper.CopyToRow(row, 0, items, 0, 5);
                    DataSetHelper.CopyToRow(row, 11, items, 5, 3);
                    break;
                case 2:
                    // For an ePLU, field 6 goes to column 8, field 7 to column 14, and fields
                    // 8..10 to columns 11..13.
                    DataSetHelper.CopyToRow(row, 0, items, 0, 6);
                    DataSetHelper.CopyToRow(row, 8, items, 6, 1);
                    DataSetHelper.CopyToRow(row, 14, items, 7, 1);
                    DataSetHelper.CopyToRow(row, 11, items, 8, 3);
                    break;
            }
            // The last field always goes to column 15, whatever the type and length.
            DataSetHelper.CopyToRow(row, 15, items, items.Count - 1, 1);
            return true;
        }

        /// <summary>
        /// metoda odczytująca wiersz portu
        /// </summary>
        /// <param name="row">wiersz tabeli portu</param>
        /// <param name="list">lista odczytanych pól</param>
        /// <returns>true w przypadku poprawnego odczytu portu</returns>
        protected override Boolean ReadPortCfgRow(DataRow row, IList<Object> list)
        {
            DataSetHelper.CopyToRow(row, 0, list, 0, 8);
            // A ninth field is used only for port types 5, 6 and 9, which go into columns 8, 9 and
            // 10.
            if (list.Count > 8)
            {
                switch (Convert.ToInt32(list[0]))
                {
                    case 5:
                        DataSetHelper.CopyToRow(row, 8, list, 8, 1);
                        break;
                    case 6:
                        DataSetHelper.CopyToRow(row, 9, list, 8, 1);
                        break;
                    case 9:
                        // If the table has no column 10, the value for port type 9 is dropped.
                        if (row.Table.Columns.Count > 10)
                            DataSetHelper.CopyToRow(row, 10, list, 8, 1);
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// metoda zapisująca wiersz portu
        /// </summary>
        /// <param name="row">wiersz tabeli portu</param>
        /// <param name="list">lista zapisanych pól</param>
        /// <returns>lista wysyłanych pól</returns>
        protected override IList<object> WritePortCfgRow(DataRow row, IList<object> list)
        {
            // Wire order is columns 0..1, then 3..7, then column 2, then one extra field that
            // depends on the port type.
            DataSetHelper.CopyToList(row, 0, list, 2);
            DataSetHelper.CopyToList(row, 3, list, 5);
            DataSetHelper.CopyToList(row, 2, list, 1);
            switch (Convert.ToInt32(row[0]))
            {
                case 5:
                    DataSetHelper.CopyToList(row, 8, list, 1);
                    break;
                case 6:
                    DataSetHelper.CopyToList(row, 9, list, 1);
                    break;
                case 9:
                    // Port type 9 sends its extra field only when the table has column 10.
                    if (row.Table.Columns.Count > 10)
                        DataSetHelper.CopyToList(row, 10, list, 1);
                    break;
            }
            return list;
        }
    }
}
