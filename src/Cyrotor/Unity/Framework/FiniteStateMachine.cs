namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// The state machine a runtime holds; nothing drives it yet.
	/// </summary>
	public class FiniteStateMachine
	{
	}
}
