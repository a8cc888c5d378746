/*
 * A data-table definition of an achievement statistic: its Name, mapped to the XML Name attribute
 * through a string property, and its StatisticType, which AchievementStatistic copies into each
 * new statistic.
 */
namespace Cyrotor.Unity.Achievement
{
	using System.Xml.Serialization;

	using Cyrotor;
	using Cyrotor.Unity.Framework;

	public class AchievementStatisticDefinition : IDatatableElement
	{
		//
		// Properties
		//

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

		[XmlAttribute("StatisticType")]
		public AchievementStatistic.StatisticType StatisticType { get; set; }
	}
}
