/*
 * A decision maker specialised to InterpreterContext. The constructor wraps the given simulation
 * object, which is null by default, in a new InterpreterContext and passes it with the evaluation
 * helper to the base class.
 */
namespace Cyrotor.Unity.AI.Decision
{
	using Cyrotor.Unity.AI.Decision.Diagnostics;
	using Cyrotor.Unity.Simulation;
	using Cyrotor.Unity.Simulation.Advanced;
	public class SimulationDecisionMaker<T> : DecisionMaker<T, InterpreterContext>
	{			
		//
		// Constructors
		//

		/// <summary>
		/// Initialize a new instance of the <see cref="SimulationDecisionMaker{T}"/> class.
		/// </summary>
		public SimulationDecisionMaker(ISimulationAIEvaluationHelper<T> aiEvaluationHelper, SimulationObject simulationContext = null)
			: base(aiEvaluationHelper, new InterpreterContext(simulationContext))
		{
		}
	}
}
