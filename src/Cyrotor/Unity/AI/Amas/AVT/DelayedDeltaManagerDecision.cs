/*
 * Wraps another decision policy so that a request to increase or decrease the delta only takes
 * effect after it has been made more than the configured number of times in a row. Until then the
 * request becomes SameDelta. One counter is kept per direction. A request in one direction clears
 * the other counter, and a SameDelta from the wrapped policy clears both counters and resets the
 * wrapped policy. The If variants give the same answer without touching any counter.
 */
using System;

namespace Cyrotor.Unity.AI.Amas.AVT
{
	public class DelayedDeltaManagerDecision : ForwardingDeltaManagerDecision, IDeltaManagerDecision
	{
		/// <summary>
		/// Number of consecutive decrease requests that are swallowed. Zero lets the first request
		/// through.
		/// </summary>
		private readonly int decreaseDelay;

		private readonly int increaseDelay;
		
		private int decreaseRequestCount;
		
		private int increaseRequestCount;

		public DelayedDeltaManagerDecision(IDeltaManagerDecision deltaManagerDecison, int increaseDelay, int decreaseDelay) : base(deltaManagerDecison)
		{
			this.increaseDelay = increaseDelay;
			this.decreaseDelay = decreaseDelay;
			this.ResetState();
		}
		
		/// <summary>
		/// Changes state: it clears the increase streak and counts this request. The counter stops
		/// at delay + 1, so it cannot overflow on long streaks. For example, with delay 1 the first
		/// request gives a count of 1 and is refused; the second gives 2 and is allowed, and so is
		/// every later one.
		/// </summary>
		private bool DecreaseAllowed
		{
			get
			{
				this.increaseRequestCount = 0;
				if (this.decreaseRequestCount <= this.decreaseDelay)
				{
					this.decreaseRequestCount++;
				}
				return this.decreaseRequestCount > this.decreaseDelay;
			}
		}
		
		/// <summary>
		/// Same arithmetic as DecreaseAllowed on a local copy, so neither counter changes.
		/// </summary>
		private bool DecreaseAllowedIf
		{
			get
			{
				int requestCount = this.decreaseRequestCount;
				if (requestCount <= this.decreaseDelay)
				{
					requestCount++;
				}
				return requestCount > this.decreaseDelay;
			}
		}
		
		/// <summary>
		/// Mirror of DecreaseAllowed for increases. It clears the decrease streak.
		/// </summary>
		private bool IncreaseAllowed
		{
			get
			{
				this.decreaseRequestCount = 0;
				if (this.increaseRequestCount <= this.increaseDelay)
				{
					this.increaseRequestCount++;
				}
				return this.increaseRequestCount > this.increaseDelay;
			}
		}
		
		private bool IncreaseAllowedIf
		{
			get
			{
				int requestCount = this.increaseRequestCount;
				if (requestCount <= this.increaseDelay)
				{
					requestCount++;
				}
				return requestCount > this.increaseDelay;
			}
		}
		
		/// <summary>
		/// Unlike the wrapped standard policy, a null direction is rejected here before anything is
		/// forwarded. The wrapped policy records the direction even when the delay then turns the
		/// result into SameDelta.
		/// </summary>
		public DeltaManagerDecisionType? GetNextDecision(DeltaManagerDirection? direction)
		{
			if (direction == null)
			{
				throw new ArgumentException("direction is null");
			}
			DeltaManagerDecisionType? nextDecision = base.GetNextDecision(direction);
			if (nextDecision == DeltaManagerDecisionType.SameDelta)
			{
				// Also resets the wrapped policy through base.ResetState, not just the counters
				// here.
				this.ResetState();
			}
			else if (nextDecision == DeltaManagerDecisionType.IncreaseDelta)
			{
				nextDecision = new DeltaManagerDecisionType?(this.IncreaseAllowed ? nextDecision.Value : DeltaManagerDecisionType.SameDelta);
			}
			else if (nextDecision == DeltaManagerDecisionType.DecreaseDelta)
			{
				nextDecision = new DeltaManagerDecisionType?(this.DecreaseAllowed ? nextDecision.Value : DeltaManagerDecisionType.SameDelta);
			}
			return nextDecision;
		}
		
		public DeltaManagerDecisionType? GetNextDecisionIf(DeltaManagerDirection? direction)
		{
			if (direction == null)
			{
				throw new ArgumentException("direction is null");
			}
			// A null or SameDelta result from the wrapped policy passes through unchanged.
			DeltaManagerDecisionType? nextDecisionIf = base.GetNextDecisionIf(direction);
			if (nextDecisionIf == DeltaManagerDecisionType.IncreaseDelta)
			{
				nextDecisionIf = new DeltaManagerDecisionType?(this.IncreaseAllowedIf ? nextDecisionIf.Value : DeltaManagerDecisionType.SameDelta);
			}
			else if (nextDecisionIf == DeltaManagerDecisionType.DecreaseDelta)
			{
				nextDecisionIf = new DeltaManagerDecisionType?(this.DecreaseAllowedIf ? nextDecisionIf.Value : DeltaManagerDecisionType.SameDelta);
			}
			return nextDecisionIf;
		}
		
		/// <summary>
		/// Called from the constructor as well, so both counters start at zero.
		/// </summary>
		public new void ResetState()
		{
			base.ResetState();
			this.increaseRequestCount = 0;
			this.decreaseRequestCount = 0;
		}
	}
}
