using System.Xml.Serialization;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using Cyrotor.Xml;
using Cyrotor;
using Cyrotor.Unity.AI;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.AI.BehaviourTree
{
    public class BehaviourTreeNode_Sequence : BehaviourTreeNodeController
    {
        public BehaviourTreeNode_Sequence()
        {
            this.Index = 0;
        }

        public BehaviourTreeNode Current
        {
            get
            {
                if (this.Children == null)
                {
                    return null;
                }

                if (this.Index < 0 || this.Index >= this.Children.Length)
                {
                    return null;
                }

                return this.Children[this.Index];
            }
        }

        [XmlAttribute("Index")]
        public int Index { get; protected set; }

        public override void Reset()
        {
            this.Index = 0;
            for (int i = 0; i < this.Children.Length; i++)
            {
                this.Children[i].Reset();
            }
        }

        public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
        {
            State state = State.Success;
            if (this.Current != null)
            {
                do
                {
                    state = this.Current.Execute(behaviourTree, parameters);
                    if (state == State.Success)
                    {
                        this.Index++;
                        parameters = null;
                    }
                }
                while (this.Current != null && state == State.Success);
            }

            if (this.ShouldResetOnExecutionResult(state))
            {
                parameters = null;
                this.Reset();
                return this.Execute(behaviourTree, parameters);
            }

            return state;
        }
    }
} // !namespace Cyrotor.Unity.AI.BehaviourTree
