/*
 * Declares the handler signature for events that carry ListConfigObjectChangedEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListConfigObjectChangedEventHandler(object sender, ListConfigObjectChangedEventArgs e);
}
