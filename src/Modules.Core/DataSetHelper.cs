using System.Collections.Generic;
using System.Data;

namespace Modules.Core
{
    /// <summary>
    /// Moves record fields between the register's lists and the document's rows.
    /// </summary>
    public static class DataSetHelper
    {
        /// <summary>
        /// Copies list[index..index+count) into row[column..column+count).
        /// </summary>
        public static void CopyToRow(this DataRow row, int column, IList<object> list, int index, int count)
        {
            for (int i = 0; i < count; i++)
            {
                row[column + i] = list[index + i];
            }
        }

        /// <summary>
        /// Appends row[column..column+count) to the list.
        /// </summary>
        public static void CopyToList(this DataRow row, int column, IList<object> list, int count)
        {
            for (int i = 0; i < count; i++)
            {
                list.Add(row[column + i]);
            }
        }

        /// <summary>
        /// Appends the named columns to the list, in the order of the names.
        /// </summary>
        public static void CopyToList(this DataRow row, string tableName, IList<object> list, params string[] names)
        {
            foreach (string name in names)
            {
                list.Add(row[tableName.GetColumnName(name)]);
            }
        }

        /// <summary>
        /// The documents name their columns by their keys, so the column of a key is the key.
        /// </summary>
        public static string GetColumnName(this string tableName, string name)
        {
            return name;
        }

        /// <summary>
        /// The column's value, or the default where the column is absent or null.
        /// </summary>
        public static object GetValue(string columnName, DataRow row, object defaultValue)
        {
            if (!row.Table.Columns.Contains(columnName) || row.IsNull(columnName))
                return defaultValue;
            return row[columnName];
        }

        /// <summary>
        /// Copies the list from field skip on into row[column..].
        /// </summary>
        public static void AddListToRow(this DataRow row, IList<object> list, int column, int skip)
        {
            row.CopyToRow(column, list, skip, list.Count - skip);
        }

        /// <summary>
        /// A copy of the table's layout with one row that holds every list's fields one after
        /// another.
        /// </summary>
        public static DataTable MergeListsIntoRow(this DataTable table, List<IList<object>> lists)
        {
            DataTable result = table.Clone();
            DataRow row = result.NewRow();
            int column = 0;
            foreach (IList<object> list in lists)
            {
                row.AddListToRow(list, column, 0);
                column += list.Count;
            }
            result.Rows.Add(row);
            return result;
        }
    }
}
