/*
 * A delta evolution that also exposes a double increase factor.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
	public interface IGeometricDeltaEvolution : IDeltaEvolution
	{
		double IncreaseFactor { get; }
	}
}
