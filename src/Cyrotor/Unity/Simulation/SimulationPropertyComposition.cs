/*
 * How a property folds in the values its children hold for the same property.
 */
namespace Cyrotor.Unity.Simulation
{
    public enum SimulationPropertyComposition
    {
        None,
        Sum,
        Minimum,
        Maximum,
    }
}
