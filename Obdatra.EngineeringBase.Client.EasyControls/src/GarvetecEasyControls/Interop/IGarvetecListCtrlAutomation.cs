/*
 * Declares the COM list control's automation interface. The list is initialized with an
 * application object and a desktop context, then given a worksheet configuration and a root object
 * as VARIANTs. It reports the selection and the root object ids as string arrays. Other properties
 * switch menus, drag and drop, the filter row, the wait dialog, wrapping and translation.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop
{
    [ComImport, TypeIdentifier, Guid("101DB2EB-E1D8-11D2-B72E-00805F52B443")]
    public interface IGarvetecListCtrlAutomation
    {
        /// <summary>
        /// When a C# caller omits DesktopContext, it defaults to the user list dialog.
        /// </summary>
        [DispId(40)]
        bool InitList([In, MarshalAs(UnmanagedType.IUnknown)] object IApplication, [In] GarvetecDesktop DesktopContext = GarvetecDesktop.garvetecDesktopUserListDialog);
        [DispId(41)]
        bool ExitList();
        /// <summary>
        /// UnmanagedType.Struct marshals both arguments as VARIANTs. LoadAlways defaults to true
        /// when omitted.
        /// </summary>
        [DispId(42)]
        bool AddData([In, MarshalAs(UnmanagedType.Struct)] object WorksheetConfiguration, [In, MarshalAs(UnmanagedType.Struct)] object RootObject, [In] bool LoadAlways = true);
        /// <summary>
        /// This arrives as a SAFEARRAY of BSTRs, so each element of the returned Array is a string.
        /// </summary>
        Array Selection
        {
            [DispId(45)]
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
            get;
        }
        bool AllowMenuOperation { [DispId(46)] get; [DispId(46)] [param: In] set; }
        bool AllowDragDrop { [DispId(47)] get; [DispId(47)] [param: In] set; }
        bool ShowWaitDialog { [DispId(48)] get; [DispId(48)] [param: In] set; }
        bool ShowFilterRow { [DispId(49)] get; [DispId(49)] [param: In] set; }
        /// <summary>
        /// DispIds here do not follow declaration order (35, 37, 36, 6, 24), so match each one to
        /// the control rather than to its position.
        /// </summary>
        string RootObjectId
        {
            [DispId(35)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        string ListConfigId
        {
            [DispId(37)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        GarvetecDesktop DesktopContext { [DispId(36)] get; [DispId(36)] [param: In] set; }
        string ListName { [DispId(6)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(6)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        bool ShowPageScrollTip { [DispId(24)] get; [DispId(24)] [param: In] set; }
        Array RootObjectIds
        {
            [DispId(50)]
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
            get;
        }
        bool TranslateAllowed { [DispId(51)] get; [DispId(51)] [param: In] set; }
        int TranslateBehavior { [DispId(52)] get; [DispId(52)] [param: In] set; }
        bool WrapText { [DispId(53)] get; [DispId(53)] [param: In] set; }
    }
}
