/*
 * Declares the handler signature for events that carry ListTitleChangedEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListTitleChangedEventHandler(object sender, ListTitleChangedEventArgs e);
}
