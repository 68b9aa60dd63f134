/*
 * Defines a two-value filter mode in which Negativ is 0 and Positiv is 1.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    public enum TreeFilterType
    {
        Negativ,
        Positiv
    }
}
