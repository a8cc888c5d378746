/*
 * Tests the wrapper around a simulation object, which raises events as descriptors change and when
 * refreshed. The wrapper round-trips through the Cyrotor XML writer and reader and dumps its
 * content as text. The file also tests flat copies, which take values and tags but no descriptors.
 * Dump gathers DumpAsText output so an original and its copy can be compared as whole strings.
 */
namespace Cyrotor.Tests.Simulation
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using Cyrotor.Unity.Simulation;
    using Cyrotor.Unity.Simulation.Advanced;
    using Xunit;

    public class SimulationObjectWrapperTests
    {
        private static string Dump(SimulationObject simulationObject)
        {
            var content = new StringBuilder();
            simulationObject.DumpAsText(content);
            return content.ToString();
        }

        [Fact]
        public void WrapperRaisesItsEventsAndSwapsDescriptorsOfOneType()
        {
            var wrapper = new SimulationObjectWrapper("City");
            var actions = new List<CollectionChangeAction>();
            int refreshed = 0;
            // Records each collection action in order, so the assertion also checks the sequence.
            wrapper.DescriptorCollectionChanged += (sender, e) => actions.Add(e.Action);
            wrapper.Refreshed += sender => refreshed++;

            wrapper.AddDescriptor(SimulationData.Descriptor("ClassCity"));
            wrapper.AddDescriptor(SimulationData.Descriptor("CityImprovementWalls"));
            // The tower shares the CityImprovement type with the walls and replaces them.
            wrapper.SwapDescriptor(SimulationData.Descriptor("CityImprovementTower"));
            wrapper.Refresh();

            // The two adds, the swap and the refresh together yield three collection actions and a
            // single Refreshed event.
            Assert.Equal(new[] { CollectionChangeAction.Add, CollectionChangeAction.Add, CollectionChangeAction.Refresh }, actions.ToArray());
            Assert.Equal(1, refreshed);
            Assert.Equal("CityImprovementTower", (string)wrapper.GetDescriptorNameFromType("CityImprovement"));
            // With the tower alone, base Defense 2 plus half of it gives 3.
            Assert.Equal(3f, wrapper.GetPropertyValue("Defense"));
        }

        [Fact]
        public void ObjectRoundTripsThroughXmlAndDumpsAsText()
        {
            var wrapper = new SimulationObjectWrapper("Empire");
            wrapper.AddDescriptor(SimulationData.Descriptor("ClassEmpire"));
            wrapper.AddDescriptor(SimulationData.Descriptor("EmpireBonusGranary"));
            // Base Gold and a tag that no descriptor gives are set, to show they survive the round
            // trip.
            wrapper.SetPropertyBaseValue("Gold", 25f);
            wrapper.SimulationObject.Tags.AddTag("Capital");
            wrapper.Refresh();

            var stream = new MemoryStream();
            var writer = Cyrotor.Xml.XmlWriter.Create(stream);
            writer.WriteElementSerializable(ref wrapper);
            // The writer's buffered output is flushed into the stream before rewinding, or the
            // reader would see an incomplete document.
            writer.Writer.Flush();
            stream.Position = 0;
            // The copy's name "Copy" is overwritten by the name read from the XML, "Empire".
            var copy = new SimulationObjectWrapper("Copy");
            Cyrotor.Xml.XmlReader.Create(stream).ReadElementSerializable(ref copy);

            Assert.Equal("Empire", (string)copy.Name);
            Assert.Equal(25f, copy.GetPropertyValue("Gold"));
            Assert.True(copy.SimulationObject.Tags.Contains("Capital"));
            Assert.Equal(Dump(wrapper), Dump(copy));
            // The dump lists the descriptor count, then each descriptor name indented four spaces,
            // with CRLF line ends.
            Assert.Contains("DESCRIPTORS (2)\r\n    ClassEmpire\r\n    EmpireBonusGranary\r\n", Dump(copy));
        }

        [Fact]
        public void FlatCopiesTakeValuesAndTagsButNoDescriptors()
        {
            SimulationObject cityA, cityB;
            var empire = SimulationData.Empire(out cityA, out cityB);

            // The duplicate takes the refreshed empire's values, population 6 and Gold 14, without
            // holding any descriptor.
            SimulationObject duplicate = empire.DuplicateFlat("Duplicate");
            Assert.Empty(duplicate.DescriptorHolders);
            Assert.True(duplicate.Tags.Contains("ClassEmpire"));
            Assert.Equal(6f, duplicate.GetPropertyValue("Population"));
            Assert.Equal(14f, duplicate.GetPropertyValue("Gold"));

            var copy = new SimulationObject("Copy");
            // cityB is unwalled here, so Production is its population 3 * 2 = 6. Health is set
            // first to show the copy takes current values.
            cityB.SetPropertyBaseValue("Health", 5f);
            cityB.Refresh();
            copy.CopyFlat(cityB);
            Assert.Equal(6f, copy.GetPropertyValue("Production"));
            Assert.Equal(5f, copy.GetPropertyValue("Health"));
        }
    }
}
