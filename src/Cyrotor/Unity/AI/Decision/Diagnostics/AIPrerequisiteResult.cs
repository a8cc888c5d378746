/*
 * Records whether one prerequisite passed during an element's evaluation, kept in the order the
 * prerequisites were checked.
 */
namespace Cyrotor.Unity.AI.Decision.Diagnostics
{
	public struct AIPrerequisiteResult<TContext>
	{
		public IAIPrerequisite<TContext> AIPrerequisite;

		public bool CheckResult;

		#region Constructors and Finalizer

		public AIPrerequisiteResult(IAIPrerequisite<TContext> aiPrerequisite, bool checkResult)
		{
			this.AIPrerequisite = aiPrerequisite;
			this.CheckResult = checkResult;
		}

		#endregion
	}
}
