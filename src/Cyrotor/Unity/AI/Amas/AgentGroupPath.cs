using Cyrotor.Path;

namespace Cyrotor.Unity.AI.Amas
{
	public class AgentGroupPath : Path<AgentGroup>
	{
		public AgentGroupPath(string path)
			: base(path)
		{
		}

		/// <summary>
		/// Returns the first validated agent given the agent reference.
		/// </summary>
		/// <param name="start">The agent group to navigate from.</param>
		/// <param name="agentReference">The agent reference.</param>
		/// <returns>The agent or null if not found.</returns>
		public Agent GetFirstValidatedAgent(AgentGroup start, StaticString agentReference)
		{
			AgentGroup[] agentGroupList = base.GetValidatedObjects(start, PathNavigatorSemantic.WriteModifier);
			if (agentGroupList != null)
			{
				for (int index = 0; index < agentGroupList.Length; ++index)
				{
					AgentGroup agentGroup = agentGroupList[index];
					Diagnostics.Assert(agentGroup != null);
					Agent agent = agentGroup.GetAgent(agentReference);
					if (agent == null)
					{
						continue;
					}
					return agent;
				}
			}
			return null;
		}

		/// <summary>
		/// Return all validated agents given the agent reference.
		/// </summary>
		/// <param name="start">The agent group to navigate from.</param>
		/// <param name="agentReference">The agent reference.</param>
		/// <returns>The agents</returns>
		public Agent[] GetValidatedAgents(AgentGroup start, StaticString agentReference)
		{
			System.Collections.Generic.List<Agent> result = new System.Collections.Generic.List<Agent>();

			AgentGroup[] agentGroupList = base.GetValidatedObjects(start, PathNavigatorSemantic.WriteModifier);
			if (agentGroupList != null)
			{
				for (int index = 0; index < agentGroupList.Length; ++index)
				{
					AgentGroup agentGroup = agentGroupList[index];
					Diagnostics.Assert(agentGroup != null);
					Agent agent = agentGroup.GetAgent(agentReference);
					if (agent == null)
					{
						continue;
					}
					result.Add(agent);
				}
			}
			return result.ToArray();
		}
	}
}
