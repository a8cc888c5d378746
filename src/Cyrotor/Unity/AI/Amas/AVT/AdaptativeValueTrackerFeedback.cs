/*
 * Feedback a tracker receives: the value should be greater, lower, or is good.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    public enum AdaptativeValueTrackerFeedback
    {
        Greater,
        Lower,
        Good
    }
}
