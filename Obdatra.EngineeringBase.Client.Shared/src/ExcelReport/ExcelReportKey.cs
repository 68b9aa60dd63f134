namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    /// <summary>
    ///  A single value of the template (cell P_&lt;key&gt;)
    /// </summary>
    internal class ExcelReportKey
    {
        internal ExcelReportKey(ExcelStructure efs)
        {
            ExcelStructure = efs;
        }

        internal ExcelStructure ExcelStructure { get; private set; }

        // Value set by the caller
        internal object ValueObject { get; set; }

        /// <summary>
        /// SaveAs writes this only when ValueObject is null; ValueObject takes precedence.
        /// </summary>
        internal string Value { get; set; }
    }
}
