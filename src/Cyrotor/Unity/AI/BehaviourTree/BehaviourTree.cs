/*
 * Holds a tree of BehaviourTreeNode objects and forwards execution, initialization, reset and
 * release to the root node, passing itself so nodes can reach the tree and its logging helpers. A
 * missing root causes no exception. Execute logs a warning and returns Failure, Initialize returns
 * true and Reset only logs.
 */
namespace Cyrotor.Unity.AI.BehaviourTree
{
    using System;

    public class BehaviourTree
    {
        // Methods
        public BehaviourTree()
        {
        }

        public BehaviourTree(BehaviourTreeNode root, bool cloneRoot = true)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }
            if (cloneRoot)
            {
                // Cloning uses the root's Clone, which in BehaviourTreeNode defaults to a shallow
                // MemberwiseClone. Objects referenced by the root's fields therefore stay shared
                // with the source unless a node overrides Clone.
                this.Root = (BehaviourTreeNode)root.Clone();
            }
            else
            {
                this.Root = root;
            }
        }

        ~BehaviourTree()
        {
        }

        public virtual State Execute(params object[] parameters)
        {
            if (this.Root == null)
            {
                Diagnostics.LogWarning("The behavior tree failed to execute because it has no root node.");
                return State.Failure;
            }
            return this.Root.Execute(this, parameters);
        }

        public virtual bool Initialize()
        {
            if (this.Root != null)
            {
                return this.Root.Initialize(this);
            }
            return true;
        }

        public void LogError(string format, params object[] parameters)
        {
            Diagnostics.LogError(format, parameters);
        }

        public void LogWarning(string format, params object[] parameters)
        {
            Diagnostics.LogWarning(format, parameters);
        }

        public void Log(string format, params object[] parameters)
        {
            Diagnostics.Log(format, parameters);
        }

        public virtual void Release()
        {
            if (this.Root != null)
            {
                this.Root.Release();
                // Clearing the root after release makes later Execute calls fail with a warning
                // instead of reaching a released node.
                this.Root = null;
            }
        }

        public virtual void Reset()
        {
            if (this.Root == null)
            {
                Diagnostics.LogWarning("The behavior tree failed to execute because it has no root node.");
            }
            else
            {
                this.Root.Reset();
            }
        }

        // Properties
        public BehaviourTreeNode Root { get; protected set; }
    }
}
