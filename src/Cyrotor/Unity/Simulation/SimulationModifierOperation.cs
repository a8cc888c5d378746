/*
 * How a modifier's value joins the property it targets; within one priority the providers are
 * ordered by this value.
 */
namespace Cyrotor.Unity.Simulation
{
    public enum SimulationModifierOperation
    {
        Add,
        Percent,
        Multiply,
    }
}
