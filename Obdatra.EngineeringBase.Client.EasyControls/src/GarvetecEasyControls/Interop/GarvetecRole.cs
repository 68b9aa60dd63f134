using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop {
    // The association roles of the OCX: the values of the host's AssociationRole, which TreeControl casts to it.
    [TypeIdentifier("101D8D55-E1D8-11D2-B72E-00805F52B443", "Obdatra.EngineeringBase.GarvetecEasyControls.Interop.GarvetecRole")]
    public enum GarvetecRole
    {
        /// <summary>
        /// This is the only member, with the implicit value 0. Adding a member before it would
        /// change that value.
        /// </summary>
        garvetecRoleAggregation
    }
}
