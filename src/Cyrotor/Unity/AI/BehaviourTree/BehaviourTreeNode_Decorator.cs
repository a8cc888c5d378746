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
    public abstract class BehaviourTreeNode_Decorator : BehaviourTreeNode
    {
        public BehaviourTreeNode_Decorator()
        {
            this.Inversed = false;
        }

        [XmlAttribute("Inversed")]
        public bool Inversed { get; set; }

        public State Inverse(State state)
        {
            if (state == State.Success)
            {
                return State.Failure;
            }

            if (state == State.Failure)
            {
                return State.Success;
            }

            return state;
        }
    }
} // !namespace Cyrotor.Unity.AI.BehaviourTree
