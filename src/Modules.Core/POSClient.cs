using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using log4net;
using Communication.Core;

namespace Modules.Core
{
    /// <summary>
    /// The base of every register module. It holds the document the module works on, the orders
    /// of the document's tables and the line to the register, and reads and sends the tables that
    /// a module does not treat itself as plain records.
    /// </summary>
    public abstract class POSClient
    {
        #region fields
        public static ILog Log = LogManager.GetLogger(typeof(POSClient));

        protected string strName;
        protected DataSet dataSet;
        protected Dictionary<string, string> ordersSend = new Dictionary<string, string>();
        protected Dictionary<string, string> ordersReadAll = new Dictionary<string, string>();
        protected Dictionary<string, string> ordersReadRange = new Dictionary<string, string>();

        private readonly Dictionary<string, int> warnings = new Dictionary<string, int>();
        private readonly Dictionary<string, int> infos = new Dictionary<string, int>();
        #endregion fields

        #region public props
        public string Name
        {
            get
            {
                return strName;
            }
        }

        /// <summary>
        /// The document. Each table T in it is read with the order T + "Get", sent with
        /// T + "Send" and read in part with T + "GetRange".
        /// </summary>
        public DataSet DataSet
        {
            get
            {
                return dataSet;
            }
            set
            {
                dataSet = value;
                foreach (DataTable table in value.Tables)
                {
                    ordersReadAll[table.TableName] = table.TableName + "Get";
                    ordersSend[table.TableName] = table.TableName + "Send";
                    ordersReadRange[table.TableName] = table.TableName + "GetRange";
                }
            }
        }

        /// <summary>
        /// The line to the register.
        /// </summary>
        public IPort Port { get; set; }

        public abstract Link POSLink { get; }

        public abstract DeviceVersion[] GetSupportedDevices();

        public virtual List<CableSchemaDescription> CableSchemas
        {
            get
            {
                return new List<CableSchemaDescription>();
            }
        }

        public virtual bool OverrideNonFisalOrders
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The tables that InheritTables leaves as they are.
        /// </summary>
        protected virtual List<string> DontInheritTables
        {
            get
            {
                return new List<string>();
            }
        }
        #endregion public props

        #region line
        /// <summary>
        /// Asks the register and tells progress how many records were read.
        /// </summary>
        protected List<IList<object>> Get(string order, List<IList<object>> parameters = null, Action<int> progress = null)
        {
            List<IList<object>> list = Port.Get(order, parameters);
            if (progress != null)
                progress(list.Count);
            return list;
        }

        protected List<IList<object>> GetRange(string order, int start, int end)
        {
            return Get(order, new List<IList<object>>() { new List<object>() { start, end } });
        }

        protected CommResult Send(string order, List<IList<object>> records)
        {
            return Port.Send(order, records);
        }

        /// <summary>
        /// Adds one row per record, fields into the columns from 0 on, as many as fit.
        /// </summary>
        protected void ListToDataTable(List<IList<object>> list, DataTable table)
        {
            foreach (IList<object> items in list)
            {
                DataRow row = table.NewRow();
                row.CopyToRow(0, items, 0, Math.Min(items.Count, table.Columns.Count));
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Sends each row's values as one record.
        /// </summary>
        protected CommResult SendAll(string order, DataTable table)
        {
            List<IList<object>> records = new List<IList<object>>();
            foreach (DataRow row in table.Rows)
            {
                records.Add(new List<object>(row.ItemArray));
            }
            return Send(order, records);
        }
        #endregion line

        #region Get and Send operations
        public virtual DataSet GetAll(DataSet dataSet, string what)
        {
            DataSet result = new DataSet();
            result.Tables.Add(GetAll(dataSet.Tables[what], what));
            return result;
        }

        protected virtual DataTable GetAll(DataTable table, string what)
        {
            DataTable result = table.Clone();
            ListToDataTable(Get(ordersReadAll[what]), result);
            return result;
        }

        public virtual DataSet GetRange(DataSet dataSet, int start, int end, string what)
        {
            DataTable table = dataSet.Tables[what].Clone();
            ListToDataTable(GetRange(ordersReadRange[what], start, end), table);
            DataSet result = new DataSet();
            result.Tables.Add(table);
            return result;
        }

        public virtual CommResult SendAll(DataSet dataSet, string where)
        {
            return SendAll(dataSet.Tables[where], where);
        }

        protected virtual CommResult SendAll(DataTable table, string where)
        {
            return SendAll(ordersSend[where], table);
        }

        public virtual CommResult SendSelected(DataSet dataSet, DataTable selected, string where)
        {
            return SendAll(selected, where);
        }
        #endregion Get and Send operations

        #region documents
        /// <summary>
        /// Adds a row made with NewRow() of the document's table. A text longer than its column's
        /// MaxLength is cut to fit and counted as an info; a row the table refuses is not added,
        /// is counted as a warning and gives false.
        /// </summary>
        public virtual bool ImportRow(DataRow row, string tableName)
        {
            DataTable table = dataSet.Tables[tableName];
            foreach (DataColumn column in table.Columns)
            {
                string text = row[column] as string;
                if (column.MaxLength > 0 && text != null && text.Length > column.MaxLength)
                {
                    row[column] = text.Substring(0, column.MaxLength);
                    infos[tableName] = infos.GetValueOrDefault(tableName) + 1;
                }
            }
            try
            {
                table.Rows.Add(row);
                return true;
            }
            catch (ConstraintException)
            {
                warnings[tableName] = warnings.GetValueOrDefault(tableName) + 1;
                return false;
            }
        }

        public virtual int GetWarningsCount(string tableName)
        {
            return warnings.GetValueOrDefault(tableName);
        }

        public virtual int GetInfosCount(string tableName)
        {
            return infos.GetValueOrDefault(tableName);
        }

        /// <summary>
        /// Takes the tables of another document over into this module's document, except the
        /// tables in DontInheritTables.
        /// </summary>
        public void InheritTables(DataSet source)
        {
            List<string> dontInherit = DontInheritTables;
            foreach (DataTable table in source.Tables)
            {
                if (dontInherit.Contains(table.TableName) || !dataSet.Tables.Contains(table.TableName))
                    continue;
                DataTable target = dataSet.Tables[table.TableName];
                target.Clear();
                target.Merge(table, false, MissingSchemaAction.Ignore);
            }
        }

        /// <summary>
        /// The PLU list view: one row per PLU of the table, one column per definition.
        /// </summary>
        public DataTable GetPLUView(DataTable pluTable, ColumnDefinition[] columnDefinitions)
        {
            DataTable view = new DataTable(pluTable.TableName);
            foreach (ColumnDefinition column in columnDefinitions)
            {
                view.Columns.Add(column.Name, typeof(object));
            }
            foreach (DataRow row in pluTable.Rows)
            {
                AddPLURow(view, row, columnDefinitions);
            }
            return view;
        }

        protected virtual void AddPLURow(DataTable pluTable, DataRow row, ColumnDefinition[] columnDefinitions)
        {
            pluTable.Rows.Add(columnDefinitions.Select(column => row[column.ColumnName]).ToArray());
        }

        /// <summary>
        /// The tax group number as its letter: 0 is "A".
        /// </summary>
        protected virtual string ConvertPTU(object value)
        {
            return ((char)('A' + Convert.ToInt32(value))).ToString();
        }

        /// <summary>
        /// The price with two decimals.
        /// </summary>
        protected virtual string ConvertPrice(object value)
        {
            return Convert.ToDecimal(value).ToString("0.00", CultureInfo.InvariantCulture);
        }
        #endregion documents
    }
}
