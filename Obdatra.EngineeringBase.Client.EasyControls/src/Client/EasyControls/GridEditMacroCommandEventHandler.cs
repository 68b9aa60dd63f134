/*
 * Declares the handler signature for events that carry GridEditMacroCommandEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void GridEditMacroCommandEventHandler(object sender, GridEditMacroCommandEventArgs e);
}
