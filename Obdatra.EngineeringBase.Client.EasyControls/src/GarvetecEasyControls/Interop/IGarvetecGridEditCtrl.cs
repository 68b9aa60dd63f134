/*
 * Declares the COM grid edit control's interface so managed code can drive it. Callers set row and
 * column counts, read and write cell text by row and column, and attach macro text and translation
 * values to single cells. They also size rows and columns, toggle headers and move the current
 * cell.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop
{
    /// <summary>
    /// There is no InterfaceType attribute, so the interface is dual and the member declaration
    /// order fixes its vtable slots. Reordering or inserting members breaks early-bound calls.
    /// TypeIdentifier lets the runtime treat this interface as equivalent to others with the same
    /// GUID.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("101DB2F2-E1D8-11D2-B72E-00805F52B443")]
    public interface IGarvetecGridEditCtrl
    {
        [DispId(1)]
        bool InitGrid([In, MarshalAs(UnmanagedType.IUnknown)] object IApplication, [In, MarshalAs(UnmanagedType.BStr)] string AccessID);
        [DispId(2)]
        bool ExitGrid();
        int RowCount { [DispId(3)] get; [DispId(3)] [param: In] set; }
        int ColCount { [DispId(4)] get; [DispId(4)] [param: In] set; }
        /// <summary>
        /// COM sees this indexer as the member Value at DispId 5, so grid[2, 3] gets or sets the
        /// BSTR text at row 2, column 3.
        /// </summary>
        [IndexerName("Value")]
        string this[[In] int Row, [In] int Col]
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(5)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        /// <summary>
        /// CallOnlyEvent defaults to true only for C# callers that omit it. It still crosses to COM
        /// as a plain bool.
        /// </summary>
        [DispId(6)]
        void SetMacroCommand([In] int Row, [In] int Col, [In, MarshalAs(UnmanagedType.BStr)] string sbMacro, [In] bool CallOnlyEvent = true);
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetMacroCommand([In] int Row, [In] int Col);
        /// <summary>
        /// C# cannot declare parameterized COM properties, so they appear as get_/set_ methods. A
        /// getter and setter pair shares one DispId, as with 9, 15 and 16 below, while Translated
        /// has only a getter.
        /// </summary>
        [SpecialName]
        [DispId(8)]
        bool get_Translated([In] int Row, [In] int Col);
        [SpecialName]
        [DispId(9)]
        void set_TranslateValue([In] int Row, [In] int Col, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        [SpecialName]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_TranslateValue([In] int Row, [In] int Col);
        bool ShowRowHeader { [DispId(11)] get; [DispId(11)] [param: In] set; }
        bool ShowColHeader { [DispId(12)] get; [DispId(12)] [param: In] set; }
        /// <summary>
        /// Both results come back through the out parameters, row first, then column.
        /// </summary>
        [DispId(13)]
        void GetCurrentCell(out int nRow, out int nCol);
        [DispId(14)]
        bool DeleteRow([In] int nRow);
        [SpecialName]
        [DispId(15)]
        void set_ColWidth([In] int nCol, [In] int nWidth);
        [SpecialName]
        [DispId(15)]
        int get_ColWidth([In] int nCol);
        [SpecialName]
        [DispId(16)]
        void set_RowHeight([In] int nRow, [In] int nHeight);
        [SpecialName]
        [DispId(16)]
        int get_RowHeight([In] int nRow);
        bool NumberedRowHeaders { [DispId(17)] get; [DispId(17)] [param: In] set; }
        bool NumberedColHeaders { [DispId(18)] get; [DispId(18)] [param: In] set; }
        [DispId(19)]
        void SetCurrentCell([In] int nRow, [In] int nCol);
        bool TranslateAllowed { [DispId(20)] get; [DispId(20)] [param: In] set; }
        int TranslateBehavior { [DispId(21)] get; [DispId(21)] [param: In] set; }
    }
}
