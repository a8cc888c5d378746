/*
 * Wraps another delta manager and keeps its delta at or above that manager's DeltaMin. It writes
 * the corrected delta back after each adjustment or reconfiguration. What-if queries are clamped
 * without changing any state.
 */
using System;

namespace Cyrotor.Unity.AI.Amas.AVT
{
	public class BoundedDeltaManager : ForwardingDeltaManager
	{
		public BoundedDeltaManager(IDeltaManager deltaManagerInstance) : base(deltaManagerInstance)
		{
		}
		
		public override void AdjustDelta(DeltaManagerDirection? direction)
		{
			// The wrapped manager adjusts first, and only then is the result clamped.
			base.AdjustDelta(direction);
			this.EnsureBoundedDelta();
		}
		
		public override double GetDeltaIf(DeltaManagerDirection? direction)
		{
			double deltaIf = base.GetDeltaIf(direction);
			return this.GetBoundedDelta(deltaIf);
		}
		
		public override void Reconfigure(double deltaMin, decimal range)
		{
			base.Reconfigure(deltaMin, range);
			this.EnsureBoundedDelta();
		}
		
		private void EnsureBoundedDelta()
		{
			double boundedDelta = this.GetBoundedDelta(this.DeltaManagerInstance.Delta);
			// Writes back only when clamping changed the value, so an in-range delta is left
			// untouched.
			if (boundedDelta != this.DeltaManagerInstance.Delta)
			{
				this.DeltaManagerInstance.AdvancedDeltaManager.Delta = boundedDelta;
			}
		}
		
		/// <summary>
		/// Clamps from below only; there is no upper limit here. For example, with DeltaMin 0.1 a
		/// delta of 0.05 becomes 0.1. A NaN delta throws.
		/// </summary>
		private double GetBoundedDelta(double delta)
		{
			if (double.IsNaN(delta))
			{
				throw new ArgumentException("delta isNaN");
			}
			double result = delta;
			if (result < this.DeltaManagerInstance.AdvancedDeltaManager.DeltaMin)
			{
				result = this.DeltaManagerInstance.AdvancedDeltaManager.DeltaMin;
			}
			return result;
		}
	}
}
