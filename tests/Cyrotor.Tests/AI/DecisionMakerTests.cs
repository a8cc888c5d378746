/*
 * Tests SimulationDecisionMaker choosing among Plans for a city built from the ClassCity
 * descriptor. Helper feeds it each plan's prerequisites and parameters and the shipped converters
 * for a parameter name; with Growth registered as the output, the recorded data shows each Food
 * value becoming twice as much Growth. A plan whose prerequisite fails scores float.MinValue with
 * its failure flags, and the others are sorted by score after optional normalization and transfer
 * delegates. Evaluation data records each element's prerequisites, parameters and conversions, and
 * the GUILayout debugger draws that data.
 */
using System.Collections.Generic;
using System.Linq;

using Cyrotor.Unity.AI;
using Cyrotor.Unity.AI.Decision;
using Cyrotor.Unity.AI.Decision.Diagnostics;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using Cyrotor.Unity.Simulation.Advanced;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AI
{
	public class DecisionMakerTests
	{
		private readonly Plan farm = new Plan("Farm", new Parameter("Food", 3f));

		private readonly Plan barracks = new Plan("Barracks", new Parameter("Growth", 1.5f), new Parameter("Food", 0.5f));

		/// <summary>
		/// Temple's first prerequisite fails and carries flags; its second holds, as the recorded
		/// results show.
		/// </summary>
		private readonly Plan temple = new Plan("Temple", new Parameter("Growth", 9f)) { Prerequisites = { Prerequisite("$Property(Population) gt 10", "TooSmall", "Poor"), Prerequisite("$Property(Population) gt 1") } };

		/// <summary>
		/// A failing prerequisite without flags is reported as "Default".
		/// </summary>
		private readonly Plan market = new Plan("Market", new Parameter("Growth", 2f)) { Prerequisites = { Prerequisite("$Property(Population) gt 10") } };

		private readonly SimulationDecisionMaker<Plan> decisionMaker;

		public DecisionMakerTests()
		{
			AIData.Boot();
			SimulationObject city = new SimulationObject("City");
			city.AddDescriptor(AIData.Definition<SimulationDescriptor>("ClassCity"));
			city.Refresh();
			// Growth is registered as the only output before each test.
			this.decisionMaker = new SimulationDecisionMaker<Plan>(new Helper(), city);
			this.decisionMaker.RegisterOutput("Growth");
		}

		[Fact]
		public void ElementsAreScoredNormalizedTransferredAndSorted()
		{
			// Farm: Food 3 converts to Growth 6, normalized over 0..10 to 0.6 and transferred to
			// 6; barracks: Growth 1.5 plus Food 0.5 converted to 1 makes 2.5, giving 0.25 and then
			// 2.5.
			this.decisionMaker.ParameterContextNormalizationDelegate = (StaticString name, out float minimum, out float maximum) => { minimum = 0f; maximum = 10f; };
			this.decisionMaker.ScoreTransferFunctionDelegate = (plan, score) => score * 10f;
			List<DecisionResult> results = new List<DecisionResult>();
			this.decisionMaker.EvaluateDecisions(new[] { this.barracks, this.temple, this.farm, this.market }, ref results);

			Assert.Equal(new object[] { this.farm, this.barracks }, results.Take(2).Select(result => result.Element));
			Assert.Equal(6f, results[0].Score, 4);
			Assert.Equal(2.5f, results[1].Score, 4);
			Assert.Null(results[0].FailureFlags);
			DecisionResult failed = results.Single(result => result.Element == this.temple);
			Assert.Equal(float.MinValue, failed.Score);
			Assert.Equal(new[] { "TooSmall", "Poor" }, failed.FailureFlags.Select(flag => flag.ToString()));
			Assert.Equal(new[] { "Default" }, results.Single(result => result.Element == this.market).FailureFlags.Select(flag => flag.ToString()));

			// Adds a second output and weights Growth by 0 and every other name by 1, with the
			// normalization and transfer above still set; the expected scores are 0 for the farm
			// and 2.5 for the barracks.
			this.decisionMaker.RegisterOutput("Military");
			this.decisionMaker.ParameterContextModifierDelegate = (plan, name) => name == "Growth" ? 0f : 1f;
			Assert.Equal((3f - 3f) * 10f / 10f, this.decisionMaker.EvaluateDecision(this.farm).Score, 4);
			Assert.Equal((3f - 0.5f) * 10f / 10f, this.decisionMaker.EvaluateDecision(this.barracks).Score, 4);
		}

		[Fact]
		public void AnEvaluationIsRecorded()
		{
			// The override replaces the farm's Food 3 with 4, so its converted Growth and final
			// score are 8.
			this.decisionMaker.RegisterAIParametersOverride(this.farm, new IAIParameter<InterpreterContext>[] { new Parameter("Food", 4f) });
			List<DecisionResult> results = new List<DecisionResult>();
			DecisionMakerEvaluationData<Plan, InterpreterContext> data;
			// The recorded elements are in score order (farm 8, barracks 2.5, temple), not in the
			// order given.
			this.decisionMaker.EvaluateDecisions(new[] { this.temple, this.farm, this.barracks }, ref results, out data);

			Assert.Equal(new[] { this.farm, this.barracks, this.temple }, data.ElementEvaluationData.Select(element => element.Element));
			Assert.Equal("Growth", data.OutputAIParameters.Single().AIParameterName.ToString());
			DecisionMakerElementEvaluationData<Plan, InterpreterContext> farmData = data.ElementEvaluationData[0];
			Assert.Equal(8f, farmData.FinalScore);
			AIParameterResult<InterpreterContext> food = farmData.AIParameterResults.Single();
			Assert.Equal(4f, food.RawValue);
			Assert.Equal(8f, food.ConversionResults.Single().RawConvertedValue);
			Assert.Equal("Growth", food.ConversionResults.Single().AIParameterConverter.OutputAIParameterName.ToString());

			DecisionMakerElementEvaluationData<Plan, InterpreterContext> barracksData = data.ElementEvaluationData[1];
			// Parameter results keep the order in which the plan declares them.
			Assert.Equal(new[] { "Growth", "Food" }, barracksData.AIParameterResults.Select(result => result.AIParameter.Name.ToString()));
			Assert.Equal(1.5f, barracksData.AIParameterResults[0].OutputResults.Single().FinalValue);
			// Both of the temple's prerequisites are checked even though the first fails, and a
			// failed element has no parameter results.
			Assert.Equal(new[] { false, true }, data.ElementEvaluationData[2].PrerequisiteResults.Select(result => result.CheckResult));
			Assert.Empty(data.ElementEvaluationData[2].AIParameterResults);

			DecisionMakerEvaluationData<Plan, InterpreterContext> single = null;
			// The single evaluation fills the data passed by ref; no delegates are set in this
			// test, so the score is the raw 2.5.
			this.decisionMaker.EvaluateDecision(this.barracks, ref single);
			Assert.Equal(2.5f, single.ElementEvaluationData.Single().FinalScore);
		}

		[Fact]
		public void TheGUILayoutDebuggerDrawsAnEvaluation()
		{
			List<DecisionResult> results = new List<DecisionResult>();
			DecisionMakerEvaluationData<Plan, InterpreterContext> data;
			this.decisionMaker.EvaluateDecisions(new[] { this.temple, this.farm }, ref results, out data);
			SimulationDecisionMakerGUILayoutDebugger<Plan> debugger = new SimulationDecisionMakerGUILayoutDebugger<Plan>("Plans", false);
			// The temple's header shows its float.MinValue score in "e" format.
			string templeHeader = "Temple: " + float.MinValue.ToString("e");
			// Each pass clears what GUI recorded and sets the header to click: the farm's, then
			// the temple's, then none. In the last pass both sections are still open, so the
			// debugger keeps that state between passes.
			foreach (string click in new[] { "Farm: 6.00", templeHeader, null })
			{
				GUI.Drawn.Clear();
				GUI.Click = click;
				debugger.OnGUI(data);
			}

			Assert.Equal("Plans", GUI.Drawn[0].Text);
			GUIRecord farmHeader = GUI.Drawn.Single(record => record.Text == "Farm: 6.00");
			// The farm's header, whose plan passed its prerequisites, is green; the temple's,
			// which failed, is grey.
			Assert.Equal(new Color(0f, 0.9f, 0f), farmHeader.Color);
			Assert.Equal(new Color(0.9f, 0.9f, 0.9f), GUI.Drawn.Single(record => record.Text == templeHeader).Color);
			Assert.Equal(
				new[] { "        +6.00 from Food", "                 Food->Growth :+6.00 = 1.00*6.00 (Converted=6.00)", "        Prerequisite failed: TooSmall,Poor" },
				GUI.Drawn.Where(record => record.Kind == "Label" && record.Text.StartsWith(" ")).Select(record => record.Text));
		}

		private static InterpreterPrerequisite Prerequisite(string formula, params string[] flags)
		{
			// No flags gives null rather than an empty array, which the decision maker reports as
			// "Default".
			return new InterpreterPrerequisite { XmlSerializableFormula = formula, Flags = flags.Length == 0 ? null : flags.Select(flag => (StaticString)flag).ToArray() };
		}

		/// <summary>The game's side: an element with its AI parameters and prerequisites.</summary>
		public class Plan
		{
			public Plan(string name, params Parameter[] parameters)
			{
				this.Name = name;
				this.Parameters = parameters;
				this.Prerequisites = new List<IAIPrerequisite<InterpreterContext>>();
			}

			public string Name { get; private set; }

			public Parameter[] Parameters { get; private set; }

			public List<IAIPrerequisite<InterpreterContext>> Prerequisites { get; private set; }

			public override string ToString()
			{
				return this.Name;
			}
		}

		public class Parameter : IAIParameter<InterpreterContext>
		{
			private readonly float value;

			public Parameter(string name, float value)
			{
				this.Name = name;
				this.value = value;
			}

			public StaticString Name { get; private set; }

			/// <summary>
			/// Returns the fixed value whatever the context.
			/// </summary>
			public float GetValue(InterpreterContext context)
			{
				return this.value;
			}
		}

		/// <summary>The game's side: hands the elements' parameters and the shipped converters to the decision maker.</summary>
		private class Helper : ISimulationAIEvaluationHelper<Plan>
		{
			public IEnumerable<IAIPrerequisite<InterpreterContext>> GetAIPrerequisites(Plan element)
			{
				return element.Prerequisites;
			}

			public IEnumerable<IAIParameter<InterpreterContext>> GetAIParameters(Plan element)
			{
				return element.Parameters;
			}

			public IEnumerable<IAIParameterConverter<InterpreterContext>> GetAIParameterConverters(StaticString aiParameterName)
			{
				AIParameterConverter converter;
				// Gives the converters stored under the parameter's name, or null when the
				// database has none.
				return Databases.GetDatabase<AIParameterConverter>().TryGetValue(aiParameterName, out converter) ? converter.ToAIParameters : null;
			}
		}
	}
}
