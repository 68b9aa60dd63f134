using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop
{
    /// <summary>
    /// Dual interface: vtable slots follow declaration order, so ShowObjectsFilterType (DispId 56)
    /// must stay between the DispId 29 and 32 members.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("101DB2E9-E1D8-11D2-B72E-00805F52B443")]
    public interface IGarvetecTreeCtrlAutomation
    {
        GarvetecDesktop DesktopContext { [DispId(5)] get; [DispId(5)] [param: In] set; }
        bool ShowRootWithFullName { [DispId(6)] get; [DispId(6)] [param: In] set; }
        bool AllowExpanding { [DispId(7)] get; [DispId(7)] [param: In] set; }
        bool MultiSelect { [DispId(20)] get; [DispId(20)] [param: In] set; }
        GarvetecObjectKind StopExpandCoverId { [DispId(23)] get; [DispId(23)] [param: In] set; }
        [DispId(24)]
        void ShowHeader([In] bool bShowHeader, [In] bool bShowVerticalLines, [In] bool bShowHierarchicalLines);
        [DispId(28)]
        void ShowObjectsFilterAdd([In] GarvetecObjectKind Kind);
        [DispId(29)]
        void ShowObjectsFilterRemove([In] GarvetecObjectKind Kind);
        GarvetecTreeFilterType ShowObjectsFilterType { [DispId(56)] get; [DispId(56)] [param: In] set; }
        [DispId(32)]
        void ShowAssociationsFilterAdd([In] GarvetecRole role);
        [DispId(33)]
        void ShowAssociationsFilterRemove([In] GarvetecRole role);
        /// <summary>
        /// Omitted arguments select the part-of-tree desktop and turn on the header, vertical lines
        /// and hierarchical lines, the same three switches ShowHeader sets.
        /// </summary>
        [DispId(40)]
        bool InitTree([In, MarshalAs(UnmanagedType.IUnknown)] object IApplication, [In] GarvetecDesktop DesktopContext = GarvetecDesktop.garvetecDesktopSelectPartOfTree, [In] bool Header = true, [In] bool VerticalLines = true, [In] bool HierarchicalLines = true);
        [DispId(41)]
        bool ExitTree();
        /// <summary>
        /// Success comes back through the bool result, while HRESULT failures still throw.
        /// </summary>
        [DispId(42)]
        bool AddObject([In, MarshalAs(UnmanagedType.BStr)] string oRootObjectID, [In] bool bExpand);
        [DispId(43)]
        bool RemoveObject([In, MarshalAs(UnmanagedType.BStr)] string oRootObjectID);
        /// <summary>
        /// Role defaults to aggregation when omitted.
        /// </summary>
        [DispId(44)]
        bool Navigate([In, MarshalAs(UnmanagedType.BStr)] string oObjectID, [In] GarvetecRole role = GarvetecRole.garvetecRoleAggregation);
        Array Selection
        {
            [DispId(45)]
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
            get;
        }
        bool AllowMenuOperation { [DispId(46)] get; [DispId(46)] [param: In] set; }
        bool AllowDragDrop { [DispId(47)] get; [DispId(47)] [param: In] set; }
        bool AllowCheckItems { [DispId(48)] get; [DispId(48)] [param: In] set; }
        /// <summary>
        /// Checked IDs arrive as a SAFEARRAY of BSTR, so iterate with the array's own bounds.
        /// </summary>
        Array CheckedItems
        {
            [DispId(49)]
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
            get;
        }
        [DispId(50)]
        void CheckItem([In, MarshalAs(UnmanagedType.BStr)] string oid);
        bool WrapText { [DispId(53)] get; [DispId(53)] [param: In] set; }
        [DispId(62)]
        void ShowObjectsTypeFilterAdd([In] GarvetecType type);
        [DispId(63)]
        void ShowObjectsTypeFilterRemove([In] GarvetecType type);
        [DispId(64)]
        void ShowObjectsFilterAddEx([In] GarvetecObjectKind Kind, [In] GarvetecType type);
        [DispId(65)]
        void ShowObjectsFilterRemoveEx([In] GarvetecObjectKind Kind, [In] GarvetecType type);
    }
}
