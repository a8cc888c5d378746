/*
 * Tests the Amas built from the shipped "Empire" and "City" group definitions. Each test
 * constructs the Amas, adds or refreshes child groups, runs Initialize and Load to completion,
 * then calls Reset before Run; the last test shows that Run does nothing useful without that
 * Reset.
 */
using System.Collections.Generic;
using System.Linq;

using Cyrotor.Unity.AI.Amas;
using Cyrotor.Unity.Framework;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AI
{
	public class AmasTests
	{
		public AmasTests()
		{
			// xUnit creates a new instance for each test, so every test boots the host again and
			// gets freshly loaded definitions.
			AIData.Boot();
		}

		[Fact]
		public void AnAmasMovesItsAgentsTowardTheirConstraints()
		{
			Amas amas = new Amas((AmasDefinition)AIData.Definition<AgentGroupDefinition>("Empire"), "Empire");
			amas.AddChild(AIData.Definition<AgentGroupDefinition>("City"), "North");
			amas.AddChild(AIData.Definition<AgentGroupDefinition>("City"), "South");
			// Initialize and Load return coroutines, which AIData.Run drives to their end.
			AIData.Run(amas.Initialize());
			AIData.Run(amas.Load());
			amas.Reset();
			Agent food = amas.GetAgent("Food");
			Agent harvest = amas.Children[0].GetAgent("Harvest");
			// After Reset, Food starts at 0; the influence and criticity counts come from the
			// shipped definitions.
			Assert.Equal(0f, food.Value);
			Assert.Equal(1, amas.GetAgent("Workers").InfluenceList.Count);
			Assert.Equal(3, food.CriticityList.Count);

			// Running brings Empire's Food and each city's Harvest to 1, Workers above 0 and
			// Leisure below 0, and leaves Food's highest criticity intensity at 0.
			amas.Run();

			Assert.Equal(1f, food.Value, 2);
			Assert.Equal(1f, harvest.Value, 2);
			Assert.True(amas.GetAgent("Workers").Value > 0f);
			Assert.True(amas.GetAgent("Leisure").Value < 0f);
			Assert.Equal(0f, amas.GetAgentCriticityMaxIntensity("Food"), 2);
			Assert.Equal(food.Value, food.ValueFinal);
		}

		[Fact]
		public void ChildGroupsFollowTheirContextsAndPathsFindTheirAgents()
		{
			Amas amas = new Amas((AmasDefinition)AIData.Definition<AgentGroupDefinition>("Empire"), "Empire");
			AgentGroupDefinition city = AIData.Definition<AgentGroupDefinition>("City");
			// One child group is made per context object, in list order.
			amas.RefreshChildren(city, new List<object> { "North", "South" });
			AIData.Run(amas.Initialize());
			AIData.Run(amas.Load());

			Agent[] harvests = new AgentGroupPath("Empire/City").GetValidatedAgents(amas, "Harvest");
			Assert.Equal(new object[] { "North", "South" }, harvests.Select(agent => agent.ContextObject));
			// "..." from a city reaches the Empire's Food, while "Empire/City" from the root finds
			// no Food because Food lives in Empire.
			Assert.Same(amas.GetAgent("Food"), new AgentGroupPath("...").GetFirstValidatedAgent(amas.Children[1], "Food"));
			Assert.Null(new AgentGroupPath("Empire/City").GetFirstValidatedAgent(amas, "Food"));
			Assert.NotEqual(harvests[0], harvests[1]);

			// Refreshing with South and East keeps South, adds East and drops North; RemoveChild
			// is keyed by the context object.
			amas.RefreshChildren(city, new List<object> { "South", "East" });
			Assert.Equal(new object[] { "South", "East" }, amas.Children.Select(child => child.ContextObject));
			amas.RemoveChild("South");
			Assert.Equal("East", Assert.Single(amas.Children).ContextObject);
			// After the children change, Initialize and Load run again before Reset and Run.
			AIData.Run(amas.Initialize());
			AIData.Run(amas.Load());
			amas.Reset();
			amas.Run();
			Assert.Equal(1f, amas.Children[0].GetAgent("Harvest").Value, 2);
		}

		[Fact]
		public void AnAmasRunsOnlyOnceReset()
		{
			Amas amas = new Amas((AmasDefinition)AIData.Definition<AgentGroupDefinition>("Empire"), null);
			AIData.Run(amas.Initialize());
			AIData.Run(amas.Load());
			Agent food = amas.GetAgent("Food");
			// Without Reset, Run leaves ValueFinal as NaN.
			amas.Run(5);
			Assert.True(float.IsNaN(food.ValueFinal));

			amas.Reset();
			amas.Run(5);
			float value = food.ValueFinal;
			Assert.True(value > 0f);
			// After the first run has settled, running again leaves Food at the earlier
			// ValueFinal.
			amas.Run(5);
			Assert.Equal(value, food.Value);
		}
	}
}
