/*
 * Declares the handler signature for events that carry ListUpdateRootObjectsEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListUpdateRootObjects(object sender, ListUpdateRootObjectsEventArgs e);
}
