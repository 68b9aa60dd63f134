/*
 * Fills a copy of an Excel template workbook with values through the Open XML SDK.
 * CopyOpenAndCleanTemplate copies and opens the template, registers an ExcelWorksheet for each
 * sheet and empties its rows. WriteIntoSheet buffers values per sheet in sorted row and cell maps,
 * together with column formats and merge ranges, taking style from template cells, rows and
 * columns. SaveSheet then writes the buffered data into each sheet's XML, translates sheet names
 * in angle brackets and closes the document. CopyOpenAndCleanTemplate must run first: without it
 * m_document stays null and SaveSheet writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml;
using System.IO;
using System.Globalization;
using System.Diagnostics;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;

namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    internal class ExcelWriter
    {
        /// <summary>
        /// Builds its own Cell holding value, reference and copied style index; AppendTo adds a
        /// deep clone, so m_Cell itself is never attached to the sheet.
        /// </summary>
        [DebuggerDisplay("Reference={m_Cell.CellReference.Value}")]
        internal class ExcelCell
        {
            internal Cell m_Cell;
            private object Val;

            /// <summary>
            /// Value, reference and style are set in that order on a fresh Cell.
            /// </summary>
            internal ExcelCell(object Value, string Reference, Cell Template)
            {
                this.Val = Value;
                this.m_Cell = new Cell();
                SetValue(Value);
                SetReference(Reference);
                SetStyle(Template);
            }
            /// <summary>
            /// Numbers become numeric cells and everything else becomes an inline string. Non-int
            /// numbers are rounded to four places, e.g. 1.23456 gives "1.2346", and 2.5 gives
            /// "2.5000"; an int 7 gives "7".
            /// </summary>
            internal void SetValue(object Value)
            {
                // NaN, infinity and numbers beyond the decimal range are written as text
                if ((Value is float || Value is double || Value is int || Value is decimal) && Math.Abs(Convert.ToDouble(Value)) < (double)decimal.MaxValue)
                {
                    m_Cell.DataType = CellValues.Number;
                    NumberFormatInfo nferDotSymbol = new NumberFormatInfo();
                    nferDotSymbol.NumberDecimalSeparator = ".";
                    decimal fValue = Convert.ToDecimal(Value, nferDotSymbol);
                    CellValue cellValue = new CellValue();
                    if (!(Value is int))
                    {
                        // The "0.0000" format uses the current culture, so a culture with a comma
                        // separator yields "1,2346", which Replace turns back into the "1.2346"
                        // that the file format expects.
                        cellValue.Text = fValue.ToString("0.0000").Replace(',', '.');
                    }
                    else
                        cellValue.Text = Value.ToString();

                    // AddCell calls SetValue again on an existing cell, so an existing CellValue
                    // is replaced instead of a second one being appended.
                    if (m_Cell.CellValue == null)
                        m_Cell.AppendChild(cellValue);
                    else
                        m_Cell.CellValue = cellValue;
                }
                else
                {
                    m_Cell.DataType = CellValues.InlineString;
                    InlineString inlinestring = new InlineString();
                    Text text = new Text();
                    text.Text = Value.ToString();
                    inlinestring.AppendChild(text);

                    if (m_Cell.InlineString == null)
                        m_Cell.AppendChild(inlinestring);
                    else
                        m_Cell.InlineString = inlinestring;
                }
            }

            internal void SetReference(string Reference)
            {
                m_Cell.CellReference = Reference;
            }

            /// <summary>
            /// Only the style index is copied; when the template cell has none, the cell keeps any
            /// index it already has.
            /// </summary>
            internal void SetStyle(Cell TemplateCell)
            {
                if (TemplateCell.StyleIndex != null)
                {
                    if (m_Cell.StyleIndex == null)
                        m_Cell.StyleIndex = new UInt32Value(TemplateCell.StyleIndex.Value);
                    else
                        m_Cell.StyleIndex.Value = TemplateCell.StyleIndex.Value;
                }
            }
            internal void AppendTo(ExcelRow Row)
            {
                Row.m_Row.AppendChild<OpenXmlElement>(this.m_Cell.CloneNode(true));
            }
        }
        /// <summary>
        /// Copies width and style from a template column range, placed at ColumnIndex but spanning
        /// as many columns as the template; e.g. template Min 3 Max 5 at index 7 gives Min 7 Max 9.
        /// </summary>
        internal class ExcelColumn
        {
            private Column m_Column;
            internal ExcelColumn(Column TemplateColumn, uint ColumnIndex)
            {
                m_Column = new Column();
                m_Column.Min = new UInt32Value(ColumnIndex);
                m_Column.Max = new UInt32Value(ColumnIndex + (TemplateColumn.Max.Value - TemplateColumn.Min.Value));

                if (TemplateColumn.CustomWidth != null)
                    m_Column.CustomWidth = new BooleanValue(TemplateColumn.CustomWidth.Value);
                if (TemplateColumn.Width != null)
                    m_Column.Width = new DoubleValue(TemplateColumn.Width.Value);
                if (TemplateColumn.Style != null)
                    m_Column.Style = new UInt32Value(TemplateColumn.Style.Value);
            }
            /// <summary>
            /// Needs the sheet's SheetData to exist, because a new Columns element is inserted
            /// before it; AppendToDocument creates SheetData before it calls this.
            /// </summary>
            internal void AppendTo(ExcelWorksheet Worksheet)
            {
                if (Worksheet.m_Worksheet != null)
                {
                    Worksheet worksheet = Worksheet.m_Worksheet;

                    // Get the Columns
                    Columns cs = worksheet.Elements<Columns>().FirstOrDefault();

                    // If not exist, Create a Columns and Insert it before <SheetData>
                    if (cs == null)
                    {
                        cs = new Columns();
                        worksheet.InsertBefore(cs, worksheet.Elements<SheetData>().First());
                    }

                    // Column ranges must not overlap and must be sorted: the new column replaces the part of
                    // each existing range that it covers, and is inserted before the first range behind it
                    foreach (Column column in cs.Elements<Column>().Where(x => x.Min.Value <= m_Column.Max.Value && x.Max.Value >= m_Column.Min.Value).ToList())
                    {
                        // Example: existing range 5–10 and new range 7–8. A clone covering 9–10 is
                        // inserted after the original, which is then trimmed to 5–6; the new range
                        // later goes before 9–10, leaving 5–6, 7–8, 9–10.
                        if (column.Max.Value > m_Column.Max.Value)
                        {
                            Column behind = (Column)column.CloneNode(true);
                            behind.Min = new UInt32Value(m_Column.Max.Value + 1);
                            column.InsertAfterSelf(behind);
                        }
                        // A range that starts inside the new one has no part in front of it and is
                        // removed.
                        if (column.Min.Value < m_Column.Min.Value)
                            column.Max = new UInt32Value(m_Column.Min.Value - 1);
                        else
                            column.Remove();
                    }
                    Column next = cs.Elements<Column>().FirstOrDefault(x => x.Min.Value > m_Column.Max.Value);
                    if (next != null)
                        cs.InsertBefore(m_Column, next);
                    else
                        cs.AppendChild(m_Column);
                }
            }
        }
        /// <summary>
        /// Cells are keyed by column number, so AppendTo emits them left to right whatever order
        /// they were written in.
        /// </summary>
        internal class ExcelRow
        {
            internal SortedDictionary<uint, ExcelCell> m_Cells;
            internal Row m_Row;
            /// <summary>
            /// Row formatting (custom format, style, custom height, height) is copied from the
            /// template row only when the template sets it.
            /// </summary>
            internal ExcelRow(uint RowIndex, Row TemplateRow)
            {
                m_Cells = new SortedDictionary<uint, ExcelCell>();

                m_Row = new Row();
                m_Row.RowIndex = RowIndex;

                if (TemplateRow.CustomFormat != null)
                    m_Row.CustomFormat = new BooleanValue(TemplateRow.CustomFormat.Value);
                if (TemplateRow.StyleIndex != null)
                    m_Row.StyleIndex = new UInt32Value(TemplateRow.StyleIndex.Value);
                if (TemplateRow.CustomHeight != null)
                    m_Row.CustomHeight = new BooleanValue(TemplateRow.CustomHeight.Value);
                if (TemplateRow.Height != null)
                    m_Row.Height = new DoubleValue(TemplateRow.Height.Value);
            }
            /// <summary>
            /// A second write to the same column updates style and value of the existing cell
            /// rather than adding a duplicate cell.
            /// </summary>
            internal void AddCell(string reference, object Value, Cell Template)
            {
                uint ColumnIndex = ExcelReportUtils.ColumnNameToNumber(reference);
                if (!m_Cells.ContainsKey(ColumnIndex))
                {
                    ExcelCell cell = new ExcelCell(Value, reference, Template);
                    m_Cells.Add(ColumnIndex, cell);
                }
                else
                {
                    ExcelCell cell = m_Cells[ColumnIndex];
                    cell.SetStyle(Template);
                    cell.SetValue(Value);
                }
            }
            /// <summary>
            /// Cells are cloned into m_Row before the row is added to the sheet; m_SheetData must
            /// already be set, which AppendToDocument does.
            /// </summary>
            internal void AppendTo(ExcelWorksheet Worksheet)
            {
                foreach (ExcelCell cell in m_Cells.Values)
                {
                    cell.AppendTo(this);
                }

                Worksheet.m_SheetData.AppendChild(m_Row);
            }
        }

        /// <summary>
        /// Buffers rows, columns and merge ranges of one sheet. m_Worksheet is set by
        /// CopyOpenAndCleanTemplate for template sheets, or in AppendToDocument for sheets first
        /// named in WriteIntoSheet.
        /// </summary>
        internal class ExcelWorksheet
        {
            /// <summary>
            /// A value equal to this marker bypasses merge handling and is written as a single
            /// space.
            /// </summary>
            private const string MAGICSAVEBYTE = "\u0008";

            internal SortedDictionary<uint, ExcelRow> m_Rows;
            internal Worksheet m_Worksheet;
            internal string m_Name;
            internal SheetData m_SheetData;
            internal SortedDictionary<uint, ExcelColumn> m_Columns;
            /// <summary>
            /// Stays null until the first write with a merge range, so AppendToDocument leaves the
            /// template's merge cells untouched when none were written.
            /// </summary>
            internal List<string> m_MergedCells;
            internal ExcelWorksheet(string Name)
            {
                this.m_Rows = new SortedDictionary<uint, ExcelRow>();
                this.m_Columns = new SortedDictionary<uint, ExcelColumn>();
                this.m_Name = Name;
            }

            /// <summary>
            /// If the row already exists, it is returned and TemplateRow is ignored.
            /// </summary>
            internal ExcelRow AddRow(uint RowIndex, Row TemplateRow)
            {
                if (!this.m_Rows.ContainsKey(RowIndex))
                {
                    ExcelRow Row = new ExcelRow(RowIndex, TemplateRow);
                    this.m_Rows.Add(RowIndex, Row);
                    return Row;
                }
                else
                {
                    return this.m_Rows[RowIndex];
                }
            }
            /// <summary>
            /// Order matters: the sheet and its SheetData must exist before merge cells are placed
            /// after SheetData, and before rows and columns are appended.
            /// </summary>
            internal void AppendToDocument(SpreadsheetDocument document)
            {
                if (this.m_Worksheet == null)
                    this.m_Worksheet = ExcelReportUtils.InsertWorksheet(document, this.m_Name).Worksheet;

                // Template sheets reuse their SheetData, already emptied by ClearData.
                if (this.m_Worksheet.ChildElements.Where(x => x is SheetData).Count() != 0)
                    this.m_SheetData = (SheetData)this.m_Worksheet.ChildElements.Where(x => x is SheetData).First();

                if (this.m_SheetData == null)
                    this.m_SheetData = this.m_Worksheet.AppendChild<SheetData>(new SheetData());

                if (this.m_MergedCells != null)
                {
                    MergeCells mergecells = new MergeCells();

                    foreach (string cr in this.m_MergedCells)
                    {
                        MergeCell mergecell = new MergeCell();
                        mergecell.Reference = cr;

                        mergecells.AppendChild<MergeCell>(mergecell);
                    }


                    // Check for existing mergecell insert. Replace the existing
                    // Section of mergeCells. If we dont find an existing section, add it.
                    var mc = this.m_Worksheet.ChildElements.Where(x => x is MergeCells).FirstOrDefault() as MergeCells;
                    // An existing MergeCells block is replaced as a whole, so the template's merge
                    // ranges are dropped once any range was written.
                    if (mc != null)
                        this.m_Worksheet.ReplaceChild(mergecells, mc);
                    else
                        this.m_Worksheet.InsertAfter(mergecells, this.m_SheetData);
                }

                // Rows come out in ascending row number because m_Rows is sorted.
                foreach (ExcelRow row in this.m_Rows.Values)
                {
                    row.AppendTo(this);
                }

                foreach (ExcelColumn column in this.m_Columns.Values)
                {
                    column.AppendTo(this);
                }
            }
            /// <summary>
            /// Value must not be null, since ToString is called on it. merged is a range such as
            /// "A1:B2" and must contain ':'. If Reference is one of its two corners, the range is
            /// recorded unchanged. Otherwise it is shifted to start at Reference with the same
            /// size: "A1:B2" written at C5 gives offsets 1 and 1 and records C5 to D6. A range
            /// whose first corner lies below or right of its second is not recorded.
            /// </summary>
            internal void WriteCell(object Value, string Reference, Cell TemplateCell, Row TemplateRow, Column TemplateColumn, string merged)
            {
                if (merged != null && Value.ToString()!= MAGICSAVEBYTE)
                {
                    if (this.m_MergedCells == null)
                        this.m_MergedCells = new List<string>(); 

                    var mergedCells = merged.Split(new char[] { ':' });
                    // Check if current cell is neither the master cell nor the cell to merge
                    // to
                    if (mergedCells[0] != Reference && mergedCells[1] != Reference)
                    {
                        uint masterCellAsRow = ExcelReportUtils.GetRowIndex(mergedCells[0]);
                        uint targetCellAsRow = ExcelReportUtils.GetRowIndex(mergedCells[1]);
                        uint masterCellAsColumn = ExcelReportUtils.ColumnNameToNumber(mergedCells[0]);
                        uint targetCellAsColumn = ExcelReportUtils.ColumnNameToNumber(mergedCells[1]);

                        if (masterCellAsRow <= targetCellAsRow && masterCellAsColumn <= targetCellAsColumn)
                        {
                            uint rowoffset = targetCellAsRow - masterCellAsRow;
                            uint coloffset = targetCellAsColumn - masterCellAsColumn;

                            StringBuilder sb = new StringBuilder();
                            sb.Append(Reference);
                            sb.Append(":");
                            var fromRowReference = ExcelReportUtils.GetRowIndex(Reference);
                            var fromColumnReference = ExcelReportUtils.ColumnNameToNumber(Reference);
                            var destination = ExcelReportUtils.GetReference(fromRowReference + rowoffset, ExcelReportUtils.GetExcelColumnName(fromColumnReference + coloffset));
                            sb.Append(destination);

                            var finalText = sb.ToString();

                            if (!this.m_MergedCells.Contains(finalText))
                                this.m_MergedCells.Add(finalText);
                        }
                    }
                    else
                    {
                        // Contains keeps a range from being recorded twice when several cells
                        // repeat it.
                        if(!this.m_MergedCells.Contains(merged))
                            this.m_MergedCells.Add(merged);
                    }
                }

                if (Value.ToString() == MAGICSAVEBYTE)
                    Value = " ";


                uint rowIndex = ExcelReportUtils.GetRowIndex(Reference);
                uint ColIndex = ExcelReportUtils.ColumnNameToNumber(Reference);

                // The row takes its formatting from the TemplateRow of the first write to it.
                if (!this.m_Rows.ContainsKey(rowIndex))
                    AddRow(rowIndex, TemplateRow);

                ExcelRow row = this.m_Rows[rowIndex];
                row.AddCell(Reference, Value, TemplateCell);

                // Only the first write to a column index registers a column format; later template
                // columns for that index are ignored.
                if (TemplateColumn != null)
                    if (!this.m_Columns.ContainsKey(ColIndex))
                        this.m_Columns.Add(ColIndex, new ExcelColumn(TemplateColumn, ColIndex));

            }
            /// <summary>
            /// Requires m_Worksheet to be set. Removes every row but keeps columns, merge cells and
            /// other sheet settings.
            /// </summary>
            internal void ClearData()
            {
                if (this.m_Worksheet.ChildElements.Where(x => x is SheetData).Count() != 0)
                    this.m_Worksheet.ChildElements.Where(x => x is SheetData).First().RemoveAllChildren();
            }

            /// <summary>
            /// Does nothing until m_Worksheet is set. RowBreaks goes before
            /// LegacyDrawingHeaderFooter when that exists, to keep the schema's element order;
            /// otherwise it is added at the end.
            /// </summary>
            internal void CreatePageBreak(uint row)
            {
                if (this.m_Worksheet == null)
                    return;
                RowBreaks rowBreaks = null;                                
                var elements = this.m_Worksheet.ChildElements.Where(x => x is RowBreaks);                    

                if (elements.Count() == 0)
                {
                    LegacyDrawingHeaderFooter legacyDrawingHeaderFooter = this.m_Worksheet.GetFirstChild<LegacyDrawingHeaderFooter>();
                    rowBreaks = new RowBreaks();
                    if (legacyDrawingHeaderFooter != null)
                    {
                        this.m_Worksheet.InsertBefore(rowBreaks, legacyDrawingHeaderFooter);
                    }
                    else
                    {
                        this.m_Worksheet.AddChild(rowBreaks);
                    }
                    // Starting both counts at zero lets the increments below count each added
                    // break; the first break leaves both at 1.
                    rowBreaks.Count = 0;
                    rowBreaks.ManualBreakCount = 0;
                }
                else
                {
                    rowBreaks = elements.First() as RowBreaks;
                }

                Break b = new Break();
                b.Id = row;
                b.ManualPageBreak = true;
                b.Max = 16383;
                rowBreaks.AppendChild(b);

                rowBreaks.Count = rowBreaks.Count + 1;
                rowBreaks.ManualBreakCount = rowBreaks.ManualBreakCount + 1;

            }
        }

        private string m_filename;
        private SpreadsheetDocument m_document;
        /// <summary>
        /// Keyed by sheet name as used by WriteIntoSheet and CreatePageBreak.
        /// </summary>
        private Dictionary<string, ExcelWorksheet> m_worksheets;
        private Dictionary<string, DrawingsPart> m_imageList = new Dictionary<string, DrawingsPart>();
        private Dictionary<string, string> m_templateSheetIds = new Dictionary<string, string>();
        internal ExcelWriter(string filename)
        {
            m_filename = filename;
            m_worksheets = new Dictionary<string, ExcelWorksheet>();
        }
        /// <summary>
        /// Does nothing if no template was opened. Sheet names such as "&lt;a;b&gt;" are looked up
        /// with ';' replaced by ':'. Characters that Excel forbids in sheet names are replaced in
        /// the translation, e.g. "Q1/Q2" becomes "Q1_Q2".
        /// </summary>
        internal void SaveSheet(ISystemDictionary systemTexts)
        {
            if (this.m_document != null)
            {
                foreach (ExcelWorksheet worksheet in this.m_worksheets.Values)
                {
                    worksheet.AppendToDocument(this.m_document);
                }
                if (systemTexts != null)
                {
                    if (m_document.WorkbookPart != null && m_document.WorkbookPart.Workbook != null)
                    {
                        Workbook workbook = m_document.WorkbookPart.Workbook;
                        foreach (Sheet sheet in workbook.Sheets)
                        {
                            if (sheet.Name != null && sheet.Name.Value.StartsWith("<") && sheet.Name.Value.EndsWith(">"))
                            {
                                var name = sheet.Name.Value.Replace(";", ":");
                                var translation = systemTexts.Translate(name);
                                if (translation.IsTranslated)
                                {
                                    var value = translation.TranslateValue;
                                    foreach (var c in @"\?/:[]'*")
                                        value = value.Replace(c, '_');
                                    sheet.Name.Value = value;
                                } 
                            }
                        }
                    }
                }
                // Closing ends work on the package opened in CopyOpenAndCleanTemplate.
                this.m_document.Close();
            }
        }

        /// <summary>
        /// Forwards to the object overload, so a string is always stored as an inline string.
        /// </summary>
        internal void WriteIntoSheet(string worksheet, string stringToWrite, string reference, 
            Cell cell, Row row, Column column, string merged)
        {
            WriteIntoSheet(worksheet, (object)stringToWrite, reference, cell, row, column, merged);
        }

        /// <summary>
        /// A name that is not a template sheet gets a new ExcelWorksheet, whose sheet is inserted
        /// into the document at save time.
        /// </summary>
        internal void WriteIntoSheet(string worksheet, object objectToWrite, string reference, 
            Cell cell, Row row, Column column, string merged)
        {

            if (!m_worksheets.ContainsKey(worksheet))
                this.m_worksheets.Add(worksheet, new ExcelWorksheet(worksheet));

            m_worksheets[worksheet].WriteCell(objectToWrite, reference, cell, row, column, merged);

        }

        /// <summary>
        /// The copy overwrites any existing file, and the read-only flag is cleared so the copy can
        /// be opened for editing. Sheet names starting with '&amp;' lose their first two characters
        /// in both the workbook and the dictionary key. Two sheets that end up with the same name
        /// make Dictionary.Add throw, and so does a second call.
        /// </summary>
        internal void CopyOpenAndCleanTemplate(String path)
        {
            // Copy file to workspace, so we can work with it
            File.Copy(path, m_filename, true);
            FileAttributes attributes = File.GetAttributes(m_filename);
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                attributes = attributes & ~FileAttributes.ReadOnly;
                File.SetAttributes(m_filename, attributes);
            }
            m_document = SpreadsheetDocument.Open(m_filename, true);
            Workbook workbook = this.m_document.WorkbookPart.Workbook;
            foreach (Sheet sheet in workbook.Sheets)
            {
                if (sheet.Name.Value[0] == '&')
                {
                    sheet.Name = new StringValue(sheet.Name.Value.Substring(2));
                }
                this.m_worksheets.Add(sheet.Name.Value, new ExcelWorksheet(sheet.Name.Value));
                this.m_worksheets[sheet.Name.Value].m_Worksheet =
                    ((WorksheetPart)m_document.WorkbookPart.GetPartById(sheet.Id.Value)).Worksheet;
                // Only row data is removed; each template sheet keeps its columns, merges and page
                // setup.
                this.m_worksheets[sheet.Name.Value].ClearData();
            }

        }

        /// <summary>
        /// Sheets with unknown names are ignored without error.
        /// </summary>
        internal void CreatePageBreak(string worksheet, uint row)
        {
            if (m_worksheets.ContainsKey(worksheet))
                m_worksheets[worksheet].CreatePageBreak(row);
        }
    }
}
