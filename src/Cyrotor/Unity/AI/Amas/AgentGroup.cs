/*
 * Builds and drives a tree of agent groups: each group creates its agents by reflection from its
 * definition, links them by influences found through group paths, and resets, runs and releases
 * them together with its children. Initialize must come first and creates the agents. Load then
 * clears and rebuilds each agent's incoming influences by traversing each influence path from this
 * group, using one static navigator whose static callback reads two static fields set just before
 * every traversal. Reset works only after Initialize has finished, and RunOnce steps every enabled
 * agent before recursing into children. Children are keyed by context objects, which RemoveChild
 * and RefreshChildren use to drop or create subgroups.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Path;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.AI.Amas
{
	public class AgentGroup : IPathCompliant<AgentGroup>
	{
		/// <summary>
		/// Destination agent of the influence being resolved. Load sets it before each traversal
		/// and PathNavigator_Found reads it, because the static callback receives only the found
		/// group and a path index.
		/// </summary>
		private static Agent currentDestinationAgent;
		/// <summary>
		/// Influence definition being resolved, set and read on the same terms as the destination
		/// agent above.
		/// </summary>
		private static InfluenceDefinition currentInfluenceDefinition;

        private readonly AgentGroupDefinition agentGroupDefinition;
        /// <summary>
        /// Agents created by Initialize, in definition order. The name lookups return the first
        /// match, so a later agent with the same name is never found by name.
        /// </summary>
        private readonly List<Agent> agents = new List<Agent>();
		/// <summary>
		/// Set only after Initialize has walked every child; Reset refuses to run until then.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// One navigator shared by all groups, built once by the static constructor with
		/// PathNavigator_Found as its callback.
		/// </summary>
		private static PathNavigator<AgentGroup> pathNavigator;

		#region Constructors

		/// <summary>
		/// Throws on a null definition and seeds the tags with the definition name, which Path
		/// prints for this level.
		/// </summary>
		protected AgentGroup(AgentGroupDefinition agentGroupDefinition, AgentGroup parent, object context)
		{
			if (agentGroupDefinition == null)
			{
				throw new ArgumentNullException("agentGroupDefinition");
			}
			initialized = false;
			this.agentGroupDefinition = agentGroupDefinition;
			Children = new List<AgentGroup>();
			Parent = parent;
			ContextObject = context;
            Tags = new Tags();
			Tags.AddTag(agentGroupDefinition.Name);
		}

		static AgentGroup()
		{
            pathNavigator = new PathNavigator<AgentGroup>(PathNavigator_Found, PathNavigatorSemantic.WriteModifier);
		}

		#endregion Constructors

		public List<AgentGroup> Children { get; private set; }

		public object ContextObject { get; private set; }

		public bool IsRoot
		{
			get { return Parent == null; }
		}

		public ModifierForwardType ModifierForward
		{
			get { return ModifierForwardType.Both; }
		}

		public StaticString Name
		{
			get
			{
				if (agentGroupDefinition == null)
				{
					return StaticString.Empty;
				}
				return agentGroupDefinition.Name;
			}
		}

		public AgentGroup Parent { get; private set; }

		public string Path
		{
			get
			{
				// Joins each ancestor's tag text with '/', root first: if the root's tags print as
				// A and the child's as B, the child's path is A/B.
				string localPath = Tags != null ? Tags.ToString() : string.Empty;
				if (Parent == null)
				{
					return localPath;
				}
				return string.Format("{0}/{1}", Parent.Path, localPath);
			}
		}

		public Tags Tags { get; private set; }

		public void AddChild(AgentGroupDefinition childDefinition, object context)
		{
			Diagnostics.Assert(Children != null);
			// The new child gets no agents until Initialize reaches it through this group or is
			// called on it directly.
			Children.Add(new AgentGroup(childDefinition, this, context));
		}

		/// <summary>
		/// Returns an <see cref="IEnumerator"/>.
		/// One frame is compliant for an uniform agent group initialization.
		/// </summary>
		/// <returns>
		/// <see cref="IEnumerator"/>
		/// </returns>
		public IEnumerator Initialize()
		{
			// On a second call agent creation is skipped but children are still visited, so
			// children added since the first call get their agents.
			if (initialized == false)
			{
				Diagnostics.Assert(agentGroupDefinition != null);
				if (agentGroupDefinition.Agents != null)
				{
					for (int index = 0; index < agentGroupDefinition.Agents.Length; index++)
					{
						AgentDefinition agentDefinition = agentGroupDefinition.Agents[index];
						Diagnostics.Assert(agentDefinition != null, "Can't found agent definition in database (agent group {0} agent number {1}).", agentGroupDefinition.Name, index);
						// A definition without a type name is logged and skipped; the group still
						// initializes with fewer agents.
						if (string.IsNullOrEmpty(agentDefinition.AssemblyQualifiedName))
						{
							Diagnostics.LogError("Assembly qualified name is null for agent {0}.", agentDefinition.Name);
						}
						else
						{
							Agent newAgent = null;
							try
							{
								// Type.GetType returns null for a name it cannot resolve, and the
								// cast yields null for a type not derived from Agent; both cases
								// log and skip the entry.
								Type assemblyQualifiedType = Type.GetType(agentDefinition.AssemblyQualifiedName);
								if (assemblyQualifiedType == null)
								{
									Diagnostics.LogError("Can't instantiate type {0}.", agentDefinition.AssemblyQualifiedName);
									continue;
								}
								// Passing true allows a non-public parameterless constructor to be
								// used.
								newAgent = Activator.CreateInstance(assemblyQualifiedType, true) as Agent;
								if (newAgent == null)
								{
									Diagnostics.LogError("Can't instantiate type {0}.", agentDefinition.AssemblyQualifiedName);
									continue;
								}
								newAgent.Initialize(agentDefinition, this);
							}
							catch (Exception exception)
							{
								Diagnostics.LogError("Instantiate type {0} (for agent {3}) throw exception {1}.\n{2}", new object[] { agentDefinition.AssemblyQualifiedName, exception.Message, exception.StackTrace, agentDefinition.Name });
								// Unlike the cases above, an exception thrown by construction or
								// by Agent.Initialize is logged and rethrown, ending this
								// enumerator.
								throw;
							}
							Diagnostics.Assert(agents != null);
							agents.Add(newAgent);
						}
					}
				}
			}
			for (int index = 0; index < Children.Count; index++)
			{
				AgentGroup child = Children[index];
				// The child's enumerator is yielded, not stepped here, so children are initialized
				// only if the code driving this enumerator also runs the yielded one, as Unity
				// coroutines do.
				yield return child.Initialize();
			}
			// Reached only after the driver has resumed past every child.
			initialized = true;
		}

		/// <summary>
		/// Returns an <see cref="IEnumerator"/>.
		/// One frame is compliant for an uniform agent group loading.
		/// </summary>
		/// <returns>
		/// <see cref="IEnumerator"/>
		/// </returns>
		public IEnumerator Load()
		{
			// Works only on agents already created by Initialize. Each agent's incoming influences
			// are rebuilt from scratch, so loading again does not stack old influences with new
			// ones.
			for (int agentIndex = 0; agentIndex < agents.Count; agentIndex++)
			{
				Agent agent = agents[agentIndex];
				agent.Load();
				InfluenceDefinition[] influenceDefinitions = agent.AgentDefinition.InfluencesReceived.InfluenceDefinitions;
				if (influenceDefinitions != null)
				{
					if (agent.InfluenceList.Count > 0)
					{
						// Removes back to front so that each removal does not shift the items
						// still to visit.
						for (int index = agent.InfluenceList.Count - 1; index >= 0; --index)
						{
							IInfluence influence = agent.InfluenceList[index];
							agent.RemoveInfluence(influence);
						}
					}
					// Static state consumed by PathNavigator_Found during the Traverse call below,
					// so it must be set before each traversal.
					currentDestinationAgent = agent;
					for (int influenceIndex = 0; influenceIndex < influenceDefinitions.Length; influenceIndex++)
					{
						InfluenceDefinition influenceDefinition = influenceDefinitions[influenceIndex];
						Diagnostics.Assert(influenceDefinition != null);
						// A null path is treated as the empty string.
						string agentGroupPath = influenceDefinition.Path ?? string.Empty;
						currentInfluenceDefinition = influenceDefinition;
						Path<AgentGroup> path = new Path<AgentGroup>(agentGroupPath);
						Diagnostics.Assert(pathNavigator != null);
						// Every group the path reaches invokes PathNavigator_Found, which adds an
						// influence from the matching origin agent to the current agent.
						pathNavigator.Traverse(this, path, 0);
					}
				}
			}
			for (int index = 0; index < Children.Count; index++)
			{
				AgentGroup child = Children[index];
				// Children load after this group's own agents, and the same rule about yielded
				// enumerators applies.
				yield return child.Load();
			}
		}

		/// <summary>
		/// Gets the agent given its name
		/// </summary>
		/// <param name="agentName">The agent name</param>
		/// <returns>If an agent has this name, it return the agent otherwise it return null</returns>
		public Agent GetAgent(StaticString agentName)
		{
			Diagnostics.Assert(agents != null);
			for (int index = 0; index < agents.Count; index++)
			{
				if (agents[index].Name == agentName)
				{
					return agents[index];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the current maximum intensity of the agent's criticity
		/// </summary>
		/// <param name="agentName">the agent name</param>
		/// <returns>The maximum intensity of the agent</returns>
		public float GetAgentCriticityMaxIntensity(StaticString agentName)
		{
			Diagnostics.Assert(agents != null);

			Agent agent = null;
			for (int index = 0; index < agents.Count; ++index)
			{
				if (agents[index].Name == agentName)
				{
					agent = agents[index];
					break;
				}
			}
			// Returns 0 both when no agent has the name and when the agent has no maximum
			// criticity, so callers cannot tell these apart from a real zero.
			if (agent != null && agent.CriticityMax != null)
			{
                return agent.CriticityMax.Intensity;
			}
            return 0f;
		}

		/// <summary>
		/// Force the curve for a given agent.
		/// </summary>
		/// <param name="agentName">The name of the agent.</param>
		/// <param name="curve">The curve.</param>
		public void SetAgentCurve(StaticString agentName, AnimationCurve curve)
		{
			Agent agent = GetAgent(agentName);
			if (agent != null)
			{
				agent.ConstraintCurve = curve;
				return;
			}
			// A missing agent is only logged; nothing is thrown.
			Diagnostics.LogError("Agent '{0}' not found", agentName);
		}

		public void RemoveChild(object context)
		{
			Diagnostics.Assert(Children != null);
			for (int index = Children.Count - 1; index >= 0; index--)
			{
				// Matches by reference and releases every child with that context, not only the
				// first. The loop runs backwards so RemoveAt keeps the remaining indexes valid.
				if (Children[index].ContextObject == context)
				{
					Children[index].Release();
					Children.RemoveAt(index);
				}
			}
		}

		public virtual void Release()
		{
			// Releases this group's agents, then each child recursively, before emptying both
			// lists.
			Diagnostics.Assert(agents != null);
			for (int index = 0; index < agents.Count; index++)
			{
				Agent agent = agents[index];
				Diagnostics.Assert(agent != null);
				agent.Release();
			}
			Diagnostics.Assert(Children != null);
			for (int index = 0; index < Children.Count; index++)
			{
				AgentGroup child = Children[index];
				Diagnostics.Assert(child != null);
				child.Release();
			}
			agents.Clear();
			Children.Clear();
			// These statics are shared by all groups, so releasing any group clears them; Load
			// sets them again before each traversal.
			currentDestinationAgent = null;
			currentInfluenceDefinition = null;
		}

		public void RefreshChildren(AgentGroupDefinition childDefinition, List<object> contextList)
		{
			Diagnostics.Assert(Children != null);

			// remove children
			for (int childrenIndex = Children.Count - 1; childrenIndex >= 0; childrenIndex--)
			{
				// List.Contains compares with Equals, while the add step below matches with ==,
				// which for object compares references. For example, children for {a, b} and a
				// list {b, c} release a, keep b and add c.
				if (!contextList.Contains(Children[childrenIndex].ContextObject))
				{
					Children[childrenIndex].Release();
					Children.RemoveAt(childrenIndex);
				}
			}
			// add new children
			for (int contextIndex = 0; contextIndex < contextList.Count; ++contextIndex)
			{
				// A context repeated in the list finds the child added for its first occurrence,
				// so each distinct context gets one child. New children have no agents until they
				// are initialized.
				if (Children.Find(match => match.ContextObject == contextList[contextIndex]) == null)
				{
					Children.Add(new AgentGroup(childDefinition, this, contextList[contextIndex]));
				}
			}
		}

		/// <summary>
		/// Reset the Agent Group and all its children.
		/// </summary>
		public virtual void Reset()
		{
			// Needs a finished Initialize. Agents are reset first, then children depth first.
			if (initialized == false)
			{
				Diagnostics.LogWarning("Can't reset the agent group {0} because it is not initialized.", Name);
				return;
			}
			Diagnostics.Assert(agents != null);
			for (int index = 0; index < agents.Count; index++)
			{
				Agent agent = agents[index];
				Diagnostics.Assert(agent != null);
				agent.Reset();
			}
			Diagnostics.Assert(Children != null);
			for (int index = 0; index < Children.Count; index++)
			{
				AgentGroup child = Children[index];
				Diagnostics.Assert(child != null);
				child.Reset();
			}
		}

		/// <summary>
		/// One pass: enabled agents run in list order, then each child's pass, so a parent's agents
		/// run before its descendants' agents in the same pass.
		/// </summary>
		protected void RunOnce()
		{
			Diagnostics.Assert(agents != null);
			for (int index = 0; index < agents.Count; index++)
			{
				Agent agent = agents[index];
				Diagnostics.Assert(agent != null);
				// Agents with Enable set to false, as SimulationAgent.Reset does when a
				// prerequisite fails, are skipped for this pass.
				if (agent.Enable == false)
				{
					continue;
				}
				agent.Run();
			}
			Diagnostics.Assert(Children != null);
			for (int index = 0; index < Children.Count; index++)
			{
				AgentGroup child = Children[index];
				Diagnostics.Assert(child != null);
				child.RunOnce();
			}
		}

		/// <summary>
		/// Called by the navigator for each group the current influence path reaches. Every branch
		/// returns Continue, so traversal goes on after each group.
		/// </summary>
		private static PathNavigator<AgentGroup>.Result PathNavigator_Found(AgentGroup agentGroupFound, int pathIndex)
		{
			Diagnostics.Assert(currentInfluenceDefinition != null);
			Diagnostics.Assert(currentDestinationAgent != null);

			Diagnostics.Assert(agentGroupFound != null && agentGroupFound.agents != null);
			// With DifferentAgentGroup set, the destination agent's own group never supplies an
			// origin.
			if (currentInfluenceDefinition.DifferentAgentGroup && agentGroupFound == currentDestinationAgent.ParentGroup)
			{
				return PathNavigator<AgentGroup>.Result.Continue;
			}

			// The origin is the first agent in the found group whose definition name equals the
			// reference.
			Agent agent = agentGroupFound.agents.Find(delegate(Agent match) { return match.AgentDefinition.Name == currentInfluenceDefinition.OriginAgentReference; });
			if (agent == null)
			{
				// A missing origin is logged and traversal continues.
				Diagnostics.LogError("Agent {0} not found in agent group {1}.", currentInfluenceDefinition.OriginAgentReference, agentGroupFound.agentGroupDefinition.Name);
				return PathNavigator<AgentGroup>.Result.Continue;
			}
			if (currentDestinationAgent.InfluenceExist(agent))
			{
				return PathNavigator<AgentGroup>.Result.Continue; // we already have this influence.
			}
			// The found agent is the origin, and the agent being loaded is the destination.
			currentDestinationAgent.AddInfluence(agent, currentDestinationAgent, currentInfluenceDefinition);

			return PathNavigator<AgentGroup>.Result.Continue;
		}
	}
}
