/*
 * Gives the increased or decreased form of a given delta value.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
	public interface IDeltaEvolution
	{
		double GetIncreasedDelta(double delta);

		double GetDecreasedDelta(double delta);
	}
}
