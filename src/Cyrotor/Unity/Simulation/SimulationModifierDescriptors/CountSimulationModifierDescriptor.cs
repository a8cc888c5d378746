/*
 * Defines a modifier that scales a value by how many objects a SimulationPath finds. The Value
 * attribute is parsed once into a precomputed operand, and the CountPath attribute into a
 * SimulationPath. ComputeValue resolves the operand to a float and multiplies it by the count of
 * validated objects reached from either the source or the context object. Only a StaticString
 * operand is reported to ForEachPropertyOperand callbacks and to FillListWithOperand.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;

namespace Cyrotor.Unity.Simulation.SimulationModifierDescriptors
{
    public class CountSimulationModifierDescriptor : SimulationModifierDescriptor
    {
        #region

        /// <summary>
        /// Starts as a boxed 0, so with no Value set the getter yields "0" and no operand is
        /// reported.
        /// </summary>
        private object valuePrecomputedValue = 0;

        #endregion

        #region Public Fields

        /// <summary>
        /// Kept out of XML directly and read and written as text through XmlSerializableCountPath,
        /// whose getter needs CountPath to be set first.
        /// </summary>
        [XmlIgnore]
        public SimulationPath CountPath { get; set; }

        public object PrecomputedValue { get { return this.valuePrecomputedValue; } }

        [XmlAttribute("Value")]
        public string Value
        {
            get
            {
                if (this.valuePrecomputedValue is StaticString)
                {
                    return string.Format("$({0})", this.valuePrecomputedValue);
                }

                return this.valuePrecomputedValue.ToString();
            }
            set
            {
                this.valuePrecomputedValue = SimulationHelpers.Evaluate(value);
            }
        }

        [XmlAttribute("CountPath")]
        public string XmlSerializableCountPath
        {
            get
            {
                return this.CountPath.ToString();
            }
            set
            {
                this.CountPath = new SimulationPath(value);
            }
        }
        #endregion

        #region Public methods

        public override float ComputeValue(SimulationObject context, SimulationObject source, SimulationPropertyRefreshContext propertyRefreshContext)
        {
            float lvalue = GetValue(this.valuePrecomputedValue, context, source, propertyRefreshContext);

            float rvalue = 0f;

            // IsBindOnSource picks which object the path is walked from. For example, Value 2 with
            // 3 validated objects gives 6, and a count of 0 gives 0 whatever Value is.
            if (this.IsBindOnSource)
            {
                rvalue = this.CountPath.CountValidatedObjects(source);
            }
            else
            {
                rvalue = this.CountPath.CountValidatedObjects(context);
            }

            float value = lvalue * rvalue;

            return value;
        }

        internal override bool ForEachPropertyOperand(ForEachPropertyOperandFunction callback, SimulationObject owner, SimulationModifierProvider provider)
        {
            bool ret = base.ForEachPropertyOperand(callback, owner, provider);

            if (this.valuePrecomputedValue is StaticString)
            {
                // There is a single operand, so the callback runs at most once, and it runs even
                // when the base returned false because &= evaluates both sides.
                ret &= callback((this.valuePrecomputedValue as StaticString), owner, provider);
            }

            return ret;
        }

        internal override void FillListWithOperand(List<StaticString> operands)
        {
            if (this.valuePrecomputedValue is StaticString)
            {
                operands.Add(this.valuePrecomputedValue as StaticString);
            }
        }

        #endregion

    }
}
