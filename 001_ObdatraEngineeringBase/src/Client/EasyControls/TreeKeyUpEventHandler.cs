namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void TreeKeyUpEventHandler(object sender, TreeKeyUpEventArgs e);
}
