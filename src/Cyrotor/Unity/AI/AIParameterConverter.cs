/*
 * Maps a named XML datatable entry to a set of AI parameter outputs, each pairing an output
 * parameter name with an interpreter expression. When the expression text is deserialized it is
 * tokenized once through Interpreter.InfixTransform. Each later evaluation runs those stored
 * tokens against an InterpreterContext, either passed in or built from a SimulationObject, and
 * turns the result into a float.
 */
#region Namespaces

using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;

#endregion

namespace Cyrotor.Unity.AI
{
    public class AIParameterConverter : IDatatableElement
    {
        #region Constructors

        public AIParameterConverter()
        {
        }

        #endregion

        #region Nested types

        /// <summary>
        /// One output of the converter: the XML AIParameter attribute names the target parameter
        /// and the element text holds the expression that computes its value.
        /// </summary>
        public class ToAIParameter : Cyrotor.Unity.AI.Decision.IAIParameterConverter<InterpreterContext>
        {
            #region Constructors and destructors

            public ToAIParameter() {}

            #endregion

            #region Properties

            [XmlIgnore]
            public StaticString OutputAIParameterName { get; private set; }

            [XmlAttribute("AIParameter")]
            public string XmlSerializableAIParameter
            {
                get { return OutputAIParameterName; }
                set { OutputAIParameterName = value; }
            }

            [XmlText]
            public string XmlSerializableInterperterValue
            {
                get { return initialValue; }
                // The raw text is kept in initialValue for ToString and warnings, while the tokens
                // built here are reused by every GetValue call, so the expression is parsed only
                // at load time.
                set
                {
                    this.initialValue = value;
                    this.interpreterTokens = Interpreter.InfixTransform(value);
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Numeric strings are parsed with the invariant culture, so "1.5" becomes 1.5f
            /// whatever the locale. Only a boxed float passes the type check; null, a non-numeric
            /// string or any other type, such as a boxed double, logs a warning and yields 0.
            /// </summary>
            public float GetValue(InterpreterContext interpreterContext)
            {
                object result = Interpreter.Execute(this.interpreterTokens, interpreterContext);
                float value;
                if (result is string && float.TryParse((result as string), NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                {
                    result = value;
                }

                if (result == null || false == result is float)
                {
                    Diagnostics.LogWarning("The interpreter has return a null value. InitialValue={0}.", this.initialValue);
                    return 0f;
                }

                return (float)result;
            }

            /// <summary>
            /// Builds a fresh InterpreterContext around the object on every call; a null object
            /// throws instead of yielding 0.
            /// </summary>
            public float GetValue(SimulationObject contextSimulationObject)
            {
                if (contextSimulationObject == null)
                {
                    throw new ArgumentNullException("contextSimulationObject");
                }

                var interpreterContext = new InterpreterContext(contextSimulationObject);
                return GetValue(interpreterContext);
            }

            public override string ToString()
            {
                return initialValue;
            }

            #endregion

            #region Fields

            private object[] interpreterTokens;

            private string initialValue = string.Empty;

            #endregion
        }

        #endregion

        /// <summary>
        /// Name is the StaticString form of the XML Name attribute, and XmlSerializableName
        /// converts between the two so the serializer only sees a string.
        /// </summary>
        [XmlIgnore]
        public StaticString Name { get; private set; }

        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get
            {
                return this.Name;
            }

            set
            {
                this.Name = value;
            }
        }

        [XmlElement("ToAIParameter")]
        public ToAIParameter[] ToAIParameters { get; set; }
    }
}
