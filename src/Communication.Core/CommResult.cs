using System;

namespace Communication.Core
{
    /// <summary>
    /// The register's answer to a send.
    /// </summary>
    public class CommResult
    {
        public bool IsSuccess { get; private set; }

        /// <summary>
        /// The 1-based number of the record the register refused, 0 when none.
        /// </summary>
        public int Exchanges { get; set; }

        public string Message { get; private set; }

        public static CommResult GetSuccess()
        {
            return new CommResult { IsSuccess = true, Message = String.Empty };
        }

        public static CommResult GetFailure(int exchanges, string message)
        {
            return new CommResult { IsSuccess = false, Exchanges = exchanges, Message = message };
        }
    }
}
