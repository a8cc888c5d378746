/*
 * Defines a modifier whose value comes from combining two operands with the arithmetic operation
 * chosen by BinaryOperation. Each operand is parsed once, when its XML attribute is assigned, into
 * a precomputed object. ComputeValue later turns both operands into floats through the base
 * GetValue, using the same context, source and refresh context for each, and then applies the
 * operation. An operand that parses to a StaticString is treated as a property reference.
 * ForEachPropertyOperand hands such operands to a callback and FillListWithOperand collects them,
 * while constant operands are skipped by both.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;

namespace Cyrotor.Unity.Simulation.SimulationModifierDescriptors
{
    public class BinarySimulationModifierDescriptor : SimulationModifierDescriptor
    {
        #region Private Fields

        [SerializeField]
        private ModifierOperation binaryOperation;

        /// <summary>
        /// Holds the parsed Left operand, which is either a StaticString reference or another value
        /// returned by SimulationHelpers.Evaluate. It starts as a boxed 0, so an unset Left reads
        /// back as "0" and is never reported as an operand.
        /// </summary>
        private object leftPrecomputedValue = 0;

        /// <summary>
        /// Same role as leftPrecomputedValue, for Right, with the same boxed 0 default.
        /// </summary>
        private object rightPrecomputedValue = 0;

        #endregion

        #region Public Fields

        [XmlAttribute("BinaryOperation")]
        public ModifierOperation BinaryOperation
        {
            get
            {
                return this.binaryOperation;
            }
            set
            {
                this.binaryOperation = value;
            }
        }

        [XmlAttribute("Left")]
        public string Left
        {
            get
            {
                if (this.leftPrecomputedValue is StaticString)
                {
                    // Rebuilds the $(name) form, so a reference operand is written out differently
                    // from a constant one.
                    return string.Format("$({0})", this.leftPrecomputedValue);
                }
                return this.leftPrecomputedValue.ToString();
            }
            set
            {
                // Parsing happens here, at assignment, so ComputeValue does not reparse the text
                // on every call.
                this.leftPrecomputedValue = SimulationHelpers.Evaluate(value);
            }
        }

        public object LeftPrecomputedValue { get { return this.leftPrecomputedValue; } }

        [XmlAttribute("Right")]
        public string Right
        {
            get
            {
                if (this.rightPrecomputedValue is StaticString)
                {
                    return string.Format("$({0})", this.rightPrecomputedValue);
                }
                return this.rightPrecomputedValue.ToString();
            }
            set
            {
                this.rightPrecomputedValue = SimulationHelpers.Evaluate(value);
            }
        }

        public object RightPrecomputedValue { get { return this.rightPrecomputedValue; } }

        #endregion

        #region Public methods
        public override float ComputeValue(SimulationObject context, SimulationObject source, SimulationPropertyRefreshContext propertyRefreshContext)
        {
            float lvalue = GetValue(this.leftPrecomputedValue, context, source, propertyRefreshContext);

            float rvalue = GetValue(this.rightPrecomputedValue, context, source, propertyRefreshContext);

            float value = 0f;

            switch (this.BinaryOperation)
            {
                case ModifierOperation.Addition:
                    value = lvalue + rvalue;
                    break;
                case ModifierOperation.Subtraction:
                    value = lvalue - rvalue;
                    break;
                case ModifierOperation.Multiplication:
                    value = lvalue * rvalue;
                    break;
                case ModifierOperation.Division:
                    // A zero divisor skips the division and leaves value at 0; for example, Left
                    // 10 with Right 0 gives 0.
                    if (rvalue != 0)
                    {
                        value = lvalue / rvalue;
                    }
                    break;
                case ModifierOperation.Power:
                    value = Mathf.Pow(lvalue, rvalue);
                    break;
                // Percent multiplies the operands as given, so Left 200 with Right 0.1 gives 20;
                // no scaling by 100 happens here.
                case ModifierOperation.Percent:
                    value = lvalue * rvalue;
                    break;
                default:
                    // An operation with no case is logged, and the result stays 0.
                    Diagnostics.LogError("Not supported operation {0}.", this.binaryOperation);
                    break;
            }

            return value;
        }

        internal override bool ForEachPropertyOperand(ForEachPropertyOperandFunction callback, SimulationObject owner, SimulationModifierProvider provider)
        {
            // The base result starts the chain. The left callback still runs when it is false,
            // because &= does not short-circuit. The right callback is reached only if everything
            // so far returned true.
            bool ret = base.ForEachPropertyOperand(callback, owner, provider);

            if (this.leftPrecomputedValue is StaticString)
            {
                ret &= callback((this.leftPrecomputedValue as StaticString), owner, provider);
            }
            if (ret && this.rightPrecomputedValue is StaticString)
            {
                ret &= callback((this.rightPrecomputedValue as StaticString), owner, provider);
            }

            return ret;
        }

        internal override void FillListWithOperand(List<StaticString> operands)
        {
            // Left is added before Right, so the list follows the operand order; constant operands
            // add nothing.
            if (this.leftPrecomputedValue is StaticString)
            {
                operands.Add(this.leftPrecomputedValue as StaticString);
            }
            if (this.rightPrecomputedValue is StaticString)
            {
                operands.Add(this.rightPrecomputedValue as StaticString);
            }
        }

        #endregion
    }

}
