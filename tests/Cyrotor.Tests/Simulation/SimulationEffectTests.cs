/*
 * Tests effects and prerequisites read from XML, and the text that effect descriptions build. One
 * effect adds a descriptor while its path and interpreter prerequisites hold and takes it away
 * once they fail. Prerequisites are checked directly, inverted, and through an interpreter
 * context. Read parses each element with XmlSerializer, so the element and attribute names in
 * these strings must match the types' serialization names. Descriptors come from the shipped
 * databases through SimulationData, which boots the host the first time one is asked for.
 */
namespace Cyrotor.Tests.Simulation
{
    using System.IO;
    using System.Xml.Serialization;
    using Cyrotor.Unity.Gui.SimulationEffect;
    using Cyrotor.Unity.Simulation;
    using Cyrotor.Unity.Simulation.Advanced;
    using Xunit;

    public class SimulationEffectTests
    {
        /// <summary>
        /// Parses one root element into a T. A string that doesn't match T's serialized shape makes
        /// XmlSerializer throw instead of returning.
        /// </summary>
        internal static T Read<T>(string xml)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }

        [Fact]
        public void EffectAppliesItsDescriptorsOnlyWhileItsPrerequisitesPass()
        {
            var effect = Read<SimulationEffect>(
                "<SimulationEffect><PathPrerequisite>ClassCity</PathPrerequisite>" +
                "<InterpreterPrerequisite>$Property(Population) ge 4</InterpreterPrerequisite>" +
                "<SimulationDescriptorReference Name=\"CityImprovementWalls\" /></SimulationEffect>");
            // The base population of a city is 3, so "3 ge 4" fails and the first Execute leaves
            // no CityImprovement descriptor.
            var city = SimulationData.Object("City", "ClassCity", "CityImprovementTower");
            city.Refresh();

            effect.Execute(city);
            Assert.Null(city.GetDescriptorFromType("CityImprovement"));

            city.AddDescriptor(SimulationData.Descriptor("CityImprovementTower"));
            // Population 4 meets "ge 4", so this Execute applies the walls. The second Refresh is
            // needed before Defense shows them.
            city.SetPropertyBaseValue("Population", 4f);
            city.Refresh();
            effect.Execute(city);
            city.Refresh();
            Assert.Equal("CityImprovementWalls", (string)city.GetDescriptorNameFromType("CityImprovement"));
            // Defense is the walled value (2 + 3) * 2 = 10, not the 15 that walls and tower give
            // together elsewhere, since the CityImprovement type now holds only the walls.
            Assert.Equal(10f, city.GetPropertyValue("Defense"));

            // Population 1 fails the prerequisite again, so the walls go and Defense falls back to
            // its base of 2.
            city.SetPropertyBaseValue("Population", 1f);
            city.Refresh();
            effect.Execute(city);
            city.Refresh();
            Assert.Null(city.GetDescriptorFromType("CityImprovement"));
            Assert.Equal(2f, city.GetPropertyValue("Defense"));
        }

        [Fact]
        public void PrerequisitesCheckTheirObjectAndApplyInverted()
        {
            var city = SimulationData.Object("City", "ClassCity");
            city.Refresh();

            Assert.True(new PathPrerequisite("ClassCity", false).Check(city));
            // A comma-separated path needs every part; a plain city has no walls, so it fails.
            // With the second argument true, the same check is inverted and passes.
            Assert.False(new PathPrerequisite("ClassCity,CityImprovementWalls", false).Check(city));
            Assert.True(new PathPrerequisite("ClassCity,CityImprovementWalls", true, "NoWalls").Check(city));

            // Inverted is read from the attribute: "2 gt 3" is false, so the check passes, while
            // "5 gt 3" is true, so it fails.
            var prerequisite = Read<InterpreterPrerequisite>("<InterpreterPrerequisite Inverted=\"true\" Flags=\"TooBig\">$(Input) gt $Property(Population)</InterpreterPrerequisite>");
            // The context reads $Property from the city and $(Input) from values registered on it;
            // registering again replaces the value.
            var context = new InterpreterContext(city);
            context.Register("Input", 2f);
            Assert.True(prerequisite.Check(context));
            context.Register("Input", 5f);
            Assert.False(prerequisite.Check(context));
            Assert.Equal("TooBig", (string)prerequisite.Flags[0]);
            Assert.True(Read<InterpreterPrerequisite>("<InterpreterPrerequisite>$Property(Population) eq 3</InterpreterPrerequisite>").Check(city));
        }

        [Fact]
        public void EffectDescriptionGivesTheEffectsText()
        {
            // With no Format, the text is operator, value and symbol in that order.
            var food = new EffectDescription { Operator = "+", Value = "5", ValueFloat = 5f, Symbol = "Food" };
            Assert.Equal("+5 Food", food.ToString());
            // Format replaces $(Input) with Value and $(On) with On.
            Assert.Equal("Harvest of 5 in Paris", new EffectDescription { Format = "Harvest of $(Input) in $(On)", Value = "5", On = "Paris" }.ToString());
            // Text given to the constructor wins over a Format set afterwards.
            Assert.Equal("No effect", new EffectDescription("No effect") { Format = "ignored" }.ToString());
            Assert.True(food.CanBeOptimizedWith(new EffectDescription { Operator = "+", Value = "2", ValueFloat = 2f, Symbol = "Food" }));
        }

        [Fact]
        public void AnEffectsClausesReadInTheLanguageOfTheGui()
        {
            // The GUI is booted first; the expected text puts the clauses in the order per, on,
            // from, by, if, and ends with the turn count and T in parentheses.
            Gui.GuiBoot.Boot();
            var effect = new EffectDescription { Operator = "+", Value = "5", Symbol = "Food", Per = "Citizen", On = "City", From = "Walls", By = "Empire", Condition = "Peace", TurnDuration = "3" };
            Assert.Equal("+5 Food per Citizen on City from Walls by Empire if Peace (3T)", effect.ToString());
        }
    }
}
