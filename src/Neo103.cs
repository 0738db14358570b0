/*
 * Neo103 extends Neo102 with a "Currency" table and narrows the supported devices to those whose
 * name contains "NEO". GetAll and SendAll route "Currency" to CurrencyRead and CurrencySend and
 * pass every other table to Neo102. Both currency methods use only the first row of the given
 * table. The PC configuration row is written as its first three columns followed by a zero.
 */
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
    /// Moduł do obsługi wagi ZENTETO z oprogramowaniem NEO w wersji 1.03.
    /// </summary>
    public class Neo103 : Neo102
    {
        /// <summary>
        /// konstruktor modułu
        /// </summary>
        public Neo103()
        {
            strName = Neo103Link.Create().Name;
        }

        /// <summary>
        /// właściwość linku komunikacyjnego
        /// </summary>
        public override Link POSLink
        {
            get
            {
                return Neo103Link.Create();
            }
        }

        public override DeviceVersion[] GetSupportedDevices()
        {
            return POSLink.SupportedDevices.Where(a => a.Name.Contains("NEO")).ToArray();
        }

        protected override DataTable GetAll(DataTable table, String what)
        {
            if (what == "Currency")
            {
                return CurrencyRead(table, what);
            }
            else
                return base.GetAll(table, what);
        }

        protected override CommResult SendAll(DataTable table, String where)
        {
            if (where == "Currency")
            {
                return CurrencySend(table, where);
            }
            else
                return base.SendAll(table, where);
        }

        protected virtual CommResult CurrencySend(DataTable table, String where)
        {
            DataRow row = table.Rows[0];
            // Only the first row is sent, with its first two columns swapped, so the field order
            // is 1, 0, 2, 3, 4; an empty table throws here.
            IList<Object> list = new List<Object>{ row[1], row[0], row[2], row[3], row[4] };
            return Send(ordersSend["Currency"], new List<IList<Object>> { list });
        }

        protected virtual DataTable CurrencyRead(DataTable table, String what)
        {
            // The first row's current values form the single request record for the read order.
            IList<Object> label = new List<Object>(table.Rows[0].ItemArray);
            List<IList<Object>> list = new List<IList<object>> { label };
            List<IList<object>> items = Get(ordersReadAll[what], list, null);
            DataTable tab = table.Copy();
            // Copy keeps the table's schema, so every column is first reset to its default value.
            foreach (DataColumn column in tab.Columns)
            {
                tab.Rows[0][column] = column.DefaultValue;
            }
            // Only column 0 is filled from the reply, taken from the first field of the first
            // returned record.
            tab.Rows[0][0] = items[0][0];
            return tab;
        }

        protected override IList<object> WritePcCfgRow(DataRow row, IList<object> list)
        {
            DataSetHelper.CopyToList(row, 0, list, 3);
            // A constant 0 is appended after the three copied columns.
            list.Add(0);
            return list;
        }
    }
}
