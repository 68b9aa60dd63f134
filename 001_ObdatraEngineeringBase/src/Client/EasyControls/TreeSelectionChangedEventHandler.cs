namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public delegate void TreeSelectionChangedEventHandler(object sender, TreeSelectionChangedEventArgs e);
}
