#region Header
#endregion

namespace Cyrotor.Unity.AI.Amas
{
	/// <summary>
	/// Represent a criticity, with all parameters: unit, action, aim, ect... but no owner.
	/// </summary>
	public class Criticity : ICriticity
	{
		/// <summary>
		/// The Constructor
		/// </summary>
		public Criticity() 
		{
			this.Intensity = 0;
			this.Trend = 0;
			this.Origin = null;
		}

		public Criticity(Agent origineOfCriticity, float value, float trend)
		{
			this.Intensity = value;
			this.Trend = trend;
			this.Origin = origineOfCriticity;
		}

		/// <summary>
		/// Gets or sets the intensity of the criticity.
		/// </summary>
		public float Intensity { get; set; }

		/// <summary>
		/// Gets or sets the agent origin of this criticity
		/// </summary>
		public Agent Origin { get; set; }

		/// <summary>
		/// Gets or sets the trend. Positive to improve the situation, negative to decrease the intensity.
		/// </summary>
		public float Trend { get; set; }

		/// <summary>
		/// Reset the criticity
		/// </summary>
		public void Reset()
		{
			this.Origin = null;
			this.Intensity = 0;
			this.Trend = 0;
		}
	}
}
