/*
 * The rounding applied to a property once all its modifiers have run.
 */
namespace Cyrotor.Unity.Simulation
{
    public enum SimulationPropertyRoundingFunction
    {
        None,
        Ceil,
        Floor,
        Round,
    }
}
