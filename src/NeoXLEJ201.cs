/*
 * Reads and writes the settings tabs of the NEO XL EJ receipt printer model, on top of the
 * NeoEJ101 model. GetAll and SendAll look at the tab key and send a few tabs to their own readers
 * and writers; every other key goes to the base class. Several tabs are read through ReadFromList,
 * which first asks the device for a list of names and then asks for data for each of those names.
 * The remaining overrides convert one row between the DataTable layout and the device's field
 * list: cashier rights become bitmasks, tax rates are scaled by 100, and discount fields depend on
 * the discount type.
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
    /// Класс-модель для принтера чеков NEO XL EJ
    /// </summary>
    public class NeoXLEJ201 : NeoEJ101
    {
        /// <summary>
        /// Конструктор, устанавливает связь с объектом, отвечающим за взаимодействие с устройством и названием устройста.
        /// </summary>
        public NeoXLEJ201()
        {
            // The display name is taken from the same link type that POSLink returns, so the name
            // and the link always match.
            strName = NeoXLEJ201Link.Create().Name;
        }

        /// <summary>
        /// Признак того что некоторые(один) параметры чека со стороны ПО перезаписывают параметры присланные от устройства.
        /// </summary>
        public override bool OverrideNonFisalOrders
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Свойство для работы с устройством. Переопределяется в классах потомках.
        /// </summary>
        public override Link POSLink
        {
            get
            {
                // The link is not stored in a field; Create() is called again on every access to
                // this property.
                return NeoXLEJ201Link.Create();
            }
        }

        /// <summary>
        /// Возвращает список версий принтеров, поддерживаемых данным классом. Переопределяется в классах потомках.
        /// </summary>
        /// <returns>
        /// Возвращает список версий принтеров, поддерживаемых данным классом. 
        /// </returns>
        public override DeviceVersion[] GetSupportedDevices()
        {
            // Matches by name substring and major version only, so firmware 2.0 and 2.7 both
            // match, while 1.x or 3.x does not.
            return POSLink.SupportedDevices.Where(a => a.Name.Contains("NEO XL EJ") && a.MajorVersion == 2).ToArray();
        }


        /// <summary>
        /// Получение данных всех вкладок
        /// </summary>
        /// <param name="table">Таблица с данными для получения с устройства</param>
        /// <param name="what">
        /// Определяет таблицу с данными для получения с устройства по той вкладке, которая в данный момент активна
        /// </param>
        /// <returns>
        /// Результат попытки чтения настроек
        /// </returns>
        protected override DataTable GetAll(DataTable table, string @what)
        {
            // The extended print, scanner, scale and multiplexer tabs all use the same name-list
            // read and need no extra processing of the result.
            if (what == "extPrnParams")
            {
                return ReadFromList(table, ordersReadAll[@what], null);
            }
            if (what == PRICEVERCFGTABLE)
            {
                // The price verifier rows are padded after reading, so rows shorter than the full
                // layout still fill every column of the table.
                return ReadFromList(table, ordersReadAll[@what], AddOptionalVerifierFields);
            }
            if (what == "scannerParams")
            {
                return ReadFromList(table, ordersReadAll[@what], null);
            }
            if (what == "scaleParams")
            {
                return ReadFromList(table, ordersReadAll[@what], null);
            }
            if (what == "multiplexerParams")
            {
                return ReadFromList(table, ordersReadAll[@what], null);
            }
            if (what == "AutoPTU")
            {
                return ReadAutoPTU(table, @what);
            }
            if (what == "userAuthParams")
            {
                return ReadUserAuthParams(table, @what);
            }
            // Any tab key not handled above, including unknown keys, is passed to NeoEJ101.
            return base.GetAll(table, @what);
        }

        protected virtual DataTable ReadUserAuthParams(DataTable tab, string what)
        {
            // Only the first value of the first reply line is used, so the template table must
            // already have a row and the reply must have at least one line.
            IList<IList<object>> lines = Get(ordersReadAll["userAuthParams"], null);
            DataTable tableRes = tab.Copy();

            tableRes.Rows[0][0] = lines[0][0];

            return tableRes;
        }

        protected virtual DataTable ReadAutoPTU(DataTable tab, string what)
        {
            IList<IList<object>> lines = Get(ordersReadAll[what], null);
            DataTable tableRes = tab.Copy();
            // If the device returns no lines, the caller gets an unchanged copy of the template.
            if (lines.Count > 0)
            {
                IList<object> row = lines[0];
                DataRow tableRow = tableRes.Rows[0];
                tableRow.CopyToRow(0, row, 0, 1);
                // The seven rates come from list items 2 to 8 and go to columns 1 to 7, and the
                // device stores them multiplied by 100. For example, 2300 becomes 23. The two
                // marker values PTUNEOZWVALUE and PTUNEONAVALUE are shown as 100 and 101, which no
                // real rate can reach.
                for (int i = 0; i < 7; i++)
                {
                    double value = Convert.ToDouble(row[2 + i]);
                    double res = value / 100;
                    if (value == PTUNEOZWVALUE)
                        res = 100;
                    else if (value == PTUNEONAVALUE)
                        res = 101;
                    tableRow[1 + i] = res;
                }
                // Item 1 of the reply fills column 8 and item 9 fills column 9, so the table's
                // column order differs from the device's item order.
                tableRow.CopyToRow(8, row, 1, 1);
                tableRow.CopyToRow(9, row, 9, 1);
            }
            return tableRes;
        }

        private void AddOptionalVerifierFields(List<IList<object>> resultList, List<IList<object>> names)
        {
            // Each row is padded to 11 items with empty strings. This length is the longListLength
            // that WritePriceVerifierRow uses.
            const int maxListLength = 11;
            foreach (IList<object> row in resultList)
            {
                while (row.Count < maxListLength)
                {
                    row.Add(string.Empty);
                }
            }
        }

        /// <summary>
        /// Отправка данных всех вкладок
        /// </summary>
        /// <param name="table">Таблица с данными для отправки на устройство</param>
        /// <param name="where">
        /// Определяет таблицу с данными для установки на устройство по той вкладке, которая в данный момент активна
        /// </param>
        /// <returns>
        /// Результат попытки установки настроек
        /// </returns>
        protected override CommResult SendAll(DataTable table, string @where)
        {
            if (@where == "extPrnParams")
            {
                return SendAll(ordersSend[@where], table);
            }
            if (@where == PRICEVERCFGTABLE)
            {
                // Each row is written through WritePriceVerifierRow, which chooses how many
                // columns to send.
                return SendTable(table, WritePriceVerifierRow);
            }
            if (@where == "scannerParams")
            {
                return SendAll(ordersSend[@where], table);
            }
            if (@where == "scaleParams")
            {
                return SendAll(ordersSend[@where], table);
            }
            if (@where == STORECFGTABLE)
            {
                return SendStoreParams(table);
            }
            if (@where == "AutoPTU")
            {
                return WriteAutoPTU(table);
            }
            if (@where == "userAuthParams")
            {
                return WriteUserAuthParams(table);
            }
            return base.SendAll(table, @where);
        }

        protected virtual CommResult WriteUserAuthParams(DataTable table)
        {
            // Sends one line: the value from column 0, followed by a fixed 0.
            DataRow row = table.Rows[0];
            IList<Object> order = new List<Object>();
            row.CopyToList(0, order, 1);
            order.Add(0);
            return Send(ordersSend["userAuthParams"], new List<IList<object>>() { order });
        }
        protected virtual CommResult SendStoreParams(DataTable table)
        {
            // The single table row is split into two device lines. The shop line takes three
            // values from column 0 onward plus one from column 6. The warehouse line takes three
            // values from column 3 onward.
            DataRow row = table.Rows[0];
            IList<Object> rowShop = new List<Object>();
            IList<Object> rowWarh = new List<Object>();
            row.CopyToList(0, rowShop, 3);
            row.CopyToList(6, rowShop, 1);
            row.CopyToList(3, rowWarh, 3);
            return Send(ordersSend[STORECFGTABLE], new List<IList<object>>() { rowShop, rowWarh });
        }

        protected virtual CommResult WriteAutoPTU(DataTable table)
        {
            // This is the reverse of ReadAutoPTU. The outgoing line holds column 0, then the seven
            // rates, then columns 8 and 9.
            DataRow row = table.Rows[0];
            IList<Object> ln = new List<Object>();
            row.CopyToList(0, ln, 1);

            // Each rate is multiplied by 100, so 23 becomes 2300. The table values 100 and 101 are
            // turned back into the two device marker values.
            for (int i = 0; i < 7; i++)
            {
                double value = Convert.ToDouble(row[1 + i]);
                double res = value * 100;
                if(value == 100)
                    res = PTUNEOZWVALUE;
                else if(value == 101)
                    res = PTUNEONAVALUE;
                ln.Add(res);
            }
            row.CopyToList(8, ln, 2);
            return Send(ordersSend["AutoPTU"], new List<IList<object>> { ln });
        }

        protected virtual IList<object> WritePriceVerifierRow(DataRow row, IList<object> list)
        {
            const int shortListLength = 9;
            const int longListLength = shortListLength + 2;
            
            // A zero in column 2 sends the short 9-column layout. Any other value sends the full
            // 11 columns, which includes the two fields that reading may have padded.
            if ((int)row[2] == 0)
                row.CopyToList(0, list, shortListLength);
            else
                row.CopyToList(0, list, longListLength);
                
            return list;
        }

        /// <summary>
        /// Считывает данные из прибора по списку имён. Предварительно получает этот список с помощью посылки-признака обёртки
        /// </summary>
        /// <param name="table">Таблица данных, шаблон, по которому надо считать</param>
        /// <param name="orderRead">Считываемая посылка</param>
        /// <param name="resultAction">Обработка результата</param>
        /// <returns>Считанная таблица</returns>
        protected DataTable ReadFromList(DataTable table, string orderRead, Action<List<IList<object>>, List<IList<object>>> resultAction = null)
        {
            // Получить список имён
            string orderWrapperRead = orderRead.Replace("Get", "sList");
            // The name list comes from the first reply line. Item 0 holds the declared count and
            // the following items hold the names.
            List<IList<object>> tempNames = Get(orderWrapperRead, null);
            List<IList<object>> names = new List<IList<object>>();
            // The count is capped by the number of names actually received. For example,
            // [3,"a","b","c"] gives 3, [5,"a","b"] gives 2, and an empty line gives 0.
            int count = tempNames[0].Count == 0 ? 0 : Math.Min(tempNames[0].Count - 1, (int)tempNames[0][0]); // количество считанных элементов на всякий случай ограничиваем размером списка имён
            for (int i = 1; i <= count; i++)
            {
                // Each name becomes its own one-item request line, so the data request asks for
                // each name separately.
                names.Add(new List<object> { tempNames[0][i] });
            }
            // Считать данные
            DataTable tableRes = table.Copy();
            // The template's rows are cleared, so the result holds only device data. When there
            // are no names, no data request is sent and an empty table with the template's columns
            // is returned.
            tableRes.Rows.Clear();
            if (names.Count > 0)
            {
                List<IList<object>> result = Get(orderRead, names, null);
                if (resultAction != null)
                {
                    // The callback receives the raw reply and the names before the reply is turned
                    // into table rows.
                    resultAction(result, names);
                }
                ListToDataTable(result, tableRes);
            }
            return tableRes;
        }

        protected override IList<object> WriteKeysRow(DataRow row, IList<object> list)
        {
            IList<object> result = base.WriteKeysRow(row, list);

            // For rows whose column 1 equals 6, item 2 from the base conversion is raised by one.
            // For example, 4 is sent as 5.
            if ((int)row[1] == 6)
            {
                result[2] = ((int)result[2]) + 1;
            }
            return result;
        }

        protected override IList<object> WriteCashiersRow(DataRow row, IList<object> list)
        {
            // Columns 0 to 4 are copied as they are. The 18 boolean columns 5 to 22 are then
            // packed into one mask, lowest bit first, so columns 5 and 7 being true gives 1 + 4 =
            // 5.
            row.CopyToList(0, list, 5);
            int value = 0;
            int bit = 1;
            for(int i = 0; i < 18; i++)
            {
                value += ((bool)(row[5 + i])) ? bit : 0;
                bit <<= 1;
            }
            list.Add(value);
            value = 0;
            bit = 1;
            // The five booleans in columns 23 to 27 form a second mask, and then columns 28 and 29
            // follow.
            for (int i = 0; i < 5; i++)
            {
                value += ((bool)(row[23 + i])) ? bit : 0;
                bit <<= 1;
            }
            list.Add(value);
            row.CopyToList(28, list, 2);
            return list;
        }

        protected override bool ReadCashiersRow(DataRow row, IList<object> list)
        {
            // This mirrors WriteCashiersRow. List items 5 and 6 are unpacked bit by bit into the
            // boolean columns, and items 7 and 8 fill columns 28 and 29.
            row.CopyToRow(0, list, 0, 5);
            int value = Convert.ToInt32(list[5]);
            int bit = 1;
            for (int i = 0; i < 18; i++)
            {
                row[5 + i] = ((value & bit) == bit);
                bit <<= 1;                
            }
            value = Convert.ToInt32(list[6]);
            bit = 1;
            for (int i = 0; i < 5; i++)
            {
                row[23 + i] = ((value & bit) == bit);
                bit <<= 1;
            }
            row.CopyToRow(28, list, 7, 2);
            return true;
        }

        protected override bool ReadDiscountsRow(DataRow row, IList<object> list)
        {
            row.CopyToRow(0, list, 0, 2); // Заполняем поля типа и id
            row.CopyToRow(3, list, 2, 2); // Заполняем поля финансовых кнопок
            // List item 4 is the discount type. It is stored in column 2 and decides where the
            // items from index 5 onward go.
            row.CopyToRow(2, list, 4, 1);

            // Type 0 fills columns 5 and 6. Type 1 fills columns from 7 onward with all the
            // remaining items. Type 2 fills columns 22 and 23. Any other type leaves those columns
            // untouched.
            switch (Convert.ToInt32(list[4]))
            {
                case 0:
                    row.CopyToRow(5, list, 5, 2); // Заполняем поля скидки//narzut
                    break;
                case 1:
                    row.CopyToRow(7, list, 5, list.Count - 5); // Заполняем поля скидки//narzut                    
                    break;
                case 2:
                    row.CopyToRow(22, list, 5, 2); // Заполняем поля скидки//narzut     //percent
                    break;
            }
            return true;
        }

        protected override IList<object> WriteDiscountsRow(DataRow row, IList<object> list)
        {
            string[] columnNames = { "neoType", "id_unique", "name" };
            row.CopyToList(row.Table.TableName, list, columnNames);

            int typParam;
            // The branch uses the type in column 2, the same column that ReadDiscountsRow fills.
            switch ((int)row[2])
            {
                case 0:
                    // The flag column is split into two booleans, bit 16 and bit 1. For example,
                    // 17 gives true, true and 16 gives true, false.
                    typParam = (int)row[5];
                    list.Add((typParam & 16) == 16);
                    list.Add((typParam & 1) == 1);
                    list.Add((row[6]));
                    break;
                case 1:
                    typParam = (int)row[7];
                    list.Add((typParam & 16) == 16);
                    list.Add((typParam & 1) == 1);
                    // Column 8 is sent as a boolean that is true only when it equals 1. Thirteen
                    // values starting at column 9 follow.
                    list.Add((int)(row[8]) == 1);
                    row.CopyToList(9, list, 13);
                    break;
                case 2:
                    string[] percentColumnNames = { "wartoscM", "wartoscN" };
                    row.CopyToList(row.Table.TableName, list, percentColumnNames);
                    break;
            }
            // These two columns are added for every type, after the type-specific fields.
            string[] restColumnNames = { "zNarzutami", "zRabatami"};
            row.CopyToList(row.Table.TableName, list, restColumnNames);
            
            return list;
        }
    }
}
