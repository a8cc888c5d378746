/*
 * Base class for behaviour tree nodes with do-nothing defaults: Execute reports Running,
 * Initialize succeeds, Release and Reset do nothing, and Clone makes a shallow memberwise copy.
 */
namespace Cyrotor.Unity.AI.BehaviourTree
{
    using System;

    public abstract class BehaviourTreeNode : ICloneable
    {
        // Methods
        protected BehaviourTreeNode()
        {
        }

        public virtual object Clone()
        {
            // MemberwiseClone copies field values only, so any objects referenced by fields are
            // shared between a node and its clone.
            return this.MemberwiseClone();
        }

        public virtual State Execute(BehaviourTree behaviourTree, params object[] parameters)
        {
            return State.Running;
        }

        public virtual bool Initialize(BehaviourTree behaviourTree)
        {
            return true;
        }

        public virtual void Release()
        {
        }

        public virtual void Reset()
        {
        }

        // Properties
        protected bool HasBeenInitialized { get; set; }
    }
}
