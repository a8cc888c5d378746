/*
 * Redeclares Value and Criticity with setters, hiding the read-only IAdaptativeValueTracker
 * members, and adds bounds, the delta manager and a what-if query.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public interface IAdvancedAdaptativeValueTracker : IAdaptativeValueTracker
    {
        double LowerBound { get; set; }

        double UpperBound { get; set; }

        double Value { get; set; }

        double Criticity { get; set; }

        IDeltaManager DeltaManager { get; }

        double GetValueIf(AdaptativeValueTrackerFeedback feedback);
    }
}
