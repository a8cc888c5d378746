/*
 * Assembles an adaptive value tracker from a pair of bounds, an optional minimum step and an
 * optional start value, plus option fields that carry defaults. Build validates and stores its
 * arguments and fills in missing values: the start becomes the range midpoint and the minimum
 * delta becomes 1% of the range. It then composes a delta manager from a geometric evolution
 * (fixed or noisy), a decision policy that may be wrapped in a delay, and a StandardDeltaManager,
 * which may in turn be wrapped in BoundedDeltaManager. A factory chosen from the hard/soft bound
 * options creates the tracker. The factory is stored in a field, so later Build calls reuse the
 * one picked first.
 */
using System;

namespace Cyrotor.Unity.AI.Amas.AVT
{
	public class AdaptativeValueTrackerBuilder
	{
		/// <summary>
		/// Null until the first Build picks a factory from isHardBounds and softBoundsMemory. After
		/// that it is kept, so later Build calls ignore changes to those options.
		/// </summary>
		private IAdaptativeValueTrackerFactory adaptativeValueTrackerFactory;

		/// <summary>
		/// When non-null, Build uses this manager as is and ignores every delta option below.
		/// </summary>
		private IDeltaManager deltaManager;
		
		private double deltaMin;
		
		private bool isDelayedDelta;

		private bool isDeterministicDelta;
		
		private double lowerBound;
		
		private int softBoundsMemory;
		
		private double startValue;
		
		private double upperBound;

		private int deltaDecreaseDelay = 1;
		
		private double deltaDecreaseFactor = 3.0;
		
		private double deltaDecreaseNoise = 0.5;
		
		private int deltaIncreaseDelay = 1;
		
		private double deltaIncreaseFactor = 2.0;
		
		/// <summary>
		/// NaN means there is no explicit maximum, and Build then uses Range as the maximum delta.
		/// </summary>
		private double deltaMax = double.NaN;
		
		private bool isBoundedDelta = true;
		
		private bool isHardBounds = true;

		/// <summary>
		/// Assigns through the validating setters. isDeterministicDelta is still false here, so the
		/// DeltaDecreaseNoise setter accepts the value.
		/// </summary>
		public AdaptativeValueTrackerBuilder()
		{
			this.DeltaDecreaseFactor = 3.0;
			this.DeltaDecreaseNoise = 0.5;
		}
		
		/// <summary>
		/// Accepted only once isDelayedDelta is true, and only for values of zero or more. The
		/// value becomes the number of repeated decrease requests that are turned into SameDelta.
		/// </summary>
		private int DeltaDecreaseDelay
		{
			get
			{
				return this.deltaDecreaseDelay;
			}
			set
			{
				if (!this.isDelayedDelta)
				{
					throw new InvalidProgramException("if delta has not been set to delayed, call this.delayedDelat(true) before");
				}
				if (value < 0)
				{
					throw new ArgumentException("decreaseDelay < 0");
				}
				this.deltaDecreaseDelay = value;
			}
		}
		
		private double DeltaDecreaseFactor
		{
			get
			{
				return this.deltaDecreaseFactor;
			}
			set
			{
				if (value < 1.0)
				{
					throw new ArgumentException("Decrease factor < 1.");
				}
				this.deltaDecreaseFactor = value;
			}
		}
		
		/// <summary>
		/// Only for noisy evolution and only for positive values.
		/// UndeterministicGeometricDeltaEvolution also needs factor minus noise to be at least 1;
		/// the defaults 3.0 and 0.5 pass that check.
		/// </summary>
		private double DeltaDecreaseNoise
		{
			get
			{
				return this.deltaDecreaseNoise;
			}
			set
			{
				if (this.isDeterministicDelta)
				{
					throw new InvalidProgramException("cannot set decreaseNoise if delta decrease is deterministic, call this.deterministic(false) before");
				}
				if (value <= 0.0)
				{
					throw new ArgumentException("DecreaseNoise <= 0");
				}
				this.deltaDecreaseNoise = value;
			}
		}
		
