/*
 * Looks up, for one element, the prerequisites and parameters evaluated in a TContext, and the
 * parameter converters tied to a parameter name.
 */
namespace Cyrotor.Unity.AI.Decision
{
	using System.Collections.Generic;

	public interface IAIEvaluationHelper<TElement, TContext>
	{
		IEnumerable<IAIPrerequisite<TContext>> GetAIPrerequisites(TElement element);

		IEnumerable<IAIParameter<TContext>> GetAIParameters(TElement element);

		IEnumerable<IAIParameterConverter<TContext>> GetAIParameterConverters(StaticString aiParameterName);
	}
}
