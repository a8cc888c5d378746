/*
 * Passes each decision call straight to the wrapped policy. Subclasses can then replace only the
 * calls whose behaviour they change. A null wrapped policy is rejected at construction.
 */
using System;

namespace Cyrotor.Unity.AI.Amas.AVT
{
	public class ForwardingDeltaManagerDecision : IDeltaManagerDecision
	{
		private readonly IDeltaManagerDecision deltaManagerDecison;

		public ForwardingDeltaManagerDecision(IDeltaManagerDecision deltaManagerDecison)
		{
			if (deltaManagerDecison == null)
			{
				throw new ArgumentException("dmDecison == null");
			}
			this.deltaManagerDecison = deltaManagerDecison;
		}
		
		public DeltaManagerDecisionType? GetNextDecision(DeltaManagerDirection? direction)
		{
			return this.deltaManagerDecison.GetNextDecision(direction);
		}
		
		public DeltaManagerDecisionType? GetNextDecisionIf(DeltaManagerDirection? direction)
		{
			return this.deltaManagerDecison.GetNextDecisionIf(direction);
		}
		
		/// <summary>
		/// Virtual so that a subclass can reset its own state in addition to the wrapped policy's.
		/// </summary>
		public virtual void ResetState()
		{
			this.deltaManagerDecison.ResetState();
		}
	}
}
