/*
 * Base of the modifiers a SimulationDescriptor carries. Each one names the property it targets and
 * the path along which it travels from the object holding the descriptor; every object the path
 * reaches gets a provider for it on that property. While the property is computed, Process asks the
 * subclass for its value and applies it to the running value by the modifier's operation.
 */
namespace Cyrotor.Unity.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Xml.Serialization;

    public abstract class SimulationModifierDescriptor
    {
        /// <summary>
        /// Last id handed out; ids keep the providers of equal priority and operation in a stable
        /// order.
        /// </summary>
        private static int lastModifierId;

        protected SimulationModifierDescriptor()
        {
            this.ModifierId = Interlocked.Increment(ref lastModifierId);
        }

        /// <summary>
        /// Called with each property name a modifier reads; returning false stops the walk.
        /// </summary>
        public delegate bool ForEachPropertyOperandFunction(StaticString propertyName, SimulationObject owner, SimulationModifierProvider provider);

        /// <summary>
        /// When true, operands are read on the object that holds the descriptor instead of the
        /// object the modifier lands on.
        /// </summary>
        [XmlAttribute("IsBindOnSource")]
        public bool IsBindOnSource { get; set; }

        /// <summary>
        /// Base modifiers are the only ones applied when a base value is computed.
        /// </summary>
        [XmlAttribute("IsBase")]
        public bool IsBase { get; set; }

        [XmlIgnore]
        public int ModifierId { get; private set; }

        [XmlAttribute("Operation")]
        public SimulationModifierOperation Operation { get; set; }

        [XmlIgnore]
        public SimulationPath Path { get; set; }

        /// <summary>
        /// Providers are applied by ascending priority.
        /// </summary>
        [XmlAttribute("Priority")]
        public float Priority { get; set; }

        [XmlIgnore]
        public StaticString TargetPropertyName { get; set; }

        [XmlAttribute("Path")]
        public string XmlSerializablePath
        {
            get { return this.Path.ToString(); }
            set { this.Path = new SimulationPath(value); }
        }

        [XmlAttribute("TargetProperty")]
        public string XmlSerializableTargetPropertyName
        {
            get { return this.TargetPropertyName.ToString(); }
            set { this.TargetPropertyName = new StaticString(value); }
        }

        /// <summary>
        /// The value of the modifier, computed on the context object; source is the object that
        /// holds the descriptor.
        /// </summary>
        public abstract float ComputeValue(SimulationObject context, SimulationObject source, SimulationPropertyRefreshContext propertyRefreshContext);

        /// <summary>
        /// Applies the modifier to the running value of the refresh context and returns the value
        /// it computed. Add adds it, Percent adds that share of the value reached by the lower
        /// priorities, Multiply multiplies by it.
        /// </summary>
        internal float Process(SimulationPropertyRefreshContext refreshContext, SimulationModifierProvider provider, SimulationObject context)
        {
            float value = this.ComputeValue(context, provider.DescriptorHolder.Context, refreshContext);

            switch (this.Operation)
            {
                case SimulationModifierOperation.Add:
                    refreshContext.CurrentValue += value;
                    break;
                case SimulationModifierOperation.Percent:
                    refreshContext.CurrentValue += refreshContext.PercentBaseValue * value;
                    break;
                case SimulationModifierOperation.Multiply:
                    refreshContext.CurrentValue *= value;
                    break;
            }

            return value;
        }

        internal virtual bool ForEachPropertyOperand(ForEachPropertyOperandFunction callback, SimulationObject owner, SimulationModifierProvider provider)
        {
            return true;
        }

        internal abstract void FillListWithOperand(List<StaticString> operands);

        /// <summary>
        /// Reads a precomputed operand: a number as it is, a property name as that property's value
        /// (refreshed first when dirty) on the source or on the context, anything else as 0.
        /// </summary>
        protected float GetValue(object precomputedValue, SimulationObject context, SimulationObject source, SimulationPropertyRefreshContext propertyRefreshContext)
        {
            StaticString propertyName = precomputedValue as StaticString;
            if (propertyName == null)
            {
                return precomputedValue == null ? 0f : Convert.ToSingle(precomputedValue);
            }

            SimulationObject owner = this.IsBindOnSource ? source : context;
            owner.Unsafe_PropertyRefresh(propertyName, propertyRefreshContext.RequestId);
            return owner.Unsafe_GetPropertyValue(propertyName);
        }
    }
}
