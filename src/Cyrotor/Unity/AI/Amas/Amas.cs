/*
 * Root agent group that runs its agent tree for a set number of iterations and holds a shared
 * context dictionary and debug value slots. Run is accepted only after Reset and consumes that
 * reset, so each run needs a new Reset. Any exception during a run is logged rather than rethrown.
 * TestAVT is a standalone exercise of an adaptive value tracker that only logs its progress.
 */
using System;
using System.Collections.Generic;

using Cyrotor.Unity.AI.Amas.AVT;

namespace Cyrotor.Unity.AI.Amas
{
	public class Amas : AgentGroup
	{
		#region Attributes and Propreties

		private bool reseted;

		public Dictionary<StaticString, object> AIContext { get; private set; }

		public int IterationCount { get; private set; }

		#endregion

		#region Utilities
		public List<DEBUG_avtValue> DEBUGAvtValueList = new List<DEBUG_avtValue>();

		/// <summary>
		/// Named slot of float samples sized at construction, starting with an empty name and all
		/// zeros.
		/// </summary>
		public class DEBUG_avtValue
		{
			public StaticString Name;
			public float[] ValueList;

			public DEBUG_avtValue(int size)
			{
				Name = string.Empty;
				ValueList = new float[size];
			}
		}

		#endregion Utilities

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="amasDefinition">A definition of an Amas</param>
		/// <param name="context">The context</param>
		public Amas(AmasDefinition amasDefinition, object context)
			: base(amasDefinition, null, context)
		{
			if (amasDefinition == null)
			{
				throw new ArgumentNullException("amasDefinition");
			}

			// A definition count of 0 or less still gives one pass per Run.
			IterationCount = UnityEngine.Mathf.Max(1, amasDefinition.IterationCount);
			AIContext = new Dictionary<StaticString, object>();
		}

		#endregion Constructors

		public static void TestAVT() {
			double intervalleMin = 0;

			double intervalleMax = 1;

			double deltaValueInit = 0.0001f;

			double stepDirectionManagerSpeedUp = 1;

			float searchedValue = 0.9208f;
			int nbCycles = 0;
			Diagnostics.Log("SearchedValue = {0}", searchedValue);
			IAdaptativeValueTracker tracker = new AdaptativeValueTrackerBuilder().Build(intervalleMin, intervalleMax, deltaValueInit, stepDirectionManagerSpeedUp);
			// Loops until the tracker value is within 0.0001 of the target. It gives Greater
			// feedback when the value lies more than the initial delta below the target, Lower
			// when it lies more than that above, and Good otherwise.
			while (UnityEngine.Mathf.Abs((float)(tracker.Value - searchedValue)) > 0.0001f) {
				Diagnostics.Log("============================");
				Diagnostics.Log("Cycle number " + ++nbCycles);
				Diagnostics.Log("DeltaValue = " + tracker.AdvancedAdaptativeValueTracker.DeltaManager.Delta);
				Diagnostics.Log("CurrentValue = " + tracker.Value);

				if (tracker.Value - searchedValue < deltaValueInit) {
					tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
					Diagnostics.Log("-> Increasing value");
				}
				else if (tracker.Value - searchedValue > deltaValueInit) {
					tracker.AdjustValue(AdaptativeValueTrackerFeedback.Lower);
					Diagnostics.Log("-> Decreasing value");
				}
				else {
					tracker.AdjustValue(AdaptativeValueTrackerFeedback.Good);
					Diagnostics.Log("-> Good value");
				}

				Diagnostics.Log("DeltaValue = " + tracker.AdvancedAdaptativeValueTracker.DeltaManager.Delta);
				Diagnostics.Log("CurrentValue = " + tracker.Value);
			}
		}

		#region Methods

		/// <summary>
		/// Reset the Amas and all its children.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			reseted = true;
		}

		/// <summary>
		/// Run the amas, must be reseted before.
		/// </summary>
		/// <param name="numberOfIterations">The number of iterations.</param>
		public virtual void Run(int numberOfIterations = -1)
		{
			try
			{
				if (!reseted)
				{
					Diagnostics.LogWarning("Can't run the agent group {0} because it is not reseted.", Name);
					return;
				}
				// Non-positive arguments, including the default -1, fall back to IterationCount:
				// Run() with IterationCount 4 makes 4 passes, and Run(2) makes 2.
				uint localNumberOfIterations = (uint)(numberOfIterations <= 0 ? IterationCount : numberOfIterations);
				Diagnostics.Assert(localNumberOfIterations != 0);
				for (int iteration = 0; iteration < localNumberOfIterations; iteration++)
				{
					RunOnce();
				}
				// Cleared only after every pass completes; if a pass throws, the catch logs the
				// error and the flag stays set.
				reseted = false;
			}
			catch (Exception e)
			{
				Diagnostics.LogError("Amas error. {0}", e.ToString());
			}
		}

		#endregion
	}
}
