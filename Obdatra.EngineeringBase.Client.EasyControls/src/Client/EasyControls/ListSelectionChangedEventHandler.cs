/*
 * Declares the handler signature for events that carry ListSelectionChangedEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListSelectionChangedEventHandler(object sender, ListSelectionChangedEventArgs e);
}
