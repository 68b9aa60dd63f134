/*
 * Converts between spreadsheet cell references and their 1-based row and column numbers, and adds
 * worksheets to an Open XML workbook.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    internal static class ExcelReportUtils
    {
        // Column number of a cell reference (B7 -> 2)
        internal static uint ColumnNameToNumber(string reference)
        {
            uint number = 0;
            // Column letters form a base-26 number with A as 1 and no zero digit, so "AB7" gives
            // 1, then 1*26+2 = 28; lowercase letters count the same.
            foreach (char c in reference.ToUpperInvariant().TakeWhile(char.IsLetter))
                number = number * 26 + (uint)(c - 'A' + 1);
            return number;
        }

        // Row number of a cell reference (B7 -> 7)
        internal static uint GetRowIndex(string reference)
        {
            // The row is the text after the leading letters; a reference without digits makes
            // uint.Parse throw.
            return uint.Parse(new string(reference.SkipWhile(char.IsLetter).ToArray()));
        }

        // Column name of a column number (2 -> B)
        internal static string GetExcelColumnName(uint column)
        {
            uint dividend = column;
            string columnName = String.Empty;
            while (dividend > 0)
            {
                // Subtracting 1 first turns the 1-based digit into an offset from 'A'; 28 gives
                // offset 1 ('B') and leaves 1, which gives 'A', so "AB". Column 0 gives an empty
                // name.
                uint modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }

        internal static string GetReference(uint row, string columnName)
        {
            return columnName + row.ToString();
        }

        // Adds an empty worksheet and its entry in the workbook
        internal static WorksheetPart InsertWorksheet(SpreadsheetDocument document, string name)
        {
            WorkbookPart workbookPart = document.WorkbookPart;
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());

            // A workbook without a Sheets element gets a new one.
            Sheets sheets = workbookPart.Workbook.GetFirstChild<Sheets>() ?? workbookPart.Workbook.AppendChild(new Sheets());
            // The new sheet id is one above the highest existing id, or 1 in an empty workbook.
            uint sheetId = 1;
            if (sheets.Elements<Sheet>().Any())
                sheetId = sheets.Elements<Sheet>().Max(s => s.SheetId.Value) + 1;
            sheets.Append(new Sheet() { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId, Name = name });
            return worksheetPart;
        }
    }
}
