#region Using directives

using System;
using System.Threading;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Obdatra.EngineeringBase.Client.Runtime;

#endregion
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    /// <summary>
    /// Control with similar behavior to the Excel grid.
    /// </summary>
    [ToolboxItem(true), DesignTimeVisible(true)]
    public class GridEditControl : AxHost
    {
        #region Class Cell
        /// <summary>
        /// Class Cell represents uniquely a cell (row, column) of the <see cref="GridEditControl"/>.
        /// </summary>
        /// <seealso cref="GridEditControl.this[Int32,Int32]"/>
        [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces"), SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        public class Cell
        {
            /// <summary>
            /// Row and column are fixed when the cell is created; a Cell never follows the current
            /// cell when it moves.
            /// </summary>
            private int m_row;
            private int m_column;
            /// <summary>
            /// Shared with the owning control. Every member reads or writes the control live;
            /// nothing is cached in the Cell.
            /// </summary>
            private GarvetecEasyControls.Interop.IGarvetecGridEditCtrl m_ocx;
            internal Cell(int row, int column, GarvetecEasyControls.Interop.IGarvetecGridEditCtrl ctrl)
            {
                m_row = row;
                m_column = column;
                m_ocx = ctrl;
            }

            /// <summary>
            /// Documentation what macros are to be used could be found in EngineeringBase documentation under the topic
            /// "macro commands".
            /// </summary>
            /// <param name="macro"></param>
            /// <seealso cref="SetMacroCommand(string, bool)"/>
            /// <seealso cref="GetMacroCommand()"/>
            public void SetMacroCommand(string macro)
            {
                // The one-argument form always passes true for callOnlyEvent.
                SetMacroCommand(macro, true);
            }

            /// <summary>
            /// Documentation what macros are to be used could be found in EngineeringBase documentation under the topic
            /// "macro commands".
            /// </summary>
            /// <param name="macro"></param>
            /// <param name="callOnlyEvent"></param>
            /// <seealso cref="SetMacroCommand(string)"/>
            /// <seealso cref="GetMacroCommand()"/>
            public void SetMacroCommand(string macro, bool callOnlyEvent)
            {
                // Row and column are passed on unchecked; range handling is left to the control.
                m_ocx.SetMacroCommand(m_row, m_column, macro, callOnlyEvent);
            }

            /// <summary>
            /// Documentation what macros are to be used could be found in EngineeringBase documentation under the topic
            /// "macro commands".
            /// </summary>
            /// <returns></returns>
            /// <seealso cref="SetMacroCommand(string)"/>
            /// <seealso cref="SetMacroCommand(string, bool)"/>
            public string GetMacroCommand()
            {
                return m_ocx.GetMacroCommand(m_row, m_column);
            }

            /// <summary>
            /// Determines whether the cell is translated (real contents in <see cref="TranslateValue"/> is different
            /// from the display value.
            /// </summary>
            public bool Translated
            {
                // Read fresh on each access, so the value reflects edits made since the Cell was
                // obtained.
                get { return m_ocx.get_Translated(m_row, m_column); }
            }

            /// <summary>
            /// Determines the value of the cell in normal state. If cell content is translated the translate value of the
            /// translated string is returned.
            /// </summary>
            public string TranslateValue
            {
                get { return m_ocx.get_TranslateValue(m_row, m_column); }
                set { m_ocx.set_TranslateValue(m_row, m_column, value); }
            }

            /// <summary>
            /// Returns the row of the cell.
            /// </summary>
            public int Row
            {
                get { return m_row; }
            }

            /*!\brief
             * Gibt die Spalte zurück zu der die Zelle gehört
             * \returns index der Spalte
             */
            /// <summary>
            /// Gets the column of the cell.
            /// </summary>
            public int Column
            {
                get { return m_column; }
            }
        }
        #endregion

        /// <summary>
        /// Backing delegate for SelectionChanged; the add and remove accessors below swap it
        /// atomically.
        /// </summary>
        private GridEditSelectionChangedEventHandler m_selectionChanged;

        /// <summary>
        /// Occurs when the selection of the current cell changed.
        /// </summary>
        public event GridEditSelectionChangedEventHandler SelectionChanged
        {
            add
            {
                // Lock-free add: read the current list, build the combined list, and publish it
                // only if no other thread changed the field meanwhile; otherwise retry with the
                // value that won.
                GridEditSelectionChangedEventHandler current = m_selectionChanged;
                GridEditSelectionChangedEventHandler p;
                do
                {
                    p = current;
                    GridEditSelectionChangedEventHandler o = (GridEditSelectionChangedEventHandler)Delegate.Combine(p, value);
                    // CompareExchange returns the field's value from before the swap; a result
                    // equal to p means the swap took effect and the loop ends.
                    current = Interlocked.CompareExchange(ref m_selectionChanged, o, p);
                } while (current != p);
            }
            remove
            {
                // Same retry loop as add. Removing a handler that was never added leaves the list
                // as it is, and the loop still ends after one pass.
                GridEditSelectionChangedEventHandler current = m_selectionChanged;
                GridEditSelectionChangedEventHandler p;
                do
                {
                    p = current;
                    GridEditSelectionChangedEventHandler o = (GridEditSelectionChangedEventHandler)Delegate.Remove(p, value);
                    current = Interlocked.CompareExchange(ref m_selectionChanged, o, p);
                } while (current != p);
            }
        }

        /// <summary>
        /// Backing delegate for MacroCommand, updated with the same lock-free loop as
        /// SelectionChanged.
        /// </summary>
        private GridEditMacroCommandEventHandler m_gridEditMacroCommand;

        /// <summary>
        /// Occurs whenever a macro is triggered.
        /// </summary>
        public event GridEditMacroCommandEventHandler MacroCommand
        {
            add
            {
                GridEditMacroCommandEventHandler current = m_gridEditMacroCommand;
                GridEditMacroCommandEventHandler p;
                do
                {
                    p = current;
                    GridEditMacroCommandEventHandler o = (GridEditMacroCommandEventHandler)Delegate.Combine(p, value);
                    current = Interlocked.CompareExchange(ref m_gridEditMacroCommand, o, p);
                } while (current != p);
            }
            remove
            {
                GridEditMacroCommandEventHandler current = m_gridEditMacroCommand;
                GridEditMacroCommandEventHandler p;
                do
                {
                    p = current;
                    GridEditMacroCommandEventHandler o = (GridEditMacroCommandEventHandler)Delegate.Remove(p, value);
                    current = Interlocked.CompareExchange(ref m_gridEditMacroCommand, o, p);
                } while (current != p);
            }
        }

        /// <summary>
        /// Null until AttachInterfaces succeeds, and null again after Dispose. Every public member
        /// checks it first through the CheckState methods.
        /// </summary>
        private GarvetecEasyControls.Interop.IGarvetecGridEditCtrl m_ocx;
        private GridEditEventMulticaster m_eventMulticaster;
        private ConnectionPointCookie m_cookie;
        /// <summary>
        /// Row and column of the cached m_currentCell; both start at 0 with no cached cell.
        /// </summary>
        private int m_currentCellRow;
        private int m_currentCellCol;
        private Cell m_currentCell;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridEditControl"/> class.
        /// </summary>
        public GridEditControl() : base(GarvetecEasyControls_uuid.GridControl_CLSID)
        {
            // base ctor
        }

        /// <summary>
        /// Must be call for operational initialization of this control.
        /// </summary>
        /// <param name="application"></param>
        /// <exception cref="ArgumentNullException"><paramref name="application"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="application"/> is not a valid object.</exception>
        /// <exception cref="InvalidOperationException">unspecific error.</exception>
        public void InitGrid(ExApplication application)
        {
            // Delegates with a null access id, so both overloads share the same checks and
            // exceptions.
            InitGrid(application, null);
        }

        /// <summary>
        /// Like <see cref="InitGrid(ExApplication)"/> but same settings are already registered using the given accessId.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="accessId"></param>
        /// <exception cref="ArgumentNullException"><paramref name="application"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="application"/> is not a valid object.</exception>
        /// <exception cref="InvalidOperationException">unspecific error.</exception>
        public void InitGrid(ExApplication application, string accessId)
        {
            // The argument check comes before the state check, so a null application gives
            // ArgumentNullException even when the control has not been created yet.
            if (application == null) throw new ArgumentNullException("application");
            CheckStateMethod("InitGrid");
            // The control needs the application's COM interface, not the managed wrapper; a
            // wrapper that cannot supply it is rejected as an invalid argument.
            object interf = application.InternalInterfaces.GetInterface(typeof(Obdatra.EngineeringBase.Interop.IGarvetecApplication));
            if (interf == null) throw new ArgumentException("No valid ExApplication object");
            // The control reports failure only as false with no reason, so the exception carries
            // no message.
            bool success = m_ocx.InitGrid(interf, accessId);
            if (!success) throw new InvalidOperationException();
        }

        /// <summary>
        /// Call this method before the application is doing a complete cleanup of the grid (i.e. on a delete operation).
        /// </summary>
        /// <exception cref="InvalidOperationException">unspecific error</exception>
        public void ExitGrid()
        {
            CheckStateMethod("ExitGrid");
            // Unlike the call in Dispose, a false result here is turned into an exception.
            if (!m_ocx.ExitGrid()) throw new InvalidOperationException();
        }

        /// <summary>
        /// Deletes a row from the grid.
        /// </summary>
        /// <param name="row"></param>
        public void DeleteRow(int row)
        {
            CheckStateMethod("DeleteRow");
            // Failure is known only as false; no detail is passed on to the caller.
            if (!m_ocx.DeleteRow(row)) throw new InvalidOperationException();
        }

        /// <summary>
        /// Sets the column width of a column.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="width"></param>
        public void SetColumnWidth(int column, int width)
        {
            CheckStateMethod("SetColumnWidth");
            m_ocx.set_ColWidth(column, width);
        }

        /// <summary>
        /// Determines the width of a column in the grid.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public int GetColumnWidth(int column)
        {
            CheckStateMethod("GetColumnWidth");
            return m_ocx.get_ColWidth(column);
        }

        /// <summary>
        /// Sets the height of a row in the grid.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="height"></param>
        public void SetRowHeight(int row, int height)
        {
            CheckStateMethod("SetRowWidth");
            m_ocx.set_RowHeight(row, height);
        }

        /// <summary>
        /// Determines the height of a row in the grid.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public int GetRowHeight(int row)
        {
            CheckStateMethod("GetRowHeight");
            return m_ocx.get_RowHeight(row);
        }

        /// <summary>
        /// Sets the current (focused) cell of this grid
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        public void SetCurrentCell(int row, int column)
        {
            CheckStateMethod("SetCurrentCell");
            m_ocx.SetCurrentCell(row, column);
        }

        /// <summary>
        /// Gets the current (focused) cell of this grid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Cell CurrentCell
        {
            get
            {
                CheckStatePropertyGet("CurrentCell");
                int row, column;
                // The position is asked of the control on every read, so the result is never stale
                // even when the cached Cell is reused.
                m_ocx.GetCurrentCell(out  row, out column);
                // Reuse the cached Cell while the position is unchanged, so repeated reads return
                // the same object. The null test is needed for the first read at (0,0), which
                // matches the initial field values.
                if (m_currentCellCol != column || m_currentCellRow != row || m_currentCell == null)
                {
                    m_currentCellCol = column;
                    m_currentCellRow = row;
                    m_currentCell = new Cell(m_currentCellRow, m_currentCellCol, m_ocx);
                }
                return m_currentCell;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display the row header.
        /// </summary>
        public bool ShowRowHeader
        {
            get
            {
                CheckStatePropertyGet("ShowRowHeader");
                return m_ocx.ShowRowHeader;
            }
            set
            {
                CheckStatePropertySet("ShowRowHeader");
                m_ocx.ShowRowHeader = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show column header.
        /// </summary>
        public bool ShowColumnHeader
        {
            get
            {
                CheckStatePropertyGet("ShowColumnHeader");
                return m_ocx.ShowColHeader;
            }
            set
            {
                CheckStatePropertySet("ShowColumnHeader");
                m_ocx.ShowColHeader = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of rows to display in this grid.
        /// </summary>
        public int RowCount
        {
            get
            {
                CheckStatePropertyGet("RowCount");
                return m_ocx.RowCount;
            }
            set
            {
                CheckStatePropertySet("RowCount");
                m_ocx.RowCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of columns to display in this grid.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                CheckStatePropertyGet("ColumnCount");
                return m_ocx.ColCount;
            }
            set
            {
                CheckStatePropertySet("ColumnCount");
                m_ocx.ColCount = value;
            }
        }

        /// <summary>
        /// Indexer - determines the cell at the row/col position in the grid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Cell this[int row, int column]
        {
            get
            {
                CheckStatePropertyGet("Indexer");
                // A new Cell on every access: two reads of the same position give different
                // objects, and no range check is made here.
                return new Cell(row, column, m_ocx);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enumerate rows by number.
        /// </summary>
        public bool NumberedRowHeaders
        {
            get
            {
                CheckStatePropertyGet("NumberedRowHeaders");
                return m_ocx.NumberedRowHeaders;
            }
            set
            {
                CheckStatePropertySet("NumberedRowHeaders");
                m_ocx.NumberedRowHeaders = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enumerate columns by number.
        /// </summary>
        public bool NumberedColumnHeaders
        {
            get
            {
                CheckStatePropertyGet("NumberedColumnHeaders");
                return m_ocx.NumberedColHeaders;
            }
            set
            {
                CheckStatePropertySet("NumberedColumnHeaders");
                m_ocx.NumberedColHeaders = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cell contents may be translated.
        /// </summary>
        public bool TranslateAllowed
        {
            get
            {
                CheckStatePropertyGet("TranslateAllowed");
                return m_ocx.TranslateAllowed;
            }
            set
            {
                CheckStatePropertySet("TranslateAllowed");
                m_ocx.TranslateAllowed = value;
            }
        }

        /// <summary>
        /// Gets or sets translate behavior.
        /// </summary>
        public TranslateFlags TranslateBehavior
        {
            get
            {
                CheckStatePropertyGet("TranslateBehavior");
                // Plain cast: bit values returned by the control that TranslateFlags does not name
                // pass through unchanged.
                return (TranslateFlags) m_ocx.TranslateBehavior;
            }
            set
            {
                CheckStatePropertySet("TranslateBehavior");
                m_ocx.TranslateBehavior = (int) value;
            }
        }

        internal void RaiseOnSelectionChanged(GridEditSelectionChangedEventArgs e)
        {
            if (null != m_selectionChanged) m_selectionChanged(this, e);
        }

        internal void RaiseOnMacroCommand(GridEditMacroCommandEventArgs e)
        {
            if (null != m_gridEditMacroCommand) m_gridEditMacroCommand(this, e);
        }

        /// <summary>
        /// Called before calling any method. Overridden to enable access on the underlying ActiveX control.
        /// </summary>
        /// <param name="methodName"></param>
        protected virtual void CheckStateMethod(string methodName)
        {
            // Before AttachInterfaces succeeds or after Dispose, every member fails here with its
            // own name instead of a NullReferenceException inside the call.
            if (m_ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException(methodName, AxHost.ActiveXInvokeKind.MethodInvoke);
            }
        }

        /// <summary>
        /// Called before calling any property on get. Overridden to enable access on the underlying ActiveX control.
        /// Could be useful to actualize cached values.
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void CheckStatePropertyGet(string propertyName)
        {
            if (m_ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException(propertyName, AxHost.ActiveXInvokeKind.PropertyGet);
            }
        }

        /// <summary>
        /// Called before calling any property on set. Overridden to enable access on the underlying ActiveX control.
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void CheckStatePropertySet(string propertyName)
        {
            if (m_ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException(propertyName, AxHost.ActiveXInvokeKind.PropertySet);
            }
        }

        /// <summary>
        /// Called by AxHost once the control exists; connects the multicaster to the control's
        /// event interface so COM events come back as this control's events.
        /// </summary>
        protected override void CreateSink()
        {
            // Any failure is swallowed, so a control without the event interface still works, only
            // without SelectionChanged and MacroCommand.
            try
            {
                m_eventMulticaster = new GridEditEventMulticaster(this);
                m_cookie = new ConnectionPointCookie(m_ocx, m_eventMulticaster, typeof (GarvetecEasyControls.Interop._IGarvetecGridEditCtrlEvents));
            }
            catch (Exception)
            {
            }
        }

        protected override void DetachSink()
        {
            try
            {
                // If CreateSink failed, m_cookie is null; the exception from this call is
                // swallowed like any other.
                m_cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        protected override void AttachInterfaces()
        {
            try
            {
                // If the cast fails, the exception is swallowed, m_ocx stays null, and every
                // member then throws InvalidActiveXStateException.
                m_ocx = (GarvetecEasyControls.Interop.IGarvetecGridEditCtrl) GetOcx();
            }
            catch (Exception)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose calling ExitGrid again.
            if (IsDisposed) return;
            if (disposing)
            {
                if (m_ocx != null)
                {
                    try
                    {
                        // Runs before base.Dispose, while the ActiveX control still exists. Its
                        // result is ignored here, unlike in the public ExitGrid.
                        m_ocx.ExitGrid();
                    }
                    finally
                    {
                        // Cleared even if ExitGrid throws, so later access fails in the state
                        // checks instead of reaching a released control.
                        m_ocx = null;
                    }
                }
            }
            base.Dispose(disposing);
        }
    }


    internal class GridEditEventMulticaster : GarvetecEasyControls.Interop._IGarvetecGridEditCtrlEvents
    {
        GridEditControl m_parent;
        public GridEditEventMulticaster(GridEditControl parent)
        {
            m_parent = parent;
        }

        #region _IGarvetecGridEditCtrlEvents Members

        public void MacroCommand(int nRow, int nCol)
        {
            GridEditMacroCommandEventArgs e = new GridEditMacroCommandEventArgs(nRow, nCol);
            m_parent.RaiseOnMacroCommand(e);
        }

        /// <summary>
        /// The event interface delivers the column first; the arguments are built as (row, column),
        /// so Row and Column come out right.
        /// </summary>
        public void SelectionChanged(int nCol, int nRow)
        {
            GridEditSelectionChangedEventArgs e = new GridEditSelectionChangedEventArgs(nRow, nCol);
            m_parent.RaiseOnSelectionChanged(e);
        }

        #endregion
    }

    /// <summary>
    /// Base for events of <see cref="GridEditControl"/>.
    /// </summary>
    public abstract class GridEditCellEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the row where the events occurred.
        /// </summary>
        public int Row {get; protected set;}

        /// <summary>
        /// Gets the column where the event occurs.
        /// </summary>
        public int Column { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridEditCellEventArgs"/> class.
        /// </summary>
        protected GridEditCellEventArgs()
        {
        }
    }

    /// <summary>
    /// <see cref="EventArgs"/> for <see cref="GridEditControl.SelectionChanged"/>.
    /// </summary>
    public class GridEditSelectionChangedEventArgs : GridEditCellEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridEditSelectionChangedEventArgs"/> class.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        public GridEditSelectionChangedEventArgs(int row, int column)
        {
            Row = row;
            Column = column;
        }
    }

    /// <summary>
    /// <see cref="EventArgs"/> for <see cref="GridEditControl.MacroCommand"/>.
    /// </summary>
    public class GridEditMacroCommandEventArgs : GridEditCellEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridEditMacroCommandEventArgs"/> class.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        public GridEditMacroCommandEventArgs(int row, int column)
        {
            Row = row;
            Column = column;
        }
    }
}
