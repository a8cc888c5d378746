/*
 * Computes a float from a context, tagged with an output parameter name.
 */
namespace Cyrotor.Unity.AI.Decision
{
	public interface IAIParameterConverter<T>
	{
		StaticString OutputAIParameterName { get; }

		float GetValue(T context);
	}
}
