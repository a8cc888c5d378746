/*
 * Step-size manager for the adaptive value trackers. It holds a delta that moves along a geometric
 * ladder from deltaMin up to deltaMax. An IGeometricDeltaEvolution computes the next larger or
 * smaller delta, and an IDeltaManagerDecision decides from each direction whether to increase,
 * decrease or keep it. The ladder's length comes either from an explicit deltaMax or from a value
 * range, and Reconfigure rebuilds it when a tracker's bounds change. ResetState puts delta back on
 * the middle step and resets the decision object, while GeometricStepNumber reads or jumps to a
 * step index.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    using Cyrotor.Test;
    using Cyrotor.Unity.AI.Amas;
    using System;

    public class StandardDeltaManager : IAdvancedDeltaManager, IDeltaManager
    {
        // Fields
        private readonly IGeometricDeltaEvolution deltaEvolution;
        private readonly IDeltaManagerDecision deltaManagerDecision;
        private double delta;
        private double deltaMax;
        private double deltaMin;
        private int numberOfGeometricSteps;

        // Methods
        public StandardDeltaManager(double deltaMin, decimal range, IGeometricDeltaEvolution deltaEvolution, IDeltaManagerDecision deltaManagerDecision)
        {
            if (double.IsNaN(deltaMin))
            {
                throw new ArgumentException("deltaMin isNaN");
            }
            if (deltaMin <= 0.0)
            {
                throw new ArgumentException("deltaMin <= 0");
            }
            // The range must exceed deltaMin, and the two are compared as decimals.
            decimal d = new decimal(deltaMin);
            if (range.CompareTo(d) <= 0)
            {
                throw new ArgumentException("deltaMin => range");
            }
            if (range.CompareTo(new decimal(-1, -1, -1, false, 0)) > 0)
            {
                throw new ArgumentException("range > decimal.MAX_VALUE");
            }
            if (deltaEvolution == null)
            {
                throw new ArgumentException("deltaEvolution == null");
            }
            if (deltaEvolution.IncreaseFactor <= 1.0)
            {
                throw new ArgumentException("deltaEvolution.getIncreaseFactor() <= 1.");
            }
            this.deltaMin = deltaMin;
            // deltaEvolution has to be stored before Reconfigure, which reads its IncreaseFactor.
            // delta is still 0 at that point, so the clamp in Reconfigure has no effect and
            // ResetState sets the starting delta.
            this.deltaEvolution = deltaEvolution;
            this.deltaManagerDecision = deltaManagerDecision;
            this.Reconfigure(deltaMin, range);
            this.ResetState();
        }

        public StandardDeltaManager(double deltaMin, double deltaMax, IGeometricDeltaEvolution deltaEvolution, IDeltaManagerDecision deltaManagerDecision)
        {
            if (double.IsNaN(deltaMin))
            {
                throw new ArgumentException("deltaMin isNaN");
            }
            if (double.IsNaN(deltaMax))
            {
                throw new ArgumentException("deltaMax isNaN");
            }
            if (deltaMin <= 0.0)
            {
                throw new ArgumentException("deltaMin <= 0");
            }
            if (deltaEvolution == null)
            {
                throw new ArgumentException("deltaEvolution == null");
            }
            // The ladder must have at least two rungs, so deltaMax has to reach deltaMin times the
            // increase factor.
            if (deltaMax < (deltaMin * deltaEvolution.IncreaseFactor))
            {
                throw new ArgumentException("deltaMax < deltaMin * deltaEvolution.getIncreaseFactor()");
            }
            if (deltaEvolution.IncreaseFactor <= 1.0)
            {
                throw new ArgumentException("deltaEvolution.getIncreaseFactor() <= 1.");
            }
            this.deltaMin = deltaMin;
            this.deltaMax = deltaMax;
            // Unlike Reconfigure, this keeps deltaMax as given instead of rounding it to a power
            // of the factor.
            this.numberOfGeometricSteps = ComputeNbGeometricStepsFromDeltaMax(deltaMin, deltaMax, deltaEvolution.IncreaseFactor);
            this.deltaManagerDecision = deltaManagerDecision;
            this.deltaEvolution = deltaEvolution;
            this.ResetState();
        }

        public void AdjustDelta(DeltaManagerDirection? direction)
        {
            if (!direction.HasValue)
            {
                throw new ArgumentException("direction is null");
            }
            // A null decision, or any decision other than increase or decrease, leaves delta
            // unchanged.
            DeltaManagerDecisionType? nextDecision = this.deltaManagerDecision.GetNextDecision(direction);
            if (((DeltaManagerDecisionType)nextDecision.GetValueOrDefault()) == DeltaManagerDecisionType.IncreaseDelta
                && nextDecision.HasValue)
            {
                this.delta = this.IncreasedDelta;
            }
            else if (((DeltaManagerDecisionType)nextDecision.GetValueOrDefault()) == DeltaManagerDecisionType.DecreaseDelta
                && nextDecision.HasValue)
            {
                this.delta = this.DecreasedDelta;
            }
        }

        public static int ComputeNbGeometricStepsFromDeltaMax(double deltaMin, double deltaMax, double geometricFactor)
        {
            if (double.IsNaN(deltaMin))
            {
                throw new ArgumentException("lowerBound isNaN");
            }
            if (double.IsNaN(deltaMax))
            {
                throw new ArgumentException("upperBound isNaN");
            }
            if (double.IsNaN(geometricFactor))
            {
                throw new ArgumentException("geometricFactor isNaN");
            }
            // Counts the rungs from deltaMin to deltaMax, including both ends. With deltaMin 1,
            // deltaMax 8 and factor 2, log(8)/log(2) is 3, and its ceiling plus one gives 4 (1, 2,
            // 4, 8). The arguments are narrowed to float before the logarithms are taken.
            return (((int)Math.Ceiling((double)((Math.Log((double)((float)deltaMax)) - Math.Log((double)((float)deltaMin))) / Math.Log((double)((float)geometricFactor))))) + 1);
        }

        public static int ComputeNbGeometricStepsFromRange(double deltaMin, decimal range, double geometricFactor)
        {
            if (double.IsNaN(deltaMin))
            {
                throw new ArgumentException("deltaMin isNaN");
            }
            // Ratio of range to deltaMin, which the candidate step counts below are compared
            // against.
            decimal d = decimal.Divide(range, new decimal(deltaMin));
            int x = 1;
            decimal num3 = new decimal(geometricFactor + x) * (new decimal(Math.Pow((double)((float)geometricFactor), (double)(x - 1))) - new decimal(1));
            // Increases x until (factor + x) * (factor^(x-1) - 1) reaches the ratio. It then picks
            // x - 1 or x by comparing the weighted distances of factor^(x-2) - 1 and factor^(x-1)
            // - 1 from the ratio. Example with factor 2, range 1 and deltaMin 0.01: the ratio is
            // 100 and the loop stops at x = 5 (7 * 15 = 105). Since 6 * |7 - 100| = 558 is below 7
            // * |15 - 100| = 595, the result is 4.
            while (num3 < d)
            {
                x++;
                num3 = new decimal(geometricFactor + x) * (new decimal(Math.Pow((double)((float)geometricFactor), (double)(x - 1))) - new decimal(1));
            }
            // The first candidate is always 0, so this is reached only when the ratio is zero or
            // negative.
            if (x == 1)
            {
                return 1;
            }
            decimal num4 = (new decimal(Math.Pow((double)((float)geometricFactor), (double)(x - 2))) - new decimal(1)) - d;
            if (num4 < new decimal(0))
            {
                num4 = -num4;
            }
            decimal num5 = new decimal((double)(geometricFactor + x) - 1.0) * num4;
            decimal num6 = (new decimal(Math.Pow((double)((float)geometricFactor), (double)(x - 1))) - new decimal(1)) - d;
            if (num6 < new decimal(0))
            {
                num6 = -num6;
            }
            decimal num7 = new decimal(geometricFactor + x) * num6;
            if (num5.CompareTo(num7) < 0)
            {
                return x - 1;
            }
            return x;
        }

        public double GetDeltaIf(DeltaManagerDirection? direction)
        {
            if (!direction.HasValue)
            {
                throw new ArgumentException("direction is null");
            }
            double delta = this.delta;
            DeltaManagerDecisionType? nextDecisionIf = this.deltaManagerDecision.GetNextDecisionIf(direction);
            // Same decision mapping as AdjustDelta, but the answer comes from GetNextDecisionIf
            // and is kept in a local, so this.delta is not written.
            if (((DeltaManagerDecisionType)nextDecisionIf.GetValueOrDefault()) == DeltaManagerDecisionType.IncreaseDelta
                && nextDecisionIf.HasValue)
            {
                delta = this.IncreasedDelta;
            }
            else if (((DeltaManagerDecisionType)nextDecisionIf.GetValueOrDefault()) == DeltaManagerDecisionType.DecreaseDelta
                    && nextDecisionIf.HasValue)
            {
                delta = this.DecreasedDelta;
            }
            return delta;
        }

        public void Reconfigure(double deltaMin, decimal range)
        {
            if (double.IsNaN(deltaMin))
            {
                throw new ArgumentException("deltaMin isNaN");
            }
            if (deltaMin <= 0.0)
            {
                throw new ArgumentException("deltaMin <= 0");
            }
            if (range.CompareTo(new decimal(deltaMin)) <= 0)
            {
                throw new ArgumentException("deltaMin => range");
            }
            if (range.CompareTo(new decimal(-1, -1, -1, false, 0)) > 0)
            {
                throw new ArgumentException("range > decimal.MAX_VALUE");
            }
            this.deltaMin = deltaMin;
            // Example: deltaMin 0.01, range 1 and factor 2 give 4 steps and deltaMax 0.01 * 2^3 =
            // 0.08. A current delta of 0.16 is lowered to 0.08, but a delta below the new deltaMin
            // is not raised.
            this.numberOfGeometricSteps = ComputeNbGeometricStepsFromRange(deltaMin, range, this.deltaEvolution.IncreaseFactor);
            this.deltaMax = this.deltaMin * Math.Pow((double)((float)this.deltaEvolution.IncreaseFactor), (double)(this.numberOfGeometricSteps - 1));
            if (this.delta > this.deltaMax)
            {
                this.delta = this.deltaMax;
            }
        }

        public virtual void ResetState()
        {
            // Middle rung of the ladder: a step count of 4 or 5 both floor to 2, so with deltaMin
            // 0.01 and factor 2 delta becomes 0.04.
            this.delta = this.deltaMin * Math.Pow((double)((float)this.deltaEvolution.IncreaseFactor), Math.Floor((double)(this.numberOfGeometricSteps / 2f)));
            this.deltaManagerDecision.ResetState();
        }

        // Properties
        protected virtual double DecreasedDelta
        {
            get
            {
                // Returned exactly as the evolution object computes it, without the clamping to
                // [deltaMin, deltaMax] that IncreasedDelta applies.
                return this.deltaEvolution.GetDecreasedDelta(this.delta);
            }
        }

        public IAdvancedDeltaManager AdvancedDeltaManager
        {
            get
            {
                return this;
            }
        }

        public double Delta
        {
            get
            {
                return this.delta;
            }
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("delta isNaN");
                }
                // Only NaN is rejected; the value is not clamped to [deltaMin, deltaMax].
                this.delta = value;
            }
        }

        public double DeltaMax
        {
            get
            {
                return this.deltaMax;
            }
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("deltaMax isNaN");
                }
                if (value < this.deltaMin)
                {
                    throw new ArgumentException("deltaMax < this.deltaMin");
                }
                // Changing deltaMax here leaves numberOfGeometricSteps as it was.
                this.deltaMax = value;
            }
        }

        public double DeltaMin
        {
            get
            {
                return this.deltaMin;
            }
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("deltaMin isNaN");
                }
                if (value > this.deltaMax)
                {
                    throw new ArgumentException("deltaMin > this.deltaMax");
                }
                this.deltaMin = value;
            }
        }

        public int GeometricStepNumber
        {
            get
            {
                // Inverse of the setter: the number of factor steps from deltaMin to delta,
                // rounded up, plus one. A delta equal to deltaMin gives 1, and a delta below
                // deltaMin is treated as deltaMin.
                return (int)(Math.Ceiling((Math.Log(Math.Max((float)delta, (float)deltaMin)) - Math.Log((float)deltaMin)) / Math.Log((float)deltaEvolution.IncreaseFactor)) + 1.0);
            }
            set
            {
                // The valid range is 1 to NumberOfGeometricSteps. For example, step 3 with
                // deltaMin 0.01 and factor 2 sets delta to 0.04, and the decision object's state
                // is reset.
                if ((value < 1) || (value > this.NumberOfGeometricSteps))
                {
                    throw new ArgumentException("if geometricStepNumber < 1 or geometricStepNumber > this.getNbGeometricSteps()");
                }
                this.delta = this.deltaMin * Math.Pow((double)((float)this.deltaEvolution.IncreaseFactor), (double)(value - 1));
                this.deltaManagerDecision.ResetState();
            }
        }

        protected virtual double IncreasedDelta
        {
            get
            {
                double increasedDelta = this.deltaEvolution.GetIncreasedDelta(this.delta);
                // Clamps the evolution's result into [deltaMin, deltaMax], checking the lower
                // limit first.
                if (increasedDelta < this.deltaMin)
                {
                    return this.deltaMin;
                }
                if (increasedDelta > this.deltaMax)
                {
                    increasedDelta = this.deltaMax;
                }
                return increasedDelta;
            }
        }

        public int NumberOfGeometricSteps
        {
            get
            {
                return this.numberOfGeometricSteps;
            }
        }
    }
}
