using System.Collections.Generic;

namespace Communication.Core
{
    /// <summary>
    /// The line to the register. An order names a table and the way: "PTUGet" reads the tax
    /// rates, "PTUSend" writes them.
    /// </summary>
    public interface IPort
    {
        /// <summary>
        /// Reads the records the register answers to the order, asked with the parameter records.
        /// </summary>
        List<IList<object>> Get(string order, List<IList<object>> parameters);

        /// <summary>
        /// Writes the records under the order.
        /// </summary>
        CommResult Send(string order, List<IList<object>> records);
    }
}
