/*
 * Wraps a SimulationObject and forwards property reads, child and descriptor changes, refresh and
 * XML serialization to it, adding change events on top. Descriptor adds, removes and swaps raise
 * DescriptorCollectionChanged, but only while CanNotifyChange is true; Refresh raises Refreshed
 * unless called silently. Most forwarding methods log an error and return a default (0, false or
 * nothing) when no object is wrapped. The wrapped object is disposed only by an explicit Dispose;
 * the finalizer just drops the reference. The implicit conversion lets a wrapper, or null, be
 * passed wherever a SimulationObject is expected.
 */
namespace Cyrotor.Unity.Simulation
{
    using Cyrotor.Xml;
    using Cyrotor.Xml.Serialization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using UnityEngine;

    /// <summary>
    /// Pairs a SimulationObject with a reference count. Because this is a struct, Increment and
    /// Decrement change only the copy they run on, so an element read through a List indexer must
    /// be written back to keep the new count.
    /// </summary>
    public struct SimulationObjectDependency
    {
        public SimulationObject Dependency;

        public int ReferenceCount;

        public SimulationObjectDependency(SimulationObject dependancy, int referenceCount)
        {
            Dependency = dependancy;
            ReferenceCount = referenceCount;
        }

        public void Increment()
        {
            this.ReferenceCount++;
        }

        public void Decrement()
        {
            this.ReferenceCount--;
        }
    }

    public class SimulationObjectWrapper : IDisposable, IXmlSerializable
    {
        /// <summary>
        /// Set once by Dispose(bool) so that a second Dispose or the finalizer does nothing.
        /// </summary>
        protected bool isDisposed;
        /// <summary>
        /// Unity serializes this field but hides it in the inspector; the property below is the
        /// only public access.
        /// </summary>
        [HideInInspector, SerializeField]
        private SimulationObject simulationObject;

        public SimulationObjectWrapper(SimulationObject simulationObject)
        {
            // This constructor rejects null, unlike the protected one, which leaves the wrapped
            // object unset.
            if (simulationObject == null)
            {
                throw new ArgumentNullException("simulationObject");
            }

            this.SimulationObject = simulationObject;

            this.CanNotifyChange = true;
        }

        public SimulationObjectWrapper(StaticString name)
        {
            this.SimulationObject = new SimulationObject(name);

            this.CanNotifyChange = true;
        }

        /// <summary>
        /// Leaves SimulationObject null, so until Init or ReadXml supplies an object, the
        /// forwarding methods log errors or throw.
        /// </summary>
        protected SimulationObjectWrapper()
        {
            this.CanNotifyChange = true;
        }

        public event PropertiesRefreshedEventHandler Refreshed;

        public event CollectionChangeEventHandler DescriptorCollectionChanged;

        /// <summary>
        /// Reads the wrapper element, creates an object from the Name attribute if none is wrapped
        /// yet, fills it from the nested element, then refreshes it so computed values match the
        /// loaded base values.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            if (this.simulationObject == null)
            {
                string name = reader.GetAttribute("Name");

                // ReadElementSerializable fills an existing instance through the ref argument,
                // which is why an object must exist before that call.
                this.simulationObject = new SimulationObject(name);
            }

            reader.ReadElementSerializable(ref this.simulationObject);
            if (this.simulationObject != null)
            {
                // Refreshes the object directly rather than through Refresh, so no Refreshed event
                // is raised while loading.
                this.simulationObject.Refresh();
            }
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            Diagnostics.Assert(this.SimulationObject != null);

            // Copied into a local of type IXmlSerializable because the ref parameter needs a
            // variable of exactly that type.
            IXmlSerializable simulationObject = this.SimulationObject;
            writer.WriteElementSerializable(ref simulationObject);
        }

        ~SimulationObjectWrapper()
        {
            // Passes false, so the finalizer never disposes the wrapped object; it only clears the
            // reference.
            this.Dispose(false);
        }

        /// <summary>
        /// Gates only DescriptorCollectionChanged; Refreshed is controlled solely by Refresh's
        /// silent argument.
        /// </summary>
        public bool CanNotifyChange { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public StaticString Name
        {
            get { return this.SimulationObject != null ? this.SimulationObject.Name : StaticString.Empty; }
        }

        public SimulationObject SimulationObject
        {
            get { return this.simulationObject; }
            private set { this.simulationObject = value; }
        }

        /// <summary>
        /// Gives a wrapper built with the protected constructor its object; on a wrapper that
        /// already has one, it replaces the reference with a new object of the given name.
        /// </summary>
        public void Init(StaticString name)
        {
            this.SimulationObject = new SimulationObject(name);

            this.CanNotifyChange = true;
        }

        /// <summary>
        /// Links the wrapped objects, not the wrappers, so the child's events stay on the child
        /// wrapper.
        /// </summary>
        public void AddChild(SimulationObjectWrapper simulationObjectWrapper)
        {
            this.SimulationObject.AddChild(simulationObjectWrapper.SimulationObject);
        }

        /// <summary>
        /// With silent set to true the descriptor is still added but no change event is raised, for
        /// example when building up many descriptors at once.
        /// </summary>
        public void AddDescriptor(SimulationDescriptor descriptor, bool silent = false)
        {
            Diagnostics.Assert(null != this.SimulationObject, "[SimulationObjectWrapper] AddDescriptor: cannot add a descriptor when the simulation object is null.");

            this.SimulationObject.AddDescriptor(descriptor);

            if (false == silent)
            {
                this.OnDescriptorCollectionChanged(descriptor, CollectionChangeAction.Add);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        public virtual SimulationDescriptor GetDescriptorFromType(StaticString type)
        {
            return this.SimulationObject.GetDescriptorFromType(type);
        }

        public IEnumerable<SimulationDescriptor> GetDescriptorsFromType(StaticString type)
        {
            return this.SimulationObject.GetDescriptorsFromType(type);
        }

        public virtual StaticString GetDescriptorNameFromType(StaticString type)
        {
            return this.SimulationObject.GetDescriptorNameFromType(type);
        }

        public virtual float GetPropertyBaseValue(StaticString propertyName)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return 0f;
            }

            return this.SimulationObject.GetPropertyBaseValue(propertyName);
        }

        public virtual float GetPropertyValue(StaticString propertyName)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return 0f;
            }

