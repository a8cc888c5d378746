
/*
 * Builds a small simulation, an empire object owning two cities with a base population of 5 set on
 * the second city, and wraps it in an Amas tree of agent groups. It then runs the tree once and
 * checks agent values, raw and normalized, and which agents and influences end up enabled.
 * Initialize and Load pass through AIData.Run before Reset and Run are called.
 */
using Cyrotor.Unity.AI.Amas;
using Cyrotor.Unity.AI.Amas.Simulation;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AI
{
	public class SimulationAgentTests
	{
		[Fact]
		public void SimulationAgentsEvaluateTheirExpressionsOverTheirObjects()
		{
			// Boot runs first because Object below, and the Amas constructor and AddChild calls,
			// look definitions up through AIData.
			AIData.Boot();
			SimulationObject empire = Object("Empire", "ClassEmpire");
			SimulationObject cityA = Object("CityA", "ClassCity");
			SimulationObject cityB = Object("CityB", "ClassCity");
			empire.AddChild(cityA);
			empire.AddChild(cityB);
			cityB.SetPropertyBaseValue("Population", 5f);
			// Refresh runs after the children are attached and the base value is set, so the
			// empire's properties include both cities before any agent reads them.
			empire.Refresh();

			Amas amas = new Amas((AmasDefinition)AIData.Definition<AgentGroupDefinition>("Kingdom"), new SimulationObjectWrapper(empire));
			amas.AddChild(AIData.Definition<AgentGroupDefinition>("Settlement"), new SimulationObjectWrapper(cityA));
			amas.AddChild(AIData.Definition<AgentGroupDefinition>("Settlement"), new SimulationObjectWrapper(cityB));
			// This third settlement gets a plain string instead of a wrapped simulation object,
			// and the last assertion expects its Production agent to be disabled.
			amas.AddChild(AIData.Definition<AgentGroupDefinition>("Settlement"), "Ruins");
			AIData.Run(amas.Initialize());
			AIData.Run(amas.Load());
			amas.Reset();
			amas.Run();

			// Children keep the order of the AddChild calls, so index 0 is CityA and index 1 is
			// CityB.
			AgentGroup settlementA = amas.Children[0];
			AgentGroup settlementB = amas.Children[1];
			Assert.Equal(8f / 20f, amas.GetAgent("EmpirePopulation").Value, 4);
			Assert.Equal(3f / 10f, settlementA.GetAgent("Population").Value, 4);
			// Value is the normalized figure: the raw value 3 on this line appears as 3/10 in the
			// Value assertion above.
			Assert.Equal(3f, ((SimulationNormalizedAgent)settlementA.GetAgent("Population")).UnnormalizedValue, 4);
			Assert.Equal(6f / 20f, settlementA.GetAgent("Production").Value, 4);
			Assert.Equal(16f / 40f, amas.GetAgent("EmpireProduction").Value, 4);

			Assert.False(settlementA.GetAgent("Surplus").Enable);
			// Expected surplus for CityB: (5 + 10) / 10 - (0.5 + 0.5) = 1.5 - 1 = 0.5.
			Assert.Equal((5f + 10f) / 10f - (0.5f + 0.5f), settlementB.GetAgent("Surplus").Value, 4);
			Assert.False(settlementA.GetAgent("Production").InfluenceList[0].IsEnable());
			Assert.True(settlementB.GetAgent("Production").InfluenceList[0].IsEnable());
			Assert.False(amas.Children[2].GetAgent("Production").Enable);
		}

		/// <summary>
		/// Creates a named simulation object carrying the one descriptor that AIData defines under
		/// descriptorName.
		/// </summary>
		private static SimulationObject Object(string name, string descriptorName)
		{
			SimulationObject simulationObject = new SimulationObject(name);
			simulationObject.AddDescriptor(AIData.Definition<SimulationDescriptor>(descriptorName));
			return simulationObject;
		}
	}
}
