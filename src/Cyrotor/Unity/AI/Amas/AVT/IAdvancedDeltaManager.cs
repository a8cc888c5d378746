/*
 * Adds settable delta limits, a geometric step count, reconfiguration and a state reset to
 * IDeltaManager; GetDeltaIf accepts a null direction.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
	public interface IAdvancedDeltaManager: IDeltaManager
	{
		double Delta { get; set; }

		double DeltaMin { get; set; }

		double DeltaMax { get; set; }

		int GeometricStepNumber { get; set; }

		int NumberOfGeometricSteps { get; }

		double GetDeltaIf(DeltaManagerDirection? direction);

		void Reconfigure(double deltaMin, decimal range);

		void ResetState();
	}
}
