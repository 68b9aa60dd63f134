using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop {
    // The object kinds of the OCX: the values of the host's ObjectKind, which TreeControl casts to it.
    [TypeIdentifier("101D8D55-E1D8-11D2-B72E-00805F52B443", "Obdatra.EngineeringBase.GarvetecEasyControls.Interop.GarvetecObjectKind")]
    public enum GarvetecObjectKind
    {
    }
}
