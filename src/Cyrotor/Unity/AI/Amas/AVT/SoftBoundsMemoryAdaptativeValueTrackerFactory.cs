/*
 * Factory for SoftBoundsMemoryAdaptativeValueTracker. It stores one history size at construction
 * and passes it to every tracker it creates, along with the bounds, start value and delta manager
 * given to CreateInstance.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public class SoftBoundsMemoryAdaptativeValueTrackerFactory : IAdaptativeValueTrackerFactory
    {
        // Fields
        private readonly int softBoundsMemory;

        // Methods
        public SoftBoundsMemoryAdaptativeValueTrackerFactory(int softBoundsMemory)
        {
            this.softBoundsMemory = softBoundsMemory;
        }

        public IAdaptativeValueTracker CreateInstance(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager)
        {
            return new SoftBoundsMemoryAdaptativeValueTracker(lowerBound, upperBound, startValue, deltaManager, this.softBoundsMemory);
        }
    }
}
