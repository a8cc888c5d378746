#region Using
using System.Xml.Serialization;
#endregion
namespace Cyrotor.Unity.AI.Amas
{
	/// <summary>
	/// Represent de the variable of a function influence
	/// </summary>
	public class FunctionInfluenceDefinition : InfluenceDefinition
	{
		#region Constructor
		/// <summary>
		/// Default constructor.
		/// </summary>
		public FunctionInfluenceDefinition()
		{
		}
		#endregion Constructor

		#region Properties

		/// <summary>
		/// Gets or sets the value for the influence
		/// </summary>
		[XmlAttribute]
		public float Value { get; set; }
		#endregion Properties
	}
}
