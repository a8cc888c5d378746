/*
 * Builds a tracker from its bounds, a start value and a delta manager.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IAdaptativeValueTrackerFactory
    {
        IAdaptativeValueTracker CreateInstance(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager);
    }
}
