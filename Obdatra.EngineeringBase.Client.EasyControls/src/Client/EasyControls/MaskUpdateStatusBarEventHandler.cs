/*
 * Declares the handler signature for events that carry MaskUpdateStatusBarEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void MaskUpdateStatusBarEventHandler(object sender, MaskUpdateStatusBarEventArgs e);
}
