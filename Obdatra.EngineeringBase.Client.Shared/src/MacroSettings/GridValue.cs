/*
 * Builds a grid setting value from either an XML node, where each child node becomes a row, or
 * from an id, rows and a column map. Rows are kept under 1-based keys in the order they were
 * added. GetXml writes a GridSetting element carrying the Id and lets each row add its own XML
 * using the column map. GetValue finds a cell by row key and column.
 */
using System;
using System.Collections.Generic;
using Obdatra.EngineeringBase.Client.Shared.MacroSettings.Elements;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings
{
    /// <summary>
    /// Grid values collection related to a unique grid definition (SettingValueBase.Id).
    /// This class composes the Grid static definition (columns) with its related values (by the GridColumn.ValueType).
    /// </summary>
    public class GridValue : SettingValueBase
    {
        private SortedDictionary<int, GridColumn> m_columns;
        private Dictionary<int, GridRow> m_rows = new Dictionary<int, GridRow>();
        internal GridValue(System.Xml.XmlNode node)
            : base(node)
        {
            GridRow row;
            foreach (System.Xml.XmlNode childNode in node.ChildNodes)
            {
                row = new GridRow(childNode);
                addRow(row);
            }
        }
        internal GridValue(string id, IEnumerable<GridRow> rows, SortedDictionary<int, GridColumn> columns)
            : base(id)
        {
            // The given map is stored by reference, so later changes by the caller show up here.
            m_columns = columns;
            foreach (GridRow r in rows)
            {
                addRow(r);
            }
        }
        public IEnumerable<GridRow> Rows
        {
            get
            {
                return m_rows.Values;
            }
        }
        internal override string GetXml()
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            System.Xml.XmlNode grNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "GridSetting", "");
            System.Xml.XmlAttribute att = doc.CreateAttribute("Id");
            att.Value = Id;
            grNode.Attributes.Append(att);
            foreach (GridRow gr in m_rows.Values)
            {
                gr.GetXML(grNode, m_columns);
            }
            // Only the element's markup is returned; the element is never attached to the
            // document.
            return grNode.OuterXml;
        }

        private void addRow(GridRow row)
        {
            // Keys follow the insertion count: the first row gets 1 and the third gets 3, so
            // GetValue expects 1-based row numbers.
            int k = m_rows.Count + 1;
            m_rows.Add(k, row);
        }
        /// <summary>
        /// Get raw value of the cell that intersects this column and row. 
        /// </summary>
        public GridCellSettingValue GetValue(int column, int row)
        {
            GridRow gr;
            // An unknown row number, such as 0, gives null instead of an exception.
            if (m_rows.TryGetValue(row, out gr))
            {
                GridCell gc = gr.GetCell(column);
                return gc.Value;
            }
            return null;
        }

    }
}
