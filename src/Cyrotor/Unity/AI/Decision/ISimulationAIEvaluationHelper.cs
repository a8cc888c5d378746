/*
 * An evaluation helper whose context is fixed to the simulation's InterpreterContext.
 */
namespace Cyrotor.Unity.AI.Decision
{
	using Cyrotor.Unity.Simulation.Advanced;

	public interface ISimulationAIEvaluationHelper<T> : IAIEvaluationHelper<T, InterpreterContext>
	{
	}
}
