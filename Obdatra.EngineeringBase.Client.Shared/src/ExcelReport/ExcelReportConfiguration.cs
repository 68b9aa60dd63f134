/*
 * Holds a sparse grid of text values read from a configuration sheet, stored row by row and then
 * column by column. ExcelReportManager fills it through SetValue while reading the template.
 * Callers read single cells with GetValue or walk Rows and each row's Cells.
 */
using System.Collections.Generic;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    public class ExcelReportConfiguration
    {
        internal ExcelReportConfiguration(string key, string name)
        {
            m_rows = new Dictionary<uint, ExcelReportConfigurationRow>();
        }

        /// <summary>
        /// Creates the row entry on first use. Writing the same row and column again replaces the
        /// earlier text.
        /// </summary>
        internal void SetValue(uint row, uint column, string value)
        {
            ExcelReportConfigurationRow excelReportConfigurationRow;
            if (!m_rows.ContainsKey(row))
            {
                excelReportConfigurationRow = new ExcelReportConfigurationRow(row);
                m_rows.Add(row, excelReportConfigurationRow);
            }
            else
                excelReportConfigurationRow = m_rows[row];

            excelReportConfigurationRow.SetValue(column, value);
        }

        /// <summary>
        /// Returns null both for an unknown row and for an unknown column in a known row, so a
        /// missing cell cannot be told apart from one stored as null.
        /// </summary>
        public string GetValue(uint row, uint column)
        {
            if (m_rows.ContainsKey(row))
            {
                ExcelReportConfigurationRow configurationRow = m_rows[row];
                return configurationRow.GetValue(column);
            }
            else
                return null;
        }

        /// <summary>
        /// Returns all rows of the Configuration
        /// </summary>
        public IEnumerable<ExcelReportConfigurationRow> Rows
        { 
            // Enumerates the dictionary's values, which are not sorted by row number; sort by Row
            // when template order matters.
            get
            {
                return this.m_rows.Values;
            } 
        }

        private Dictionary<uint, ExcelReportConfigurationRow> m_rows; 

        /// <summary>
        /// One template row: its row number plus its cell texts keyed by column number, with the
        /// same overwrite-on-set and null-on-miss rules as the outer grid.
        /// </summary>
        public class ExcelReportConfigurationRow
        {
           
            internal ExcelReportConfigurationRow(uint row)
            {
                m_row = row;
                m_cells = new Dictionary<uint, string>();
            }

            internal void SetValue(uint column, string value)
            {
                if (m_cells.ContainsKey(column))
                    m_cells[column] = value;
                else
                    m_cells.Add(column, value);
            }

            public string GetValue(uint column)
            {
                if (m_cells.ContainsKey(column))
                    return m_cells[column];
                else
                    return null;
            }

            /// <summary>
            /// Number of row in template
            /// </summary>
            public uint Row { get { return m_row; } }
            
            /// <summary>
            /// Contains the cell values of this row
            /// </summary>
            public IEnumerable<string> Cells { get { return m_cells.Values; } }

            private Dictionary<uint, string> m_cells;
            private uint m_row;

        }
    }
}