		private int DeltaIncreaseDelay
		{
			get
			{
				return this.deltaIncreaseDelay;
			}
			set
			{
				if (!this.isDelayedDelta)
				{
					throw new InvalidProgramException("if delta has not been set to delayed, call this.delayedDelat(true) before");
				}
				if (value < 0)
				{
					throw new ArgumentException("increaseDelay < 0");
				}
				this.deltaIncreaseDelay = value;
			}
		}
		
		/// <summary>
		/// Refused once a factory exists, because the factory was already chosen from this flag.
		/// </summary>
		private bool IsHardBounds
		{
			get
			{
				return this.isHardBounds;
			}
			set
			{
				if (this.adaptativeValueTrackerFactory != null)
				{
					throw new InvalidOperationException("cannot set hardBound option when an avt factory is already set. Call this.avtFactory(null) before.");
				}
				this.isHardBounds = value;
			}
		}
		
		/// <summary>
		/// Computed in decimal. For example, bounds -5 and 5 give 10. Build passes this as the
		/// maximum delta when deltaMax is NaN.
		/// </summary>
		private decimal Range
		{
			get
			{
				if (this.lowerBound > this.upperBound)
				{
					throw new InvalidOperationException("lowerBound greater than upperBound");
				}
				decimal result = new decimal(this.upperBound) - new decimal(this.lowerBound);
				return result;
			}
		}
		
		/// <summary>
		/// The midpoint is computed in decimal and then converted back to double. For example,
		/// bounds -2 and 6 give 2.
		/// </summary>
		private double RangeMiddle
		{
			get
			{
				if (this.lowerBound > this.upperBound)
				{
					throw new InvalidOperationException("lowerBound greater than upperBound");
				}
				decimal d = new decimal(this.lowerBound);
				decimal d2 = new decimal(this.upperBound);
				decimal d3 = new decimal(2.0);
				double result = (double)decimal.Divide(d2 + d, d3);
				return result;
			}
		}
		
		/// <summary>
		/// Must be set after isHardBounds is false. In Build a positive value selects the
		/// memory-based soft factory, and zero selects the plain soft factory.
		/// </summary>
		private int SoftBoundsMemory
		{
			get
			{
				return this.softBoundsMemory;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentException("softBoundsMemory < 0");
				}
				if (this.isHardBounds)
				{
					throw new InvalidOperationException("cannot set softBoundsMemory when hardBounds are set to true, call this.isHardBounds(false) before");
				}
				this.softBoundsMemory = value;
			}
		}
		
