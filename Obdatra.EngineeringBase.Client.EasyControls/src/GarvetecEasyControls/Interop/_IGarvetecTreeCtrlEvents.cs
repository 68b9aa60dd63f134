/*
 * Declares the dispatch event interface of the COM tree control.
 */
namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("101DB285-E1D8-11D2-B72E-00805F52B443")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IGarvetecTreeCtrlEvents
    {
        /// <summary>
        /// ObjectRole is a 16-bit short, so any receiving code must keep that width.
        /// </summary>
        [DispId(1)]
        void SelectionChanged([In] int CoverID, [In, MarshalAs(UnmanagedType.BStr)] string bsCurrentObject, [In, MarshalAs(UnmanagedType.BStr)] string bsParentObject, [In] short ObjectRole, [In] int TypeID);
        [DispId(2)]
        void OnSelectionChanged();
        /// <summary>
        /// Handled is passed in both directions, so a value the handler assigns is returned to the
        /// control after the call.
        /// </summary>
        [DispId(3)]
        void OnExecuteBaseMethod([In] GarvetecCommand Command, [In, Out] ref bool Handled);
        [DispId(4)]
        void OnLButtonDblClk();
        [DispId(5)]
        void OnRButtonUp([In] int xPos, [In] int yPos);
        [DispId(6)]
        void OnKeyUp([In] int Key);
        [DispId(7)]
        void ItemChecked([In, MarshalAs(UnmanagedType.BStr)] string bsObject, [In] bool Checked, [In] bool AllChildsChecked);
        [DispId(8)]
        void OnKeyDown([In] int Key);
        /// <summary>
        /// This DispId 15 matches the Activated method of the preview control's event interface.
        /// </summary>
        [DispId(15)]
        void Activated();
    }
}
