/*
 * XML-mapped constant influence value; the constructor names ConstantInfluence as the influence
 * type.
 */
using System.Xml.Serialization;

namespace Cyrotor.Unity.AI.Amas
{
	public class ConstantInfluenceDefinition : InfluenceDefinition
	{
		public ConstantInfluenceDefinition()
		{
			AssemblyQualifiedName = typeof(ConstantInfluence).FullName;
		}

		[XmlAttribute]
		public float Value { get; set; }
	}
}
