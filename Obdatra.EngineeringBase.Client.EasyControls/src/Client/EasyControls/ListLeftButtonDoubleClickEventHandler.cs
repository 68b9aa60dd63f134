/*
 * Declares the handler signature for events that carry ListLeftButtonDoubleClickEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListLeftButtonDoubleClickEventHandler(object sender, ListLeftButtonDoubleClickEventArgs e);
}
