using System;
using System.Collections.Generic;

namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    /// <summary>
    ///  One report table of the template: the cells #&lt;id&gt;... and the constant texts within its range
    /// </summary>
    internal class ExcelReportTable
    {
        private Dictionary<string, ExcelReportTableKey> m_tableKeys = new Dictionary<string, ExcelReportTableKey>();
        private Dictionary<string, ExcelReportTableSubKey> m_subKeys = new Dictionary<string, ExcelReportTableSubKey>();
        private List<ExcelReportTableText> m_tableTexts = new List<ExcelReportTableText>();
        private ExcelReportTableObjectAttributes m_objectKinds;

        /// <summary>
        /// The range starts as the single cell efs, and CalculateRange only widens it, so that cell
        /// always lies inside the table.
        /// </summary>
        internal ExcelReportTable(ExcelStructure efs)
        {
            m_objectKinds = new ExcelReportTableObjectAttributes(this);
            UpperleftRow = LowerrightRow = efs.iRow;
            UpperleftColumn = LowerrightColumn = efs.iColumn;
        }

        internal ExcelReportSheet Sheet { get; set; }

        // Key name (#1Name -> Name), Key
        internal Dictionary<string, ExcelReportTableKey> TableKeys
        {
            get { return m_tableKeys; }
        }

        // Sub key name (#1#Pin -> Pin), Key
        internal Dictionary<string, ExcelReportTableSubKey> ExcelReportTableKeySubKey
        {
            get { return m_subKeys; }
        }

        internal ExcelReportTableObjectAttributes ObjectKinds
        {
            get { return m_objectKinds; }
        }

        internal List<ExcelReportTableText> TableTexts
        {
            get { return m_tableTexts; }
        }

        internal uint UpperleftRow { get; private set; }
        internal uint UpperleftColumn { get; private set; }
        internal uint LowerrightRow { get; private set; }
        internal uint LowerrightColumn { get; private set; }

        // Rows that one written table row takes
        internal uint TemplateRangeRows
        {
            // Example: a table from row 5 to row 7 gives 3. CalculateRange keeps LowerrightRow at
            // or above UpperleftRow, so this uint difference cannot wrap.
            get { return LowerrightRow - UpperleftRow + 1; }
        }

        // Range of the table: all its keys and sub keys
        internal void CalculateRange()
        {
            // Only keys and sub keys set the range; texts never widen it.
            List<ExcelReportTableKey> keys = new List<ExcelReportTableKey>(m_tableKeys.Values);
            keys.AddRange(m_subKeys.Values);
            foreach (ExcelReportTableKey key in keys)
            {
                UpperleftRow = Math.Min(UpperleftRow, key.Efs.iRow);
                UpperleftColumn = Math.Min(UpperleftColumn, key.Efs.iColumn);
                LowerrightRow = Math.Max(LowerrightRow, key.Efs.iRow);
                LowerrightColumn = Math.Max(LowerrightColumn, key.Efs.iColumn);
            }
        }

        // Rows of keys, sub keys and texts relative to the first row of the table
        internal void CalculateRowPositions()
        {
            foreach (ExcelReportTableKey key in m_tableKeys.Values)
                key.Row = key.Efs.iRow - UpperleftRow;
            foreach (ExcelReportTableSubKey subKey in m_subKeys.Values)
                subKey.Row = subKey.Efs.iRow - UpperleftRow;
            foreach (ExcelReportTableText text in m_tableTexts)
                text.Row = text.ExcelStructure.iRow - UpperleftRow;
        }
    }

    /// <summary>
    ///  A key of a report table (#1Name)
    /// </summary>
    internal class ExcelReportTableKey
    {
        internal ExcelReportTableKey(ExcelStructure efs)
        {
            Efs = efs;
            // Column stays the absolute template column, while Row becomes relative to the table.
            Column = efs.iColumn;
        }

        internal ExcelStructure Efs { get; private set; }

        // Row relative to the table
        internal uint Row { get; set; }

        internal uint Column { get; set; }
    }

    /// <summary>
    ///  A sub key of a report table (#1#Pin), written once per sub table row
    /// </summary>
    internal class ExcelReportTableSubKey : ExcelReportTableKey
    {
        internal ExcelReportTableSubKey(ExcelStructure efs)
            : base(efs)
        {
            // Drops the first three characters, so "#1#Pin" gives "Pin". A value shorter than
            // three characters throws ArgumentOutOfRangeException.
            Key = efs.Value.Substring(3);
        }

        internal string Key { get; private set; }
    }

    /// <summary>
    ///  A constant text of the template
    /// </summary>
    internal class ExcelReportTableText
    {
        internal ExcelReportTableText(ExcelStructure efs)
        {
            ExcelStructure = efs;
        }

        internal ExcelStructure ExcelStructure { get; private set; }

        internal string Value
        {
            get { return ExcelStructure.Value; }
        }

        // Row relative to the table that holds the text
        internal uint Row { get; set; }
    }
}
