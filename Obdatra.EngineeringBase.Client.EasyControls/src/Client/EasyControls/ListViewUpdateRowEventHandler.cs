/*
 * Declares the handler signature for events that carry ListViewUpdateRowEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListViewUpdateRowEventHandler(object sender, ListViewUpdateRowEventArgs e);
}
