/*
 * Declares the dispatch interface through which the COM mask control raises its four events,
 * passing int and BSTR arguments.
 */
namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Through ComImport and TypeIdentifier, the runtime matches this interface to the control's
    /// event interface by this Guid.
    /// </summary>
    [ComImport, Guid("101DB2CF-E1D8-11D2-B72E-00805F52B443")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IGarvetecMaskCtrlEvents
    {
        /// <summary>
        /// Events are dispatched by these DispId numbers, so the method order in the interface does
        /// not matter.
        /// </summary>
        [DispId(6)]
        void TitleChanged([In, MarshalAs(UnmanagedType.BStr)] string bsTitle);
        [DispId(8)]
        void UpdateStatusBar([In] int nPane, [In, MarshalAs(UnmanagedType.BStr)] string PaneText);
        [DispId(9)]
        void CloseDialog([In] int nState);
        [DispId(10)]
        void EnableDialog([In] int nEnableSate);
    }
}