            return this.SimulationObject.GetPropertyValue(propertyName);
        }

        public virtual bool HasProperty(StaticString propertyName)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return false;
            }

            // A negative index means the property is absent.
            return this.SimulationObject.GetPropertyIndex(propertyName) >= 0;
        }

        /// <summary>Refresh the simulation object wrapped in this instance.</summary>
        /// <param name="silent">If true, all events potentially raised by this method call are inhibited.</param>
        public virtual void Refresh(bool silent = false)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return;
            }

            // Refreshes the wrapped object first, so Refreshed handlers read up-to-date values.
            this.SimulationObject.Refresh();

            if (false == silent)
            {
                this.OnRefreshed();
            }
        }

        public void RemoveChild(SimulationObjectWrapper simulationObjectWrapper)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return;
            }

            this.SimulationObject.RemoveChild(simulationObjectWrapper.SimulationObject);
        }

        public bool RemoveDescriptor(SimulationDescriptor descriptor)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return false;
            }

            bool result = this.SimulationObject.RemoveDescriptor(descriptor);
            // The event is raised with the removed descriptor after removal, whatever the returned
            // result.
            this.OnDescriptorCollectionChanged(descriptor, CollectionChangeAction.Remove);

            return result;
        }

        public bool RemoveDescriptorByName(StaticString descriptorNames)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return false;
            }

            bool result = this.SimulationObject.RemoveDescriptorByName(descriptorNames);
            // The event carries null as its element, because this call names descriptors rather
            // than passing one.
            this.OnDescriptorCollectionChanged(null, CollectionChangeAction.Remove);

            return result;
        }

        public bool RemoveDescriptorByType(StaticString type)
        {
            // A null or empty type throws before the wrapped-object check, so this method throws
            // where its siblings only log.
            if (StaticString.IsNullOrEmpty(type))
            {
                throw new ArgumentNullException("type");
            }

            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return false;
            }

            bool result = this.SimulationObject.RemoveDescriptorsByType(type);
            // Several descriptors may go at once, so the event element is null here too.
            this.OnDescriptorCollectionChanged(null, CollectionChangeAction.Remove);

            return result;
        }

        public void SetPropertyBaseValue(StaticString propertyName, float value)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return;
            }

            this.SimulationObject.SetPropertyBaseValue((string)propertyName, value);
        }

        public void Rename(StaticString newName)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return;
            }

            this.SimulationObject.Rename(newName);
        }

        /// <summary>
        /// Replaces the descriptors of the incoming descriptor's type with that descriptor. For
        /// example, if type "Class" holds "A", swapping in "B" removes every "Class" descriptor,
        /// adds "B" and raises one Refresh event; swapping "A" for "A" returns early with no event.
        /// </summary>
        public void SwapDescriptor(SimulationDescriptor descriptor)
        {
            if (this.SimulationObject == null)
            {
                Diagnostics.LogError("The simulation object is null.");
                return;
            }

            if (descriptor == null)
            {
                return;
            }

            SimulationDescriptor oldDescriptor = this.SimulationObject.GetDescriptorFromType(descriptor.Type);
            // Matching names mean the swap would change nothing, so both the removal and the event
            // are skipped.
            if (oldDescriptor != null && oldDescriptor.Name == descriptor.Name)
            {
                return;
            }

            if (oldDescriptor != null)
            {
                this.simulationObject.RemoveDescriptorsByType(descriptor.Type);
            }

            this.SimulationObject.AddDescriptor(descriptor);

            // Raised as a single Refresh action rather than a Remove followed by an Add.
            this.OnDescriptorCollectionChanged(descriptor, CollectionChangeAction.Refresh);
        }

        /// <summary>
        /// Standard dispose pattern: the wrapped object is disposed only when disposing is true;
        /// the reference is cleared in both cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    if (this.SimulationObject != null)
                    {
                        this.SimulationObject.Dispose();
                    }
                }
                this.SimulationObject = null;
                this.isDisposed = true;
            }
        }

        protected virtual void OnDescriptorCollectionChanged(SimulationDescriptor descriptor, CollectionChangeAction action)
        {
            // Handlers are skipped while CanNotifyChange is false, so changes made then are never
            // reported later.
            if (this.CanNotifyChange && this.DescriptorCollectionChanged != null)
            {
                this.DescriptorCollectionChanged(this, new CollectionChangeEventArgs(action, descriptor));
            }
        }

        protected virtual void OnRefreshed()
        {
            if (this.Refreshed != null)
            {
                this.Refreshed(this);
            }
        }

        /// <summary>
        /// A null wrapper converts to null instead of throwing.
        /// </summary>
        public static implicit operator SimulationObject(SimulationObjectWrapper simulationObjectWrapper)
        {
            if (simulationObjectWrapper == null)
            {
                return null;
            }

            return simulationObjectWrapper.SimulationObject;
        }

        #region Nested type: PropertiesRefreshedEventHandler

        /// <summary>
        /// Occurs when the <see cref="SimulationObjectWrapper"/> refreshes.
        /// </summary>
        public delegate void PropertiesRefreshedEventHandler(object sender);

        #endregion
    }
}
