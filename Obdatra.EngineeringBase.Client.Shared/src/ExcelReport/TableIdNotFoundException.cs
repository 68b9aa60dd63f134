using System;

namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    /// <summary>
    ///  The template holds no report table with the asked id
    /// </summary>
    public class TableIdNotFoundException : Exception
    {
        /// <summary>
        /// The message is handed unchanged to Exception; no inner exception is kept.
        /// </summary>
        public TableIdNotFoundException(string message)
            : base(message)
        {
        }
    }
}
