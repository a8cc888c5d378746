/*
 * Possible decisions about the delta: increase it, decrease it, or keep it.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public enum DeltaManagerDecisionType
    {
        IncreaseDelta,
        DecreaseDelta,
        SameDelta
    }
}
