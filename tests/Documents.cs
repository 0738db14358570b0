using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Communication.Core;
using Modules.Core;
using Stubs;

namespace Tests
{
    /// <summary>
    /// Builds documents and hands them, with the register's stand-in, to a module as the host does.
    /// </summary>
    internal static class Documents
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>
        {
            { "i", typeof(int) }, { "d", typeof(double) }, { "s", typeof(string) }, { "b", typeof(bool) }, { "t", typeof(DateTime) }
        };

        /// <summary>
        /// Adds a table of columns "name:type", the type a letter of i, d, s, b, t; "name:type*n"
        /// adds the columns name0 to name(n-1).
        /// </summary>
        public static DataTable AddTable(this DataSet document, string name, string columns, params object[][] rows)
        {
            DataTable table = document.Tables.Add(name);
            foreach (string column in columns.Split(' '))
            {
                string[] parts = column.Split(':', '*');
                if (parts.Length == 2)
                    table.Columns.Add(parts[0], Types[parts[1]]);
                else
                    for (int i = 0; i < int.Parse(parts[2]); i++)
                        table.Columns.Add(parts[0] + i, Types[parts[1]]);
            }
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        public static T Module<T>(DataSet document, Register register) where T : POSClient, new()
        {
            return new T { DataSet = document, Port = register };
        }

        public static Register Register(string order, params object[][] records)
        {
            return new Register().With(order, records);
        }

        public static Register With(this Register register, string order, params object[][] records)
        {
            register.Records[order] = new List<IList<object>>();
            foreach (object[] record in records)
                register.Records[order].Add(new List<object>(record));
            return register;
        }

        /// <summary>
        /// Each row's values, joined by spaces.
        /// </summary>
        public static string[] Lines(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(row => String.Join(" ", row.ItemArray)).ToArray();
        }

        /// <summary>
        /// Each record the register holds under the order, joined by spaces.
        /// </summary>
        public static string[] Lines(Register register, string order)
        {
            return register.Records[order].Select(record => String.Join(" ", record)).ToArray();
        }

        /// <summary>
        /// A row of count columns, with the values at the given columns: column, value, ...
        /// </summary>
        public static object[] Sparse(int count, params object[] columnsAndValues)
        {
            object[] row = new object[count];
            for (int i = 0; i < columnsAndValues.Length; i += 2)
                row[(int)columnsAndValues[i]] = columnsAndValues[i + 1];
            return row;
        }
    }

    /// <summary>
    /// The register's stand-in, with the parameters of each read written down.
    /// </summary>
    internal class AskedPort : IPort
    {
        public readonly Register Register;
        public readonly Dictionary<string, List<IList<object>>> Asked = new Dictionary<string, List<IList<object>>>();

        public AskedPort(Register register)
        {
            Register = register;
        }

        public List<IList<object>> Get(string order, List<IList<object>> parameters)
        {
            Asked[order] = parameters;
            return Register.Get(order, parameters);
        }

        public CommResult Send(string order, List<IList<object>> records)
        {
            return Register.Send(order, records);
        }
    }
}
