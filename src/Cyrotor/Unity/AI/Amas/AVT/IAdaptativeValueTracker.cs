/*
 * Tracks a double Value and a Criticity, which callers steer through AdjustValue with a feedback
 * value.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IAdaptativeValueTracker
    {
        IAdvancedAdaptativeValueTracker AdvancedAdaptativeValueTracker { get; }

        double Criticity { get; }

        double Value { get; }

        void AdjustValue(AdaptativeValueTrackerFeedback feedback);
    }
}
