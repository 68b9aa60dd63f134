/*
 * Declares the handler signature for events that carry ListProgressbarInitEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListProgressbarInitEventHandler(object sender, ListProgressbarInitEventArgs e);
}
