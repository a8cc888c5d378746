/*
 * Adaptive value tracker whose bounds give way instead of clamping. When a step or a direct
 * assignment of Value lands outside [lowerBound, upperBound], the bound on that side moves out to
 * the new value and the delta manager is reconfigured for the wider range. Explicitly narrowing a
 * bound does the reverse: it pulls the value back inside and resets the delta manager's state.
 * Delta updates and the mapping from feedback to direction come from
 * StandardAdaptativeValueTracker.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    using Cyrotor.Test;
    using System;

    public class SoftBoundsAdaptativeValueTracker : StandardAdaptativeValueTracker
    {
        // Methods
        public SoftBoundsAdaptativeValueTracker(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager) : base(lowerBound, upperBound, startValue, deltaManager)
        {
        }

        public override void AdjustValue(AdaptativeValueTrackerFeedback feedback)
        {
            // The delta is updated before the step, so the move uses the new delta, and no
            // clamping follows. Example: with bounds [0, 1], value 0.95 and delta 0.1 after the
            // update, Greater gives 1.05 and upperBound becomes 1.05.
            this.UpdateDelta(feedback);
            if (feedback != AdaptativeValueTrackerFeedback.Good)
            {
                this.value = this.value + (this.DeltaManager.Delta * (feedback == AdaptativeValueTrackerFeedback.Greater ? 1 : -1));
            }
            if (!this.IsInsideBounds(this.value))
            {
                this.UpdateBoundsFromValue(this.value);
            }
        }

        public override double GetValueIf(AdaptativeValueTrackerFeedback feedback)
        {
            double num = this.value;
            // Prediction counterpart of AdjustValue. It asks GetDeltaIf instead of AdjustDelta and
            // works on a local copy, so the tracker's value is not written. The result may lie
            // outside the current bounds.
            double num2 = this.DeltaManager.AdvancedDeltaManager.GetDeltaIf(new DeltaManagerDirection?(this.GetDirectionFromFreedback(feedback)));
            if (feedback != AdaptativeValueTrackerFeedback.Good)
            {
                num = num + (num2 * (feedback == AdaptativeValueTrackerFeedback.Greater ? 1 : -1));
            }
            return num;
        }

        private bool IsInsideBounds(double value)
        {
            return ((value >= this.lowerBound) && (value <= this.upperBound));
        }

        private void UpdateBoundsFromValue(double value)
        {
            if (double.IsNaN(value))
            {
                throw new ArgumentException("value isNaN");
            }
            // A side is widened only when the value is past it. The new lower bound is therefore
            // below the old one, and the base setter's ordering check against upperBound passes.
            if (this.lowerBound > value)
            {
                this.LowerBoundFromValue = value;
            }
            if (this.upperBound < value)
            {
                this.UpperBoundFromValue = value;
            }
        }

        private void UpdateValueFromBounds()
        {
            // Used after a bound is set explicitly. A value left outside is snapped to the crossed
            // bound through ValueFromBounds, which also resets the delta manager's state.
            if (this.lowerBound > this.value)
            {
                this.ValueFromBounds = this.lowerBound;
            }
            else if (this.upperBound < this.value)
            {
                this.ValueFromBounds = this.upperBound;
            }
        }

        // Properties
        private double LowerBoundFromValue
        {
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("lowerBound isNaN");
                }
                base.LowerBound = value;
                this.UpdateDmFromBounds();
            }
        }

        public override double LowerBound
        {
            get
            {
                return base.LowerBound;
            }
            set
            {
                // The base setter checks ordering against upperBound. Because Value is virtual, it
                // may also move an out-of-range value through this class's Value setter before the
                // two calls below run.
                base.LowerBound = value;
                this.UpdateValueFromBounds();
                this.UpdateDmFromBounds();
            }
        }

        private double UpperBoundFromValue
        {
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("upperBound isNaN");
                }
                base.UpperBound = value;
                this.UpdateDmFromBounds();
            }
        }

        public override double UpperBound
        {
            get
            {
                return base.UpperBound;
            }
            set
            {
                base.UpperBound = value;
                this.UpdateValueFromBounds();
                this.UpdateDmFromBounds();
            }
        }

        private double ValueFromBounds
        {
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("value isNaN");
                }
                this.value = value;
                this.DeltaManager.AdvancedDeltaManager.ResetState();
            }
        }

        public override double Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("value isNaN");
                }
                // Unlike the base setter, this accepts a value outside the bounds and grows the
                // bounds to include it. The delta state is reset in every case.
                this.value = value;
                if (!this.IsInsideBounds(this.value))
                {
                    this.UpdateBoundsFromValue(this.value);
                }
                this.DeltaManager.AdvancedDeltaManager.ResetState();
            }
        }
    }
}
