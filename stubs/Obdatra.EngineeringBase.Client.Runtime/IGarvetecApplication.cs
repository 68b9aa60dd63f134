// Stand-in for the host's COM application interface (Obdatra Engineering Base is not rebuilt here).
namespace Obdatra.EngineeringBase.Interop
{
    /// <summary>
    /// The host's application as the ActiveX controls are initialised with it.
    /// </summary>
    public interface IGarvetecApplication
    {
    }
}
