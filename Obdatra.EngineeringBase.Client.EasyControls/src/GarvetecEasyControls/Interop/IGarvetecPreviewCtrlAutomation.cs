/*
 * Declares the COM preview control's interface. It is initialized with an application object and a
 * desktop context, then shows one item named by a string at an integer zoom factor.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop
{
    [ComImport, TypeIdentifier, Guid("101DB2EF-E1D8-11D2-B72E-00805F52B443")]
    public interface IGarvetecPreviewCtrlAutomation
    {
        /// <summary>
        /// When omitted, the desktop context defaults to the preview-without-menu value.
        /// </summary>
        [DispId(5)]
        bool Init([In, MarshalAs(UnmanagedType.IUnknown)] object IApplication, [In] GarvetecDesktop DesktopContext = GarvetecDesktop.garvetecDesktopPreviewNoMenu);
        [DispId(6)]
        bool Exit();
        [DispId(7)]
        void Show([In, MarshalAs(UnmanagedType.BStr)] string FileNameOrObjectID);
        int ZoomFactor { [DispId(8)] get; [DispId(8)] [param: In] set; }
        bool ShowPreferedMastersOnly { [DispId(9)] get; [DispId(9)] [param: In] set; }
    }
}
