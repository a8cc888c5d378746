/*
 * XML-loaded definition of a property: its name, base value, value range, sealing, child
 * composition and rounding. The clamping range is written through string attributes, with an empty
 * MaxValue meaning no upper bound and MinValue "Negative" meaning no lower bound. Property
 * instances read these settings when created and while they are refreshed.
 */
namespace Cyrotor.Unity.Simulation
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents a property descriptor in a simulation object and defines the base value of this property descriptor.
    /// </summary>
    public class SimulationPropertyDescriptor
    {
        /// <summary>
        /// Defaults describe an unbounded-above, non-negative, non-aggregating, unrounded property
        /// with base 0.
        /// </summary>
        public SimulationPropertyDescriptor()
        {
            this.BaseValue = 0f;
            this.IsSealed = false;
            this.Composition = SimulationPropertyComposition.None;
            this.RoundingFunction = SimulationPropertyRoundingFunction.None;

            this.MinValue = 0f;
            this.MaxValue = float.MaxValue;
        }

        public SimulationPropertyDescriptor(string name) : this()
        {
            this.Name = name;
        }

        /// <summary>
        /// Base value copied into each new property; a later runtime change to it is what makes a
        /// property serializable.
        /// </summary>
        [XmlAttribute]
        public virtual float BaseValue { get; set; }

        /// <summary>
        /// Gets the composition function used to compute the overall value of this property.
        /// </summary>
        [XmlAttribute(AttributeName = "Composition")]
        public SimulationPropertyComposition Composition { get; set; }

        /// <summary>
        /// Gets the rounding function used to compute the overall value of this property.
        /// </summary>
        [XmlAttribute(AttributeName = "RoundingFunction")]
        public SimulationPropertyRoundingFunction RoundingFunction { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="SimulationPropertyDescriptor"/>
        /// is sealed (non refreshable).
        /// </summary>
        [XmlAttribute]
        public virtual bool IsSealed { get; set; }

        [XmlAttribute]
        public bool IsSerializable { get; set; }

        [XmlIgnore]
        public virtual float MaxValue { get; private set; }

        [XmlIgnore]
        public virtual float MinValue { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        [XmlIgnore]
        public StaticString Name { get; private set; }

        /// <summary>
        /// Name for serialization purpose, as the Name property is a StaticString type, which cannot be serialized.
        /// </summary>
        [XmlAttribute(AttributeName = "Name")]
        public string XmlSerializableName
        {
            get { return this.Name == null ? null : this.Name.ToString(); }
            set { this.Name = new StaticString(value); }
        }

        /// <summary>
        /// An empty attribute stands for no upper limit, so the default float.MaxValue round-trips
        /// as an empty string.
        /// </summary>
        [XmlAttribute(AttributeName = "MaxValue")]
        public virtual string XmlSerializableMaxValue
        {
            get
            {
                // Epsilon test against float.MaxValue, so only the exact unbounded default is
                // written as empty.
                if (Math.Abs(this.MaxValue - float.MaxValue) < float.Epsilon)
                {
                    return string.Empty;
                }

                return this.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            set
            {
                if (value == string.Empty)
                {
                    this.MaxValue = float.MaxValue;
                }
                else
                {
                    // If TryParse fails, maxValue stays 0, so an unparsable attribute caps the
                    // property at 0.
                    float maxValue = 0f;
                    float.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out maxValue);
                    this.MaxValue = maxValue;
                }
            }
        }

        /// <summary>
        /// The keyword "Negative" stands for float.MinValue, which lets a property go below the
        /// default minimum of 0.
        /// </summary>
        [XmlAttribute(AttributeName = "MinValue")]
        public virtual string XmlSerializableMinValue
        {
            get
            {
                if (this.MinValue == float.MinValue)
                {
                    return "Negative";
                }

                return this.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            set
            {
                if (value == "Negative")
                {
                    this.MinValue = float.MinValue;
                }
                else
                {
                    // Parsed with the invariant culture, so "0.5" reads the same on every system
                    // locale; a malformed value throws.
                    this.MinValue = float.Parse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
