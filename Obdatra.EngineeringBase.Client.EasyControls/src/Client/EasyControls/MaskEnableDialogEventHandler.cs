/*
 * Declares the handler signature for events that carry MaskEnableDialogEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void MaskEnableDialogEventHandler(object sender, MaskEnableDialogEventArgs e);
}
