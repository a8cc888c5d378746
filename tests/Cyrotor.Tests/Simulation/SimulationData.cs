namespace Cyrotor.Tests.Simulation
{
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Simulation;
    using UnityEngine;

    /// <summary>
    /// The shipped simulation descriptors, loaded by the host's start, and small trees built from
    /// them.
    /// </summary>
    internal static class SimulationData
    {
        /// <summary>Starts the host, whose runtime loads the shipped databases.</summary>
        public static void Boot()
        {
            TestEngine.Reset();
            Host.BootScene.Build();
            EngineLoop.Run(10);
        }

        public static SimulationDescriptor Descriptor(string name)
        {
            if (Databases.GetDatabase<SimulationDescriptor>(false) == null)
            {
                SimulationData.Boot();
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

        /// <summary>The same empire, its second city walled and of population 5.</summary>
        public static SimulationObject WalledEmpire(out SimulationObject cityA, out SimulationObject cityB)
        {
            var empire = Empire(out cityA, out cityB);
            cityB.AddDescriptor(Descriptor("CityImprovementWalls"));
            cityB.SetPropertyBaseValue("Population", 5f);
            empire.Refresh();
            return empire;
        }
    }
}
