using System.Linq;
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
    public class BehaviourTreeNode_Parallel : BehaviourTreeNodeController
    {
        public BehaviourTreeNode_Parallel()
        {
        }

        [XmlElement("RunningNodes")]
        public bool[] RunningNodes { get; set; }

        public override void Reset()
        {
            for (int nodeIndex = 0; nodeIndex < this.Children.Length; nodeIndex++)
            {
                this.Children[nodeIndex].Reset();
                this.RunningNodes[nodeIndex] = true;
            }
        }

        public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
        {
            State state = State.Running;
            int runningCount = this.RunningNodes.Count((bool match) => match == true);
            if (runningCount == 0)
            {
                state = State.Success;
            }
            else
            {
                for (int i = 0; i < this.RunningNodes.Length && state == State.Running; i++)
                {
                    if (this.RunningNodes[i])
                    {
                        BehaviourTreeNode node = this.Children[i];
                        State childState = node.Execute(behaviourTree, parameters);
                        if (childState == State.Success)
                        {
                            this.RunningNodes[i] = false;
                        }

                        state = this.Evaluate(childState);
                    }
                }
            }

            if (state == State.Running)
            {
                runningCount = this.RunningNodes.Count((bool match) => match == true);
                if (runningCount == 0)
                {
                    state = State.Success;
                }
            }

            if (this.ShouldResetOnExecutionResult(state))
            {
                this.Reset();
                return this.Execute(behaviourTree, parameters);
            }

            return state;
        }

        public override bool Initialize(BehaviourTree behaviourTree)
        {
            if (this.RunningNodes == null || this.RunningNodes.Length == 0)
            {
                if (this.Children != null)
                {
                    this.RunningNodes = new bool[this.Children.Length];
                    for (int i = 0; i < this.RunningNodes.Length; i++)
                    {
                        this.RunningNodes[i] = true;
                    }
                }
            }

            return base.Initialize(behaviourTree);
        }

        protected State Evaluate(State result)
        {
            if (this.CompletionPolicy == CompletionPolicy.One && result == State.Success)
            {
                return State.Success;
            }

            if (this.CompletionPolicy == CompletionPolicy.All && result == State.Failure)
            {
                return State.Failure;
            }

            return State.Running;
        }
    }
} // !namespace Cyrotor.Unity.AI.BehaviourTree
