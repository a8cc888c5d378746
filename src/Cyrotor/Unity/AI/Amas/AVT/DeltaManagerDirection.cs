/*
 * Direction given to a delta manager: direct, indirect, or none at all.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public enum DeltaManagerDirection
    {
        Direct,
        Indirect,
        None
    }
}
