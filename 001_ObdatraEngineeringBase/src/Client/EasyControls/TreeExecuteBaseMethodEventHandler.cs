namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void TreeExecuteBaseMethodEventHandler(object sender, TreeExecuteBaseMethodEventArgs e);
}
