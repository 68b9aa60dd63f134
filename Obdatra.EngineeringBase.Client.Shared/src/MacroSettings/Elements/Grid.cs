using System.Collections.Generic;
using System.Xml;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings.Elements
{
    /// <summary>
    /// Grid setting element; its value is the rows of a GridValue.
    /// </summary>
    public class Grid : SettingElement
    {
        /// <summary>
        /// Starts as an empty list, so Rows is never null before a GridValue is assigned.
        /// </summary>
        private List<GridRow> m_rows = new List<GridRow>();

        internal Grid(XmlNode node)
            : base(node)
        {
        }

        public IEnumerable<GridRow> Rows
        {
            get { return m_rows; }
        }

        internal void SetRows(IEnumerable<GridRow> rows)
        {
            // Copies the sequence into a new list, so later changes to the given sequence do not
            // reach this grid. A null sequence throws.
            m_rows = new List<GridRow>(rows);
        }
    }

    /// <summary>
    /// Static definition of a grid column (GridValue and GridRow hand it on; nothing of it is read).
    /// </summary>
    public class GridColumn
    {
    }
}
