namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void TreeKeyDownEventHandler(object sender, TreeKeyDownEventArgs e);
}
