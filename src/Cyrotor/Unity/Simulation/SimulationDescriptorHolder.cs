/*
 * Pairs a simulation descriptor with the SimulationObject it applies to. Dispose only sets both
 * references to null and disposes neither object, so later reads return null.
 */
using UnityEngine;
using System;

namespace Cyrotor.Unity.Simulation
{
	public class SimulationDescriptorHolder : IDisposable
	{
		[SerializeField]
		private SimulationDescriptor descriptor;

		public SimulationDescriptorHolder(SimulationObject context, SimulationDescriptor descriptor)
		{
			this.Context = context;
			this.Descriptor = descriptor;
		}

		public SimulationObject Context { get; set; }

		public SimulationDescriptor Descriptor
		{
			get { return this.descriptor; }
			set { this.descriptor = value; }
		}

		public void Dispose()
		{
			this.Context = null;
			this.Descriptor = null;
		}
	}
}
