/*
 * Pooled scratch state for computing one property value. Contexts sit on a stack per request id: a
 * new top-level computation claims a free id, and a computation that needs another property to be
 * refreshed first asks for a context with the same id, which pushes a fresh one on top. Process
 * resets the value to base plus child composition, applies the modifier providers by priority,
 * rounds, and then pops contexts to free the id. The pool and its stacks are shared statics
 * guarded by a lock on the array.
 */
namespace Cyrotor.Unity.Simulation
{
    using System;
    using System.Collections.Generic;
    using Cyrotor.Path;
    using UnityEngine;

    public class SimulationPropertyRefreshContext
    {
        /// <summary>
        /// Index is the request id; the array doubles when a new id would be past its end.
        /// </summary>
        private static Stack<SimulationPropertyRefreshContext>[] propertyContextStackByRequest = new Stack<SimulationPropertyRefreshContext>[8];

        /// <summary>
        /// Lowest id believed free; GetContext hands it out and Process moves it back down when a
        /// request finishes.
        /// </summary>
        private static int firstEmpty = 0;

        public SimulationPropertyRefreshContext(int requestId)
        {
            this.RequestId = requestId;
        }

        /// <summary>
        /// Running result of the computation, updated by composition, each modifier and rounding.
        /// </summary>
        public float CurrentValue { get; set; }

        /// <summary>
        /// Snapshot of CurrentValue taken when the modifier loop moves to a new priority; modifiers
        /// can read it through this context.
        /// </summary>
        public float PercentBaseValue { get; set; }

        /// <summary>
        /// True only while Process runs; GetContext pushes a new context instead of reusing one
        /// that is computing.
        /// </summary>
        public bool IsComputing { get; private set; }

        public int RequestId { get; set; }

        /// <summary>
        /// With -1 a new request id is claimed; with a known id the stack for that request is
        /// reused, so nested refreshes share one stack.
        /// </summary>
        public static SimulationPropertyRefreshContext GetContext(int requestId = -1)
        {
            lock (propertyContextStackByRequest)
            {
                if (requestId == -1)
                {
                    if (firstEmpty >= propertyContextStackByRequest.Length)
                    {
                        int newLength = Math.Max(propertyContextStackByRequest.Length * 2, 1);
                        Array.Resize<Stack<SimulationPropertyRefreshContext>>(ref propertyContextStackByRequest, newLength);
                    }
                    requestId = firstEmpty++;

                    // Skip the cells whose stack is currently in use.
                    while (firstEmpty < propertyContextStackByRequest.Length && propertyContextStackByRequest[firstEmpty] != null && propertyContextStackByRequest[firstEmpty].Count > 0 && propertyContextStackByRequest[firstEmpty].Peek().RequestId >= 0)
                    {
                        ++firstEmpty;
                    }

                    if (propertyContextStackByRequest[requestId] == null)
                    {
                        propertyContextStackByRequest[requestId] = new Stack<SimulationPropertyRefreshContext>();
                    }
                }

                Stack<SimulationPropertyRefreshContext> stack = propertyContextStackByRequest[requestId];

                // An idle context on top is reused; a computing one means this is a nested
                // request, so a new context is pushed above it.
                if (stack.Count == 0 || stack.Peek().IsComputing)
                {
                    stack.Push(new SimulationPropertyRefreshContext(requestId));
                }
                // Nesting deeper than 20 is treated as a cycle or an overly deep dependency chain
                // and aborts with an exception.
                if (stack.Count > 20)
                {
                    throw new StackOverflowException("The simulation has a compute which use more than 20 properties. Cyclic computing or really complex one?");
                }

                return stack.Peek();
            }
        }

        /// <summary>
        /// Process the current property.
        /// This function is not thread safe due to simulation design.
        /// </summary>
        /// <param name="property">The property to compute.</param>
        /// <param name="context">The context of this property</param>
        /// <param name="isBase">If true, only base modifiers are applied.</param>
        /// <param name="forEachModifierProvider">Called with each applied modifier provider and its result.</param>
        public void Process(SimulationProperty property, SimulationObject context, bool isBase = false, Action<SimulationModifierProvider, float> forEachModifierProvider = null)
        {
            // Set before Reset, because Reset's composition may refresh children and request
            // contexts on this same id.
            IsComputing = true;

            Reset(property, context);

            // Sealed properties keep base plus composition, with no modifiers and no rounding.
            if (!property.PropertyDescriptor.IsSealed)
            {
                float currentPriority = float.MinValue;

                float addValue = 0.0f;

                for (int i = 0; i < property.ModifierProviders.Count; i++)
                {
                    // Providers are assumed to be ordered by ascending priority; any provider
                    // below the current priority is skipped.
                    if (property.ModifierProviders[i].ModifierDescriptor.Priority < currentPriority)
                    {
                        continue;
                    }

                    if (isBase)
                    {
                        if (!property.ModifierProviders[i].ModifierDescriptor.IsBase)
                        {
                            continue;
                        }
                    }

                    // At each new priority PercentBaseValue is set to the running total, so
                    // modifiers at that level see the result of the lower levels.
                    if (currentPriority != property.ModifierProviders[i].ModifierDescriptor.Priority)
                    {
                        currentPriority = property.ModifierProviders[i].ModifierDescriptor.Priority;
                        PercentBaseValue = CurrentValue;
                    }

                    addValue = property.ModifierProviders[i].ModifierDescriptor.Process(this, property.ModifierProviders[i], context);

                    if (forEachModifierProvider != null)
                    {
                        forEachModifierProvider(property.ModifierProviders[i], addValue);
                    }
                }

                // Rounding comes after every modifier, so modifiers work on unrounded intermediate
                // values.
                ComputeRoundingFunction(property);
            }

            IsComputing = false;

            lock (propertyContextStackByRequest)
            {
                // If a nested context is still on top when this one finishes, it is popped so that
                // this context returns to the top.
                if (propertyContextStackByRequest[RequestId].Count > 0 && propertyContextStackByRequest[RequestId].Peek() != this)
                {
                    propertyContextStackByRequest[RequestId].Pop();
                }

                // When only this context remains, the request is over: the id is offered to the
                // next new request and the stack is emptied. For example, an outer context that
                // pushed one inner context pops the inner one and then itself.
                if (propertyContextStackByRequest[RequestId].Count == 1)
                {
                    if (RequestId < firstEmpty)
                    {
                        firstEmpty = RequestId;
                    }
                    propertyContextStackByRequest[RequestId].Pop();
                }
            }
        }

