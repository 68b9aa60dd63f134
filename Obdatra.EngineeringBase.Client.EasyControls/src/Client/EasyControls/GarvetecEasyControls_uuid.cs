/*
 * Holds the class identifiers of five controls as internal string constants, which the compiler
 * copies into every place in this assembly that uses them.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    /// <summary>
    /// Changing a value here requires rebuilding every caller that reads it.
    /// </summary>
    internal static class GarvetecEasyControls_uuid
    {
        internal const string GridControl_CLSID = "101DB2DE-E1D8-11D2-B72E-00805F52B443";
        internal const string ListControl_CLSID = "101DB2D9-E1D8-11D2-B72E-00805F52B443";
        internal const string MaskControl_CLSID = "101DB2DF-E1D8-11D2-B72E-00805F52B443";
        internal const string PreviewControl_CLSID = "101DB2DA-E1D8-11D2-B72E-00805F52B443";
        internal const string TreeControl_CLSID = "101DB2D8-E1D8-11D2-B72E-00805F52B443";
    }
}
