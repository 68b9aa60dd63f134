/*
 * Declares the COM mask control's interface: it is bound to an application object, shows one
 * object by its id string in a desktop context, and writes edits back through SaveData.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop
{
    [ComImport, TypeIdentifier, Guid("101DB2D0-E1D8-11D2-B72E-00805F52B443")]
    public interface IGarvetecMaskCtrl
    {
        [DispId(5)]
        bool InitMask([In, MarshalAs(UnmanagedType.IUnknown)] object IApplication);
        [DispId(6)]
        bool ExitMask();
        /// <summary>
        /// When omitted, DesktopContext defaults to the edit dialog and the int state flags default
        /// to 0.
        /// </summary>
        [DispId(7)]
        bool ShowData([In, MarshalAs(UnmanagedType.BStr)] string oObjectID, [In] GarvetecDesktop DesktopContext = GarvetecDesktop.garvetecDesktopEditDialog, [In] int GarvetecMaskStateFlags = 0);
        [DispId(8)]
        bool SaveData();
        bool TranslateAllowed { [DispId(51)] get; [DispId(51)] [param: In] set; }
        int TranslateBehavior { [DispId(52)] get; [DispId(52)] [param: In] set; }
    }
}
