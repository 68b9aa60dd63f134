/*
 * Holds the state of each filled-in copy of an Excel report table. Each ExcelReportRow copies a
 * table's template keys and texts, shifts them to the sheet's current row, and then advances that
 * shared row cursor by the template's height in rows. Callers fill cells by key through SetValue,
 * and CreateSubTable adds a further set of sub-keys placed to the right of earlier sets.
 * ExcelReportSheet carries the row cursor that all rows of a sheet share, so rows must be created
 * in the order they should appear. Key and text entries turn their 1-based column and row into an
 * A1-style reference such as AB5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    public class ExcelReportRow
    {
        /// <summary>
        /// Sheet row where this instance starts, read from the sheet cursor when the row is
        /// constructed.
        /// </summary>
        private UInt32? m_currentRowNumber = null;
        /// <summary>
        /// Number of sub-tables created so far; CreateSubTable uses it to shift each new set of
        /// sub-keys further right.
        /// </summary>
        private UInt32 m_countOfSubRows = 0;
        private ExcelReportTable m_table = null;
        private Dictionary<string, ExcelReportRowTableKey> m_tableKeys = new Dictionary<string, ExcelReportRowTableKey>();
        private List<ExcelReportRowTableText> m_tableTexts = new List<ExcelReportRowTableText>();
        private List<ExcelReportRowTableKeySubKey> m_subRows=new List<ExcelReportRowTableKeySubKey>();
        private double m_defaultHeight=0;
        /// <summary>
        /// Sum of the heights of the distinct template rows that carry keys, computed once in the
        /// constructor.
        /// </summary>
        private double m_Height=0;
        private bool m_pageBreak = false;

        public UInt32? CurrentRowNumber
        {
            get { return m_currentRowNumber; }
        }

        public bool PageBreak
        {
            get { return m_pageBreak; }
            set { m_pageBreak = value; }
        }

        public double Height
        {
            get { return m_Height;}
        }  

        internal uint maxRow
        {
            get
            {
                // Last sheet row this instance covers: start row plus the template's row span,
                // e.g. start 10 with template rows 3 to 5 gives 12. The cast requires
                // CurrentRowNumber to hold a value.
                return (uint)m_currentRowNumber + m_table.LowerrightRow - m_table.UpperleftRow;
            }
        }
        internal ExcelReportTable Table
        {
            get { return m_table; }
            set { m_table = value; }
        }

        internal Dictionary<string, ExcelReportRowTableKey> TableKeys
        {
            get { return m_tableKeys; }
            set { m_tableKeys = value; }
        }

        internal List<ExcelReportRowTableText> TableTexts
        {
            get { return m_tableTexts; }
            set { m_tableTexts = value; }
        }

        internal List<ExcelReportRowTableKeySubKey> SubRows
        {
            get { return m_subRows;}
            set{m_subRows=value;}
        }
        internal ExcelReportRow(ExcelReportTable ert, double defaultHeight)
        {
            this.m_table = ert;
            // Reads the shared cursor before this constructor advances it, so all offsets below
            // are relative to this row.
            this.m_currentRowNumber = m_table.Sheet.CurrentRowNumber;
            m_defaultHeight=defaultHeight;

            foreach (ExcelReportTableText ertt in ert.TableTexts)
            {
                ExcelReportRowTableText erttx = new ExcelReportRowTableText();
                erttx.Column = ertt.ExcelStructure.iColumn;
                erttx.Text = ertt.ExcelStructure.Value;
                // Text positions are shifted by the start row in the same way as the keys below.
                erttx.Row = (uint)ert.Sheet.CurrentRowNumber + ertt.Row;

                erttx.TableText = ertt;
                m_tableTexts.Add(erttx);
            }
            // Keeps only the first key found for each template row, so a row holding several keys
            // adds its height once; template rows holding only texts add nothing.
            Dictionary<uint, ExcelReportTableKey> eftk_temp = new Dictionary<uint, ExcelReportTableKey>();
            foreach (ExcelReportTableKey tmpkey in ert.TableKeys.Values)
            {
                if (!eftk_temp.ContainsKey(tmpkey.Row))
                {
                    eftk_temp.Add(tmpkey.Row,tmpkey);
                }
            }

            foreach (ExcelReportTableKey tmpkey in eftk_temp.Values)
            {
                // Template rows without an explicit height fall back to the default height passed
                // in.
                if (tmpkey.Efs.Row.Height!=null && tmpkey.Efs.Row.Height.HasValue)
                    m_Height += tmpkey.Efs.Row.Height.Value;
                else
                    m_Height += m_defaultHeight;
            }
            foreach (string tableKeyName in ert.TableKeys.Keys)
            {
                ExcelReportRowTableKey erhek = new ExcelReportRowTableKey();
                erhek.Column = ert.TableKeys[tableKeyName].Column;
                // The template row offset is added to the start row, e.g. offset 2 at start row 10
                // gives sheet row 12.
                erhek.Row = (uint)ert.Sheet.CurrentRowNumber + ert.TableKeys[tableKeyName].Row;
                erhek.Key = tableKeyName;
                erhek.TableKey = ert.TableKeys[tableKeyName];
                m_tableKeys.Add(tableKeyName, erhek);
            }

            // Moves the shared sheet cursor past this instance, so the next row created on the
            // same sheet starts below it.
            ert.Sheet.CurrentRowNumber = ert.Sheet.CurrentRowNumber + ert.TemplateRangeRows;
        }

        /// <summary>
        /// Unknown keys are ignored silently; the value is only stored on the key entry, not
        /// written to the sheet here.
        /// </summary>
        public void SetValue(string tableKey, object value)
        {
            
            if (TableKeys.ContainsKey(tableKey))
                TableKeys[tableKey].ObjectValue = value;
        }
        public void SetValue(string ObjectKind, int Attribute, object Value)
        {
            // Builds the key in the form &kind>attribute, e.g. kind Pump and attribute 12 give
            // &Pump>12.
            string tableKey = string.Format("&{0}>{1}", ObjectKind, Attribute.ToString());
            SetValue(tableKey, Value);
        }

        public ExcelReportSubRow CreateSubTable()
        {
            // Returns null when the table defines no sub-keys.
            if (Table.ExcelReportTableKeySubKey.Count > 0)
            {
                ExcelReportSubRow returnRow = new ExcelReportSubRow();
                // Finds the topmost template row among the sub-keys, so their rows can be placed
                // relative to this instance's start row.
                uint minRow = UInt32.MaxValue;
                foreach (ExcelReportTableSubKey tmpSubKey in Table.ExcelReportTableKeySubKey.Values)
                {
                    minRow = Math.Min(minRow, tmpSubKey.Row);
                }
                foreach (ExcelReportTableSubKey tmpSubKey in Table.ExcelReportTableKeySubKey.Values)
                {
                    ExcelReportRowTableKeySubKey newSubKey = new ExcelReportRowTableKeySubKey();
                    // Each call shifts all sub-keys right by the number of sub-keys, e.g. with 3
                    // sub-keys the third call (count 2) moves template column 4 to column 10.
                    newSubKey.Column = tmpSubKey.Column + m_countOfSubRows* (uint)Table.ExcelReportTableKeySubKey.Count;
                    // A sub-key on the topmost sub-key row lands on the start row; one template
                    // row lower lands one sheet row lower.
                    newSubKey.Row = this.CurrentRowNumber.Value + (tmpSubKey.Row-minRow);
                    newSubKey.Key = tmpSubKey.Key;
                    newSubKey.SubTableKey = tmpSubKey;
                    m_subRows.Add(newSubKey);
                    returnRow.Add(newSubKey);
                }
                 
                m_countOfSubRows++;
                return returnRow;
            }
            return null;
        }
        public  List<int> GetAttributes(string ObjectKind)
        {
            return m_table.ObjectKinds.GetAttributeList(ObjectKind);
        }
    }

    internal class ExcelReportRowTableKey
    {
        private UInt32 m_Row;
        private UInt32 m_Column;
        private string m_Value = null;
        private string m_Key = null;
        private ExcelReportTableKey m_TableKey = null;
        private Object m_ObjectValue;

        internal Object ObjectValue
        {
            get { return m_ObjectValue; }
            set { m_ObjectValue = value; }
        }

        public ExcelReportRowTableKey()
        {
            // Defaults to a single space, so a key never set through SetValue still carries a
            // non-null value.
            m_ObjectValue = " ";
        }

        internal UInt32 Row
        {
            get { return m_Row; }
            set { m_Row = value; }
        }

        internal UInt32 Column
        {
            get { return m_Column; }
            set { m_Column = value; }
        }

        internal string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        internal string Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }

        internal ExcelReportTableKey TableKey
        {
            get { return m_TableKey; }
            set { m_TableKey = value; }
        }

        /// <summary>
        /// Converts the 1-based column number to letters in bijective base 26: for 28, modulo 1
        /// gives B and the dividend becomes 1, whose modulo 0 gives A, so AB; 26 gives Z and 0
        /// gives an empty string.
        /// </summary>
        internal string GetExcelColumnName()
        {
            uint dividend = Column;
            string columnName = String.Empty;
            while (dividend > 0)
            {
                uint modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }
        /// <summary>
        /// Joins the column letters and the row number, e.g. column 28 and row 5 give AB5.
        /// </summary>
        internal string GetReference()
        {
            string excelPrefix=GetExcelColumnName();
            StringBuilder cellReference = new StringBuilder();
            cellReference.Append(excelPrefix);
            cellReference.Append(Row.ToString());
            return cellReference.ToString();
        }
    }
    /// <summary>
    /// Sub-table entry that also keeps the template sub-key it was created from.
    /// </summary>
    internal class ExcelReportRowTableKeySubKey : ExcelReportRowTableKey
    {
        private ExcelReportTableSubKey m_SubTableKey = null;
        internal ExcelReportTableSubKey SubTableKey
        {
            get { return m_SubTableKey; }
            set { m_SubTableKey = value; }
        }
    }

    /// <summary>
    /// Positioned copy of a fixed template text, created per row instance with its text taken from
    /// the template value.
    /// </summary>
    internal class ExcelReportRowTableText
    {
        private UInt32 m_Row;
        private UInt32 m_Column;
        private string m_Text = null;
        private ExcelReportTableText m_TableText = null;

        internal UInt32 Row
        {
            get { return m_Row; }
            set { m_Row = value; }
        }

        internal UInt32 Column
        {
            get { return m_Column; }
            set { m_Column = value; }
        }

        internal string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        internal ExcelReportTableText TableText
        {
            get { return m_TableText; }
            set { m_TableText = value; }
        }

        /// <summary>
        /// Same column-letter conversion as in ExcelReportRowTableKey, used here only by
        /// GetReference.
        /// </summary>
        private string GetExcelColumnName()
        {
            uint dividend = Column;
            string columnName = String.Empty;
            while (dividend > 0)
            {
                uint modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }
        internal string GetReference()
        {
            string excelPrefix = GetExcelColumnName();
            StringBuilder cellReference = new StringBuilder();
            cellReference.Append(excelPrefix);
            cellReference.Append(Row.ToString());
            return cellReference.ToString();
        }
    }

    /// <summary>
    /// Per-sheet state; CurrentRowNumber is the cursor that each new ExcelReportRow reads and then
    /// advances.
    /// </summary>
    internal class ExcelReportSheet
    {
        private string m_name;
        private uint? m_currentRowNumber = null;
        internal uint? CurrentRowNumber
        {
            get { return m_currentRowNumber; }
            set { m_currentRowNumber = value; }
        }
        internal string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public ExcelReportSheet(string sheetname)
        {
            m_name = sheetname;
        }
    }
    /// <summary>
    /// Handle returned by CreateSubTable; it holds the same entry objects that are added to the
    /// parent row's SubRows, so values set here are visible there.
    /// </summary>
    public class ExcelReportSubRow
    {
        private Dictionary<string, ExcelReportRowTableKeySubKey> m_tableKeys = new Dictionary<string, ExcelReportRowTableKeySubKey>();
        internal ExcelReportSubRow()
        {}

        /// <summary>
        /// Unknown keys are ignored silently, as in ExcelReportRow.SetValue.
        /// </summary>
        public void SetValue(string tableKey, object value)
        {

            if (m_tableKeys.ContainsKey(tableKey))
                m_tableKeys[tableKey].ObjectValue = value;
        }

        internal void Add(ExcelReportRowTableKeySubKey newKey)
        {
            // Dictionary.Add throws on a duplicate key name, so each sub-key name may appear once
            // per sub-row.
            m_tableKeys.Add(newKey.Key, newKey);
        }
    }

}
