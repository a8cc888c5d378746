/*
 * Serialized pair of view objects that ViewManager matches to play a timed change between views,
 * holding the target and elapsed time while running. Update adds frame time and clamps to
 * Duration. Example: Duration 1 with deltas of 0.4 reaches 0.4, 0.8, then 1, finishing on the
 * third frame. EndTransition clears the target and sets Time to -1.
 */
using System;
using UnityEngine;

namespace Cyrotor.Unity.View
{
	[Serializable]
	public class ViewTransition
	{
		public GameObject From;
		public GameObject To;
		public float Duration = 1f;
		public float FadeDuration;
		
		internal object[] Parameters { get; set; }
		
		/// <summary>
		/// Represents the target
		/// </summary>
		internal IView Target { get; set; }
		
		/// <summary>
		/// Represents the time since the beginning of the transition
		/// </summary>
		internal float Time { get; set; }

		internal bool IsFinished
		{
			get
			{
				return this.Duration <= this.Time;
			}
		}

		public void BeginTransition(IView target, object[] parameters)
		{
			this.Target = target;
			this.Time = 0f;
			this.Parameters = parameters;
		}

		public void Update(float delta)
		{
			this.Time += delta;
			if (this.Duration <= this.Time)
			{
				this.Time = this.Duration;
			}
		}

		public void EndTransition()
		{
			this.Target = null;
			this.Time = -1f;
		}
	}
}
