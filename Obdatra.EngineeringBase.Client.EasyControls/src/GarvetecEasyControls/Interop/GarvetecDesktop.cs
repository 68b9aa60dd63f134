/*
 * Desktop modes of the OCX as an embedded interop enum; the four members take the values 0 to 3 in
 * declaration order.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop {
    /// <summary>
    /// TypeIdentifier lets this enum match an interop type of the same GUID and name in another
    /// assembly.
    /// </summary>
    [TypeIdentifier("101D8D55-E1D8-11D2-B72E-00805F52B443", "Obdatra.EngineeringBase.GarvetecEasyControls.Interop.GarvetecDesktop")]
    public enum GarvetecDesktop
    {
        garvetecDesktopEditDialog, 
        garvetecDesktopSelectPartOfTree, 
        garvetecDesktopPreviewNoMenu, 
        garvetecDesktopUserListDialog
    }
}
