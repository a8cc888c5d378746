/*
 * Property stored as a ratio between a minimum and a maximum, each either a constant or the value
 * of a named property of the context object. Its value is always derived from the current ratio
 * and bounds, so it follows the bounds when they change; assigning a base value converts it back
 * to a ratio. NeedRefresh tracks only the bound properties, and serialization saves the ratio
 * rather than the value.
 */
namespace Cyrotor.Unity.Simulation
{
    using UnityEngine;

    public class SimulationProperty_Proportional : SimulationProperty
    {
        /// <summary>
        /// Position between the bounds: 0 is the minimum and 1 the maximum.
        /// </summary>
        private float currentRatio;

        private SimulationPropertyDescriptor_Proportional proportionalDescriptor;

        /// <summary>
        /// Object whose properties supply bounds given by name; it can differ from the property's
        /// owner.
        /// </summary>
        private SimulationObject context;

        public SimulationProperty_Proportional(SimulationPropertyDescriptor_Proportional propertyDescriptor, SimulationObject context)
            : base(propertyDescriptor)
        {
            this.proportionalDescriptor = propertyDescriptor;
            this.currentRatio = propertyDescriptor.StartingRatio;
            this.context = context;
        }

        #region Overrides of SimulationProperty

        public override float BaseValue
        {
            // Base and current value are the same derived number, since modifiers are not applied
            // to this property.
            get { return this.Value; }
            // Converts the given value to a ratio against the current bounds.
            internal set { this.SetRatioValueFromFloatValue(value); }
        }

        public override bool IsSerializable
        {
            get { return true; }
        }

        public override float Value
        {
            get { return this.GetFloatValueFromCurrentRatio(); }
            // Ignored on purpose, so refresh results never overwrite the value, which always comes
            // from the ratio.
            set { }
        }

        internal SimulationPropertyDescriptor_Proportional ProportionalDescriptor
        {
            get { return this.proportionalDescriptor; }
        }

        internal float Ratio
        {
            get { return this.currentRatio; }
            set { this.currentRatio = value; }
        }

        public override void CloneProperty(SimulationProperty propertyToClone)
        {
            Diagnostics.Assert(propertyToClone is SimulationProperty_Proportional);

            // Copies the ratio, not the value, so a clone keeps the same proportion of its own
            // bounds.
            this.Ratio = (propertyToClone as SimulationProperty_Proportional).Ratio;
        }

        internal override float GetSerializedValue()
        {
            // Saving the ratio means a reloaded property keeps its proportion even if the bounds
            // changed in between.
            return this.Ratio;
        }

        internal override bool NeedRefresh(SimulationObject owner)
        {
            bool needRefresh = false;

            // Constant bounds never change, so only bounds given by property name are checked for
            // dirtiness.
            if (this.proportionalDescriptor.PrecomputedMinimum is StaticString)
            {
                needRefresh |= context.Unsafe_IsPropertyDirty(this.proportionalDescriptor.PrecomputedMinimum as StaticString);
            }

            if (this.proportionalDescriptor.PrecomputedMaximum is StaticString)
            {
                needRefresh |= context.Unsafe_IsPropertyDirty(this.proportionalDescriptor.PrecomputedMaximum as StaticString);
            }

            return needRefresh;
        }

        internal override void SetSerializedBaseValue(float value)
        {
            // Loading writes the ratio directly, the counterpart of GetSerializedValue.
            this.currentRatio = value;
        }

        #endregion

        private float GetFloatValueFromCurrentRatio()
        {
            float minValue = GetFloatValueFromPrecomptedValue(this.proportionalDescriptor.PrecomputedMinimum);
            float maxValue = GetFloatValueFromPrecomptedValue(this.proportionalDescriptor.PrecomputedMaximum);

            // Linear interpolation: with minimum 0, maximum 200 and ratio 0.5 the value is 100.
            return minValue + this.currentRatio * (maxValue - minValue);
        }

        private float GetFloatValueFromPrecomptedValue(object precomputedValue)
        {
            if (precomputedValue is float)
            {
                return (float)precomputedValue;
            }
            else if (precomputedValue is StaticString)
            {
                return this.context.Unsafe_GetPropertyValue(precomputedValue as StaticString);
            }

            // Any bound that is neither a float nor a StaticString counts as 0.
            return 0f;
        }

        private void SetRatioValueFromFloatValue(float value)
        {
            float minValue = GetFloatValueFromPrecomptedValue(this.proportionalDescriptor.PrecomputedMinimum);
            float maxValue = GetFloatValueFromPrecomptedValue(this.proportionalDescriptor.PrecomputedMaximum);

            // Special case to avoid divisions by 0
            if ((maxValue - minValue) == 0f)
            {
                this.currentRatio = 1f;
                return;
            }

            // Inverse of the interpolation: value 50 with bounds 0 to 200 gives ratio 0.25.
            this.currentRatio = Mathf.Clamp01((value - minValue) / (maxValue - minValue));
        }
    }
}
