/*
 * A data-table entry for an achievement, identified by Name; the XML Name attribute goes through a
 * string property that converts to and from StaticString.
 */
namespace Cyrotor.Unity.Achievement
{
	using System.Xml.Serialization;

	using Cyrotor;
	using Cyrotor.Unity.Framework;

	public class AchievementDefinition : IDatatableElement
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
				return Name;
			}
			set
			{
				Name = value;
			}
		}
	}
}
