/*
 * Descriptor for proportional properties: bounds come from Minimum and Maximum attributes that
 * hold either a number or a "$(name)" property reference, parsed into PrecomputedMinimum and
 * PrecomputedMaximum. It always reports itself as sealed.
 */
namespace Cyrotor.Unity.Simulation
{
    using System.Xml.Serialization;

    public class SimulationPropertyDescriptor_Proportional : SimulationPropertyDescriptor
    {
        public SimulationPropertyDescriptor_Proportional()
        {
            // Defaults give bounds 0 to 1 and a starting ratio of 1, so a new property starts at
            // its maximum.
            this.StartingRatio = 1.0f;
            this.PrecomputedMaximum = 1.0f;
            this.PrecomputedMinimum = 0.0f;
        }

        [XmlIgnore]
        public override bool IsSealed
        {
            // Always true, so the refresh context skips the modifier and rounding stages for these
            // properties.
            get
            {
                return true;
            }
        }

        [XmlAttribute()]
        public string Maximum
        {
            get
            {
                // A referenced property is written back in reference form, for example a bound
                // naming Health becomes "$(Health)".
                if (this.PrecomputedMaximum is StaticString)
                {
                    return "$(" + this.PrecomputedMaximum + ")";
                }
                return this.PrecomputedMaximum.ToString();
            }

            set
            {
                // The result is either a float or a StaticString; those are the two kinds
                // SimulationProperty_Proportional reads.
                this.PrecomputedMaximum = SimulationHelpers.Evaluate(value);
            }
        }

        [XmlAttribute()]
        public string Minimum
        {
            get
            {
                if (this.PrecomputedMinimum is StaticString)
                {
                    return "$(" + this.PrecomputedMinimum + ")";
                }
                return this.PrecomputedMinimum.ToString();
            }

            set
            {
                this.PrecomputedMinimum = SimulationHelpers.Evaluate(value);
            }
        }

        [XmlIgnore]
        public object PrecomputedMaximum { get; private set; }

        [XmlIgnore]
        public object PrecomputedMinimum { get; private set; }

        /// <summary>
        /// Ratio, not value, given to new properties built from this descriptor.
        /// </summary>
        [XmlAttribute()]
        public float StartingRatio { get; set; }
    }
}
