/*
 * Loads every cell of an xlsx workbook, read-only, into flat ExcelStructure records that
 * ExcelReportManager then sorts into report keys, tables, texts and configuration. The constructor
 * only checks the path. ReadExcelFile then walks each sheet, row and cell in document order. For
 * each cell it resolves shared strings and attaches the merged range that starts or ends at that
 * cell, the Row and Cell elements and the matching Column definition. Each sheet's default row
 * height, when the sheet declares one, is recorded by sheet name alongside.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    /// <summary>
    ///  Class for reading an xlsx file
    /// </summary>
    internal class ExcelReader
    {
        /// <summary>
        /// Fails early on an empty or missing path, so ReadExcelFile can open the stored name
        /// without further checks.
        /// </summary>
        internal ExcelReader(string Filename)
        {
            if (string.IsNullOrEmpty(Filename)) throw new ArgumentNullException("Filename");
            if (!File.Exists(Filename)) throw new FileNotFoundException("Filename does not exist");
            filename = Filename;
        }

        /// <summary>
        /// Appends to both caller-owned collections rather than replacing them. defaultRowHeight
        /// must not already hold a sheet name of this workbook, because Dictionary.Add throws on a
        /// duplicate key.
        /// </summary>
        internal void ReadExcelFile(ref List<ExcelStructure> mylist, ref Dictionary<string, double> defaultRowHeight)
        {
            try
            {
                // Opened with false, so the package is read-only and the template on disk is not
                // modified; the using block closes it even when a cell throws.
                using (SpreadsheetDocument doc = SpreadsheetDocument.Open(filename, false))
                {
                    WorkbookPart wbPart = doc.WorkbookPart;

                    Sheets sheets = wbPart.Workbook.Sheets;
                    foreach (Sheet sheet in sheets)
                    {
                        WorksheetPart wsPart = (WorksheetPart)wbPart.GetPartById(sheet.Id);

                        // contains numbers and references to the text entry (if string)

                        SheetData sheetData = wsPart.Worksheet.Elements<SheetData>().First();

                        if (wsPart.Worksheet.SheetFormatProperties != null && wsPart.Worksheet.SheetFormatProperties.DefaultRowHeight.HasValue)
                        {
                            defaultRowHeight.Add(sheet.Name, wsPart.Worksheet.SheetFormatProperties.DefaultRowHeight.Value);
                        }

                        // Collected once per sheet, so every cell of that sheet is matched against
                        // the same list of ranges.
                        List<string> mergedCells = new List<string>();
                        if (wsPart.Worksheet.Elements<MergeCells>().Count() != 0)
                            foreach (MergeCell mergedCell in wsPart.Worksheet.Elements<MergeCells>().First().Elements<MergeCell>())
                            {
                                if (mergedCell.Reference.HasValue)
                                    mergedCells.Add(mergedCell.Reference.Value);
                            }

                        //Iterate through every cell within the cells contained in rows
                        foreach (Row row in sheetData.Elements<Row>())
                        {
                            foreach (Cell c in row.Elements<Cell>())
                            {
                                ExcelStructure es = new ExcelStructure();
                                es.CellReference = c.CellReference;
                                es.Sheet = sheet.Name;

                                // Only the corners named in the range string match: for "A1:C3"
                                // the cells A1 and C3 get Merged = "A1:C3", while B2 keeps Merged
                                // unset. When several ranges match, the last one wins.
                                foreach (string merge in mergedCells)
                                {
                                    string[] mc = merge.Split(':');
                                    if ((mc[0] == c.CellReference.Value) || (mc[1] == c.CellReference.Value))
                                        es.Merged = merge;
                                }

                                if ((c.DataType != null) && (c.DataType == DocumentFormat.OpenXml.Spreadsheet.CellValues.SharedString))
                                {
                                    SharedStringTablePart shareStringPart = doc.WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();

                                    SharedStringItem[] items = shareStringPart.SharedStringTable.Elements<SharedStringItem>().ToArray();
                                    // The cell text is an index into the workbook's shared string
                                    // table, so a value of "3" takes the InnerText of the fourth
                                    // item.
                                    es.Value = items[int.Parse(c.CellValue.Text)].InnerText;
                                }
                                else
                                {
                                    if (c.CellValue != null)
                                    {
                                        es.Value = c.CellValue.Text;
                                    }
                                }
                                es.Row = (Row)c.Parent;
                                es.Cell = c;

                                // The parent chain is Row, SheetData, Worksheet. The first Column
                                // in that worksheet's Columns element whose Min..Max covers the
                                // cell's computed index becomes es.Column; a Column with Min 2 and
                                // Max 4, for example, is chosen for an index of 3. Cells outside
                                // every range keep Column unset.
                                if (c.Parent.Parent.Parent.Elements<Columns>().FirstOrDefault() != null)
                                {

                                    Columns columns = c.Parent.Parent.Parent.Elements<Columns>().FirstOrDefault();

                                    foreach (Column column in columns)
                                    {
                                        uint columnIndex = ExcelReportUtils.ColumnNameToNumber(c.CellReference.ToString());
                                        if (column.Min.Value <= columnIndex && columnIndex <= column.Max.Value)
                                        {

                                            es.Column = column;
                                            break;
                                        }
                                    }
                                }
                                // Empty cells get a one-character placeholder, so ReadData and
                                // FindCurrentRow can read Value[0] without a null check.
                                if (es.Value == null) es.Value = "\u0008";
                                mylist.Add(es);

                            }
                        }

                    }
                }
            }
            catch (IOException ex)
            {
                throw ex;
            }

        }

        private string filename;
    }
}
