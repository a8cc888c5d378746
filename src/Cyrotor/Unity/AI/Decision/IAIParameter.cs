/*
 * A named float value computed from a context of type T.
 */
namespace Cyrotor.Unity.AI.Decision
{
	public interface IAIParameter<T>
	{
		StaticString Name { get; }

		float GetValue(T context);
	}
}