        /// <summary>
        /// Aggregates the values of the property held by the children of the context.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="context">The context.</param>
        /// <param name="forEachComposition">Called with each aggregated child and its value.</param>
        public void CompositionProcess(SimulationProperty property, SimulationObject context, Action<SimulationObject, float> forEachComposition = null)
        {
            // Properties without composition ignore their children.
            if (property.PropertyDescriptor.Composition == SimulationPropertyComposition.None)
            {
                return;
            }

            // ParentOnly contexts take no child values, and ChildrenOnly children are left out
            // below.
            if (context.ModifierForward == ModifierForwardType.ParentOnly)
            {
                return;
            }

            int count = context.Children.Count;
            // For Minimum and Maximum the first child's value replaces the base value; for Sum the
            // children are added to it. With base 5 and children 3 and 4, Sum gives 12 and Maximum
            // gives 4; with no children, the base value is kept.
            bool firstFound = (property.PropertyDescriptor.Composition != SimulationPropertyComposition.Sum);

            int propertyIndex = 0;
            SimulationProperty childProperty;

            for (int i = 0; i < count; i++)
            {
                SimulationObject child = context.Children[i];

                Diagnostics.Assert(child != null);

                if (child.ModifierForward == ModifierForwardType.ChildrenOnly)
                {
                    continue;
                }

                propertyIndex = child.Unsafe_GetPropertyIndex(property.Name);
                if (propertyIndex < 0)
                {
                    continue;
                }

                if (child.Unsafe_IsPropertyDirty(propertyIndex))
                {
                    // A dirty child is refreshed first with this request id, so its nested
                    // computation uses this request's stack.
                    child.Unsafe_PropertyRefresh(propertyIndex, RequestId);
                }

                childProperty = child.Properties.Data[propertyIndex];

                if (firstFound)
                {
                    firstFound = false;
                    CurrentValue = childProperty.Value;
                }
                else if (property.PropertyDescriptor.Composition == SimulationPropertyComposition.Minimum)
                {
                    CurrentValue = Math.Min(CurrentValue, childProperty.Value);
                }
                else if (property.PropertyDescriptor.Composition == SimulationPropertyComposition.Maximum)
                {
                    CurrentValue = Math.Max(CurrentValue, childProperty.Value);
                }
                else
                {
                    CurrentValue += childProperty.Value;
                }

                if (forEachComposition != null)
                {
                    forEachComposition(child, childProperty.Value);
                }
            }
        }

        /// <summary>
        /// Rounds up the specified property.
        /// </summary>
        /// <param name="property">The property.</param>
        private void ComputeRoundingFunction(SimulationProperty property)
        {
            switch(property.PropertyDescriptor.RoundingFunction)
            {
                case SimulationPropertyRoundingFunction.None:
                    // None returns early, leaving the value as the modifiers left it.
                    return;
                case SimulationPropertyRoundingFunction.Ceil:
                    // Ceil rounds up, so 2.1 becomes 3.
                    this.CurrentValue = Mathf.Ceil(this.CurrentValue);
                    break;
                case SimulationPropertyRoundingFunction.Floor:
                    // Floor rounds down, so 2.9 becomes 2.
                    this.CurrentValue = Mathf.Floor(this.CurrentValue);
                    break;
                case SimulationPropertyRoundingFunction.Round:
                    // Mathf.Round sends halves to the even integer, so 2.5 becomes 2 and 3.5
                    // becomes 4.
                    this.CurrentValue = Mathf.Round(this.CurrentValue);
                    break;
            }
        }

        private void Reset(SimulationProperty property, SimulationObject context)
        {
            // With a null property the value stays 0, and composition is skipped.
            this.CurrentValue = 0f;

            if (property != null)
            {
                this.CurrentValue = property.BaseValue;
                // Composition folds child values into the base value before any modifier runs.
                this.CompositionProcess(property, context);
            }

            // The first priority change in Process replaces this snapshot.
            this.PercentBaseValue = this.CurrentValue;
        }

    }
}
