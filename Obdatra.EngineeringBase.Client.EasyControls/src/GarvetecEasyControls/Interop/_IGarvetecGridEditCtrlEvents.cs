/*
 * Declares the grid edit control's outgoing event dispinterface, which reports selection changes
 * and macro commands on cells.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport, TypeIdentifier, Guid("101DB2CE-E1D8-11D2-B72E-00805F52B443")]
    public interface _IGarvetecGridEditCtrlEvents
    {
        /// <summary>
        /// Events are dispatched by DispId. SelectionChanged passes the column before the row,
        /// while MacroCommand passes the row first.
        /// </summary>
        [DispId(1)]
        void SelectionChanged([In] int nCol, [In] int nRow);
        [DispId(2)]
        void MacroCommand([In] int nRow, [In] int nCol);
    }
}
