/*
 * Creates SoftBoundsAdaptativeValueTracker instances, passing the bounds, start value and delta
 * manager straight to its constructor.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public class SoftBoundsAdaptativeValueTrackerFactory : IAdaptativeValueTrackerFactory
    {
        // Methods
        public IAdaptativeValueTracker CreateInstance(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager)
        {
            return new SoftBoundsAdaptativeValueTracker(lowerBound, upperBound, startValue, deltaManager);
        }
    }
}
