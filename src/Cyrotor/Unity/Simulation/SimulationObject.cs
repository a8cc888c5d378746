/*
 * Keeps one node of a named simulation tree. Attached descriptors create sorted, named numeric
 * properties and emit modifiers, and path traversals apply those modifiers here, to children or to
 * ancestors; tags made from descriptor names decide which paths match. Every public method waits
 * on the one static Mutex and calls its Unsafe_ twin, which assumes the lock is already held.
 * Changes set per-property dirty bits and object-level DirtyFlags that climb toward the root;
 * Refresh then handles dirty children first, rebuilds the evaluation order if modifiers changed
 * it, and recomputes dirty properties in that order. Dirtiness also spreads to other objects
 * through a reference-counted list of dependents, state round-trips through XML, and DumpAsText
 * and DumpAsBytes write name-sorted snapshots for comparing two trees.
 */
#define ENABLE_DIAGNOSTICS

namespace Cyrotor.Unity.Simulation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;

    using Cyrotor;
    using Cyrotor.Extensions;
    using Cyrotor.Path;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Simulation.Advanced;
    using Cyrotor.Xml;
    using Cyrotor.Xml.Serialization;

    using UnityEngine;

    public class SimulationObject : IDisposable, IDumpable, IPathCompliant<SimulationObject>, IXmlSerializable
    {
        #region Fields

        /// <summary>
        /// One lock shared by every SimulationObject in the process, not one per object. Public
        /// wrappers wait until they own it, run the Unsafe_ method and release it. A
        /// System.Threading.Mutex can be entered again by the thread that owns it, so a wrapper
        /// that calls another wrapper does not block itself.
        /// </summary>
        public static Mutex Mutex = new Mutex();

        /// <summary>
        /// Callback for ForEachPropertyOperand, called with each operand name of a modifier. It
        /// scans the current evaluation order and returns false when the modifier's target property
        /// comes before the operand, because the target would then be computed from a stale
        /// operand. Example: with orderedProperties [2,0,1], target index 0 and operand index 1,
        /// position 1 matches the target first, so the result is false. With operand index 2 the
        /// scan meets the operand first, breaks and returns true.
        /// </summary>
        private static SimulationModifierDescriptor.ForEachPropertyOperandFunction checkDependancies = (dependancy, context, provider) =>
            {
                int index = context.Unsafe_GetPropertyIndex(provider.ModifierDescriptor.TargetPropertyName);
                int indexDep = context.Unsafe_GetPropertyIndex(dependancy);
                for (int i = 0; i < context.orderedProperties.Length; i++)
                {
                    if (context.orderedProperties[i] == index)
                    {
                        return false;
                    }
                    else if (context.orderedProperties[i] == indexDep)
                    {
                        break;
                    }
                }

                return true;
            };

        /// <summary>
        /// Callback for a modifier bound on its source whose holder belongs to another object: it
        /// drops one reference from that source's dependency list on the visited object. It always
        /// returns true, so iteration goes on.
        /// </summary>
        private static SimulationModifierDescriptor.ForEachPropertyOperandFunction removeObjectDependancy = (target, context, provider) =>
            {
                if (provider.ModifierDescriptor.IsBindOnSource && provider.DescriptorHolder.Context != context)
                {
                    provider.DescriptorHolder.Context.RemoveDependency(context);
                }

                return true;
            };

        /// <summary>
        /// Sort order for a property's ModifierProviders: ascending Priority, then Operation, then
        /// ModifierId. Inserting with BinarySearch keeps the list in this order at all times. Two
        /// providers with equal keys compare as 0, and the new one is inserted at the matching
        /// position.
        /// </summary>
        private static Func<SimulationModifierProvider, SimulationModifierProvider, int> searchProvider = (listElement, searched) =>
        {
            var result = listElement.ModifierDescriptor.Priority.CompareTo(searched.ModifierDescriptor.Priority);
            if (result == 0)
            {
                result = listElement.ModifierDescriptor.Operation.CompareTo(searched.ModifierDescriptor.Operation);
                if (result == 0)
                {
                    result = listElement.ModifierDescriptor.ModifierId.CompareTo(searched.ModifierDescriptor.ModifierId);
                }
            }

            return result;
        };

        /// <summary>
        /// Evaluation order: each byte is an index into properties, and a property's dependencies
        /// come before it. The field stays null until UpdatePropertiesOrder first runs; after that,
        /// adding and removing properties keep it in step with properties. Because entries are
        /// bytes, they can only name indices 0 to 255.
        /// </summary>
        private byte[] orderedProperties;
        /// <summary>
        /// Dirty bitmap with one bit per property; a set bit means the cached Value must be
        /// recomputed. Property i sits in byte i / 8 at bit i % 8, counted from the low end, so
        /// property 11 is bit 3 of byte 1. It starts at one byte and grows by one byte at a time as
        /// properties are added.
        /// </summary>
        private byte[] propertyBits = new byte[1];
        [SerializeField]
        private FastList_SortedProperty properties;
        [SerializeField]
        private Tags tags;
        /// <summary>
        /// Objects whose properties carry a bind-on-source modifier coming from this object, each
        /// with a count of such modifiers. When this object's values may have changed, each of them
        /// is asked to re-check its own properties.
        /// </summary>
        private List<SimulationObjectDependency> dependencies = new List<SimulationObjectDependency>();

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Every collection starts empty, and Dirty starts with all flags set, so the first Refresh
        /// runs UpdatePropertiesOrder before PropertiesRefresh reads orderedProperties. The new
        /// object is registered with SimulationGlobal as a root until an AddChild call takes it.
        /// </summary>
        public SimulationObject(StaticString name)
        {
            this.Name = name;
            this.Children = new List<SimulationObject>();
            this.AscendantProviders = new List<SimulationModifierProvider>();
            this.DescendantProviders = new List<SimulationModifierProvider>();
            this.DescriptorHolders = new List<SimulationDescriptorHolder>();
            this.Properties = new FastList_SortedProperty();
            this.Tags = new Tags();

            this.Dirty = uint.MaxValue;

            SimulationGlobal.AddRoot(this);
        }

        #endregion Constructors and Destructors

        #region Enums

        /// <summary>
        /// Bits ORed into Dirty. Unsafe_Refresh acts only on Children, ModifierOrders and
        /// Properties; the other flags are just recorded and are cleared with the rest when Refresh
        /// ends.
        /// </summary>
        public enum DirtyFlags : uint
        {
            None = 0,
            ModifierOrders = 1 << 0,
            Properties = 1 << 1,
            Children = 1 << 2,
            Tags = 1 << 3,
            ChildrenOrder = 1 << 4,
            All = uint.MaxValue,
        }

        #endregion Enums

        #region Public Properties

        /// <summary>
        /// Providers held here to be passed up the tree. AddChild replays them against the new
        /// parent and RemoveChild withdraws them from it, unless this object's ModifierForward is
        /// ChildrenOnly.
        /// </summary>
        public List<SimulationModifierProvider> AscendantProviders { get; private set; }

        /// <summary>
        /// Sorted by Name so AddChild can binary-search it; two children may never share a name.
        /// </summary>
        public List<SimulationObject> Children { get; private set; }

        /// <summary>
        /// Providers passed down the tree. AddChild replays them into each new child and
        /// RemoveChild withdraws them, unless this object's ModifierForward is ParentOnly.
        /// </summary>
        public List<SimulationModifierProvider> DescendantProviders { get; private set; }

        public List<SimulationDescriptorHolder> DescriptorHolders { get; private set; }

        /// <summary>
        /// Holds DirtyFlags bits. Any set bit makes IsPropertiesDirty true, and Unsafe_Refresh
        /// resets the whole value to 0.
        /// </summary>
        public uint Dirty { get; private set; }

        public SimulationObjectDebugInfo DebugInfo { get; set; }

        public bool IsPropertiesDirty
        {
            get { return this.Dirty != 0; }
        }

        /// <summary>
        /// On a child, ChildrenOnly keeps its upward providers and its dirtiness from reaching the
        /// parent and leaves it out of both dumps. On a parent, ParentOnly keeps its downward
        /// providers from reaching its children.
        /// </summary>
        public ModifierForwardType ModifierForward { get; set; }

        /// <summary>
        /// The setter is private; Rename only works on objects with no parent, because a parent's
        /// Children list is sorted by this name.
        /// </summary>
        public StaticString Name { get; private set; }

        public SimulationObject Parent { get; private set; }

        /// <summary>
        /// Assigning this replaces the list without touching propertyBits or orderedProperties,
        /// which both index into it.
        /// </summary>
        public FastList_SortedProperty Properties
        {
            get
            {
                return this.properties;
            }

            set
            {
                this.properties = value;
            }
        }

        public Tags Tags
        {
            get
            {
                return this.tags;
            }

            private set
            {
                this.tags = value;
            }
        }
        #endregion Public Properties

        #region Public Methods and Operators

        /// <summary>
        /// Every public wrapper follows this pattern: wait for the shared Mutex, call the Unsafe_
        /// method, then release.
        /// </summary>
        public void AddChild(SimulationObject child)
        {
            // WaitOne with no timeout blocks until the lock is owned, so the empty loop body
            // normally never runs.
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_AddChild(child);

            Mutex.ReleaseMutex();
        }

        /// <summary>
        /// For children whose ModifierForward is ChildrenOnly; any other child is routed through
        /// the full AddChild logic.
        /// </summary>
        public void AddChild_ModifierForwardType_ChildrenOnly(SimulationObject child)
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_AddChild_ModifierForwardType_ChildrenOnly(child);

            Mutex.ReleaseMutex();
        }

        public void AddDescriptor(SimulationDescriptor descriptor)
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_AddDescriptor(descriptor);

            Mutex.ReleaseMutex();
        }

        /// <summary>
        /// Copies the given property's data into this object's property of the same name and marks
        /// it dirty; a name this object lacks is ignored.
        /// </summary>
        public void CloneProperty(SimulationProperty propertyToClone)
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_CloneProperty(propertyToClone);

            Mutex.ReleaseMutex();
        }

        public bool ContainsProperty(StaticString propertyName)
        {
            while (!Mutex.WaitOne())
            {
            }

            bool result = this.Unsafe_ContainsProperty(propertyName);

            Mutex.ReleaseMutex();

            return result;
        }

        /// <summary>
        /// Public disposal path. The finalizer calls Dispose(false) instead, which does nothing.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        public SimulationDescriptor GetDescriptorFromType(StaticString type)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_GetDescriptorFromType(type);

            Mutex.ReleaseMutex();

            return result;
        }

        /// <summary>
        /// The lock is taken on the first MoveNext, not when this method is called. It is released
        /// before every yield and taken back afterwards, so the caller's loop body runs unlocked
        /// and another thread may change DescriptorHolders in between; the index simply moves on.
        /// Stopping the loop early leaves the lock released, because it is never held across a
        /// yield.
        /// </summary>
        public IEnumerable<SimulationDescriptor> GetDescriptorsFromType(StaticString type)
        {
            if (this.DescriptorHolders == null)
            {
                yield break;
            }

            while (!Mutex.WaitOne())
            {
            }

            int index = 0;
            while (index < this.DescriptorHolders.Count)
            {
                if (this.DescriptorHolders[index].Descriptor.Type == type)
                {
                    var descriptor = this.DescriptorHolders[index].Descriptor;
                    Mutex.ReleaseMutex();

                    yield return descriptor;

                    while (!Mutex.WaitOne())
                    {
                    }
                }

                index++;
            }

            Mutex.ReleaseMutex();
        }

        public StaticString GetDescriptorNameFromType(StaticString type)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_GetDescriptorNameFromType(type);

            Mutex.ReleaseMutex();

            return result;
        }

        /// <summary>
        /// Returns the live SimulationProperty object, or null if there is none; its Value reflects
        /// the last Refresh.
        /// </summary>
        public SimulationProperty GetProperty(StaticString name)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_GetProperty(name);

            Mutex.ReleaseMutex();

            return result;
        }

        public float GetPropertyBaseValue(StaticString name)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_GetPropertyBaseValue(name);

            Mutex.ReleaseMutex();

            return result;
        }

        public int GetPropertyIndex(StaticString name)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_GetPropertyIndex(name);

            Mutex.ReleaseMutex();

            return result;
        }

        /// <summary>
        /// Returns the value cached by the last Refresh, or 0 if the property does not exist.
        /// </summary>
        public float GetPropertyValue(StaticString name)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_GetPropertyValue(name);

            Mutex.ReleaseMutex();

            return result;
        }

        public bool IsPropertyDirty(StaticString propertyName)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_IsPropertyDirty(propertyName);

            Mutex.ReleaseMutex();

            return result;
        }

        /// <summary>
        /// Recomputes this object and its dirty subtree; see Unsafe_Refresh.
        /// </summary>
        public void Refresh()
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_Refresh();

            Mutex.ReleaseMutex();
        }

        public void RemoveAllDescriptors()
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_RemoveAllDescriptors();

            Mutex.ReleaseMutex();
        }

        public void RemoveAllDescriptors_ModifierForwardType_ChildrenOnly()
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_RemoveAllDescriptors_ModifierForwardType_ChildrenOnly();

            Mutex.ReleaseMutex();
        }

        public void RemoveChild(SimulationObject child)
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_RemoveChild(child);

            Mutex.ReleaseMutex();
        }

        public void RemoveChild_ModifierForwardType_ChildrenOnly(SimulationObject child)
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_RemoveChild_ModifierForwardType_ChildrenOnly(child);

            Mutex.ReleaseMutex();
        }

        public bool RemoveDescriptor(SimulationDescriptor descriptor)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_RemoveDescriptor(descriptor);

            Mutex.ReleaseMutex();

            return result;
        }

        public bool RemoveDescriptorByName(StaticString descriptorName)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_RemoveDescriptorByName(descriptorName);

            Mutex.ReleaseMutex();

            return result;
        }

        public bool RemoveDescriptorsByType(StaticString descriptorType)
        {
            while (!Mutex.WaitOne())
            {
            }

            var result = this.Unsafe_RemoveDescriptorsByType(descriptorType);

            Mutex.ReleaseMutex();

            return result;
        }

        public void Rename(StaticString newName)
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_Rename(newName);

            Mutex.ReleaseMutex();
        }

        public void SetPropertyBaseValue(string propertyName, float value)
        {
            while (!Mutex.WaitOne())
            {
            }

            this.Unsafe_SetPropertyBaseValue(propertyName, value);

            Mutex.ReleaseMutex();
        }
        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Removing drops only the first entry with the same modifier descriptor and the same
        /// source object. Adding appends without checking for duplicates, so a provider applied
        /// twice must be removed twice.
        /// </summary>
        internal void Unsafe_ApplyAscendantProvider(SimulationModifierProvider provider, bool removing)
        {
            if (removing)
            {
                for (int i = 0; i < this.AscendantProviders.Count; i++)
                {
                    if (this.AscendantProviders[i].ModifierDescriptor == provider.ModifierDescriptor &&
                        this.AscendantProviders[i].DescriptorHolder.Context == provider.DescriptorHolder.Context)
                    {
                        this.AscendantProviders.RemoveAt(i);
                        break;
                    }
                }
            }
            else
            {
                this.AscendantProviders.Add(provider);
            }
        }

        /// <summary>
        /// Follows the same matching and duplicate rules as the ascendant list.
        /// </summary>
        internal void Unsafe_ApplyDescendantProvider(SimulationModifierProvider provider, bool removing)
        {
            if (removing)
            {
                for (int i = 0; i < this.DescendantProviders.Count; i++)
                {
                    if (this.DescendantProviders[i].ModifierDescriptor == provider.ModifierDescriptor &&
                        this.DescendantProviders[i].DescriptorHolder.Context == provider.DescriptorHolder.Context)
                    {
                        this.DescendantProviders.RemoveAt(i);
                        break;
                    }
                }
            }
            else
            {
                this.DescendantProviders.Add(provider);
            }
        }

        /// <summary>
        /// Applies or withdraws one modifier on the property it targets. A missing or sealed target
        /// is ignored in both directions, and nothing is recorded.
        /// </summary>
        internal void Unsafe_ApplyModifierProvider(SimulationModifierProvider provider, bool removing)
        {
            if (removing)
            {
                int propertyIndex = this.properties.BinarySearch(provider.ModifierDescriptor.TargetPropertyName);

                if (propertyIndex < 0 ||
                    propertyIndex >= this.properties.Count)
                {
                    return;
                }

                SimulationProperty property = this.properties.Data[propertyIndex];
                if (property.PropertyDescriptor.IsSealed)
                {
                    return;
                }

                // Removal matches on descriptor and source object rather than on the provider
                // instance, because withdrawals are made with newly built provider objects. Only
                // the first match is removed.
                for (int i = 0; i < property.ModifierProviders.Count; i++)
                {
                    if (property.ModifierProviders[i].ModifierDescriptor == provider.ModifierDescriptor &&
                        property.ModifierProviders[i].DescriptorHolder.Context == provider.DescriptorHolder.Context)
                    {
                        property.ModifierProviders.RemoveAt(i);
                        this.SetPropertyDirty(propertyIndex);
                        // The source loses one dependency count, undoing the AddDependency made
                        // when this provider was applied.
                        if (provider.ModifierDescriptor.IsBindOnSource && provider.DescriptorHolder.Context != this)
                        {
                            provider.DescriptorHolder.Context.RemoveDependency(this);
                        }

                        break;
                    }
                }
            }
            else
            {
                int propertyIndex = this.properties.BinarySearch(provider.ModifierDescriptor.TargetPropertyName);

                if (propertyIndex < 0 ||
                    propertyIndex >= this.properties.Count)
                {
                    return;
                }

                SimulationProperty property = this.properties.Data[propertyIndex];
                if (property.PropertyDescriptor.IsSealed)
                {
                    return;
                }

                // A modifier bound on another object's source makes that source record this object
                // as a dependent to notify. Its operands are not ordered among this object's
                // properties, so the local order check is skipped.
                if (provider.ModifierDescriptor.IsBindOnSource && provider.DescriptorHolder.Context != this)
                {
                    provider.DescriptorHolder.Context.AddDependency(this);
                }
                else
                {
                    // Once an order exists, a local modifier may make the target depend on a
                    // property that is currently placed after it. checkDependancies detects this,
                    // and a fresh order is requested for the next Refresh. Before any order
                    // exists, the first Refresh builds one anyway.
                    if (this.orderedProperties != null)
                    {
                        if (!provider.ModifierDescriptor.ForEachPropertyOperand(checkDependancies, this, provider))
                        {
                            this.SetDirtyFlags(DirtyFlags.ModifierOrders);
                        }
                    }
                }

                // BinarySearch returns the complement of the insertion point when no equal key
                // exists. When an equal key exists, the provider is inserted at that match.
                int index = property.ModifierProviders.BinarySearch(provider, searchProvider);
                if (index < 0)
                {
                    index = ~index;
                }

                property.ModifierProviders.Insert(index, provider);

                this.SetPropertyDirty(propertyIndex);
            }
        }

        /// <summary>
        /// Inserts a property at its sorted index and shifts the bitmap and the evaluation order,
        /// so existing indices still refer to the same properties. Callers pass the complement of a
        /// failed BinarySearch.
        /// </summary>
        internal void Unsafe_AddProperty(int propertyIndex, SimulationProperty property)
        {
            // Each byte holds 8 bits. With 8 properties and one byte, adding a ninth grows the map
            // to two bytes before anything shifts.
            if (this.properties.Count >= this.propertyBits.Length * 8)
            {
                Array.Resize(ref this.propertyBits, this.propertyBits.Length + 1);
            }

            // Appending at the end needs no shifting, because no later bits exist.
            if (propertyIndex != Properties.Count)
            {
                // When everything moves up one place, bit 7 of each byte carries into bit 0 of the
                // next byte.
                byte bitter = 0x80;
                int index = propertyIndex / 8;
                int dec = propertyIndex % 8;

                // Captures the first byte's top bit before that byte is modified, since this bit
                // carries into the next byte.
                int wasRefreshed = this.propertyBits[index] & bitter;

                // Masks the bits at and above the insertion point, shifts them up one place and
                // ORs them back, so a set bit is carried to its new position and no bit is
                // cleared. Example: inserting at 3 into byte 0x10 masks with 0xF8 to get 0x10,
                // shifts it to 0x20, and the result is 0x30; the property that was at 4 is now at
                // 5 and is still dirty.
                byte tmp = (byte)(0xff << dec);
                tmp = (byte)(this.propertyBits[index] & tmp);
                tmp <<= 1;
                this.propertyBits[index] |= tmp;

                int newWasRefreshed = 0;
                // Every later byte moves up one bit as a whole and takes the previous byte's old
                // top bit as its bit 0. newWasRefreshed saves this byte's own top bit before the
                // shift discards it.
                for (index++; index < this.propertyBits.Length; index++)
                {
                    newWasRefreshed = this.propertyBits[index] & bitter;
                    this.propertyBits[index] <<= 1;

                    if (wasRefreshed > 0)
                    {
                        this.propertyBits[index]++;
                    }

                    wasRefreshed = newWasRefreshed;
                }
            }

            this.Properties.Insert(propertyIndex, property);

            // Existing order entries at or past the insertion point go up by one to follow their
            // properties. The new property is appended last in evaluation order; only a
            // proportional property forces a full reorder below.
            if (this.orderedProperties != null)
            {
                for (int i = 0; i < this.orderedProperties.Length; i++)
                {
                    if (this.orderedProperties[i] >= propertyIndex)
                    {
                        this.orderedProperties[i]++;
                    }
                }

                Array.Resize(ref this.orderedProperties, this.orderedProperties.Length + 1);
                this.orderedProperties[this.orderedProperties.Length - 1] = (byte)propertyIndex;
            }

            this.SetPropertyDirty(propertyIndex);

            this.SetDirtyFlags(DirtyFlags.Properties);

            // A proportional property reads its precomputed minimum and maximum properties, so
            // UpdatePropertiesOrder must place it after them.
            if (property is SimulationProperty_Proportional)
            {
                this.SetDirtyFlags(DirtyFlags.ModifierOrders);
            }

            // Inform debug context
            if (DebugInfo != null)
                DebugInfo.AddProperty(propertyIndex);
        }

        /// <summary>
        /// Attaches a child, detaching it from any previous parent first, and exchanges modifier
        /// providers in both directions.
        /// </summary>
        internal void Unsafe_AddChild(SimulationObject child)
        {
            if (child == null)
            {
                Diagnostics.LogWarning("Cannot add a null simulation object, ignoring...");
                return;
            }

            if (StaticString.IsNullOrEmpty(child.Name))
            {
                Diagnostics.LogWarning("Cannot add a simulation object with an empty name, ignoring...");
                return;
            }

            // The search matches by name, so a different object whose name is already present is
            // refused as well.
            int index = Children.BinarySearch((match) => match.Name.CompareTo(child.Name));
            if (index >= 0)
            {
                Diagnostics.Assert(
                    child.Parent == this,
                    string.Format(
                        "Parent object (name: '{0}') already has a child (name: '{1}'), but child has wrong parent information ({2}).",
                        this.Name,
                        child.Name,
                        (child.Parent == null) ? "null reference" : "parent name: '" + child.Parent.Name + "'"));

                Diagnostics.LogWarning("Cannot add a simulation object twice to the same parent, ignoring...");
                return;
            }

            // Detaching through the old parent withdraws the providers exchanged with it before
            // any new ones are applied.
            if (child.Parent != null)
            {
                Diagnostics.Assert(child.Parent != this);
                child.Parent.Unsafe_RemoveChild(child);
            }

            SimulationModifierProvider provider = null;

            // Providers whose path has the Root step at their current position only apply while
            // the child has no parent, so they are withdrawn from the child now.
            // Unsafe_RemoveChild applies them again when the child becomes a root once more.
            for (int i = 0; i < child.AscendantProviders.Count; i++)
            {
                provider = child.AscendantProviders[i];
                if (provider.ModifierDescriptor.Path.ContainsAt(Path<SimulationObject>.Root, provider.PathIndex))
                {
                    child.Unsafe_ApplyModifierProvider(provider, true);
                }
            }

            // ~index turns BinarySearch's complement back into the insertion point that keeps
            // Children sorted; the child then stops being a global root.
            child.Parent = this;
            this.Children.Insert(~index, child);
            SimulationGlobal.Unsafe_RemoveRoot(child);

            // One path context is taken from SimulationPathContext, reset for each provider, and
            // handed back once at the end.
            var pathContext = SimulationPathContext.GetPathContext();

            // The parent's downward providers are walked from the child, and the child's upward
            // providers are walked from the parent; each direction can be switched off by the
            // forward setting.
            if (this.ModifierForward != ModifierForwardType.ParentOnly)
            {
                for (int i = 0; i < this.DescendantProviders.Count; i++)
                {
                    pathContext.Reset(this.DescendantProviders[i], false);
                    pathContext.Traverse(child);
                }
            }

            if (child.ModifierForward != ModifierForwardType.ChildrenOnly)
            {
                for (int i = 0; i < child.AscendantProviders.Count; i++)
                {
                    pathContext.Reset(child.AscendantProviders[i], false);
                    pathContext.Traverse(this);
                }
            }

            SimulationPathContext.ReleasePathContext(pathContext);

            // Only a child that forwards upward makes the parent recompute. The Children flag
            // climbs the tree, and every property of the parent is marked dirty, which also alerts
            // its dependents and its own parent.
            if (child.ModifierForward != ModifierForwardType.ChildrenOnly)
            {
                SetDirtyFlags(DirtyFlags.Children);
                this.SetAllPropertyBitsDirty();

                // Tries to reduce RAM foot print
                this.TrimExcess();
                child.TrimExcess();
            }
        }

        /// <summary>
        /// Adds a ChildrenOnly child on a lighter path. Parent-side providers still flow down, but
        /// the child's upward providers, its Root-path providers and the parent's dirty state are
        /// all left alone.
        /// </summary>
        internal void Unsafe_AddChild_ModifierForwardType_ChildrenOnly(SimulationObject child)
        {
            if (child == null)
            {
                Diagnostics.LogWarning("Cannot add a null simulation object, ignoring...");
                return;
            }

            if (StaticString.IsNullOrEmpty(child.Name))
            {
                Diagnostics.LogWarning("Cannot add a simulation object with an empty name, ignoring...");
                return;
            }

            // Any other kind of child takes the full Unsafe_AddChild path.
            if (child.ModifierForward != ModifierForwardType.ChildrenOnly)
            {
                this.Unsafe_AddChild(child);
                return;
            }

            int index = Children.BinarySearch((match) => match.Name.CompareTo(child.Name));
            if (index >= 0)
            {
                Diagnostics.Assert(
                    child.Parent == this,
                    string.Format(
                        "Parent object (name: '{0}') already has a child (name: '{1}'), but child has wrong parent information ({2}).",
                        this.Name,
                        child.Name,
                        (child.Parent == null) ? "null reference" : "parent name: '" + child.Parent.Name + "'"));

                Diagnostics.LogWarning("Cannot add a simulation object twice to the same parent, ignoring...");
                return;
            }

            if (child.Parent != null)
            {
                Diagnostics.Assert(child.Parent != this);
                child.Parent.Unsafe_RemoveChild_ModifierForwardType_ChildrenOnly(child);
            }

            child.Parent = this;
            this.Children.Insert(~index, child);
            SimulationGlobal.Unsafe_RemoveRoot(child);

            var pathContext = SimulationPathContext.GetPathContext();

            if (this.ModifierForward != ModifierForwardType.ParentOnly)
            {
                for (int i = 0; i < this.DescendantProviders.Count; i++)
                {
                    pathContext.Reset(this.DescendantProviders[i], false);
                    pathContext.Traverse(child);
                }
            }

            SimulationPathContext.ReleasePathContext(pathContext);
        }

        /// <summary>
        /// Attaches a descriptor. It creates the descriptor's missing properties, tags this object
        /// with the descriptor name, applies the descriptor's modifiers starting from this object,
        /// and re-applies other providers that test that tag. A null descriptor is ignored.
        /// </summary>
        internal void Unsafe_AddDescriptor(SimulationDescriptor descriptor)
        {
            if (descriptor == null)
            {
                return;
            }

            // A property that already exists, for instance one made by another descriptor, is kept
            // as it is; only missing names are created, each at its sorted position.
            for (int i = 0; descriptor.SimulationPropertyDescriptors != null && i < descriptor.SimulationPropertyDescriptors.Length; i++)
            {
                int index = this.Properties.BinarySearch(descriptor.SimulationPropertyDescriptors[i].Name);
                if (index >= 0)
                {
                    continue;
                }

                this.Unsafe_AddProperty(~index, SimulationHelpers.CreateSimulationProperty(descriptor.SimulationPropertyDescriptors[i], this));
            }

            // Providers that test this tag are withdrawn while the old tag set still holds, then
            // re-applied after the tag is added, so each one is judged against the new set.
            this.CheckProvidersAgainstRemovingTag(descriptor.Name);

            this.Tags.AddTag(descriptor.Name);
            var pathContext = SimulationPathContext.GetPathContext();
            var descriptorHolder = new SimulationDescriptorHolder(this, descriptor);

            // Each modifier gets a new provider tied to this holder, and the traversal from this
            // object decides where it lands.
            if (descriptor.SimulationModifierDescriptors != null)
            {
                for (int i = 0; i < descriptor.SimulationModifierDescriptors.Length; i++)
                {
                    pathContext.Reset(new SimulationModifierProvider(descriptorHolder, descriptor.SimulationModifierDescriptors[i]), false);
                    pathContext.Traverse(this);
                }
            }

            SimulationPathContext.ReleasePathContext(pathContext);
            this.CheckProvidersAgainstNewTag(descriptor.Name);

            // The holder joins the list only after the tag checks, so CheckProvidersAgainstNewTag
            // does not apply this descriptor's own modifiers a second time.
            this.DescriptorHolders.Add(descriptorHolder);

            this.SetDirtyFlags(DirtyFlags.Tags);

            // Tries to reduce RAM foot print
            this.TrimExcess();
        }

        /// <summary>
        /// Copies data into the existing property of the same name and marks it dirty. The asserts
        /// only check that the argument has a name; a name with no property returns quietly.
        /// </summary>
        internal void Unsafe_CloneProperty(SimulationProperty propertyToClone)
        {
            Diagnostics.Assert(propertyToClone != null);
            Diagnostics.Assert(!StaticString.IsNullOrEmpty(propertyToClone.Name));

            int propertyIndex = this.Unsafe_GetPropertyIndex(propertyToClone.Name);

            if (propertyIndex < 0 ||
                propertyIndex >= this.properties.Count)
            {
                return;
            }

            var property = this.properties.Data[propertyIndex];

            Diagnostics.Assert(property != null);

            property.CloneProperty(propertyToClone);

            this.SetPropertyDirty(propertyIndex);
        }

        internal bool Unsafe_ContainsProperty(StaticString propertyName)
        {
            int propertyIndex = this.Unsafe_GetPropertyIndex(propertyName);

            return propertyIndex >= 0;
        }


        /// <summary>
        /// Returns the first matching holder's descriptor in attach order, or null if none matches.
        /// </summary>
        internal SimulationDescriptor Unsafe_GetDescriptorFromType(StaticString type)
        {
            SimulationDescriptorHolder holder = null;
            holder = this.DescriptorHolders.Find((match) => match.Descriptor.Type == type);
            if (holder == null)
            {
                return null;
            }

            return holder.Descriptor;
        }

        /// <summary>
        /// Lazy and without locking: filtering happens while the caller enumerates, so the lock has
        /// to be held for the whole loop.
        /// </summary>
        internal IEnumerable<SimulationDescriptor> Unsafe_GetDescriptorsFromType(StaticString type)
        {
            if (this.DescriptorHolders == null)
            {
                yield break;
            }

            foreach (var simulationDescriptorHolder in this.DescriptorHolders.Where((holder) => holder.Descriptor.Type == type))
            {
                if (simulationDescriptorHolder == null)
                {
                    continue;
                }

                yield return simulationDescriptorHolder.Descriptor;
            }
        }

        /// <summary>
        /// Returns StaticString.Empty when no attached descriptor has the type.
        /// </summary>
        internal StaticString Unsafe_GetDescriptorNameFromType(StaticString type)
        {
            SimulationDescriptorHolder holder = null;
            holder = this.DescriptorHolders.Find((match) => match.Descriptor.Type == type);
            if (holder == null)
            {
                return StaticString.Empty;
            }

            return holder.Descriptor.Name;
        }

        /// <summary>
        /// Throws on a null name or a null property list; a missing property returns null.
        /// </summary>
        internal SimulationProperty Unsafe_GetProperty(StaticString name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("Name");
            }

            if (this.Properties == null)
            {
                throw new ArgumentNullException("Properties");
            }

            int index = this.properties.BinarySearch(name);
            if (index >= 0)
            {
                return this.Properties.Data[index];
            }

            return null;
        }

        /// <summary>
        /// Computes a value through the refresh context with its third argument set to true and
        /// returns it without storing it into Value or touching dirty bits; a missing property
        /// gives 0.
        /// </summary>
        internal float Unsafe_GetPropertyBaseValue(StaticString name)
        {
            var property = this.Unsafe_GetProperty(name);
            if (property == null)
            {
                return 0.0f;
            }

            var context = SimulationPropertyRefreshContext.GetContext();
            context.Process(property, this, true, null);
            return context.CurrentValue;
        }

        /// <summary>
        /// A negative result is the complement of the position where the name would be inserted;
        /// callers use ~index as that position.
        /// </summary>
        internal int Unsafe_GetPropertyIndex(StaticString name)
        {
            return this.properties.BinarySearch(name);
        }

        internal float Unsafe_GetPropertyValue(StaticString name)
        {
            var property = this.Unsafe_GetProperty(name);
            if (property == null)
            {
                return 0.0f;
            }

            return property.Value;
        }

        /// <summary>
        /// A missing name gives a negative index, which reads as not dirty.
        /// </summary>
        internal bool Unsafe_IsPropertyDirty(StaticString propertyName)
        {
            return this.Unsafe_IsPropertyDirty(this.Unsafe_GetPropertyIndex(propertyName));
        }

        /// <summary>
        /// Refreshes bottom-up: dirty children first, then this object's order if modifiers changed
        /// it, then its dirty properties. Children are skipped entirely when the Children flag is
        /// off, and Dirty is cleared as a whole at the end.
        /// </summary>
        internal void Unsafe_Refresh()
        {
            if ((this.Dirty & (uint)DirtyFlags.Children) > 0)
            {
                for (int i = 0; i < this.Children.Count; i++)
                {
                    this.Children[i].Unsafe_Refresh();
                }
            }

            // Reordering must run before PropertiesRefresh, which walks orderedProperties; the
            // constructor's all-set Dirty makes sure it happens on the first Refresh.
            if ((this.Dirty & (uint)DirtyFlags.ModifierOrders) > 0)
            {
                this.UpdatePropertiesOrder();
            }

            if ((this.Dirty & (uint)DirtyFlags.Properties) > 0)
            {
                this.PropertiesRefresh();
            }

            this.Dirty = 0;
        }

        /// <summary>
        /// Removes holders starting from the last one. Properties still present afterwards keep
        /// their place but get a base value of 0.
        /// </summary>
        internal void Unsafe_RemoveAllDescriptors()
        {
            while (this.DescriptorHolders.Count > 0)
            {
                var descriptorHolder = this.DescriptorHolders[this.DescriptorHolders.Count - 1];
                this.RemoveDescriptor(descriptorHolder);
            }

            if (this.Properties != null)
            {
                for (int i = 0; i < this.Properties.Count; i++)
                {
                    this.Properties.Data[i].BaseValue = 0.0f;
                }

                this.SetDirtyFlags(DirtyFlags.Properties);
            }
        }

        /// <summary>
        /// Fast reset: clears dependencies, holders and tags directly, without path traversals or
        /// tag checks. Properties stay, each with base value 0, no modifiers and a dirty bit.
        /// </summary>
        internal void Unsafe_RemoveAllDescriptors_ModifierForwardType_ChildrenOnly()
        {
            this.dependencies.Clear();
            this.DescriptorHolders.Clear();
            this.tags.Clear();

            if (this.Properties != null)
            {
                SimulationModifierProvider modifierProvider;

                for (int i = 0; i < this.Properties.Count; i++)
                {
                    for (int j = 0; j < this.Properties.Data[i].ModifierProviders.Count; j++)
                    {
                        modifierProvider = this.Properties.Data[i].ModifierProviders[j];

                        // Each bind-on-source modifier from another object had counted a
                        // dependency on its source; that count is given back before the provider
                        // list is cleared.
                        if (modifierProvider.ModifierDescriptor.IsBindOnSource && modifierProvider.DescriptorHolder.Context != this)
                        {
                            modifierProvider.DescriptorHolder.Context.RemoveDependency(this);
                        }
                    }

                    this.Properties.Data[i].BaseValue = 0.0f;
                    this.Properties.Data[i].ModifierProviders.Clear();
                }

                for (int i = 0; i < this.propertyBits.Length; i++)
                {
                    this.propertyBits[i] = 0xff;
                }

                this.SetDirtyFlags(DirtyFlags.Properties);
            }
        }

        /// <summary>
        /// Detaches a direct child, undoing what Unsafe_AddChild did. A child that is not in the
        /// list is ignored.
        /// </summary>
        internal void Unsafe_RemoveChild(SimulationObject child)
        {
            if (child == null)
            {
                return;
            }

            // Contains uses Equals, which this class does not override, so the check is by
            // reference, unlike AddChild's search by name.
            if (!this.Children.Contains(child))
            {
                return;
            }

            var pathContext = SimulationPathContext.GetPathContext();

            // Withdrawal runs while the child is still linked, and each direction is gated by the
            // same forward settings as when the child was added.
            if (child.ModifierForward != ModifierForwardType.ChildrenOnly)
            {
                for (int i = 0; i < child.AscendantProviders.Count; i++)
                {
                    pathContext.Reset(child.AscendantProviders[i], true);
                    pathContext.Traverse(this);
                }
            }

            if (this.ModifierForward != ModifierForwardType.ParentOnly)
            {
                for (int i = 0; i < this.DescendantProviders.Count; i++)
                {
                    pathContext.Reset(this.DescendantProviders[i], true);
                    pathContext.Traverse(child);
                }
            }

            SimulationPathContext.ReleasePathContext(pathContext);

            // Unlinking makes the child a global root.
            child.Parent = null;
            this.Children.Remove(child);
            SimulationGlobal.Unsafe_AddRoot(child);

            // The child is a root again, so providers whose path has the Root step at their
            // position apply once more.
            for (int i = 0; i < child.AscendantProviders.Count; i++)
            {
                if (child.AscendantProviders[i].ModifierDescriptor.Path.ContainsAt(Path<SimulationObject>.Root, child.AscendantProviders[i].PathIndex))
                {
                    child.Unsafe_ApplyModifierProvider(child.AscendantProviders[i], false);
                }
            }

            // The parent recomputes whatever the child's forward setting is.
            this.SetDirtyFlags(DirtyFlags.Children);

            this.SetAllPropertyBitsDirty();
        }

        /// <summary>
        /// Undoes the ChildrenOnly add: the parent's downward providers are withdrawn and the child
        /// becomes a root again. Any other child goes through RemoveChild, the locked wrapper,
        /// which the owning thread is allowed to re-enter.
        /// </summary>
        internal void Unsafe_RemoveChild_ModifierForwardType_ChildrenOnly(SimulationObject child)
        {
            if (child == null)
            {
                return;
            }

            if (!this.Children.Contains(child))
            {
                return;
            }

            if (child.ModifierForward != ModifierForwardType.ChildrenOnly)
            {
                this.RemoveChild(child);
                return;
            }

            var pathContext = SimulationPathContext.GetPathContext();

            if (this.ModifierForward != ModifierForwardType.ParentOnly)
            {
                for (int i = 0; i < this.DescendantProviders.Count; i++)
                {
                    pathContext.Reset(this.DescendantProviders[i], true);
                    pathContext.Traverse(child);
                }
            }

            SimulationPathContext.ReleasePathContext(pathContext);

            child.Parent = null;
            this.Children.Remove(child);
            SimulationGlobal.Unsafe_AddRoot(child);
        }

        /// <summary>
        /// Matches by descriptor Name, so it removes the first holder in attach order whose
        /// descriptor has that name.
        /// </summary>
        internal bool Unsafe_RemoveDescriptor(SimulationDescriptor descriptor)
        {
            if (descriptor == null)
            {
                return false;
            }

            var descriptorHolder = this.DescriptorHolders.Find((match) => match.Descriptor.Name == descriptor.Name);
            if (descriptorHolder == null)
            {
                return false;
            }

            this.RemoveDescriptor(descriptorHolder);

            return true;
        }

        internal bool Unsafe_RemoveDescriptorByName(StaticString descriptorName)
        {
            var descriptorHolder = this.DescriptorHolders.Find((match) => match.Descriptor.Name == descriptorName);
            if (descriptorHolder == null)
            {
                return false;
            }

            this.RemoveDescriptor(descriptorHolder);

            return true;
        }

        internal bool Unsafe_RemoveDescriptorsByType(StaticString descriptorType)
        {
            bool result = false;
            // Walks backwards because RemoveDescriptor shrinks the list, which keeps the lower
            // indices still to be visited valid.
            for (int i = this.DescriptorHolders.Count - 1; i >= 0; i--)
            {
                if (this.DescriptorHolders[i].Descriptor.Type == descriptorType)
                {
                    result = true;
                    this.RemoveDescriptor(this.DescriptorHolders[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Children are sorted by name inside their parent, so only an object with no parent can be
        /// renamed.
        /// </summary>
        internal void Unsafe_Rename(StaticString newName)
        {
            if (this.Parent != null)
            {
                Diagnostics.LogWarning("Cannot rename the object as it already has a parent.");
                return;
            }

            this.Name = newName;
        }

        /// <summary>
        /// NaN, infinity or an empty name is logged and dropped, and a name with no property is
        /// silently ignored. The property is marked dirty only when the base value actually
        /// changes.
        /// </summary>
        internal void Unsafe_SetPropertyBaseValue(string propertyName, float value)
        {
            if (float.IsNaN(value) || float.IsInfinity(value) || string.IsNullOrEmpty(propertyName))
            {
                Diagnostics.LogError("The value '{0}' of property named '{1}' is invalid.", value.ToString(), propertyName != null ? propertyName : "null");
                return;
            }

            int propertyIndex = this.Unsafe_GetPropertyIndex((StaticString)propertyName);

            if (propertyIndex < 0 ||
                propertyIndex >= this.properties.Count)
            {
                return;
            }

            SimulationProperty property = this.properties.Data[propertyIndex];
            if (property.BaseValue != value)
            {
                property.BaseValue = value;
                this.SetPropertyDirty(propertyIndex);
            }
        }

        /// <summary>
        /// Re-evaluates providers that test the tag across this object and all its descendants,
        /// without adding the tag to any Tags list.
        /// </summary>
        internal void Unsafe_AddGlobalTag(StaticString tag)
        {
            this.CheckProvidersAgainstNewTag(tag);
            this.SetDirtyFlags(DirtyFlags.Tags);

            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].Unsafe_AddGlobalTag(tag);
            }
        }

        /// <summary>
        /// An index out of range, including a negative search result, reads as clean. Example:
        /// index 9 checks bit 1 of byte 1.
        /// </summary>
        internal bool Unsafe_IsPropertyDirty(int propertyIndex)
        {
            if (propertyIndex < 0 || propertyIndex >= this.properties.Count)
            {
                return false;
            }

            int index = propertyIndex / 8;
            int dec = propertyIndex % 8;
            byte chk = propertyBits[index];

            return ((chk & (1 << dec))) > 0;
        }

        /// <summary>
        /// Only a dirty property is recomputed. The refresh context computes the value, it is
        /// cached in Value, and the bit is cleared. The request id selects which context GetContext
        /// returns.
        /// </summary>
        internal void Unsafe_PropertyRefresh(int propertyIndex, int propertyContextRequestId = -1)
        {
            if (this.Unsafe_IsPropertyDirty(propertyIndex))
            {
                var context = SimulationPropertyRefreshContext.GetContext(propertyContextRequestId);

                var property = this.Properties.Data[propertyIndex];
                context.Process(property, this, false, null);
                property.Value = context.CurrentValue;

                this.SetPropertyBitRefreshed(propertyIndex);
            }
        }

        /// <summary>
        /// A missing name gives a negative index, which turns this call into a no-op.
        /// </summary>
        internal void Unsafe_PropertyRefresh(StaticString propertyName, int propertyContextRequestId = -1)
        {
            int propertyIndex = this.properties.BinarySearch(propertyName);
            this.Unsafe_PropertyRefresh(propertyIndex, propertyContextRequestId);
        }

        internal void Unsafe_RemoveGlobalTag(StaticString tag)
        {
            this.CheckProvidersAgainstRemovingTag(tag);
            this.SetDirtyFlags(DirtyFlags.Tags);

            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].Unsafe_RemoveGlobalTag(tag);
            }
        }

        /// <summary>
        /// Tears down the subtree: detaches from the parent, stops being a root, disposes children
        /// depth-first, removes descriptors and disposes properties. It does not take the Mutex,
        /// and with disposing set to false nothing runs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.Parent != null)
                {
                    this.Parent.Unsafe_RemoveChild(this);
                    this.Parent = null;
                }

                SimulationGlobal.RemoveRoot(this);

                if (this.Children != null)
                {
                    // Unsafe_RemoveChild turns each child into a parentless root, so the child's
                    // own Dispose skips the parent step and removes it from the roots again.
                    // Taking index 0 each time works because each removal shrinks the list.
                    while (this.Children.Count > 0)
                    {
                        SimulationObject child = this.Children[0];
                        this.Unsafe_RemoveChild(child);
                        child.Dispose();
                    }
                }

                if (this.DescriptorHolders != null)
                {
                    while (this.DescriptorHolders.Count > 0)
                    {
                        this.RemoveDescriptor(this.DescriptorHolders[0]);
                    }

                    this.DescriptorHolders.Clear();
                }

                if (this.Properties != null)
                {
                    foreach (SimulationProperty property in this.Properties)
                    {
                        property.Dispose();
                    }

                    this.Properties.Clear();
                    this.orderedProperties = new byte[0];
                }

                if (this.AscendantProviders != null)
                {
                    this.AscendantProviders.Clear();
                }

                if (this.DescendantProviders != null)
                {
                    this.DescendantProviders.Clear();
                }

                if (this.tags != null)
                {
                    this.Tags.Clear();
                }
            }
        }

        #endregion Methods
        #region Destructors

        ~SimulationObject()
        {
            this.Dispose(false);
        }

        #endregion Destructors

        #region Public Methods and Operators

        /// <summary>
        /// Readable snapshot, sorted by name at every level, so two equal trees print equal text
        /// whatever order things were added in. Headings are indented two spaces past the object
        /// line, and entries and nested children four.
        /// </summary>
        public void DumpAsText(StringBuilder content, string indent = "")
        {
            string indent1 = string.Intern(indent + "  ");
            string indent2 = string.Intern(indent + "    ");

            content.AppendFormat("{0}[{1}]\r\n", indent, this.Name);
            content.AppendFormat("{0}DESCRIPTORS ({1})\r\n", indent1, this.DescriptorHolders.Count);
            var descriptorHolders = new List<SimulationDescriptorHolder>(this.DescriptorHolders);
            descriptorHolders.Sort((a, b) => { return a.Descriptor.Name.CompareTo(b.Descriptor.Name); });
            for (int i = 0; i < descriptorHolders.Count; i++)
            {
                SimulationDescriptorHolder simulationDescriptorHolder = descriptorHolders[i];
                content.AppendFormat("{0}{1}\r\n", indent2, simulationDescriptorHolder.Descriptor.Name);
            }

            content.AppendFormat("{0}PROPERTIES ({1})\r\n", indent1, this.properties.Count);
            var properties = new List<SimulationProperty>(this.properties);
            properties.Sort((a, b) => { return a.Name.CompareTo(b.Name); });
            for (int i = 0; i < properties.Count; i++)
            {
                SimulationProperty simulationProperty = properties[i];
                // The value is written in the round-trip "R" format plus its four raw bytes. A
                // magnitude below float.Epsilon occurs only for zero or negative zero; its bytes
                // are taken from 0, so the sign of zero never shows up as a difference.
                content.AppendFormat("{0}{1} = {2} ({3})\r\n", indent2, simulationProperty.Name, simulationProperty.Value.ToString("R"), BitConverter.ToString(BitConverter.GetBytes((Math.Abs(simulationProperty.Value) < float.Epsilon ? 0 : simulationProperty.Value))));
            }

            // ChildrenOnly children are left out, and the printed count covers only the remaining
            // ones.
            var children = new List<SimulationObject>(this.Children.Where((so) => so.ModifierForward != ModifierForwardType.ChildrenOnly));
            content.AppendFormat("{0}CHILDREN ({1})\r\n", indent1, children.Count);
            children.Sort((a, b) => { return a.Name.CompareTo(b.Name); });
            for (int i = 0; i < children.Count; i++)
            {
                SimulationObject simulationObject = children[i];
                simulationObject.DumpAsText(content, indent2);
            }
        }

        /// <summary>
        /// Binary form of the same snapshot: the name, sorted descriptor names, sorted property
        /// names with values, then the bytes of each non-ChildrenOnly child joined on. No counts or
        /// lengths are recorded, so the bytes suit comparison rather than parsing.
        /// </summary>
        public byte[] DumpAsBytes()
        {
            MemoryStream memoryStream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(memoryStream))
            {
                writer.Write(this.Name);

                var descriptorHolders = new List<SimulationDescriptorHolder>(this.DescriptorHolders);
                descriptorHolders.Sort((a, b) => { return a.Descriptor.Name.CompareTo(b.Descriptor.Name); });
                for (int i = 0; i < descriptorHolders.Count; i++)
                {
                    SimulationDescriptorHolder simulationDescriptorHolder = descriptorHolders[i];
                    writer.Write(simulationDescriptorHolder.Descriptor.Name);
                }

                var properties = new List<SimulationProperty>(this.properties);
                properties.Sort((a, b) => { return a.Name.CompareTo(b.Name); });
                for (int i = 0; i < properties.Count; i++)
                {
                    SimulationProperty simulationProperty = properties[i];
                    writer.Write(simulationProperty.Name);
                    writer.Write(simulationProperty.Value);
                }

                var children = new List<SimulationObject>(this.Children);
                children.Sort((a, b) => { return a.Name.CompareTo(b.Name); });
                for (int i = 0; i < children.Count; i++)
                {
                    SimulationObject simulationObject = children[i];
                    if (simulationObject.ModifierForward != ModifierForwardType.ChildrenOnly)
                    {
                        writer.Write(simulationObject.DumpAsBytes());
                    }
                }
            }

            // ToArray still works on the MemoryStream even though disposing the writer closed it.
            var result = memoryStream.ToArray();

            memoryStream.Close();

            return result;
        }

        /// <summary>
        /// Restores state in the order the data needs: descriptors first, because they create the
        /// properties whose serialized base values come next, and tags last. Descriptors are looked
        /// up by name in the SimulationDescriptor database and names it lacks are skipped; values
        /// for properties that were never created are read and thrown away. Nothing here takes the
        /// lock.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            this.Name = reader.GetAttribute("Name");
            reader.ReadStartElement();
            var descriptorDatabase = Databases.GetDatabase<SimulationDescriptor>(false);
            SimulationDescriptor simulationDescriptor = null;
            reader.ReadStartElement("Descriptors");
            while (reader.IsStartElement("Descriptor"))
            {
                var descriptorName = reader.GetAttribute("Name");
                reader.ReadStartElement("Descriptor");
                if (descriptorDatabase != null && descriptorDatabase.TryGetValue(descriptorName, out simulationDescriptor))
                {
                    this.Unsafe_AddDescriptor(simulationDescriptor);
                }
            }
            reader.ReadEndElement("Descriptors");

            reader.ReadStartElement("Properties");
            while (reader.IsStartElement("Property"))
            {
                var propertyName = reader.GetAttribute("Name");

                reader.ReadStartElement("Property");
                float value = reader.ReadString<float>();
                if (!string.IsNullOrEmpty(propertyName))
                {
                    var property = this.Unsafe_GetProperty(propertyName);
                    if (property != null)
                    {
                        property.SetSerializedBaseValue(value);
                    }
                }

                reader.ReadEndElement("Property");
            }
            reader.ReadEndElement("Properties");

            // The whole tag string is parsed into Tags after the descriptors have already added
            // their name tags.
            var tags = reader.ReadElementString("Tags");
            if (!string.IsNullOrEmpty(tags))
            {
                this.Tags.ParseTags(tags);
            }
        }

        /// <summary>
        /// Writes only descriptors and properties marked serializable, by name. Property data comes
        /// from GetSerializedValue, which ReadXml feeds back through SetSerializedBaseValue.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Name", this.Name);

            writer.WriteStartElement("Descriptors");
            for (int i = 0; i < this.DescriptorHolders.Count; i++)
            {
                var holder = this.DescriptorHolders[i];
                if (holder.Descriptor.IsSerializable)
                {
                    writer.WriteStartElement("Descriptor");
                    writer.WriteAttributeString("Name", holder.Descriptor.Name);
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();

            writer.WriteStartElement("Properties");
            for (int i = 0; i < this.Properties.Count; i++)
            {
                var property = this.Properties.Data[i];

                if (property.IsSerializable)
                {
                    writer.WriteStartElement("Property");
                    writer.WriteAttributeString("Name", property.Name);
                    writer.WriteString(property.GetSerializedValue());
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();

            writer.WriteElementString("Tags", this.Tags.ToString());
        }
        #endregion Public Methods and Operators

        #region Private Methods and Operators

        /// <summary>
        /// Adds a dependent or raises its count by one; a new entry also trims the list's spare
        /// capacity.
        /// </summary>
        private void AddDependency(SimulationObject dependency)
        {
            for (int i = 0; i < this.dependencies.Count; i++)
            {
                if (this.dependencies[i].Dependency == dependency)
                {
                    // SimulationObjectDependency is a struct, thus it is an immutable object!
                    this.dependencies[i] = new SimulationObjectDependency(dependency, this.dependencies[i].ReferenceCount + 1);

                    return;
                }
            }

            this.dependencies.Add(new SimulationObjectDependency(dependency, 1));
            this.dependencies.TrimExcess();
        }

        /// <summary>
        /// Re-checks clean properties that come after the given position in evaluation order, asks
        /// each one whether it needs a refresh, and marks those that do. The default of -1 checks
        /// the whole order. If anything became dirty, or a position was given because a property
        /// was just dirtied, the check spreads to dependents and the parent, which scan from the
        /// start; it stops at objects where nothing new turns dirty.
        /// </summary>
        private void CheckForDirtyProperties(int orderedPropertyIndex = -1)
        {
            bool dirty = false;

            // Before the first order is built there is nothing to walk.
            if (this.orderedProperties == null || this.properties == null)
            {
                return;
            }

            for (int i = orderedPropertyIndex + 1; i < this.orderedProperties.Length; i++)
            {
                int pidx = this.orderedProperties[i];
                if (this.Unsafe_IsPropertyDirty(pidx))
                {
                    continue;
                }

                var property = this.properties.Data[pidx];
                if (property.NeedRefresh(this))
                {
                    dirty = true;
                    this.SetPropertyBitDirty(pidx);
                }
            }

            if (dirty || orderedPropertyIndex >= 0)
            {
                this.SetDirtyFlags(DirtyFlags.Properties);

                for (int i = 0; i < this.dependencies.Count; i++)
                {
                    this.dependencies[i].Dependency.CheckForDirtyProperties();
                }

                if (this.Parent != null)
                {
                    this.Parent.CheckForDirtyProperties();
                }
            }
        }

        /// <summary>
        /// After a tag appears on this object, re-applies every provider whose path tests that tag
        /// at the step that concerns this object. These are the parent's downward providers, the
        /// children's upward providers, and this object's own modifiers whose path starts with the
        /// tag.
        /// </summary>
        private void CheckProvidersAgainstNewTag(StaticString tag)
        {
            var pathContext = SimulationPathContext.GetPathContext();

            if (this.Parent != null)
            {
                for (int i = 0; i < this.Parent.DescendantProviders.Count; i++)
                {
                    if (this.Parent.DescendantProviders[i].ModifierDescriptor.Path.ContainsAt(tag, this.Parent.DescendantProviders[i].PathIndex))
                    {
                        pathContext.Reset(this.Parent.DescendantProviders[i], false);
                        pathContext.Traverse(this);
                    }
                }
            }

            int index = 0;
            for (int i = 0; i < this.Children.Count; i++)
            {
                for (int j = 0; j < this.Children[i].AscendantProviders.Count; j++)
                {
                    // An upward provider's PathIndex may point at a FirstParent step, in which
                    // case the tag test belongs to the next step. Example: with PathIndex 2 and
                    // FirstParent at step 2, the tag is looked for at step 3.
                    index = this.Children[i].AscendantProviders[j].PathIndex;

                    if (this.Children[i].AscendantProviders[j].ModifierDescriptor.Path.ContainsAt(Path<SimulationObject>.FirstParent, index))
                    {
                        index++;
                    }

                    if (this.Children[i].AscendantProviders[j].ModifierDescriptor.Path.ContainsAt(tag, index))
                    {
                        pathContext.Reset(this.Children[i].AscendantProviders[j], false);
                        pathContext.Traverse(this);
                    }
                }
            }

            for (int i = 0; i < DescriptorHolders.Count; i++)
            {
                if (this.DescriptorHolders[i].Descriptor.SimulationModifierDescriptors == null)
                {
                    continue;
                }

                for (int j = 0; j < this.DescriptorHolders[i].Descriptor.SimulationModifierDescriptors.Length; j++)
                {
                    var simulationModifierDescriptor = this.DescriptorHolders[i].Descriptor.SimulationModifierDescriptors[j];
                    if (simulationModifierDescriptor.Path.ContainsAt(tag, 0))
                    {
                        pathContext.Reset(new SimulationModifierProvider(this.DescriptorHolders[i], simulationModifierDescriptor), false);
                        pathContext.Traverse(this);
                    }
                }
            }

            SimulationPathContext.ReleasePathContext(pathContext);
        }

        /// <summary>
        /// Mirror of CheckProvidersAgainstNewTag with removing set, run before a tag disappears. It
        /// handles this object's own modifiers first, then the children's upward providers, then
        /// the parent's downward providers.
        /// </summary>
        private void CheckProvidersAgainstRemovingTag(StaticString tag)
        {
            var pathContext = SimulationPathContext.GetPathContext();
            for (int i = 0; i < DescriptorHolders.Count; i++)
            {
                if (this.DescriptorHolders[i].Descriptor.SimulationModifierDescriptors == null)
                {
                    continue;
                }

                for (int j = 0; j < this.DescriptorHolders[i].Descriptor.SimulationModifierDescriptors.Length; j++)
                {
                    var simulationModifierDescriptor = this.DescriptorHolders[i].Descriptor.SimulationModifierDescriptors[j];
                    if (simulationModifierDescriptor.Path.ContainsAt(tag, 0))
                    {
                        pathContext.Reset(new SimulationModifierProvider(this.DescriptorHolders[i], simulationModifierDescriptor), true);
                        pathContext.Traverse(this);
                    }
                }
            }

            int index = 0;
            for (int i = 0; i < this.Children.Count; i++)
            {
                for (int j = 0; j < this.Children[i].AscendantProviders.Count; j++)
                {
                    index = this.Children[i].AscendantProviders[j].PathIndex;

                    if (this.Children[i].AscendantProviders[j].ModifierDescriptor.Path.ContainsAt(Path<SimulationObject>.FirstParent, index))
                    {
                        index++;
                    }

                    if (this.Children[i].AscendantProviders[j].ModifierDescriptor.Path.ContainsAt(tag, index))
                    {
                        pathContext.Reset(this.Children[i].AscendantProviders[j], true);
                        pathContext.Traverse(this);
                    }
                }
            }

            if (this.Parent != null)
            {
                for (int i = 0; i < this.Parent.DescendantProviders.Count; i++)
                {
                    if (this.Parent.DescendantProviders[i].ModifierDescriptor.Path.ContainsAt(tag, this.Parent.DescendantProviders[i].PathIndex))
                    {
                        pathContext.Reset(this.Parent.DescendantProviders[i], true);
                        pathContext.Traverse(this);
                    }
                }
            }

            SimulationPathContext.ReleasePathContext(pathContext);
        }

        /// <summary>
        /// Places everything the given property reads before it in propertyOrdered, where the
        /// property now sits at propertyIndex. Reads are the named minimum and maximum of a
        /// proportional property plus every operand of its modifiers. Returns false after logging
        /// when it finds a cycle or an unknown operand.
        /// </summary>
        private bool InsertDependencies(int propertyIndex, SimulationProperty property, List<SimulationProperty> propertyOrdered)
        {
            SimulationModifierProvider provider = null;
            List<StaticString> operands = new List<StaticString>();

            if (property is SimulationProperty_Proportional)
            {
                SimulationProperty_Proportional proportional = property as SimulationProperty_Proportional;

                // PrecomputedMaximum and PrecomputedMinimum count as dependencies only when they
                // hold a property name.
                if (proportional.ProportionalDescriptor.PrecomputedMaximum is StaticString && !this.InsertDependancy(ref propertyIndex, property, proportional.ProportionalDescriptor.PrecomputedMaximum as StaticString, propertyOrdered))
                {
                    Diagnostics.LogWarning("A cylic reference have been found in the modifiers of the properties {0}.", property.Name);
                    return false;
                }

                if (proportional.ProportionalDescriptor.PrecomputedMinimum is StaticString && !this.InsertDependancy(ref propertyIndex, property, proportional.ProportionalDescriptor.PrecomputedMinimum as StaticString, propertyOrdered))
                {
                    Diagnostics.LogWarning("A cylic reference have been found in the modifiers of the properties {0}.", property.Name);
                    return false;
                }
            }

            for (int i = 0; i < property.ModifierProviders.Count; i++)
            {
                provider = property.ModifierProviders[i];
                operands.Clear();
                provider.ModifierDescriptor.FillListWithOperand(operands);
                for (int j = 0; j < operands.Count; j++)
                {
                    // Operands of a modifier bound on another object's source are not ordered
                    // here; that source is tracked through dependencies instead.
                    if (provider.ModifierDescriptor.IsBindOnSource && provider.DescriptorHolder.Context != this)
                    {
                        continue;
                    }

                    if (!this.InsertDependancy(ref propertyIndex, property, operands[j], propertyOrdered))
                    {
                        Diagnostics.LogWarning("A cylic reference have been found in the modifiers of the properties {0}.", property.Name);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Makes sure one dependency sits before the property. If it is already placed before it,
        /// nothing happens; if it is placed at or after it, that is a cycle. Otherwise the
        /// dependency goes in at the property's position, pushing the property one place later, its
        /// own dependencies are placed recursively, and propertyIndex is updated to where the
        /// property ended up. Example: [A] with A reading B gives [B, A] and index 1; if B then
        /// reads A, A sits at 1, which is not before B at 0, so the result is false.
        /// </summary>
        private bool InsertDependancy(ref int propertyIndex, SimulationProperty property, StaticString dependancyPropertyName, List<SimulationProperty> propertyOrdered)
        {
            var dependancy = this.Unsafe_GetProperty(dependancyPropertyName);
            if (dependancy == null)
            {
                Diagnostics.LogError("Invalid target name: {0} on object {1}.", dependancyPropertyName, this.Name);
                return false;
            }

            int depIndex = propertyOrdered.IndexOf(dependancy);
            if (depIndex >= 0)
            {
                if (depIndex >= propertyIndex)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            propertyOrdered.Insert(propertyIndex, dependancy);
            if (!this.InsertDependencies(propertyIndex, dependancy, propertyOrdered))
            {
                return false;
            }

            propertyIndex = propertyOrdered.IndexOf(property);
            return true;
        }

        /// <summary>
        /// Recomputes dirty properties in evaluation order, so operands are refreshed before the
        /// properties that read them. It assumes orderedProperties has one entry per property.
        /// </summary>
        private void PropertiesRefresh()
        {
            for (int i = 0; i < this.Properties.Count; i++)
            {
                this.Unsafe_PropertyRefresh((int)this.orderedProperties[i]);
            }
        }

        /// <summary>
        /// Lowers a dependent's count and drops the entry when it reaches zero; an unknown object
        /// is ignored.
        /// </summary>
        private void RemoveDependency(SimulationObject dependency)
        {
            for (int i = 0; i < this.dependencies.Count; i++)
            {
                if (this.dependencies[i].Dependency == dependency)
                {
                    // SimulationObjectDependency is a struct, thus it is an immutable object!
                    this.dependencies[i] = new SimulationObjectDependency(dependency, this.dependencies[i].ReferenceCount - 1);

                    if (this.dependencies[i].ReferenceCount == 0)
                    {
                        this.dependencies.RemoveAt(i);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Withdraws the holder's modifiers, removes the holder, deletes properties that no
        /// remaining descriptor declares, and finally removes the name tag if no other holder
        /// carries a descriptor of the same name.
        /// </summary>
        private void RemoveDescriptor(SimulationDescriptorHolder descriptorHolder)
        {
            if (descriptorHolder == null)
            {
                return;
            }

            if (descriptorHolder.Descriptor == null)
            {
                return;
            }

            var pathContext = SimulationPathContext.GetPathContext();

            if (descriptorHolder.Descriptor.SimulationModifierDescriptors != null)
            {
                for (int i = 0; i < descriptorHolder.Descriptor.SimulationModifierDescriptors.Length; i++)
                {
                    // Each withdrawal builds a fresh provider; the removal code matches on
                    // descriptor and source object, so it still finds the provider that was added.
                    pathContext.Reset(new SimulationModifierProvider(descriptorHolder, descriptorHolder.Descriptor.SimulationModifierDescriptors[i]), true);
                    pathContext.Traverse(this);
                }
            }

            SimulationPathContext.ReleasePathContext(pathContext);

            Diagnostics.Assert(this.DescriptorHolders != null);
            this.DescriptorHolders.Remove(descriptorHolder);

            if (descriptorHolder.Descriptor.SimulationPropertyDescriptors != null)
            {
                for (int i = 0; i < descriptorHolder.Descriptor.SimulationPropertyDescriptors.Length; i++)
                {
                    // The index is looked up again every time, because earlier removals shift
                    // later properties down.
                    int propertyIndex = this.Properties.BinarySearch(descriptorHolder.Descriptor.SimulationPropertyDescriptors[i].Name);
                    if (propertyIndex < 0)
                    {
                        continue;
                    }

                    // A property declared by any remaining descriptor stays, along with its base
                    // value and providers.
                    bool shared = false;
                    for (int j = 0; j < DescriptorHolders.Count; j++)
                    {
                        if (this.DescriptorHolders[j].Descriptor.SimulationPropertyDescriptors == null)
                        {
                            continue;
                        }

                        for (int k = 0; k < this.DescriptorHolders[j].Descriptor.SimulationPropertyDescriptors.Length; k++)
                        {
                            if (this.DescriptorHolders[j].Descriptor.SimulationPropertyDescriptors[k].Name == descriptorHolder.Descriptor.SimulationPropertyDescriptors[i].Name)
                            {
                                shared = true;
                                break;
                            }
                        }
                    }

                    if (shared)
                    {
                        continue;
                    }

                    this.RemovePropertyAt(propertyIndex);
                }
            }

            // Remove tag
            bool hasNameTag = false;
            for (int i = 0; i < this.DescriptorHolders.Count; i++)
            {
                if (this.DescriptorHolders[i].Descriptor.Name == descriptorHolder.Descriptor.Name)
                {
                    hasNameTag = true;
                    break;
                }
            }

            // Providers that test the tag are withdrawn while the old tag set holds, the tag is
            // removed, and providers mentioning it are then re-applied against the set without it.
            if (!hasNameTag)
            {
                this.CheckProvidersAgainstRemovingTag(descriptorHolder.Descriptor.Name);

                this.Tags.RemoveTag(descriptorHolder.Descriptor.Name);

                this.CheckProvidersAgainstNewTag(descriptorHolder.Descriptor.Name);

                this.SetDirtyFlags(DirtyFlags.Tags);
            }
        }

        /// <summary>
        /// Deletes a property and adjusts the order so the remaining entries still point at the
        /// same properties.
        /// </summary>
        private void RemovePropertyAt(int propertyIndex)
        {
            var property = this.properties.Data[propertyIndex];

            int lowMask = (1 << (propertyIndex % 8)) - 1;
            for (int i = propertyIndex / 8; i < this.propertyBits.Length; i++)
            {
                int bits = this.propertyBits[i];
                if (i == propertyIndex / 8)
                {
                    bits = (bits & lowMask) | ((bits >> 1) & ~lowMask);
                }
                else
                {
                    bits >>= 1;
                }

                if (i + 1 < this.propertyBits.Length && (this.propertyBits[i + 1] & 1) != 0)
                {
                    bits |= 0x80;
                }

                this.propertyBits[i] = (byte)bits;
            }

            // Each provider whose holder belongs to another object releases one dependency count
            // on that object.
            for (int i = 0; i < property.ModifierProviders.Count; i++)
            {
                if (property.ModifierProviders[i].ModifierDescriptor.IsBindOnSource && property.ModifierProviders[i].DescriptorHolder.Context != this)
                {
                    property.ModifierProviders[i].DescriptorHolder.Context.RemoveDependency(this);
                }
            }

            property.ModifierProviders.Clear();

            // Entries above the removed index drop by one, the removed entry is skipped, and later
            // entries slide one place left before the array shrinks. Example: [2,0,1] with index 0
            // removed becomes [1,0,0] and then [1,0].
            if (this.orderedProperties != null)
            {
                bool found = false;
                for (int i = 0; i < this.orderedProperties.Length; i++)
                {
                    if (this.orderedProperties[i] > propertyIndex)
                    {
                        this.orderedProperties[i]--;
                    }
                    else if (this.orderedProperties[i] == propertyIndex)
                    {
                        found = true;
                        continue;
                    }

                    if (found)
                    {
                        this.orderedProperties[i - 1] = this.orderedProperties[i];
                    }
                }

                Array.Resize(ref this.orderedProperties, this.orderedProperties.Length - 1);
            }

            // The order is rebuilt on the next Refresh, which also marks every value for
            // recomputation.
            this.SetDirtyFlags(DirtyFlags.ModifierOrders | DirtyFlags.Properties);

            // The property leaves the list only after the steps above have read it at its index.
            this.properties.RemoveAt(propertyIndex);

            // Inform debug context
            if (DebugInfo != null)
                DebugInfo.RemovePropertyAt(propertyIndex);
        }

        /// <summary>
        /// Marks every bit, including spare ones past the last property, then lets dependents and
        /// the parent look for values that now need a refresh.
        /// </summary>
        private void SetAllPropertyBitsDirty()
        {
            for (int i = 0; i < this.propertyBits.Length; i++)
            {
                this.propertyBits[i] = 0xff;
            }

            this.SetDirtyFlags(DirtyFlags.Properties);

            for (int i = 0; i < this.dependencies.Count; i++)
            {
                this.dependencies[i].Dependency.CheckForDirtyProperties();
            }

            if (this.Parent != null)
            {
                this.Parent.CheckForDirtyProperties();
            }
        }

        /// <summary>
        /// The Children flag climbs toward the root and stops at the first ancestor that already
        /// has it; that ancestor's own ancestors were flagged when it got the flag this way.
        /// </summary>
        private void SetDirtyFlags(DirtyFlags newFlag)
        {
            this.Dirty |= (uint)newFlag;

            if (this.Parent != null)
            {
                if ((this.Parent.Dirty & (uint)DirtyFlags.Children) == 0)
                {
                    this.Parent.SetDirtyFlags(DirtyFlags.Children);
                }
            }
        }

        /// <summary>
        /// Only a clean property triggers this work: its bit is set, the Properties flag is set,
        /// and properties ordered after it, which may read it, are scanned. A property missing from
        /// the order gives -1, which scans the whole order.
        /// </summary>
        private void SetPropertyDirty(int propertyIndex)
        {
            if (!this.Unsafe_IsPropertyDirty(propertyIndex))
            {
                this.SetPropertyBitDirty(propertyIndex);

                this.SetDirtyFlags(DirtyFlags.Properties);

                if (this.orderedProperties != null)
                {
                    int orderPropertyIndex = Array.IndexOf(this.orderedProperties, (byte)propertyIndex);
                    this.CheckForDirtyProperties(orderPropertyIndex);
                }
            }
        }

        /// <summary>
        /// Example: property 10 sets bit 2 of byte 1.
        /// </summary>
        private void SetPropertyBitDirty(int propertyIndex)
        {
            int index = propertyIndex / 8;
            int dec = propertyIndex % 8;
            byte chk = this.propertyBits[index];

            this.propertyBits[index] = (byte)(chk | (1 << dec));
        }

        private void SetPropertyBitRefreshed(int propertyIndex)
        {
            int index = propertyIndex / 8;
            int dec = propertyIndex % 8;
            byte chk = this.propertyBits[index];

            this.propertyBits[index] = (byte)(chk & ~(1 << dec));
        }

        /// <summary>
        /// Shrinks every list's capacity to its count after a structural change.
        /// </summary>
        private void TrimExcess()
        {
            this.AscendantProviders.TrimExcess();

            this.Children.TrimExcess();

            this.DescendantProviders.TrimExcess();

            this.DescriptorHolders.TrimExcess();

            this.Tags.TrimExcess();

            this.dependencies.TrimExcess();

            for (int i = 0; i < this.Properties.Count; i++)
            {
                this.Properties.Data[i].ModifierProviders.TrimExcess();
            }
        }

        /// <summary>
        /// Rebuilds the evaluation order by depth-first placement. Properties are popped from a
        /// stack, so the last one in name order is considered first; each one not yet placed is
        /// appended, and its dependencies are inserted ahead of it. On a cycle or an unknown
        /// operand it falls back to name order; either way every property is marked dirty
        /// afterwards.
        /// </summary>
        private void UpdatePropertiesOrder()
        {
            if (this.orderedProperties == null ||
                this.orderedProperties.Length != this.Properties.Count)
            {
                // The array is reallocated only when its length no longer matches the property
                // count.
                this.orderedProperties = new byte[this.Properties.Count];
            }

            var propertyToAdd = new Stack<SimulationProperty>(this.Properties);
            var propertyOrdered = new List<SimulationProperty>();
            while (propertyToAdd.Count > 0)
            {
                var property = propertyToAdd.Pop();
                if (propertyOrdered.Contains(property))
                {
                    continue;
                }

                int propertyIndex = propertyOrdered.Count;
                propertyOrdered.Add(property);
                if (!this.InsertDependencies(propertyIndex, property, propertyOrdered))
                {
                    for (int i = 0; i < this.orderedProperties.Length; i++)
                    {
                        this.orderedProperties[i] = (byte)i;
                    }

                    this.SetAllPropertyBitsDirty();
                    return;
                }
            }

            for (int i = 0; i < propertyOrdered.Count; i++)
            {
                // Converts each placed property back to its sorted index; the byte cast limits
                // indices to 0 to 255.
                byte idx = (byte)(this.Unsafe_GetPropertyIndex(propertyOrdered[i].Name));
                this.orderedProperties[i] = idx;
            }

            this.SetAllPropertyBitsDirty();
        }

        #endregion Private Methods and Operators
    }
}
