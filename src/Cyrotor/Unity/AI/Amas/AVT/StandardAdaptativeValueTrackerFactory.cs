/*
 * Creates StandardAdaptativeValueTracker instances, handing the bounds, start value and delta
 * manager unchanged to its constructor.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public class StandardAdaptativeValueTrackerFactory : IAdaptativeValueTrackerFactory
    {
        // Methods
        public IAdaptativeValueTracker CreateInstance(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager)
        {
            return new StandardAdaptativeValueTracker(lowerBound, upperBound, startValue, deltaManager);
        }
    }
}
