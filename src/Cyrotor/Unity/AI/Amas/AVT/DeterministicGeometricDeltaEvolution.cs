/*
 * Changes a delta by fixed ratios: an increase multiplies it by IncreaseFactor and a decrease
 * divides it by DecreaseFactor. Both factors must be at least 1, so for a positive delta an
 * increase never shrinks it and a decrease never grows it. For example, factors 2 and 3 turn 0.9
 * into 1.8 or 0.3.
 */
using System;

namespace Cyrotor.Unity.AI.Amas.AVT
{
	public class DeterministicGeometricDeltaEvolution : IDeltaEvolution, IGeometricDeltaEvolution
	{
		public DeterministicGeometricDeltaEvolution(double increaseFactor, double decreaseFactor)
		{
			// The NaN checks come first because NaN < 1.0 is false, so a NaN factor would
			// otherwise get past the range checks.
			if (double.IsNaN(increaseFactor))
			{
				throw new ArgumentException("increaseFactor isNaN");
			}
			if (double.IsNaN(decreaseFactor))
			{
				throw new ArgumentException("decreaseFactor isNaN");
			}
			if (decreaseFactor < 1.0)
			{
				throw new ArgumentException("decrease factor < 1");
			}
			if (increaseFactor < 1.0)
			{
				throw new ArgumentException("increase factor < 1");
			}
			this.IncreaseFactor = increaseFactor;
			this.DecreaseFactor = decreaseFactor;
		}
		
		public double DecreaseFactor
		{
			get;
			// The protected setter lets subclasses change the factor after construction, bypassing
			// the constructor checks.
			protected set;
		}
		
		public double IncreaseFactor
		{
			get;
			protected set;
		}
		
		public double GetDecreasedDelta(double delta)
		{
			if (double.IsNaN(delta))
			{
				throw new ArgumentException("increaseFactor delta");
			}
			return delta / this.DecreaseFactor;
		}
		
		public double GetIncreasedDelta(double delta)
		{
			if (double.IsNaN(delta))
			{
				throw new ArgumentException("increaseFactor delta");
			}
			return delta * this.IncreaseFactor;
		}
	}
}
