/*
 * Declares the handler signature for events that carry MaskTitleChangedEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void MaskTitleChangedEventHandler(object sender, MaskTitleChangedEventArgs e);
}
