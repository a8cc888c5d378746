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
    public class BehaviourTreeNode_Loop : BehaviourTreeNode_Sequence
    {
        public BehaviourTreeNode_Loop()
        {
            this.LoopNumber = 0;
        }

        [XmlAttribute("LoopCount")]
        public int LoopCount { get; set; }

        [XmlAttribute("LoopNumber")]
        public int LoopNumber { get; protected set; }

        public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
        {
            State state = this.EvaluateLoop(base.Execute(behaviourTree, parameters), behaviourTree, parameters);
            if (this.ShouldResetOnExecutionResult(state))
            {
                this.Reset();
                return this.Execute(behaviourTree, parameters);
            }

            return state;
        }

        public override void Reset()
        {
            base.Reset();
            this.LoopNumber = 0;
        }

        protected State EvaluateLoop(State state, BehaviourTree behaviourTree, params object[] parameters)
        {
            if (state == State.Success)
            {
                this.LoopNumber++;
                if (this.LoopNumber >= this.LoopCount)
                {
                    return State.Success;
                }

                this.Index = 0;
                foreach (var child in this.Children)
                {
                    child.Reset();
                }
                return this.Execute(behaviourTree, null);
            }

            return state;
        }
    }
} // !namespace Cyrotor.Unity.AI.BehaviourTree
