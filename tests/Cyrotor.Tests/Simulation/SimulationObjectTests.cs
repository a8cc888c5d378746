/*
 * Tests simulation object trees: parents compose their children's properties, and modifiers run by
 * priority, then rounding and clamping. Refresh follows descriptors and children as they are added
 * and removed. Debug flags stay with their properties, a proportional property keeps its ratio,
 * and a global tag switches the modifiers that test it. Objects are built from shipped descriptors
 * through SimulationData. Most tests refresh the root after each change and only then read values.
 */
namespace Cyrotor.Tests.Simulation
{
    using Cyrotor.Unity.Simulation;
    using Xunit;

    public class SimulationObjectTests
    {
        [Fact]
        public void TreeComposesChildrenAndAppliesModifiersAlongTheirPaths()
        {
            SimulationObject cityA, cityB;
            // Each city has base population 3; the walled one, cityB, is raised to 5, so the two
            // cities sum to 3 + 5.
            var empire = SimulationData.WalledEmpire(out cityA, out cityB);

            Assert.Equal(8f, empire.GetPropertyValue("Population"));   // sum of the cities
            Assert.Equal(10f, empire.GetPropertyValue("Defense"));     // maximum: (2 + 3) * 2
            Assert.Equal(6f, empire.GetPropertyValue("Production"));   // minimum of 3 * 2 and 5 * 2
            Assert.Equal(14f, empire.GetPropertyValue("Gold"));        // 10 plus 2 from each city
            Assert.Equal(2f, empire.GetPropertyValue("CityCount"));    // counted along its path
            Assert.Equal(10f, cityB.GetPropertyValue("Production"));   // binary: Population * 2
        }

        [Fact]
        public void ModifiersApplyByPriorityThenRoundingAndClamping()
        {
            var city = SimulationData.Object("City", "ClassCity", "CityImprovementWalls", "CityImprovementTower");
            city.Refresh();
            Assert.Equal(15f, city.GetPropertyValue("Defense"));       // ((2 + 3) * 2) plus half of it

            // With base Defense 10, (10 + 3) * 2 = 26, and half of it again gives 39.
            city.SetPropertyBaseValue("Defense", 10f);
            city.Refresh();
            Assert.Equal(20f, city.GetPropertyValue("Defense"));       // 39 clamped to MaxValue
            Assert.Equal(10f, city.GetPropertyBaseValue("Defense"));   // no base modifier applies

            // The granary sits on the empire but changes the child city's Food once the city is
            // added and the empire refreshed.
            var empire = SimulationData.Object("Empire", "ClassEmpire", "EmpireBonusGranary");
            empire.AddChild(city);
            empire.Refresh();
            Assert.Equal(2f, city.GetPropertyValue("Food"));           // 1 + 1.5 floored
        }

        [Fact]
        public void RefreshFollowsDescriptorsAndChildrenComingAndGoing()
        {
            SimulationObject cityA, cityB;
            var empire = SimulationData.Empire(out cityA, out cityB);
            empire.AddDescriptor(SimulationData.Descriptor("EmpireBonusTreasury"));
            empire.Refresh();
            Assert.Equal(20f, empire.GetPropertyValue("Gold"));        // 10 + 2 + 2 + population 6

            // Without cityB, Gold is 10 + 2 plus cityA's population of 3, which gives 15.
            // RemoveChild also clears the child's Parent.
            empire.RemoveChild(cityB);
            empire.Refresh();
            Assert.Equal(15f, empire.GetPropertyValue("Gold"));
            Assert.Equal(1f, empire.GetPropertyValue("CityCount"));
            Assert.Null(cityB.Parent);

            // Removing the bonus by name removes its tag too, so Gold falls to 10 + 2.
            empire.RemoveDescriptorByName("EmpireBonusTreasury");
            empire.Refresh();
            Assert.Equal(12f, empire.GetPropertyValue("Gold"));
            Assert.False(empire.Tags.Contains("EmpireBonusTreasury"));

            // Stripping cityA's Class descriptors removes its properties. It then adds no gold and
            // no longer counts along the CityCount path.
            cityA.RemoveDescriptorsByType("Class");
            empire.Refresh();
            Assert.False(cityA.ContainsProperty("Population"));
            Assert.Equal(10f, empire.GetPropertyValue("Gold"));
            Assert.Equal(0f, empire.GetPropertyValue("CityCount"));

            // Giving back ClassCity puts the city on the path again once the empire refreshes.
            cityA.AddDescriptor(SimulationData.Descriptor("ClassCity"));
            empire.Refresh();
            Assert.Equal(1f, empire.GetPropertyValue("CityCount"));
        }

