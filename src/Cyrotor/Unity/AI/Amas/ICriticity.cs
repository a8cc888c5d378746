/*
 * Holds an origin Agent with a float intensity and trend, cleared through Reset.
 */
namespace Cyrotor.Unity.AI.Amas
{
    public interface ICriticity
    {
        Agent Origin { get; set; }

        float Intensity { get; set; }

        float Trend { get; set; }

        void Reset();
    }
}
