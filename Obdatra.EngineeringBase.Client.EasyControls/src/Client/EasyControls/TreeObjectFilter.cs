namespace Obdatra.EngineeringBase.Client.EasyControls
{
    using Obdatra.EngineeringBase.GarvetecEasyControls.Interop;

    /// <summary>
    /// Filter element of TreeControl.ShowObjectsFilterEx: an object kind together with an object type.
    /// </summary>
    public class TreeObjectFilter
    {
        /// <summary>
        /// Both values are fixed here; the private setters keep a filter element unchanged after it
        /// is created.
        /// </summary>
        public TreeObjectFilter(GarvetecObjectKind kind, GarvetecType type)
        {
            this.Kind = kind;
            this.Type = type;
        }

        public GarvetecObjectKind Kind { get; private set; }

        public GarvetecType Type { get; private set; }
    }
}
