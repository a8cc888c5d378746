/*
 * Adds random noise to the geometric decrease. The divisor is drawn uniformly between
 * DecreaseFactor - noise and DecreaseFactor + noise, rounded to float and held at 1 or more. The
 * constructor requires positive noise and DecreaseFactor - noise of at least 1. Increases stay
 * deterministic and come from the base class.
 */
using System;

namespace Cyrotor.Unity.AI.Amas.AVT
{
	public class UndeterministicGeometricDeltaEvolution : DeterministicGeometricDeltaEvolution, IGeometricDeltaEvolution
	{
		private readonly double decreaseNoise;
		
		private readonly Random random;
		
		public UndeterministicGeometricDeltaEvolution(double increaseFactor, double decreaseFactor, double decreaseNoise) : base(increaseFactor, decreaseFactor)
		{
			if (decreaseNoise <= 0.0)
			{
				throw new ArgumentException("decreaseNoise <= 0");
			}
			// NaN <= 0.0 is false, so NaN noise gets past the check above and is caught here.
			if (double.IsNaN(decreaseNoise))
			{
				throw new ArgumentException("decreaseNoise isNaN");
			}
			if (decreaseFactor - decreaseNoise < 1.0)
			{
				throw new ArgumentException("decreaseFactor - decreaseNoise < 1");
			}
			// Each instance has its own Random, so separate trackers draw separate sequences.
			this.random = new Random();
			this.decreaseNoise = decreaseNoise;
		}

		public new double GetDecreasedDelta(double delta)
		{
			if (double.IsNaN(delta))
			{
				throw new ArgumentException("delta isNaN");
			}
			// For example, factor 3 and noise 0.5 give 2.5 + r * 1.0, a divisor in [2.5, 3.5). A
			// delta of 7 then becomes between 2 and 2.8.
			float num = (float)(this.DecreaseFactor - this.decreaseNoise + this.random.NextDouble() * this.decreaseNoise * 2.0);
			return delta / System.Math.Max(1f, num);
		}
	}
}
