/*
 * Defines two tree filter modes that cross to COM as integers: negative is 0 and positive is 1, so
 * reordering them changes the values.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop {
    [TypeIdentifier("101D8D55-E1D8-11D2-B72E-00805F52B443", "Obdatra.EngineeringBase.GarvetecEasyControls.Interop.GarvetecTreeFilterType")]
    [Guid("101DB2E4-E1D8-11D2-B72E-00805F52B443")]
    public enum GarvetecTreeFilterType {
        garvetecTreeFilterNegativ, garvetecTreeFilterPositiv
    }
}
