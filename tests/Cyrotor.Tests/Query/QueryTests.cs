/*
 * Checks the query engine over simulation objects: keyword chains, filters and sorters registered
 * on the engine, and XML queries with first, last, any and limit wrappers. The Engine helper
 * builds an empire with three cities, sets their populations, refreshes it and registers
 * "Empires", "Cities", two prerequisite filters and a property sorter. Each keyword step feeds its
 * results as sources to the next.
 */
namespace Cyrotor.Tests.Query
{
    using System.Collections.Generic;
    using System.Linq;
    using Cyrotor.Query;
    using Cyrotor.Query.Xml;
    using Cyrotor.Tests.Simulation;
    using Cyrotor.Unity.Simulation;
    using Cyrotor.Unity.Simulation.Advanced;
    using Xunit;

    public class QueryTests
    {
        private static Engine Engine(out SimulationObject empire)
        {
            SimulationObject cityA, cityB;
            empire = SimulationData.Empire(out cityA, out cityB);
            var cityC = SimulationData.Object("CityC", "ClassCity", "CityImprovementWalls");
            empire.AddChild(cityC);
            // CityB keeps the population SimulationData gives it; the sort below shows it is below
            // 5.
            cityA.SetPropertyBaseValue("Population", 7f);
            cityC.SetPropertyBaseValue("Population", 5f);
            // Refreshed after setting base values so filters and sorters read current property
            // values.
            empire.Refresh();

            var engine = new Engine();
            var empires = new List<SimulationObject> { empire };
            engine.RegisterEnumerable("Empires", keyword => empires);
            // Takes each object from the previous step and yields its children, which is how
            // "Empires" then "Cities" gives all three cities.
            engine.RegisterParametizedEnumerable<SimulationObject>("Cities", source => source.Children);
            engine.RegisterParametizedFilter<PathPrerequisite, SimulationObject>((prerequisite, source) => prerequisite.Check(source));
            engine.RegisterParametizedFilter<InterpreterPrerequisite, SimulationObject>((prerequisite, source) => prerequisite.Check(source));
            // Sorts ascending by the named property.
            engine.RegisterParametizedSorter<string, SimulationObject>((property, sources) => sources.OrderBy(source => source.GetPropertyValue(property)));
            return engine;
        }

        private static string Names(List<object> results)
        {
            return string.Join(",", results.Select(result => (string)((SimulationObject)result).Name));
        }

        [Fact]
        public void EngineRunsKeywordChainsThroughFiltersAndSorters()
        {
            SimulationObject empire;
            Engine engine = Engine(out empire);

            List<object> cities = engine.Query(new StaticString[] { "Empires", "Cities" });
            Assert.Equal("CityA,CityB,CityC", Names(cities));
            Assert.Equal("CityC", Names(engine.Filter(cities, new PathPrerequisite("ClassCity,CityImprovementWalls", false))));
            // Only CityC matches the path, so the second of the two results is the string
            // "Capital", kept because no filter is registered for strings.
            Assert.Equal(2, engine.Filter(new object[] { "Capital" }.Concat(cities), new PathPrerequisite("ClassCity,CityImprovementWalls", false)).Count);
            Assert.Equal("CityB,CityC,CityA", Names(engine.Sort(cities, "Population")));
            Assert.Throws<InvalidQueryException>(() => engine.Query(new StaticString[] { "Kingdoms" }));
            // An unknown keyword throws, whether first or after a known one.
            Assert.Throws<InvalidQueryException>(() => engine.Query(new StaticString[] { "Empires", "Armies" }));
        }

        [Fact]
        public void XmlQueriesSelectFirstLastAnyAndALimit()
        {
            SimulationObject empire;
            Engine engine = Engine(out empire);
            var query = SimulationEffectTests.Read<XmlQuery>(
                "<XmlQuery Source=\"Empires.Cities\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
                "<Where><InterpreterPrerequisite>$Property(Population) ge 4</InterpreterPrerequisite><PathPrerequisite Inverted=\"true\">ClassEmpire</PathPrerequisite></Where>" +
                "<OrderBy><Sorter xsi:type=\"xsd:string\">Population</Sorter></OrderBy></XmlQuery>");

            // Population 4 or more keeps CityA (7) and CityC (5), the inverted path drops empires,
            // and the ascending sort gives CityC before CityA.
            Assert.Equal("CityC,CityA", Names(query.Execute(engine)));
            // A comma and space also work as the keyword separator.
            Assert.Equal("CityA,CityB,CityC", Names(new XmlQuery { XmlSerializableSource = "Empires, Cities" }.Execute(engine)));
            // First, Last and Any take from the filtered and sorted result CityC, CityA.
            Assert.Equal("CityC", Names(new XmlQueryFirst { Query = query }.Execute(engine)));
            Assert.Equal("CityA", Names(new XmlQueryLast { Query = query }.Execute(engine)));
            Assert.Single(new XmlQueryAny { Query = query }.Execute(engine));
            var all = new XmlQuery { XmlSerializableSource = "Empires.Cities" };
            // LimitMax 2 keeps the first two; LimitMin 1 starts from the second, with or without
            // Clamp.
            Assert.Equal("CityA,CityB", Names(new XmlQueryLimit { Query = all, LimitMax = 2 }.Execute(engine)));
            Assert.Equal("CityB,CityC", Names(new XmlQueryLimit { Query = all, LimitMin = 1 }.Execute(engine)));
            Assert.Equal("CityB,CityC", Names(new XmlQueryLimit { Query = all, LimitMin = 1, Clamp = false }.Execute(engine)));
            // StartBy Last with LimitMax 2 takes the last two; with no limits it keeps all three.
            Assert.Equal("CityB,CityC", Names(new XmlQueryLimit { Query = all, StartBy = XmlQueryLimit.Extremities.Last, LimitMax = 2 }.Execute(engine)));
            Assert.Equal("CityA,CityB,CityC", Names(new XmlQueryLimit { Query = all, StartBy = XmlQueryLimit.Extremities.Last }.Execute(engine)));
        }
    }
}
