using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.AI.BehaviourTree
{
    /// <summary>
    /// A node that runs child nodes. After an execution that ends in a result it is set to reset on,
    /// the controller resets and runs again. A clone has clones of the children, so that each tree
    /// built from one root keeps its own state.
    /// </summary>
    public abstract class BehaviourTreeNodeController : BehaviourTreeNode
    {
        [XmlIgnore]
        public BehaviourTreeNode[] Children { get; set; }

        [XmlAttribute("CompletionPolicy")]
        public CompletionPolicy CompletionPolicy { get; set; }

        [XmlAttribute("ResetOnSuccess")]
        public bool ResetOnSuccess { get; set; }

        [XmlAttribute("ResetOnFailure")]
        public bool ResetOnFailure { get; set; }

        public override object Clone()
        {
            BehaviourTreeNodeController clone = (BehaviourTreeNodeController)base.Clone();
            if (this.Children != null)
            {
                clone.Children = Array.ConvertAll(this.Children, child => (BehaviourTreeNode)child.Clone());
            }

            return clone;
        }

        public override bool Initialize(BehaviourTree behaviourTree)
        {
            if (this.Children != null)
            {
                for (int index = 0; index < this.Children.Length; index++)
                {
                    if (!this.Children[index].Initialize(behaviourTree))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public override void Release()
        {
            if (this.Children != null)
            {
                for (int index = 0; index < this.Children.Length; index++)
                {
                    this.Children[index].Release();
                }
            }
        }

        protected bool ShouldResetOnExecutionResult(State state)
        {
            return (state == State.Success && this.ResetOnSuccess) || (state == State.Failure && this.ResetOnFailure);
        }
    }
}
