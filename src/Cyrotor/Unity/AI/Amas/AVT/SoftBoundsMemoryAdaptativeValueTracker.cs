/*
 * Adaptive value tracker with soft bounds that can also shrink. Each new value widens any bound it
 * crosses. A sliding history of recent values lets a bound move back in once the extreme value
 * that set it drops out of the window. RegisterNewValueAndUpdateBounds is the single path for both
 * AdjustValue and the Value setter, and it reconfigures the delta manager whenever either rule
 * moved a bound. Explicitly set bounds clamp the stored history and the current value into the new
 * range.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    using Cyrotor.Test;
    using System;
    using System.Collections.Generic;

    public class SoftBoundsMemoryAdaptativeValueTracker : StandardAdaptativeValueTracker
    {
        // Fields
        private readonly int memorySize;
        /// <summary>
        /// Oldest value first. For a positive memorySize it holds at most memorySize - 1 entries
        /// between calls, because reaching memorySize drops the first entry.
        /// </summary>
        private readonly List<double> valuesHistory = new List<double>();

        // Methods
        public SoftBoundsMemoryAdaptativeValueTracker(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager, int memorySize) : base(lowerBound, upperBound, startValue, deltaManager)
        {
            this.memorySize = memorySize;
            this.valuesHistory = new List<double>(this.memorySize + 1);
        }

        public override void AdjustValue(AdaptativeValueTrackerFeedback feedback)
        {
            // The delta is updated first and the step is not clamped. The resulting value is
            // always registered, even for Good feedback where it is unchanged.
            this.UpdateDelta(feedback);
            if (feedback != AdaptativeValueTrackerFeedback.Good)
            {
                this.value = this.value + (this.DeltaManager.Delta * (feedback == AdaptativeValueTrackerFeedback.Greater ? 1 : -1));
            }
            this.RegisterNewValueAndUpdateBounds(this.value);
        }

        public override double GetValueIf(AdaptativeValueTrackerFeedback feedback)
        {
            double num = this.value;
            double num2 = this.DeltaManager.AdvancedDeltaManager.GetDeltaIf(new DeltaManagerDirection?(this.GetDirectionFromFreedback(feedback)));
            if (feedback != AdaptativeValueTrackerFeedback.Good)
            {
                num = num + (num2 * (feedback == AdaptativeValueTrackerFeedback.Greater ? 1 : -1));
            }
            return num;
        }

        private bool IsHistoryMax(double value)
        {
            // Returns true for an empty history, so a value dropped from an otherwise empty window
            // counts as both maximum and minimum.
            foreach (double num in this.valuesHistory)
            {
                if (num > value)
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsHistoryMin(double value)
        {
            foreach (double num in this.valuesHistory)
            {
                if (num < value)
                {
                    return false;
                }
            }
            return true;
        }

        private void RegisterNewValueAndUpdateBounds(double value)
        {
            // Both rules always run. The delta manager is reconfigured once more if either rule
            // reported a change.
            this.valuesHistory.Add(value);
            bool flag = this.UpdateBoundsFromNewValue(value);
            bool flag2 = this.UpdateBoundsFromHistory();
            if (flag || flag2)
            {
                this.UpdateDmFromBounds();
            }
        }

        private bool UpdateBoundsFromHistory()
        {
            bool flag = false;
            // Example with memorySize 3 and bounds [0, 1]: after 0.6, 0.5 and 0.4 are registered,
            // 0.6 is dropped. It is not below any remaining value, so upperBound becomes 0.6. Only
            // one side can change per call, and the upper side is checked first.
            if (this.valuesHistory.Count >= this.memorySize)
            {
                Diagnostics.Assert(this.valuesHistory.Count > 0);
                double value = this.valuesHistory[0];
                this.valuesHistory.RemoveAt(0);
                if (this.IsHistoryMax(value) && (value != this.upperBound))
                {
                    base.UpperBound = value;
                    flag = true;
                }
                else if (this.IsHistoryMin(value) && (value != this.lowerBound))
                {
                    base.LowerBound = value;
                    flag = true;
                }
            }
            return flag;
        }

        private bool UpdateBoundsFromNewValue(double value)
        {
            bool flag = false;
            if (this.lowerBound > value)
            {
                // Widening goes through base.LowerBound, which also reconfigures the delta
                // manager. Only the side that was crossed changes.
                base.LowerBound = value;
                flag = true;
            }
            else if (this.upperBound < value)
            {
                base.UpperBound = value;
                flag = true;
            }
            return flag;
        }

        private void UpdateHistoryFromBounds()
        {
            for (int i = 0; i < this.valuesHistory.Count; i++)
            {
                double num2 = this.valuesHistory[i];
                // Clamps each stored value into the new range, so a later window check cannot
                // restore a bound outside it. Example: history [0.2, 0.9] with upperBound set to
                // 0.7 becomes [0.2, 0.7].
                this.valuesHistory[i] = (num2 >= this.lowerBound) ? ((num2 <= this.upperBound) ? num2 : this.upperBound) : this.lowerBound;
            }
        }

        private void UpdateValueFromBounds()
        {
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
        private double ValueFromBounds
        {
            set
            {
                this.value = value;
                this.DeltaManager.AdvancedDeltaManager.ResetState();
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
                // The base setter may already have moved the value through this class's Value
                // setter, which records it in the history. That happens before the history and
                // value are clamped here.
                base.LowerBound = value;
                this.UpdateHistoryFromBounds();
                this.UpdateValueFromBounds();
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
                this.UpdateHistoryFromBounds();
                this.UpdateValueFromBounds();
                this.UpdateDmFromBounds();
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
                this.value = value;
                // No range check is made. The value is registered so the bounds widen to include
                // it, and then the delta manager's state is reset.
                this.RegisterNewValueAndUpdateBounds(value);
                this.DeltaManager.AdvancedDeltaManager.ResetState();
            }
        }
    }
}
