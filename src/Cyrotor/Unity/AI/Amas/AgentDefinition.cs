using System.Xml.Serialization;
using Cyrotor.Unity.Xml;
using Cyrotor.Unity.Framework;
using System;
using System.Globalization;



namespace Cyrotor.Unity.AI.Amas
{
    [XmlType("Agent")]
    [XmlRoot("Agent")]
    public class AgentDefinition : IDatatableElement
    {
        public struct Parameter
        {
            [XmlIgnore]
            public StaticString Name { get; private set; }

            [XmlAttribute("Name")]
            public string XmlSerializableName
            {
                get { return this.Name; }
                set { this.Name = (StaticString)value; }
            }

            [XmlIgnore]
            public object Value { get; private set; }

            [XmlText]
            public string XmlSerializableValue
            {
                get { return this.Value == null ? string.Empty : Convert.ToString(this.Value, CultureInfo.InvariantCulture); }
                set
                {
                    // const
                    float constValue;
                    if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out constValue))
                    {
                        this.Value = constValue;
                        return;
                    }

                    // boolean maybe?
                    bool boolValue = false;
                    if (bool.TryParse(value, out boolValue))
                    {
                        this.Value = boolValue;
                        return;
                    }

                    // neither? well it's a string then.
                    this.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets the animation curve reference.
        /// </summary>
        /// <value>The animation curve reference.</value>
        [XmlElement("CurveReference")]
        public XmlNamedReference AnimationCurveReference { get; set; }

        [XmlAttribute]
        public string AssemblyQualifiedName { get; set; }

        /// <summary>
        /// Gets or sets the value min.
        /// </summary>
        /// <value>The value min.</value>
        [XmlElement("ValueMin")]
        public float ValueMin { get; set; }

        /// <summary>
        /// Gets or sets the value max.
        /// </summary>
        /// <value>The value max.</value>
        [XmlElement("ValueMax")]
        public float ValueMax { get; set; }

        /// <summary>
        /// Gets or sets the influence descriptions.
        /// </summary>
        /// <value>The influence descriptions.</value>
        [XmlElement("InfluencesReceived")]
        public InfluencesReceivedDefinition InfluencesReceived { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [XmlIgnore()]
        public virtual StaticString Name { get; protected set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get { return this.Name; }
            set { this.Name = (StaticString)value; }
        }

        [XmlAttribute("DisableAdjustValueTracker")]
        public bool DisableAdjustValueTracker { get; set; }

        [XmlElement(typeof(Parameter), ElementName = "Parameter")]
        public Parameter[] Parameters { get; set; }

        /// <summary>
        /// InfluencesReceived the influence descriptions.
        /// </summary>
        public struct InfluencesReceivedDefinition
        {
            /// <summary>
            /// Gets or sets the influence definitions.
            /// </summary>
            /// <value>The influence definitions.</value>
            [XmlElement("FunctionInfluence",Type=typeof(FunctionInfluenceDefinition))]
            [XmlElement("ConstantInfluence", Type = typeof(ConstantInfluenceDefinition))]
            [XmlElement("SimulationInfluence", Type = typeof(Cyrotor.Unity.AI.Amas.Simulation.SimulationInfluenceDefinition))]
            public InfluenceDefinition[] InfluenceDefinitions { get; set; }
        }
    }
}
