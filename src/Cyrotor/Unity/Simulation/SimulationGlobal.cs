/*
 * The simulation's shared state: the objects that have no parent (the roots) and the global tags
 * that paths test with '#'. Adding or removing a global tag re-checks, in every tree, the providers
 * whose paths test that tag. The public members wait on SimulationObject.Mutex; the Unsafe_ ones
 * expect it to be held.
 */
namespace Cyrotor.Unity.Simulation
{
    using System.Collections.Generic;
    using Cyrotor.Extensions;

    public static class SimulationGlobal
    {
        private static List<SimulationObject> roots = new List<SimulationObject>();

        private static Tags globalTags = new Tags();

        public static void AddGlobalTag(StaticString tag)
        {
            while (!SimulationObject.Mutex.WaitOne())
            {
            }

            if (!globalTags.Contains(tag))
            {
                // The tag is in the set before the providers are re-applied, so their paths pass.
                globalTags.AddTag(tag);
                for (int i = 0; i < roots.Count; i++)
                {
                    roots[i].Unsafe_AddGlobalTag(tag);
                }
            }

            SimulationObject.Mutex.ReleaseMutex();
        }

        public static void AddRoot(SimulationObject root)
        {
            while (!SimulationObject.Mutex.WaitOne())
            {
            }

            Unsafe_AddRoot(root);

            SimulationObject.Mutex.ReleaseMutex();
        }

        public static bool GlobalTagsContains(StaticString tag)
        {
            return globalTags.Contains(tag);
        }

        public static void RemoveGlobalTag(StaticString tag)
        {
            while (!SimulationObject.Mutex.WaitOne())
            {
            }

            if (globalTags.Contains(tag))
            {
                // The providers are withdrawn while their paths still pass, then the tag goes.
                for (int i = 0; i < roots.Count; i++)
                {
                    roots[i].Unsafe_RemoveGlobalTag(tag);
                }

                globalTags.RemoveTag(tag);
            }

            SimulationObject.Mutex.ReleaseMutex();
        }

        public static void RemoveRoot(SimulationObject root)
        {
            while (!SimulationObject.Mutex.WaitOne())
            {
            }

            Unsafe_RemoveRoot(root);

            SimulationObject.Mutex.ReleaseMutex();
        }

        internal static void Unsafe_AddRoot(SimulationObject root)
        {
            roots.AddOnce(root);
        }

        internal static void Unsafe_RemoveRoot(SimulationObject root)
        {
            roots.Remove(root);
        }
    }
}
