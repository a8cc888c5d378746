/*
 * Decides how the step size should change by comparing the current direction with the previous
 * one, kept in lastDirection. The first call after a reset returns null, meaning no decision.
 * After None, another None gives a decrease and any other direction gives an increase. After any
 * other direction, the same direction again gives an increase and a different one gives a
 * decrease. GetNextDecision records the direction; GetNextDecisionIf only previews.
 */
using System;

namespace Cyrotor.Unity.AI.Amas.AVT
{
	public class StandardDeltaManagerDecision : IDeltaManagerDecision
	{
		private DeltaManagerDirection? lastDirection;

		public StandardDeltaManagerDecision()
		{
			this.ResetState();
		}
		
		public DeltaManagerDecisionType? GetNextDecision(DeltaManagerDirection? direction)
		{
			DeltaManagerDecisionType? nextDecisionIf = this.GetNextDecisionIf(direction);
			// Stores the direction after computing the answer, so the decision always compares
			// against the previous call.
			this.lastDirection = direction;
			return nextDecisionIf;
		}
		
		public DeltaManagerDecisionType? GetNextDecisionIf(DeltaManagerDirection? direction)
		{
			if (direction == null)
			{
				throw new ArgumentException("direction is null");
			}
			DeltaManagerDecisionType? result = null;
			DeltaManagerDirection? direction2 = this.lastDirection;
			// A previous None is handled first: repeated None shrinks the delta, and leaving None
			// grows it.
			if (direction2 != null && direction2 == DeltaManagerDirection.None)
			{
				if (direction != null && direction == DeltaManagerDirection.None)
				{
					result = new DeltaManagerDecisionType?(DeltaManagerDecisionType.DecreaseDelta);
				}
				else
				{
					result = new DeltaManagerDecisionType?(DeltaManagerDecisionType.IncreaseDelta);
				}
			}
			else
			{
				DeltaManagerDirection? direction3 = this.lastDirection;
				// lastDirection is null only after a reset, and then result stays null.
				if (direction3 != null)
				{
					DeltaManagerDirection? direction4 = this.lastDirection;
					// lastDirection is known to be non-null here, so this amounts to "direction
					// changed". A change, including a move to None, gives a decrease.
					if (direction4 != direction || !(direction4 != null))
					{
						result = new DeltaManagerDecisionType?(DeltaManagerDecisionType.DecreaseDelta);
					}
					else
					{
						result = new DeltaManagerDecisionType?(DeltaManagerDecisionType.IncreaseDelta);
					}
				}
			}
			return result;
		}
		
		public void ResetState()
		{
			this.lastDirection = null;
		}
	}
}
