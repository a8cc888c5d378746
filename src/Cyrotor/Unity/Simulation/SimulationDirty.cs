/*
 * The dirty flags of a SimulationObject that a property reads to know whether it must be
 * recomputed: a property changed, or descriptors (and so tags) changed on the object or below it.
 */
namespace Cyrotor.Unity.Simulation
{
    public enum SimulationDirty : uint
    {
        SimulationProperty = (uint)SimulationObject.DirtyFlags.Properties,
        DescriptorHolder = (uint)(SimulationObject.DirtyFlags.Tags | SimulationObject.DirtyFlags.Children),
    }
}
