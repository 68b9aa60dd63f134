/*
 * Builds small .xlsx workbooks from sheet, reference and text triples, and reads a finished report
 * back into a reference-to-text dictionary. WriteTemplate creates the package, ChangeSheet reopens
 * it for edits WriteTemplate cannot express, and ReadSheet opens the result read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

/// <summary>Writes small .xlsx templates and reads reports back, for the ExcelReport tests.</summary>
internal static class ExcelFiles
{
    // cells: sheet name, cell reference, text (kept as shared strings, as Excel keeps them)
    internal static void WriteTemplate(string path, params (string Sheet, string Reference, string Text)[] cells)
    {
        using (SpreadsheetDocument doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = doc.AddWorkbookPart();
            workbookPart.Workbook = new Workbook(new Sheets());
            SharedStringTablePart stringPart = workbookPart.AddNewPart<SharedStringTablePart>();
            stringPart.SharedStringTable = new SharedStringTable();
            uint sheetId = 1;
            // Sheets appear in the order of their first cell and get SheetId 1, 2 and so on.
            foreach (var sheet in cells.GroupBy(c => c.Sheet))
            {
                WorksheetPart sheetPart = workbookPart.AddNewPart<WorksheetPart>();
                SheetData data = new SheetData();
                // Rows are written in ascending row number, the order the spreadsheet format
                // expects within sheetData.
                foreach (var row in sheet.GroupBy(c => RowOf(c.Reference)).OrderBy(r => r.Key))
                {
                    Row excelRow = new Row { RowIndex = row.Key };
                    // Ordering by length first keeps the column letters in column order, so Z4
                    // comes before AA4, which a plain text sort would reverse.
                    foreach (var cell in row.OrderBy(c => c.Reference.Length).ThenBy(c => c.Reference))
                    {
                        // Every cell gets its own shared-string item, even for repeated text, so
                        // its index is the table size minus one after appending: the third cell
                        // written gets index 2.
                        stringPart.SharedStringTable.AppendChild(new SharedStringItem(new Text(cell.Text)));
                        excelRow.AppendChild(new Cell
                        {
                            CellReference = cell.Reference,
                            DataType = CellValues.SharedString,
                            CellValue = new CellValue((stringPart.SharedStringTable.Count() - 1).ToString())
                        });
                    }
                    data.AppendChild(excelRow);
                }
                sheetPart.Worksheet = new Worksheet(data);
                workbookPart.Workbook.Sheets.AppendChild(new Sheet { Id = workbookPart.GetIdOfPart(sheetPart), SheetId = sheetId++, Name = sheet.Key });
            }
        }
    }

    // changes the worksheet of a sheet in place (columns, drawings and the like that WriteTemplate does not write)
    internal static void ChangeSheet(string path, string sheetName, Action<WorksheetPart> change)
    {
        using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path, true))
        {
            Sheet sheet = doc.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Single(s => s.Name == sheetName);
            // The document was opened for editing, so the changes made by the callback are written
            // back when it is disposed.
            change((WorksheetPart)doc.WorkbookPart.GetPartById(sheet.Id));
        }
    }

    // reference -> text of every cell of a sheet
    internal static Dictionary<string, string> ReadSheet(string path, string sheetName)
    {
        using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path, false))
        {
            Sheet sheet = doc.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Single(s => s.Name == sheetName);
            Worksheet worksheet = ((WorksheetPart)doc.WorkbookPart.GetPartById(sheet.Id)).Worksheet;
            // ToDictionary throws if a reference occurs twice, and a cell of shared-string type
            // would yield its table index rather than its text.
            return worksheet.Descendants<Cell>().ToDictionary(c => c.CellReference.Value,
                c => c.InlineString != null ? c.InlineString.InnerText : c.CellValue.Text);
        }
    }

    private static uint RowOf(string reference)
    {
        // Drops the leading column letters and parses the rest, so AB12 gives 12, and a reference
        // without digits makes Parse throw.
        return uint.Parse(new string(reference.SkipWhile(char.IsLetter).ToArray()));
    }
}
