/*
 * A condition a decision maker checks on its context; when it fails, its Flags name the reasons.
 */
namespace Cyrotor.Unity.AI.Decision
{
	public interface IAIPrerequisite<TContext>
	{
		StaticString[] Flags { get; }

		bool Check(TContext context);
	}
}
