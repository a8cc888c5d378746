/*
 * Carries a modifier provider along its descriptor's path through the object graph, either to
 * apply it or to withdraw it. Contexts are pooled: GetPathContext hands out a free one, Reset
 * loads the provider and the removal flag, Traverse walks from a start object, and
 * ReleasePathContext returns it to the pool. During the walk the navigator calls back on each
 * move: before stepping to children or parent the current object is given a descendant or
 * ascendant provider, and each matching object gets the provider itself. Each callback rebuilds
 * the provider with the navigator's current path index, so later callbacks see that index.
 */
namespace Cyrotor.Unity.Simulation
{
    using System;
    using System.Collections.Generic;
    using Cyrotor.Path;

    public class SimulationPathContext
    {
        /// <summary>
        /// Pool shared by all threads; every access to it is under a lock on this list.
        /// </summary>
        private static List<SimulationPathContext> simulationPathContexts = new List<SimulationPathContext>();

        private SimulationPathNavigator pathNavigator;

        private SimulationModifierProvider provider;

        private bool isRemoving;

        /// <summary>
        /// Marks a pooled context as handed out; GetPathContext skips contexts where this is true.
        /// </summary>
        private bool IsUsed { get; set; }

        public SimulationPathContext()
        {
            // One navigator per context, built once and reused with each provider Reset loads,
            // using write-modifier semantics.
            this.pathNavigator = new SimulationPathNavigator(this.PathNavigator_Found, this.PathNavigator_BeforeMoveToChildren, this.PathNavigator_BeforeMoveToParent, PathNavigatorSemantic.WriteModifier);
        }

        /// <summary>
        /// Returns the first free pooled context or, if all are in use, creates and adds a new one,
        /// so the pool only grows. The context is marked used before the lock is released, so no
        /// two callers get the same one.
        /// </summary>
        public static SimulationPathContext GetPathContext()
        {
            SimulationPathContext pathContext = null;

            lock (simulationPathContexts)
            {
                for (int i = 0; i < simulationPathContexts.Count; i++)
                {
                    if (!simulationPathContexts[i].IsUsed)
                    {
                        pathContext = simulationPathContexts[i];
                        break;
                    }
                }

                if (pathContext == null)
                {
                    pathContext = new SimulationPathContext();
                    simulationPathContexts.Add(pathContext);
                }

                pathContext.IsUsed = true;
            }

            return pathContext;
        }

        public static void ReleasePathContext(SimulationPathContext pathContext)
        {
            lock (simulationPathContexts)
            {
                // Drops the provider so a released context does not keep it alive.
                pathContext.provider = null;
                pathContext.IsUsed = false;
            }
        }

        /// <summary>
        /// Must be called after GetPathContext and before Traverse, because Traverse reads the
        /// provider's path and index.
        /// </summary>
        public void Reset(SimulationModifierProvider provider, bool isRemoving)
        {
            this.provider = provider;
            this.isRemoving = isRemoving;
        }

        public void Traverse(SimulationObject current)
        {
            // Starts at the provider's own path index, so a provider created partway along a path
            // resumes from that point.
            this.pathNavigator.Traverse(current, this.provider.ModifierDescriptor.Path, this.provider.PathIndex);
        }

        public void Release()
        {
            // Clears only the in-use flag; unlike ReleasePathContext it keeps the provider and
            // takes no lock.
            this.IsUsed = false;
        }

        private PathNavigator<SimulationObject>.Result PathNavigator_Found(SimulationObject current, int pathIndex)
        {
            // A new provider is made only when the index differs, so an object matched at the
            // start index gets the original provider.
            if (provider.PathIndex != pathIndex)
            {
                provider = new SimulationModifierProvider(provider.DescriptorHolder, provider.ModifierDescriptor, pathIndex);
            }

            current.Unsafe_ApplyModifierProvider(this.provider, this.isRemoving);

            // Continue lets the navigator go on looking for further matches after this one.
            return PathNavigator<SimulationObject>.Result.Continue;
        }

        private void PathNavigator_BeforeMoveToChildren(SimulationObject current, int pathIndex)
        {
            if (current == null)
            {
                Diagnostics.LogError("The current object is null...");
                return;
            }

            if (pathIndex == 0)
            {
                // Logged as an error, but processing continues and the provider is still applied.
                Diagnostics.LogError("the path index is 0. {0}.", this.provider.DescriptorHolder.Descriptor.Name);
            }

            // Overwrites the context's provider, so later callbacks in the same walk build on this
            // index.
            provider = new SimulationModifierProvider(this.provider.DescriptorHolder, this.provider.ModifierDescriptor, pathIndex);

            current.Unsafe_ApplyDescendantProvider(this.provider, this.isRemoving);
        }

        private void PathNavigator_BeforeMoveToParent(SimulationObject current, int pathIndex)
        {
            if (current == null)
            {
                Diagnostics.LogError("The current object is null...");
                return;
            }

            provider = new SimulationModifierProvider(this.provider.DescriptorHolder, this.provider.ModifierDescriptor, pathIndex);

            // Same as the children case, applied as an ascendant provider for moves up the
            // hierarchy.
            current.Unsafe_ApplyAscendantProvider(this.provider, this.isRemoving);
        }
    }

    /// <summary>
    /// Passes its callbacks and semantics straight through to the PathNavigator base class.
    /// </summary>
    public class SimulationPathNavigator : PathNavigator<SimulationObject>
    {
        public SimulationPathNavigator(Func<SimulationObject, int, PathNavigator<SimulationObject>.Result> foundFunction, PathNavigatorSemantic semantics)
            :base(foundFunction, semantics)
        {
        }

        public SimulationPathNavigator(Func<SimulationObject, int, PathNavigator<SimulationObject>.Result> foundFunction, Action<SimulationObject, int> beforeMoveToChildrenFunction, Action<SimulationObject, int> beforeMoveToParentFunction, PathNavigatorSemantic semantics)
            : base(foundFunction, beforeMoveToChildrenFunction, beforeMoveToParentFunction, semantics)
        {
        }
    }
}
