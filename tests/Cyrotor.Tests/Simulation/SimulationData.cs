namespace Cyrotor.Tests.Simulation
{
    using System;
    using System.IO;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Simulation;

    /// <summary>
    /// The shipped simulation descriptors, loaded into the SimulationDescriptor database as the
    /// runtime's database plug-in loads them, and small trees built from them.
    /// </summary>
    internal static class SimulationData
    {
        public static SimulationDescriptor Descriptor(string name)
        {
            if (Databases.GetDatabase<SimulationDescriptor>(false) == null)
            {
                Databases.LoadDatabase<SimulationDescriptor>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Public/Simulation/SimulationDescriptors.xml"));
            }

            SimulationDescriptor descriptor;
            Databases.GetDatabase<SimulationDescriptor>(false).TryGetValue(name, out descriptor);
            return descriptor;
        }

        public static SimulationObject Object(string name, params string[] descriptors)
        {
            var simulationObject = new SimulationObject(name);
            foreach (string descriptor in descriptors)
            {
                simulationObject.AddDescriptor(Descriptor(descriptor));
            }

            return simulationObject;
        }

        /// <summary>An empire holding two cities.</summary>
        public static SimulationObject Empire(out SimulationObject cityA, out SimulationObject cityB)
        {
            var empire = Object("Empire", "ClassEmpire");
            cityA = Object("CityA", "ClassCity");
            cityB = Object("CityB", "ClassCity");
            empire.AddChild(cityA);
            empire.AddChild(cityB);
            empire.Refresh();
            return empire;
        }
    }
}
