/*
 * Declares the handler signature for events that carry MaskCloseDialogEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void MaskCloseDialogEventHandler(object sender, MaskCloseDialogEventArgs e);
}
