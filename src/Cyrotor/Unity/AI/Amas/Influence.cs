#region Using
using System;
#endregion

namespace Cyrotor.Unity.AI.Amas
{
	public class Influence : IInfluence
	{
		#region Attributes and Properties

		protected float valueInit;
		protected float value;

		public Agent Origin { get; set; }

		public Agent Destination { get; set; }

		public InfluenceDefinition Definition { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Influence()
		{
		}

		#endregion Constructor

		#region Methods

		public virtual bool IsEnable()
		{
			return true;
		}

		public virtual float GetValue() 
		{
			return value;

		}

		public virtual void SetValue(float value)
		{
			this.value = value;
		}

		public virtual float GetValueInit() 
		{
			return valueInit;
		}

		/// <summary>
		/// Return the value of the influence backpropagated based on the criticity
		/// </summary>
		public virtual float GetBackpropagationIntensity(ICriticity criticity)
		{
			float bpValue = criticity.Intensity * System.Math.Abs(GetValueInit()) / 100f;
			return UnityEngine.Mathf.Max(0f, UnityEngine.Mathf.Min(1f, bpValue));
		}

		/// <summary>
		/// Return the trend of the influence backpropagated based on the criticity
		/// </summary>
		public virtual float GetBackpropagationTrend(ICriticity criticity)
		{
			float bpTrend = criticity.Trend;
			if (GetValueInit() < 0)
			{
				bpTrend = -1 * bpTrend;
			}
			return bpTrend;
		}

		public virtual bool Initialize(Agent agentOrigin, Agent agentDestination, InfluenceDefinition influenceDescription)
		{
			Origin = agentOrigin;
			Destination = agentDestination;

			return true;
		}

		/// <summary>
		/// Releases this instance.
		/// </summary>
		public virtual void Release()
		{
			Origin = null;
			Destination = null;
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		public virtual void Reset()
		{
		}

		protected virtual void SetValueInit(float value)
		{
			valueInit = value;
		}

		#endregion Methods
	}
}
