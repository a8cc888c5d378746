/*
 * Wraps another delta manager and forwards every call and property access to it, so a subclass can
 * override the virtual members AdjustDelta, GetDeltaIf and Reconfigure while the wrapped instance
 * keeps all the state. Most members go through the wrapped instance's AdvancedDeltaManager view.
 * AdjustDelta and the Delta getter use its plain IDeltaManager members instead. The wrapper holds
 * nothing of its own besides that reference.
 */
namespace Cyrotor.Unity.AI.Amas.AVT
{
    using System;

    public class ForwardingDeltaManager : IAdvancedDeltaManager, IDeltaManager
    {
        // Fields
        protected readonly IDeltaManager DeltaManagerInstance;

        // Methods
        public ForwardingDeltaManager(IDeltaManager deltaManagerInstance)
        {
            // A null inner manager is rejected here, so every forwarding member can dereference
            // the field without a check.
            if (deltaManagerInstance == null)
            {
                throw new ArgumentException("dm == null");
            }
            this.DeltaManagerInstance = deltaManagerInstance;
        }

        public virtual void AdjustDelta(DeltaManagerDirection? direction)
        {
            this.DeltaManagerInstance.AdjustDelta(direction);
        }

        public virtual double GetDeltaIf(DeltaManagerDirection? direction)
        {
            return this.DeltaManagerInstance.AdvancedDeltaManager.GetDeltaIf(direction);
        }

        public virtual void Reconfigure(double deltaMin, decimal range)
        {
            this.DeltaManagerInstance.AdvancedDeltaManager.Reconfigure(deltaMin, range);
        }

        /// <summary>
        /// Not virtual, unlike the other forwarding methods, so a subclass cannot intercept a
        /// reset.
        /// </summary>
        public void ResetState()
        {
            this.DeltaManagerInstance.AdvancedDeltaManager.ResetState();
        }

        // Properties
        public IAdvancedDeltaManager AdvancedDeltaManager
        {
            // Returns the wrapper itself rather than the inner manager's advanced view. Callers
            // that switch to the advanced interface therefore still go through this class and any
            // subclass overrides.
            get
            {
                return this;
            }
        }

        public double Delta
        {
            get
            {
                return this.DeltaManagerInstance.Delta;
            }
            set
            {
                this.DeltaManagerInstance.AdvancedDeltaManager.Delta = value;
            }
        }

        public double DeltaMax
        {
            get
            {
                return this.DeltaManagerInstance.AdvancedDeltaManager.DeltaMax;
            }
            set
            {
                this.DeltaManagerInstance.AdvancedDeltaManager.DeltaMax = value;
            }
        }

        public double DeltaMin
        {
            get
            {
                return this.DeltaManagerInstance.AdvancedDeltaManager.DeltaMin;
            }
            set
            {
                this.DeltaManagerInstance.AdvancedDeltaManager.DeltaMin = value;
            }
        }

        public int GeometricStepNumber
        {
            get
            {
                return this.DeltaManagerInstance.AdvancedDeltaManager.GeometricStepNumber;
            }
            set
            {
                this.DeltaManagerInstance.AdvancedDeltaManager.GeometricStepNumber = value;
            }
        }

        public int NumberOfGeometricSteps
        {
            get
            {
                return this.DeltaManagerInstance.AdvancedDeltaManager.NumberOfGeometricSteps;
            }
        }
    }
}
