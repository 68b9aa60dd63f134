namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void TreeRightMouseButtonUpEventHandler(object sender, TreeRightMouseButtonUpEventArgs e);
}
