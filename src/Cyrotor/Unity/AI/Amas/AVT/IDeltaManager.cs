/*
 * Declares a double delta, an advanced delta manager, and an adjustment that takes an optional
 * direction.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
	public interface IDeltaManager
	{
		IAdvancedDeltaManager AdvancedDeltaManager { get; }

		double Delta { get; }

		void AdjustDelta(DeltaManagerDirection? direction);
	}
}
