/*
 * Tests for the adaptive value tracker: a built tracker stepping and clamping, the builder's
 * argument checks, the soft-bounds and soft-bounds-with-memory factories, the delayed delta
 * decision, and the noisy geometric evolution. The factory tests share NewDeltaManager, so their
 * trackers all start from the same delta settings and step the same way.
 */
using System;
using System.Linq;

using Cyrotor.Unity.AI.Amas.AVT;

using Xunit;

namespace Cyrotor.Tests.AI
{
	public class AdaptativeValueTrackerTests
	{
		[Fact]
		public void BuiltTrackerMovesWithinItsBoundsAndAdaptsItsDelta()
		{
			// The fourth argument is the start value, as the first assertion shows: one Greater
			// step lands at 0.5 plus the starting delta.
			IAdaptativeValueTracker tracker = new AdaptativeValueTrackerBuilder().Build(0.0, 1.0, 0.01, 0.5);
			IDeltaManager deltaManager = tracker.AdvancedAdaptativeValueTracker.DeltaManager;
			double startDelta = deltaManager.Delta;

			tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
			Assert.Equal(0.5 + startDelta, tracker.Value, 5);
			// A second step in the same direction grows the delta.
			tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
			double grownDelta = deltaManager.Delta;
			Assert.True(grownDelta > startDelta);

			double value = tracker.Value;
			// Reversing direction shrinks the grown delta and moves the value down.
			tracker.AdjustValue(AdaptativeValueTrackerFeedback.Lower);
			Assert.True(deltaManager.Delta < grownDelta);
			Assert.True(tracker.Value < value);

			value = tracker.Value;
			// Good feedback leaves the value where it is.
			tracker.AdjustValue(AdaptativeValueTrackerFeedback.Good);
			Assert.Equal(value, tracker.Value);

			// Thirty Greater steps with a growing delta would pass 1.0; the value is held at the
			// upper bound instead.
			for (int index = 0; index < 30; index++)
			{
				tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
			}

			Assert.Equal(1.0, tracker.Value, 5);
		}

		[Fact]
		public void BuilderRefusesInconsistentBounds()
		{
			// Inverted bounds or a NaN bound throw ArgumentException, while a start value outside
			// the bounds (2.0) or a negative third argument throws InvalidOperationException.
			Assert.Throws<ArgumentException>(() => new AdaptativeValueTrackerBuilder().Build(1.0, 0.0));
			Assert.Throws<ArgumentException>(() => new AdaptativeValueTrackerBuilder().Build(double.NaN, 1.0));
			Assert.Throws<InvalidOperationException>(() => new AdaptativeValueTrackerBuilder().Build(0.0, 1.0, 0.01, 2.0));
			Assert.Throws<InvalidOperationException>(() => new AdaptativeValueTrackerBuilder().Build(0.0, 1.0, -0.01, 0.5));
		}

		[Fact]
		public void SoftBoundsFollowTheValueOutOfTheirRange()
		{
			// With soft bounds starting at 0.9, five Greater steps carry the value above 1.0; the
			// upper bound moves with it and the lower bound stays at 0.
			IAdaptativeValueTracker tracker = new SoftBoundsAdaptativeValueTrackerFactory().CreateInstance(0.0, 1.0, 0.9, NewDeltaManager(new StandardDeltaManagerDecision()));
			for (int index = 0; index < 5; index++)
			{
				tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
			}

			Assert.True(tracker.Value > 1.0);
			Assert.Equal(tracker.Value, tracker.AdvancedAdaptativeValueTracker.UpperBound);
			Assert.Equal(0.0, tracker.AdvancedAdaptativeValueTracker.LowerBound);
		}

		[Fact]
		public void SoftBoundsMemoryShrinksTheBoundsToTheRememberedValues()
		{
			// Memory of 3: two Greater steps set the upper bound to the highest value, and four
			// Lower steps then push that value out of what is remembered, so the bound comes down.
			IAdaptativeValueTracker tracker = new SoftBoundsMemoryAdaptativeValueTrackerFactory(3).CreateInstance(0.0, 1.0, 0.9, NewDeltaManager(new StandardDeltaManagerDecision()));
			tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
			tracker.AdjustValue(AdaptativeValueTrackerFeedback.Greater);
			double highest = tracker.Value;
			Assert.True(highest > 1.0);
			Assert.Equal(highest, tracker.AdvancedAdaptativeValueTracker.UpperBound);

			for (int index = 0; index < 4; index++)
			{
				tracker.AdjustValue(AdaptativeValueTrackerFeedback.Lower);
			}

			Assert.True(tracker.AdvancedAdaptativeValueTracker.UpperBound < highest);
		}

		[Fact]
		public void DelayedDecisionWaitsBeforeChangingTheDeltaAndResetsThroughItsInterface()
		{
			// Delay settings 1 and 1: the first call gives null while the decision waits, the
			// second SameDelta, and GetNextDecisionIf then gives the same IncreaseDelta that the
			// following GetNextDecision returns.
			IDeltaManagerDecision decision = new DelayedDeltaManagerDecision(new StandardDeltaManagerDecision(), 1, 1);
			Assert.Null(decision.GetNextDecision(DeltaManagerDirection.Direct));
			Assert.Equal(DeltaManagerDecisionType.SameDelta, decision.GetNextDecision(DeltaManagerDirection.Direct));
			Assert.Equal(DeltaManagerDecisionType.IncreaseDelta, decision.GetNextDecisionIf(DeltaManagerDirection.Direct));
			Assert.Equal(DeltaManagerDecisionType.IncreaseDelta, decision.GetNextDecision(DeltaManagerDirection.Direct));

			// ResetState restarts the wait, so null and SameDelta come back in the same order.
			decision.ResetState();
			Assert.Null(decision.GetNextDecision(DeltaManagerDirection.Direct));
			Assert.Equal(DeltaManagerDecisionType.SameDelta, decision.GetNextDecision(DeltaManagerDirection.Direct));
			Assert.Throws<ArgumentException>(() => decision.GetNextDecision(null));
		}

		[Fact]
		public void UndeterministicEvolutionDecreasesByANoisyFactor()
		{
			// With 3.0 and 0.5, each decreased delta of 1.0 falls between 1/3.5 and 1/2.5.
			IGeometricDeltaEvolution evolution = new UndeterministicGeometricDeltaEvolution(2.0, 3.0, 0.5);
			double[] deltas = Enumerable.Range(0, 20).Select(index => evolution.GetDecreasedDelta(1.0)).ToArray();
			Assert.All(deltas, delta => Assert.InRange(delta, 1.0 / 3.5, 1.0 / 2.5));
			// More than one distinct value among twenty draws shows the factor varies from call to
			// call.
			Assert.True(deltas.Distinct().Count() > 1);
			// A factor of 1.2 with a noise of 0.5 is refused.
			Assert.Throws<ArgumentException>(() => new UndeterministicGeometricDeltaEvolution(2.0, 1.2, 0.5));
		}

		private static IDeltaManager NewDeltaManager(IDeltaManagerDecision decision)
		{
			// A bounded manager wrapping a standard one with deterministic geometric evolution
			// (2.0 and 3.0), so the soft-bounds tests get repeatable steps.
			return new BoundedDeltaManager(new StandardDeltaManager(0.01, 1m, new DeterministicGeometricDeltaEvolution(2.0, 3.0), decision));
		}
	}
}
