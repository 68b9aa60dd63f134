using System.Collections.Generic;
using System.Xml;
using Obdatra.EngineeringBase.Client.Shared.MacroSettings.Elements;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings
{
    /// <summary>
    /// One row of a grid value (Row node with its Cell nodes).
    /// </summary>
    public class GridRow
    {
        /// <summary>
        /// Keyed by column, so cells enumerate in ascending column order. A repeated Column keeps
        /// the last cell read.
        /// </summary>
        private SortedDictionary<int, GridCell> m_cells = new SortedDictionary<int, GridCell>();

        internal GridRow(XmlNode node)
        {
            foreach (XmlNode cellNode in node.ChildNodes)
            {
                // Whitespace and comment nodes between the cells are skipped.
                if (cellNode.NodeType != XmlNodeType.Element) continue;
                // A Column text that is not an Int32 throws FormatException or OverflowException.
                // A missing Column or Value attribute throws NullReferenceException.
                GridCell cell = new GridCell(XmlConvert.ToInt32(cellNode.Attributes["Column"].Value), cellNode.Attributes["Value"].Value);
                m_cells[cell.Column] = cell;
            }
        }

        /// <summary>The cell of a column, or null.</summary>
        public GridCell GetCell(int column)
        {
            GridCell cell;
            m_cells.TryGetValue(column, out cell);
            return cell;
        }

        /// <summary>
        /// Appends the row to a GridSetting node; the cells are written as their values are held.
        /// </summary>
        internal void GetXML(XmlNode parent, SortedDictionary<int, GridColumn> columns)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlNode rowNode = parent.AppendChild(doc.CreateElement("Row"));
            // Cells are written in ascending column order, whatever order the source had. For
            // example, cells read for columns 3 then 1 are written as 1 then 3.
            foreach (GridCell cell in m_cells.Values)
            {
                XmlElement cellNode = doc.CreateElement("Cell");
                cellNode.SetAttribute("Column", XmlConvert.ToString(cell.Column));
                cellNode.SetAttribute("Value", cell.Value.Value);
                rowNode.AppendChild(cellNode);
            }
        }
    }

    public class GridCell
    {
        internal GridCell(int column, string value)
        {
            Column = column;
            Value = new GridCellSettingValue(value);
        }

        public int Column { get; private set; }

        public GridCellSettingValue Value { get; private set; }
    }

    /// <summary>
    /// Raw value of a grid cell.
    /// </summary>
    public class GridCellSettingValue
    {
        internal GridCellSettingValue(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
