/*
 * Declares the handler signature for events that carry ListFatalCloseListEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListFatalCloseListEventHandler(object sender, ListFatalCloseListEventArgs e);
}