		/// <summary>
		/// The NaN defaults for deltaMinValue and startValue mean "derive from the bounds". Any
		/// previous deltaMin and startValue are overwritten by every call.
		/// </summary>
		public virtual IAdaptativeValueTracker Build(double lowerBoundValue, double upperBoundValue, double deltaMinValue = double.NaN, double startValue = double.NaN)
		{
			if (double.IsNaN(lowerBoundValue))
			{
				throw new ArgumentException("Lower bound is NaN.", "lowerBoundValue");
			}
			if (double.IsNaN(upperBoundValue))
			{
				throw new ArgumentException("Upper bound is NaN.", "upperBoundValue");
			}
			if (lowerBoundValue > upperBoundValue)
			{
				throw new ArgumentException("lowerBound must be lower than upperBound");
			}
			this.lowerBound = lowerBoundValue;
			this.upperBound = upperBoundValue;
			this.startValue = startValue;
			this.deltaMin = deltaMinValue;
			// Runs before the defaults are filled in, so a NaN start or deltaMin skips its checks
			// here. Equal bounds pass the check above but are rejected here.
			this.CheckStateConsistency();
			if (double.IsNaN(this.startValue))
			{
				// For example, bounds 0 and 10 with no start value give a start of 5.
				this.startValue = this.RangeMiddle;
			}
			IDeltaManager deltaManager = this.deltaManager;
			if (deltaManager == null)
			{
				IGeometricDeltaEvolution geometricDeltaEvolution = null;
				if (this.isDeterministicDelta)
				{
					geometricDeltaEvolution = new DeterministicGeometricDeltaEvolution(this.deltaIncreaseFactor, this.deltaDecreaseFactor);
				}
				else
				{
					geometricDeltaEvolution = new UndeterministicGeometricDeltaEvolution(this.deltaIncreaseFactor, this.deltaDecreaseFactor, this.deltaDecreaseNoise);
				}
				IDeltaManagerDecision deltaManagerDecision = new StandardDeltaManagerDecision();
				if (this.isDelayedDelta)
				{
					deltaManagerDecision = new DelayedDeltaManagerDecision(deltaManagerDecision, this.deltaIncreaseDelay, this.deltaDecreaseDelay);
				}
				if (double.IsNaN(this.deltaMin))
				{
					// For example, bounds 0 and 10 give a deltaMin of 0.1.
					this.deltaMin = this.GetPortionOfRange(0.01);
				}
				if (double.IsNaN(this.deltaMax))
				{
					deltaManager = new StandardDeltaManager(this.deltaMin, this.Range, geometricDeltaEvolution, deltaManagerDecision);
				}
				else
				{
					deltaManager = new StandardDeltaManager(this.deltaMin, this.deltaMax, geometricDeltaEvolution, deltaManagerDecision);
				}
				// The wrapper keeps the delta from falling below the manager's DeltaMin after each
				// adjustment.
				if (this.isBoundedDelta)
				{
					deltaManager = new BoundedDeltaManager(deltaManager);
				}
			}
			if (this.adaptativeValueTrackerFactory == null)
			{
				if (!this.isHardBounds)
				{
					if (this.softBoundsMemory > 0)
					{
						this.adaptativeValueTrackerFactory = new SoftBoundsMemoryAdaptativeValueTrackerFactory(this.softBoundsMemory);
					}
					else
					{
						this.adaptativeValueTrackerFactory = new SoftBoundsAdaptativeValueTrackerFactory();
					}
				}
				else
				{
					this.adaptativeValueTrackerFactory = new StandardAdaptativeValueTrackerFactory();
				}
			}
			// The tracker receives the stored bounds, the start value (possibly derived) and the
			// manager composed above or the injected one.
			return this.adaptativeValueTrackerFactory.CreateInstance(this.lowerBound, this.upperBound, this.startValue, deltaManager);
		}
		
		/// <summary>
		/// Each check compares only values that are not NaN. With the default deltaMax of NaN, the
		/// deltaMin ceiling check is skipped.
		/// </summary>
		private void CheckStateConsistency()
		{
			if (this.lowerBound >= this.upperBound)
			{
				throw new InvalidProgramException("lowerBound >= upperBound");
			}
			if (!double.IsNaN(this.startValue))
			{
				if (this.lowerBound > this.startValue)
				{
					throw new InvalidOperationException("lowerBound > startValue");
				}
				if (this.startValue > this.upperBound)
				{
					throw new InvalidOperationException("startValue > upperBound");
				}
			}
			if (!double.IsNaN(this.deltaMin))
			{
				if (this.deltaMin < 0.0)
				{
					throw new InvalidOperationException("deltaMin < 0");
				}
				if (!double.IsNaN(this.deltaMax) && this.deltaMin > this.deltaMax)
				{
					throw new InvalidOperationException("deltaMin > deltaMax");
				}
			}
		}
		
		/// <summary>
		/// Scales the range in decimal. For example, bounds 2 and 12 with portion 0.01 give 0.1.
		/// </summary>
		private double GetPortionOfRange(double portion)
		{
			if (this.lowerBound > this.upperBound)
			{
				throw new InvalidProgramException("lowerBound greater than upperBound");
			}
			decimal result = (new decimal(this.upperBound) - new decimal(this.lowerBound)) * new decimal(portion);
			return (double)result;
		}
	}
}
