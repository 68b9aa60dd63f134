/*
 * Declares the handler signature for events that carry ListMaxRowsOnPageEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListMaxRowsOnPageEventHandler(object sender, ListMaxRowsOnPageEventArgs e);
}
