// Stands in for the cash register, a device that can't be had here. It is not the register: it
// keeps the records sent under each order, answers a read with the records it holds under that
// order, and refuses a send at the record number set for that order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Communication.Core;

namespace Stubs
{
    public class Register : IPort
    {
        /// <summary>
        /// The records held under each order name.
        /// </summary>
        public Dictionary<string, List<IList<object>>> Records { get; } = new Dictionary<string, List<IList<object>>>();

        /// <summary>
        /// The 1-based number of the record at which a send of that order is refused.
        /// </summary>
        public Dictionary<string, int> Refuse { get; } = new Dictionary<string, int>();

        public List<IList<object>> Get(string order, List<IList<object>> parameters)
        {
            List<IList<object>> records;
            if (!Records.TryGetValue(order, out records))
                records = new List<IList<object>>();
            Write("read", order, records);
            return records.Select(record => (IList<object>)new List<object>(record)).ToList();
        }

        public CommResult Send(string order, List<IList<object>> records)
        {
            Write("sent", order, records);
            int refused;
            if (Refuse.TryGetValue(order, out refused) && refused <= records.Count)
                return CommResult.GetFailure(refused, "record " + refused + " refused");
            Records[order] = records;
            return CommResult.GetSuccess();
        }

        /// <summary>
        /// Loads {"records": {"PTUGet": [[2300, 800]], ...}, "refuse": {"PLUcodesSend": 2}}.
        /// </summary>
        public static Register Load(string path)
        {
            Register register = new Register();
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement element;
                if (document.RootElement.TryGetProperty("records", out element))
                    foreach (JsonProperty order in element.EnumerateObject())
                        register.Records[order.Name] = order.Value.EnumerateArray()
                            .Select(record => (IList<object>)record.EnumerateArray().Select(ToValue).ToList()).ToList();
                if (document.RootElement.TryGetProperty("refuse", out element))
                    foreach (JsonProperty order in element.EnumerateObject())
                        register.Refuse[order.Name] = order.Value.GetInt32();
            }
            return register;
        }

        /// <summary>
        /// A number with a point is a double, one without an int; a text "yyyy-MM-dd HH:mm:ss" is
        /// a DateTime.
        /// </summary>
        private static object ToValue(JsonElement value)
        {
            DateTime date;
            switch (value.ValueKind)
            {
                case JsonValueKind.Number:
                    return value.GetRawText().Contains('.') ? value.GetDouble() : (object)value.GetInt32();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.String:
                    if (DateTime.TryParseExact(value.GetString(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        return date;
                    return value.GetString();
                default:
                    return null;
            }
        }

        private static void Write(string way, string order, List<IList<object>> records)
        {
            Console.WriteLine("{0} {1}: {2}", way, order, String.Join(" ", records.Select(record => "[" + String.Join(", ", record) + "]")));
        }
    }
}
