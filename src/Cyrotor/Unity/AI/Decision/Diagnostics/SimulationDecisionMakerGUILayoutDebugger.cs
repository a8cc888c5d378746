/*
 * Fixes the debugger's context type to InterpreterContext, so simulation-based decision makers can
 * be inspected; it adds no behaviour.
 */
namespace Cyrotor.Unity.AI.Decision.Diagnostics
{
	using Cyrotor.Unity.AI.Decision;
	using Cyrotor.Unity.Simulation;
	using Cyrotor.Unity.Simulation.Advanced;

	public class SimulationDecisionMakerGUILayoutDebugger<TElement> : DecisionMakerGUILayoutDebugger<TElement, InterpreterContext>
	{
		public SimulationDecisionMakerGUILayoutDebugger(string name, bool fancyLayout) : base(name, fancyLayout)
		{
		}

	}
}
