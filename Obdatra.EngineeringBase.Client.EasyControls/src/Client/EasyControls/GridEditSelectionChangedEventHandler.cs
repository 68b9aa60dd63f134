/*
 * Declares the handler signature for events that carry GridEditSelectionChangedEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void GridEditSelectionChangedEventHandler(object sender, GridEditSelectionChangedEventArgs e);
}
