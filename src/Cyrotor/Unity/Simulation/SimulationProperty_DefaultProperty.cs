/*
 * Ordinary numeric property: holds an editable base value and a computed value clamped to the
 * descriptor's range. NeedRefresh reports whether a refresh is due by checking, in order, dirty
 * children when the property aggregates, dirty operands of its modifiers, and dirty descriptor
 * holders for count modifiers.
 */
namespace Cyrotor.Unity.Simulation
{
    using UnityEngine;

    public class SimulationProperty_DefaultProperty : SimulationProperty
    {
        private float baseValue;

        /// <summary>
        /// Set when the base value departs from the one given by the descriptor, so the property is
        /// then serialized even if its descriptor is not.
        /// </summary>
        private bool baseValueWasModified;

        private float value;

        public SimulationProperty_DefaultProperty(SimulationPropertyDescriptor propertyDescriptor)
            : base(propertyDescriptor)
        {
            this.baseValue = propertyDescriptor.BaseValue;
        }

        /// <summary>
        /// Returns true when the operand property is already clean. Bind-on-source modifiers read
        /// the operand from the source holder's context; others read it from the owner.
        /// </summary>
        private static SimulationModifierDescriptor.ForEachPropertyOperandFunction isPropertyRefreshed = (StaticString propertyName, SimulationObject owner, SimulationModifierProvider provider) =>
            {
                if (provider.ModifierDescriptor.IsBindOnSource)
                {
                    return !provider.DescriptorHolder.Context.Unsafe_IsPropertyDirty(propertyName);
                }
                else
                {
                    return !owner.Unsafe_IsPropertyDirty(propertyName);
                }
            };

        #region Overrides of SimulationProperty

        public override float BaseValue
        {
            get { return this.baseValue; }
            internal set
            {
                // Only a real change sets the modified flag, so writing back the same value keeps
                // the property out of serialization.
                if (this.baseValue != value)
                {
                    this.baseValueWasModified = true;
                    this.baseValue = value;
                }
            }
        }

        public override bool IsSerializable
        {
            // Serialized if the base value changed at runtime, or if the descriptor asks for it or
            // is sealed.
            get { return this.baseValueWasModified || this.PropertyDescriptor.IsSerializable || this.PropertyDescriptor.IsSealed; }
        }

        public override float Value
        {
            get { return this.value; }
            set
            {
                // ComputedValue keeps the unclamped result and value the clamped one: with
                // MinValue 0 and MaxValue 10, assigning 12 stores ComputedValue 12 and Value 10.
                this.ComputedValue = value;
                this.value = Mathf.Min(this.PropertyDescriptor.MaxValue, Mathf.Max(this.PropertyDescriptor.MinValue, value));
            }
        }

        public override void CloneProperty(SimulationProperty propertyToClone)
        {
            // Goes through the BaseValue setter, so the clone is flagged as modified whenever the
            // copied base differs from its own.
            this.BaseValue = propertyToClone.BaseValue;
        }

        internal override bool NeedRefresh(SimulationObject owner)
        {
            // Only aggregating properties depend on their children's values, so the children are
            // scanned only then.
            if (this.PropertyDescriptor.Composition != SimulationPropertyComposition.None)
            {
                for (int i = 0; i < owner.Children.Count; ++i)
                {
                    // The cheap object-level dirty flag is tested first, so the per-property
                    // lookup runs only on children that have some dirty property.
                    if ((owner.Children[i].Dirty & (uint)SimulationDirty.SimulationProperty) == 0)
                    {
                        continue;
                    }

                    if (owner.Children[i].Unsafe_IsPropertyDirty(this.Name))
                    {
                        return true;
                    }
                }
            }

            SimulationModifierProvider provider = null;
            for (int i = 0; i < this.ModifierProviders.Count; i++)
            {
                provider = this.ModifierProviders[i];

                // A false result means at least one operand of this modifier is still dirty, so
                // the property must be recomputed.
                if (!provider.ModifierDescriptor.ForEachPropertyOperand(SimulationProperty_DefaultProperty.isPropertyRefreshed, owner, provider))
                {
                    return true;
                }

                // Special case for count modifier which needs to follow DescriptorHolders
                if (provider.ModifierDescriptor is SimulationModifierDescriptors.CountSimulationModifierDescriptor)
                {
                    // Count modifiers depend on how many descriptor holders the owner has, which
                    // no property operand captures, so a dirty holder set forces a refresh.
                    if ((owner.Dirty & (uint)SimulationDirty.DescriptorHolder) > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
