using DocumentFormat.OpenXml.Spreadsheet;

namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    /// <summary>
    ///  One cell of the template, as the ExcelReader reads it
    /// </summary>
    internal class ExcelStructure
    {
        internal string Sheet { get; set; }
        internal string CellReference { get; set; }
        internal string Value { get; set; }

        // Range of the merged cells that start or end in this cell, else null
        internal string Merged { get; set; }

        internal Row Row { get; set; }
        internal Cell Cell { get; set; }
        internal Column Column { get; set; }

        // 1-based row number, from the cell reference
        internal uint iRow
        {
            get { return ExcelReportUtils.GetRowIndex(CellReference); }
        }

        // 1-based column number, from the cell reference
        internal uint iColumn
        {
            get { return ExcelReportUtils.ColumnNameToNumber(CellReference); }
        }
    }
}
