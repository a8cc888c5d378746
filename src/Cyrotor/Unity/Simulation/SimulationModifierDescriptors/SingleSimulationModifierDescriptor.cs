/*
 * Defines a modifier whose value is a single operand, parsed once from the Value attribute and
 * resolved to a float by the base GetValue on each ComputeValue call. A StaticString operand
 * counts as a property reference that the operand callback and operand list receive; any other
 * value is a constant and is not reported.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;

namespace Cyrotor.Unity.Simulation.SimulationModifierDescriptors
{
    public class SingleSimulationModifierDescriptor : SimulationModifierDescriptor
    {
        #region Private Fields

        /// <summary>
        /// Unlike the other descriptors' fields, this starts null, so Value must be assigned before
        /// its getter runs, since the getter calls ToString on it.
        /// </summary>
        private object precomputedValue;

        #endregion

        #region Public Fields

        [XmlIgnore]
        public object PrecomputedValue { get { return this.precomputedValue; } }

        [XmlAttribute("Value")]
        public string Value
        {
            get
            {
                if (this.precomputedValue is StaticString)
                {
                    return string.Format("$({0})", this.precomputedValue);
                }

                return this.precomputedValue.ToString();
            }
            set
            {
                this.precomputedValue = SimulationHelpers.Evaluate(value);
            }
        }
        #endregion

        #region Public methods
        public override float ComputeValue(SimulationObject context, SimulationObject source, SimulationPropertyRefreshContext propertyRefreshContext)
        {
            return GetValue(this.precomputedValue, context, source, propertyRefreshContext);
        }

        internal override bool ForEachPropertyOperand(ForEachPropertyOperandFunction callback, SimulationObject context, SimulationModifierProvider provider)
        {
            bool ret = base.ForEachPropertyOperand(callback, context, provider);

            // The callback is invoked only when the base pass succeeded, and its result becomes
            // the return value directly.
            if (ret && this.precomputedValue is StaticString)
            {
                return callback(this.precomputedValue as StaticString, context, provider);
            }

            return ret;
        }

        internal override void FillListWithOperand(List<StaticString> operands)
        {
            if (this.precomputedValue is StaticString)
            {
                operands.Add(this.precomputedValue as StaticString);
            }
        }

        #endregion
    }
}
