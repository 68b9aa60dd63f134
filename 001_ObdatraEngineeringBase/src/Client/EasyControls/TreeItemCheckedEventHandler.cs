namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void TreeItemCheckedEventHandler(object sender, TreeItemCheckedEventArgs e);
}