        [Fact]
        public void DebugFlagsStayWithTheirPropertiesAsPropertiesComeAndGo()
        {
            var city = SimulationData.Object("City", "ClassCity");
            // Debug flags are kept by index in the sorted property list, which is why BinarySearch
            // gives the positions to flag.
            city.DebugInfo = new SimulationObjectDebugInfo(city);
            city.DebugInfo.SetPropertyContent(city.Properties.BinarySearch("Population"), true);
            city.DebugInfo.SetPropertyModifier(city.Properties.BinarySearch("Food"), true);

            // Adding, removing and re-adding ClassEmpire changes the property list around the
            // flagged entries.
            city.AddDescriptor(SimulationData.Descriptor("ClassEmpire"));
            city.RemoveDescriptorByName("ClassEmpire");
            city.AddDescriptor(SimulationData.Descriptor("ClassEmpire"));

            for (int i = 0; i < city.Properties.Count; i++)
            {
                // Whatever indices they end up at, only Population keeps its content flag and only
                // Food keeps its modifier flag.
                Assert.Equal(city.Properties.Data[i].Name == "Population", city.DebugInfo.DisplayPropertyContent(i));
                Assert.Equal(city.Properties.Data[i].Name == "Food", city.DebugInfo.DisplayPropertyModifier(i));
            }
        }

        [Fact]
        public void ProportionalPropertyKeepsItsRatioOfItsBounds()
        {
            var city = SimulationData.Object("City", "ClassCity");
            city.Refresh();
            // Health starts at 10.
            Assert.Equal(10f, city.GetPropertyValue("Health"));

            // Raising MaximumHealth to 40 doubles Health to 20, which keeps its ratio to the
            // bound.
            city.SetPropertyBaseValue("MaximumHealth", 40f);
            city.Refresh();
            Assert.Equal(20f, city.GetPropertyValue("Health"));

            // A base value inside the bounds is taken as it is.
            city.SetPropertyBaseValue("Health", 30f);
            city.Refresh();
            Assert.Equal(30f, city.GetPropertyValue("Health"));

            city.SetPropertyBaseValue("Health", 60f);
            city.Refresh();
            Assert.Equal(40f, city.GetPropertyValue("Health"));        // held at MaximumHealth
        }

        [Fact]
        public void GlobalTagSwitchesTheModifiersThatTestIt()
        {
            SimulationObject cityA, cityB;
            var empire = SimulationData.Empire(out cityA, out cityB);
            Assert.True(cityA.Tags.Contains("ClassCity"));
            // Without the Summer tag a city's Food is 1; with it, 3.
            Assert.Equal(1f, cityA.GetPropertyValue("Food"));

            // Global tags live in the static SimulationGlobal and persist beyond a single object,
            // so the test removes Summer again before it ends.
            SimulationGlobal.AddGlobalTag("Summer");
            empire.Refresh();
            Assert.Equal(3f, cityA.GetPropertyValue("Food"));

            SimulationGlobal.RemoveGlobalTag("Summer");
            empire.Refresh();
            Assert.False(SimulationGlobal.GlobalTagsContains("Summer"));
            Assert.Equal(1f, cityB.GetPropertyValue("Food"));
        }
    }
}
