/*
 * Declares the handler signature for events that carry ListProgressbarStepEventArgs.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void ListProgressbarStepEventHandler(object sender, ListProgressbarStepEventArgs e);
}
