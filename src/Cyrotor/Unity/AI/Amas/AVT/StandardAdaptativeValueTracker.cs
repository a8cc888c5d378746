/*
 * Moves a value inside fixed bounds by steps whose size comes from an IDeltaManager. Each feedback
 * is first turned into a direction that lets the delta manager grow or shrink its delta. The value
 * then moves up for Greater, down for Lower and stays for Good, clamped to [lowerBound,
 * upperBound], and GetValueIf predicts the same step without changing state. Changing a bound
 * keeps the value inside and reconfigures the delta manager for the new width, while setting Value
 * directly resets the delta manager's state. The protected fields and virtual members are what the
 * soft-bounds subclasses override.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    using Cyrotor.Test;
    using System;

    public class StandardAdaptativeValueTracker : IAdaptativeValueTracker, IAdvancedAdaptativeValueTracker
    {
        // Fields
        protected double lowerBound;
        protected double upperBound;
        protected double value;

        // Methods
        public StandardAdaptativeValueTracker(double lowerBound, double upperBound, double startValue, IDeltaManager deltaManager)
        {
            // NaN bounds, a NaN start value and a null delta manager are rejected. Bound ordering
            // and whether startValue lies inside the bounds are not checked here, and the delta
            // manager is not reconfigured for this range.
            if (double.IsNaN(lowerBound))
            {
                throw new ArgumentException("lowerBound isNaN");
            }
            if (double.IsNaN(upperBound))
            {
                throw new ArgumentException("upperBound isNaN");
            }
            if (double.IsNaN(startValue))
            {
                throw new ArgumentException("startValue isNaN");
            }
            if (deltaManager == null)
            {
                throw new ArgumentException("deltaManager == null");
            }
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
            this.value = startValue;
            this.DeltaManager = deltaManager;
        }

        public virtual void AdjustValue(AdaptativeValueTrackerFeedback feedback)
        {
            // Example: with value 0.5, bounds [0, 1] and delta 0.1 after UpdateDelta, Greater
            // gives 0.6. From 0.95 the same step gives 1.05, which is clamped to 1.
            this.UpdateDelta(feedback);
            if (feedback != AdaptativeValueTrackerFeedback.Good)
            {
                double num = this.value + (this.DeltaManager.Delta * (feedback == AdaptativeValueTrackerFeedback.Greater ? 1 : -1));
                this.value = Math.Min(this.upperBound, Math.Max(this.lowerBound, num));
            }
        }

        public virtual double GetValueIf(AdaptativeValueTrackerFeedback feedback)
        {
            double num = this.value;
            // GetDeltaIf only asks the delta manager what it would do. The tracker's value is read
            // into a local and never written.
            double num2 = this.DeltaManager.AdvancedDeltaManager.GetDeltaIf(new DeltaManagerDirection?(this.GetDirectionFromFreedback(feedback)));
            if (feedback != AdaptativeValueTrackerFeedback.Good)
            {
                double num3 = num + (num2 * (feedback == AdaptativeValueTrackerFeedback.Greater ? 1 : -1));
                num = Math.Min(this.upperBound, Math.Max(this.lowerBound, num3));
            }
            return num;
        }

        public override string ToString()
        {
            return "AVT [v=" + this.value + " delta=" + this.DeltaManager.Delta + "]";
        }

        protected virtual DeltaManagerDirection GetDirectionFromFreedback(AdaptativeValueTrackerFeedback feedback)
        {
            if (feedback == AdaptativeValueTrackerFeedback.Greater)
            {
                return DeltaManagerDirection.Direct;
            }
            if (feedback == AdaptativeValueTrackerFeedback.Lower)
            {
                return DeltaManagerDirection.Indirect;
            }
            // Any feedback other than Greater or Lower, including Good, maps to None.
            return DeltaManagerDirection.None;
        }

        protected virtual void UpdateDmFromBounds()
        {
            // Keeps the current DeltaMin and passes the bound width as a decimal range.
            // StandardDeltaManager.Reconfigure throws when that width is not larger than DeltaMin,
            // so with that manager, bounds closer together than DeltaMin fail here.
            this.DeltaManager.AdvancedDeltaManager.Reconfigure(this.DeltaManager.AdvancedDeltaManager.DeltaMin, new decimal(this.upperBound) - (new decimal(this.lowerBound)));
        }

        [UnitTestMethod("AMAS", UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_AdaptativeValueTrackerMaximumValueChange(UnitTestResult unitTestResult)
        {
            // Drives a tracker toward 1 for at most 100 steps. It gives Greater or Lower depending
            // on the comparison, and Good once the value is within num2. The final check uses the
            // same tolerance, and num4 is the step at which Good was sent, or 100.
            unitTestResult.State = UnitTestResult.UnitTestState.Running;
            float num = 1f;
            double num2 = 0.0020000000949949026;
            double num3 = 0.0;
            AdaptativeValueTrackerBuilder builder = new AdaptativeValueTrackerBuilder();
            IAdaptativeValueTracker tracker = builder.Build(0.0, 1.0, num2, num3);
            Diagnostics.Assert(tracker != null);
            int num4 = 0;
            for (num4 = 0; num4 < 100; num4++)
            {
                if (Math.Abs(num - tracker.Value) < num2)
                {
                    tracker.AdjustValue(AdaptativeValueTrackerFeedback.Good);
                    break;
                }
                if (num > tracker.Value)
                {
                    tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
                }
                else if (num < tracker.Value)
                {
                    tracker.AdjustValue(AdaptativeValueTrackerFeedback.Lower);
                }
            }
            if (Math.Abs(num - tracker.Value) < num2)
            {
                unitTestResult.TestMessage = string.Format("AVT.Value = {0}, objective value = {1} in {2} iterations.", tracker.Value, num, num4);
                unitTestResult.State = UnitTestResult.UnitTestState.Success;
            }
            else
            {
                unitTestResult.TestMessage = string.Format("AVT.Value = {0}, objective value = {1} in {2} iterations.", tracker.Value, num, num4);
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
            }
        }

        [UnitTestMethod("AMAS", UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_StandardAdaptativeValueTracker(UnitTestResult unitTestResult)
        {
            // Same loop as the test above, with target 0.715 and a different last builder
            // argument.
            unitTestResult.State = UnitTestResult.UnitTestState.Running;
            float num = 0.715f;
            double num2 = 0.0020000000949949026;
            double num3 = 0.5;
            AdaptativeValueTrackerBuilder builder = new AdaptativeValueTrackerBuilder();
            IAdaptativeValueTracker tracker = builder.Build(0.0, 1.0, num2, num3);
            Diagnostics.Assert(tracker != null);
            int num4 = 0;
            for (num4 = 0; num4 < 100; num4++)
            {
                if (Math.Abs(num - tracker.Value) < num2)
                {
                    tracker.AdjustValue(AdaptativeValueTrackerFeedback.Good);
                    break;
                }
                if (num > tracker.Value)
                {
                    tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
                }
                else if (num < tracker.Value)
                {
                    tracker.AdjustValue(AdaptativeValueTrackerFeedback.Lower);
                }
            }
            if (Math.Abs(num - tracker.Value) < num2)
            {
                unitTestResult.TestMessage = string.Format("AVT.Value = {0}, objective value = {1} in {2} iterations.", tracker.Value, num, num4);
                unitTestResult.State = UnitTestResult.UnitTestState.Success;
            }
            else
            {
                unitTestResult.TestMessage = string.Format("AVT.Value = {0}, objective value = {1} in {2} iterations.", tracker.Value, num, num4);
                unitTestResult.State = UnitTestResult.UnitTestState.Failed;
            }
        }

        protected virtual void UpdateDelta(AdaptativeValueTrackerFeedback feedback)
        {
            // Each AdjustValue in this class and its subclasses calls this before moving the
            // value, so the step uses the delta chosen for this feedback.
            this.DeltaManager.AdjustDelta(new DeltaManagerDirection?(this.GetDirectionFromFreedback(feedback)));
        }

        private void EnsureValueBoundsConsistency()
        {
            // Assigns through the virtual Value property, so any subclass override runs. In this
            // class that setter accepts the bound value and resets the delta manager's state.
            if (this.value > this.upperBound)
            {
                this.Value = this.upperBound;
            }
            else if (this.value < this.lowerBound)
            {
                this.Value = this.lowerBound;
            }
        }

        // Properties
        public IAdvancedAdaptativeValueTracker AdvancedAdaptativeValueTracker
        {
            get
            {
                return this;
            }
        }

        public double Criticity
        {
            get
            {
                double num = 0.0;
                // Maps the current geometric step to [0, 1]: step 1 gives 0 and the last step
                // gives 1, so step 3 of 4 gives 2/3. With one step or fewer the result is 0.
                if (this.DeltaManager.AdvancedDeltaManager.NumberOfGeometricSteps > 1)
                {
                    num = ((double)(this.DeltaManager.AdvancedDeltaManager.GeometricStepNumber - 1f)) / ((double)(this.DeltaManager.AdvancedDeltaManager.NumberOfGeometricSteps - 1f));
                }
                return num;
            }
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("criticity isNaN");
                }
                if (value < 0.0)
                {
                    throw new ArgumentException("criticity < 0");
                }
                if (value > 1.0)
                {
                    throw new ArgumentException("criticity > 1");
                }
                // Inverse of the getter, rounded to the nearest step. Example: 0.5 with 4 steps
                // gives Math.Round(1.5) = 2, plus 1, which is step 3.
                int num = (int)Math.Round((double)((float)(value * (double)(this.DeltaManager.AdvancedDeltaManager.NumberOfGeometricSteps - 1)))) + 1;
                this.DeltaManager.AdvancedDeltaManager.GeometricStepNumber = num;
            }
        }

        public IDeltaManager DeltaManager { get; protected set; }

        public virtual double LowerBound
        {
            get
            {
                return this.lowerBound;
            }
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("lowerBound isNaN");
                }
                // Bounds must stay ordered. A value left outside is then moved onto the new bound
                // before the delta manager is reconfigured.
                if (value > this.upperBound)
                {
                    throw new ArgumentException("trying to set lowerBound greater than upperBound : " + value + " > " + this.upperBound);
                }
                this.lowerBound = value;
                this.EnsureValueBoundsConsistency();
                this.UpdateDmFromBounds();
            }
        }

        public virtual double UpperBound
        {
            get
            {
                return this.upperBound;
            }
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("upperBound isNaN");
                }
                if (value < this.lowerBound)
                {
                    throw new ArgumentException("trying to set upperBound lower than lowerBound : " + value + " < " + this.lowerBound);
                }
                this.upperBound = value;
                this.EnsureValueBoundsConsistency();
                this.UpdateDmFromBounds();
            }
        }

        public virtual double Value
        {
            get
            {
                return this.value;
            }
            set
            {
                if (double.IsNaN(value))
                {
                    throw new ArgumentException("value isNaN");
                }
                // A direct assignment must lie within the bounds. It resets the delta manager's
                // state, so the next steps restart from its reset delta.
                if ((value < this.lowerBound) || (value > this.upperBound))
                {
                    throw new ArgumentException("the value to set \"" + value + "\" is outside [" + this.lowerBound + ";" + this.upperBound + "]");
                }
                this.value = value;
                this.DeltaManager.AdvancedDeltaManager.ResetState();
            }
        }
    }
}
