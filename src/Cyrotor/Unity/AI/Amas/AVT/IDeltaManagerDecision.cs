/*
 * Declares two queries that give an optional next decision type for an optional direction, and a
 * reset of the implementer's own state.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
	public interface IDeltaManagerDecision
	{
		DeltaManagerDecisionType? GetNextDecision(DeltaManagerDirection? direction);

		DeltaManagerDecisionType? GetNextDecisionIf(DeltaManagerDirection? direction);

		void ResetState();
	}
}
