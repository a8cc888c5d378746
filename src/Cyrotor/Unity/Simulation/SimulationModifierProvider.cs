/*
 * Pairs a modifier descriptor with the descriptor holder it belongs to, plus a path index that
 * defaults to 0. The constructor is the only place these three are set, since their setters are
 * private. Dispose releases the holder and clears both references, after which both properties
 * return null.
 */
using System;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Runtime;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;
using UnityEngine;

namespace Cyrotor.Unity.Simulation
{
    public class SimulationModifierProvider : IDisposable
    {
        #region Private Fields

        [SerializeField]
        private SimulationModifierDescriptor modifierDescriptor;

        [SerializeField]
        private SimulationDescriptorHolder descriptorHolder;

        #endregion

        #region Constructor

        public SimulationModifierProvider(SimulationDescriptorHolder descriptorHolder, SimulationModifierDescriptor modifierDescriptor, int pathIndex = 0)
        {
            this.DescriptorHolder = descriptorHolder;
            this.ModifierDescriptor = modifierDescriptor;
            this.PathIndex = pathIndex;
        }

        #endregion

        #region Public properties

        public bool DisplayContent { get; set; }

        public SimulationDescriptorHolder DescriptorHolder
        {
            get
            {
                return this.descriptorHolder;
            }
            private set
            {
                this.descriptorHolder = value;
            }
        }

        public SimulationModifierDescriptor ModifierDescriptor
        {
            get
            {
                return this.modifierDescriptor;
            }
            private set
            {
                this.modifierDescriptor = value;
            }
        }

        /// <summary>
        /// Unlike the two fields above, this auto-property is not marked for Unity serialization.
        /// </summary>
        public int PathIndex { get; private set; }

        public void Dispose()
        {
            // The null check lets Dispose run a second time without error, since the first call
            // sets DescriptorHolder to null.
            if (this.DescriptorHolder != null)
            {
                this.DescriptorHolder.Dispose();
            }

            this.DescriptorHolder = null;
            this.ModifierDescriptor = null;
        }
        #endregion
    }
}
