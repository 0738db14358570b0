/*
 * Command-line host that finds every non-abstract POSClient subclass in the module assembly by
 * reflection, picks the first one whose supported models include the name given first, and runs
 * one command with it. Every command except list and info first loads the document named by the
 * last argument into the module's DataSet. Commands that talk to the register also load the
 * register from the second-to-last argument into Port. Results are only printed, and the exit code
 * is 0 on success, 1 for bad usage and 2 when a send is refused.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using log4net;
using log4net.Config;
using Communication.Core;
using Modules.Core;
using Modules.NEO;
using Stubs;

namespace Example
{
    /// <summary>
    /// Does the host program's part: picks the module that takes a register model, hands it a
    /// document and the register's stand-in, and prints what comes back. It writes no file.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each alternative is one accepted argument shape; the model name is quoted because
        /// display names contain spaces.
        /// </summary>
        private const string Usage = "list | \"<model>\" info | \"<model>\" read|send <table> <register.json> <document.xml>"
            + " | \"<model>\" range <start> <end> <register.json> <document.xml> | \"<model>\" selected <id,id,...> <register.json> <document.xml>"
            + " | \"<model>\" import <table> <source.xml> <document.xml> | \"<model>\" view <document.xml> | \"<model>\" inherit <source.xml> <document.xml>";

        public static int Main(string[] args)
        {
            // Sets up console logging for the module assembly's log4net repository, so the
            // modules' log output appears next to the printed results.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(POSClient).Assembly));
            if (args.Length == 1 && args[0] == "list")
            {
                // Prints one line per supported model with its module class name, adding lite when
                // the class or a base class carries AvailableInLiteAttribute.
                foreach (POSClient module in Modules())
                    foreach (DeviceVersion device in module.GetSupportedDevices())
                        Console.WriteLine("{0}\t{1}{2}", device.DisplayName, module.GetType().Name,
                            module.GetType().IsDefined(typeof(AvailableInLiteAttribute), true) ? "\tlite" : "");
                return 0;
            }
            // Fewer than two arguments or an unknown model leave client null and lead to the usage
            // text. Names are matched exactly, case included, and the first module in class-name
            // order wins.
            POSClient client = args.Length < 2 ? null : Modules().FirstOrDefault(module => module.GetSupportedDevices().Any(device => device.DisplayName == args[0]));
            if (client == null)
            {
                Console.WriteLine(Usage);
                return 1;
            }
            if (args[1] == "info")
            {
                Console.WriteLine("{0}\tOverrideNonFisalOrders {1}", client.Name, client.OverrideNonFisalOrders);
                foreach (CableSchemaDescription schema in client.CableSchemas)
                    Console.WriteLine("{0}\t{1}\t{2} bytes", schema.Name, schema.Description.Replace("\n", " "), schema.Picture.Length);
                return 0;
            }
            // The document path is always the last argument, whatever the command.
            client.DataSet = ReadDocument(args[args.Length - 1]);
            // Only these commands talk to the register; for range, the register file still sits
            // second to last, after the two bounds.
            if (new[] { "read", "send", "range", "selected" }.Contains(args[1]))
                client.Port = Register.Load(args[args.Length - 2]);
            // The DataTableCollection indexer gives null when the document has no such table; only
            // selected and view use this value.
            DataTable plu = client.DataSet.Tables[Neo101.PLUTABLE];
            switch (args[1])
            {
                case "read":
                    Print(client.GetAll(client.DataSet, args[2]));
                    return 0;
                case "send":
                    return Report(client.SendAll(client.DataSet, args[2]));
                case "range":
                    Print(client.GetRange(client.DataSet, int.Parse(args[2]), int.Parse(args[3]), Neo101.PLUTABLE));
                    return 0;
                case "selected":
                    DataTable selected = plu.Clone();
                    // Ids are compared as text with each row's first column, so they must be
                    // written exactly as that column prints, with no spaces.
                    string[] ids = args[2].Split(',');
                    foreach (DataRow row in plu.Rows)
                        if (ids.Contains(row[0].ToString()))
                            selected.ImportRow(row);
                    return Report(client.SendSelected(client.DataSet, selected, Neo101.PLUTABLE));
                case "import":
                    DataTable target = client.DataSet.Tables[args[2]];
                    // Rows come from the same-named table of the source document; each copy is
                    // built on the target's schema and handed to ImportRow, which decides whether
                    // it is added.
                    foreach (DataRow sourceRow in ReadDocument(args[3]).Tables[args[2]].Rows)
                    {
                        DataRow row = target.NewRow();
                        row.ItemArray = sourceRow.ItemArray;
                        client.ImportRow(row, args[2]);
                    }
                    Print(target);
                    Console.WriteLine("warnings {0}, infos {1}", client.GetWarningsCount(args[2]), client.GetInfosCount(args[2]));
                    return 0;
                case "view":
                    Print(client.GetPLUView(plu, plu.Columns.Cast<DataColumn>()
                        .Select(column => new ColumnDefinition { Name = column.ColumnName, ColumnName = column.ColumnName }).ToArray()));
                    return 0;
                case "inherit":
                    client.InheritTables(ReadDocument(args[2]));
                    Print(client.DataSet);
                    return 0;
            }
            Console.WriteLine(Usage);
            return 1;
        }

        /// <summary>
        /// One instance of every module class.
        /// </summary>
        private static IEnumerable<POSClient> Modules()
        {
            // Select is lazy, so each enumeration creates fresh instances, and every module class
            // needs a public parameterless constructor. Ordering by name keeps the list output and
            // the model lookup stable.
            return typeof(Neo101).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(POSClient)) && !type.IsAbstract)
                .OrderBy(type => type.Name)
                .Select(type => (POSClient)Activator.CreateInstance(type));
        }

        private static DataSet ReadDocument(string path)
        {
            DataSet document = new DataSet();
            // ReadSchema takes column types from a schema inside the file, so the document must
            // carry its own inline schema.
            document.ReadXml(path, XmlReadMode.ReadSchema);
            return document;
        }

        private static int Report(CommResult result)
        {
            Console.WriteLine(result.IsSuccess ? "sent" : "refused row " + result.Exchanges + ": " + result.Message);
            return result.IsSuccess ? 0 : 2;
        }

        private static void Print(DataSet document)
        {
            foreach (DataTable table in document.Tables)
                Print(table);
        }

        private static void Print(DataTable table)
        {
            Console.WriteLine("{0}:", table.TableName);
            Console.WriteLine(String.Join("\t", table.Columns.Cast<DataColumn>().Select(column => column.ColumnName)));
            foreach (DataRow row in table.Rows)
                Console.WriteLine(String.Join("\t", row.ItemArray));
        }
    }
}
