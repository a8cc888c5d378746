/*
 * Base of all properties: binds a descriptor to the list of modifier providers that act on it.
 * Subclasses define how base and current values are stored and when a refresh is due; the refresh
 * context reads BaseValue, walks ModifierProviders and writes Value. Serialization goes through
 * GetSerializedValue and SetSerializedBaseValue so that subclasses can save a different number
 * than the base value.
 */
namespace Cyrotor.Unity.Simulation
{
    using System;
    using System.Collections.Generic;
    using Cyrotor.Unity.Simulation.SimulationModifierDescriptors;
    using UnityEngine;

    public abstract class SimulationProperty : IDisposable, IEquatable<SimulationProperty>, IComparable<StaticString>
    {
        /// <summary>
        /// Copy of the name kept in a field, so it stays readable after Dispose nulls the
        /// descriptor, whereas Name goes through the descriptor.
        /// </summary>
        internal StaticString InternalPropertyName;
        protected SimulationPropertyDescriptor propertyDescriptor;
        [SerializeField]
        private List<SimulationModifierProvider> modifierProviders;

        public SimulationProperty(SimulationPropertyDescriptor propertyDescriptor)
        {
            this.ModifierProviders = new List<SimulationModifierProvider>();
            this.propertyDescriptor = propertyDescriptor;
            this.InternalPropertyName = propertyDescriptor.Name;
        }

        public virtual bool IsSerializable
        {
            get { return false; }
        }

        public List<SimulationModifierProvider> ModifierProviders
        {
            get { return this.modifierProviders; }
            private set { this.modifierProviders = value; }
        }

        public StaticString Name
        {
            get { return this.propertyDescriptor.Name; }
        }

        public SimulationPropertyDescriptor PropertyDescriptor
        {
            get { return this.propertyDescriptor; }
        }

        public abstract float BaseValue { get; internal set; }

        public abstract float Value { get; set; }

        /// <summary>
        /// Raw result before any clamping by a subclass's Value setter.
        /// </summary>
        protected internal float ComputedValue
        {
            get;
            protected set;
        }

        public int CompareTo(StaticString otherName)
        {
            // Compares name handles, not text, so it fits lookups in a collection ordered the same
            // way.
            return this.propertyDescriptor.Name.CompareHandleTo(otherName);
        }

        /// <summary>
        /// Disposes every provider and then drops the list and the descriptor, leaving the property
        /// unusable.
        /// </summary>
        public virtual void Dispose()
        {
            this.propertyDescriptor = null;
            if (this.ModifierProviders != null)
            {
                for (int i = 0; i < this.ModifierProviders.Count; i++)
                {
                    this.ModifierProviders[i].Dispose();
                }

                this.ModifierProviders = null;
            }
        }

        public bool Equals(SimulationProperty other)
        {
            // Compares with ==, so two distinct properties with the same name are not equal.
            return this == other;
        }

        public abstract void CloneProperty(SimulationProperty propertyToClone);

        internal virtual float GetSerializedValue()
        {
            // Defaults to the base value; proportional properties save their ratio instead.
            return this.BaseValue;
        }

        internal abstract bool NeedRefresh(SimulationObject owner);

        internal virtual void SetSerializedBaseValue(float value)
        {
            this.BaseValue = value;
        }
    }
}
