/*
 * What a mapping add-in sees of the traversal that calls it: the interpreter context in which the
 * node's names, paths and conditions are evaluated.
 */
using Cyrotor.Unity.Simulation.Advanced;

namespace Cyrotor.Unity.View.Mapping
{
	public interface ISimulationObjectTraversal
	{
		InterpreterContext InterpreterContext { get; }
	}
}
