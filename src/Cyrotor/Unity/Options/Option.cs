/*
 * Wraps one reflected property of a provider object as an editable option, with a snapshot for
 * undo and an optional pending value for latent options. The static GetOptions overloads scan a
 * provider's properties (or those declared on its interfaces) for an OptionTypeAttribute and build
 * one Option per match, optionally sorted by Priority. Reads and writes go through Value, GetValue
 * and SetValue. For latent options these touch only the pending value until Commit writes it to
 * the property. Store runs in the constructor, so every Option starts with a snapshot that Restore
 * can return to.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Cyrotor.Unity.Framework;

using UnityEngine;

namespace Cyrotor.Unity.Options
{
	public class Option
	{
		/// <summary>
		/// True only when the constructor found a matching Check method; a property with
		/// OptionTypeConstrainedAttribute but no such method counts as unconstrained.
		/// </summary>
		public bool Constrained
		{
			get
			{
				return (this.checkConstraint != null);
			}
		}

		public OptionTypeAttribute OptionTypeAttribute { get; private set; }

		public string PropertyName { get { return PropertyInfo.Name; } }

		public object Value
		{
			get
			{
				return this.GetValue();
			}
			set
			{
				this.SetValue(value);
			}
		}

		#region Private

		/// <summary>
		/// Snapshot taken by Store, first from the constructor, and written back through Value by
		/// Restore.
		/// </summary>
		object backupValue;

		/// <summary>
		/// Pending value for Latent options; null means nothing is cached, so the next GetValue
		/// seeds it from the property.
		/// </summary>
		object latentValue;

		MethodInfo checkConstraint;

		private PropertyInfo PropertyInfo { get; set; }

		private object Provider { get; set; }
		#endregion

		#region Constructors
		private Option(object provider, PropertyInfo propertyInfo, OptionTypeAttribute optionTypeAttribute)
		{
			Diagnostics.Assert(provider != null);
			Diagnostics.Assert(propertyInfo != null);
			Diagnostics.Assert(optionTypeAttribute != null);

			this.Provider = provider;
			this.PropertyInfo = propertyInfo;
			this.OptionTypeAttribute = optionTypeAttribute;

			var constrainedProperties = (OptionTypeConstrainedAttribute[])propertyInfo.GetCustomAttributes(typeof(OptionTypeConstrainedAttribute), true);
			if (constrainedProperties.Length > 0)
			{
				// For a property named Volume this looks for CheckVolume, public or non-public, on
				// the provider's runtime type; if none exists checkConstraint stays null.
				string name = "Check" + propertyInfo.Name;
				BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod;
				this.checkConstraint = this.Provider.GetType().GetMethod(name, bindingFlags);
			}

			// Runs last so the property is readable; for latent options, reading through Value
			// here also seeds latentValue with the current property value.
			this.Store();
		}
		#endregion

		#region Methods

		public static Option[] GetOptions(object provider, bool sortByPriority = false)
		{
			if (provider == null)
			{
				return new Option[0];
			}

			List<Option> options = new List<Option>();

			// Only public instance properties of the runtime type are scanned, and the first
			// OptionTypeAttribute found on a property is used.
			BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy | BindingFlags.GetProperty | BindingFlags.SetProperty;
			PropertyInfo[] properties = provider.GetType().GetProperties(bindingFlags);
			foreach (PropertyInfo propertyInfo in properties)
			{
				var attributes = (OptionTypeAttribute[])propertyInfo.GetCustomAttributes(typeof(OptionTypeAttribute), true);
				if (attributes.Length > 0)
				{
                    options.Add(new Option(provider, propertyInfo, attributes[0]));
				}
			}

			// Orders by ascending Priority; List.Sort is not stable, so options with equal
			// Priority may come back in any order.
			if (sortByPriority && options.Count >= 2)
			{
				options.Sort(
					(Option left, Option right) =>
					{
						return left.OptionTypeAttribute.Priority.CompareTo(right.OptionTypeAttribute.Priority);
					}
				);
			}

			return options.ToArray();
		}

        public static Option[] GetOptions(IService serviceProvider, bool sortByPriority = false)
		{
			if (serviceProvider == null)
			{
				return new Option[0];
			}

			List<Option> options = new List<Option>();

			BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy | BindingFlags.GetProperty | BindingFlags.SetProperty;
            // Scans every interface the runtime type implements, not the class itself, so only
            // properties declared on an interface become options.
            foreach (Type serviceInterface in serviceProvider.GetType().GetInterfaces())
			{
				PropertyInfo[] properties = serviceInterface.GetProperties(bindingFlags);
				foreach (PropertyInfo propertyInfo in properties)
				{
					var attributes = (OptionTypeAttribute[])propertyInfo.GetCustomAttributes(typeof(OptionTypeAttribute), true);
					if (attributes.Length > 0)
					{
                        options.Add(new Option(serviceProvider, propertyInfo, attributes[0]));
					}
				}
			}

			if (sortByPriority && options.Count >= 2)
			{
				options.Sort(
					(Option left, Option right) =>
					{
						return left.OptionTypeAttribute.Priority.CompareTo(right.OptionTypeAttribute.Priority);
					}
				);
			}

			return options.ToArray();
		}

        public static Option[] GetOptions(object serviceProvider, Type type, bool getInterfaces = true, bool sortByPriority = false)
		{
            if (serviceProvider == null)
			{
				return new Option[0];
			}

			// The type must be the provider's own type or one of its bases or interfaces, so that
			// its PropertyInfo objects can be invoked on the provider.
			if (type == null || !type.IsAssignableFrom(serviceProvider.GetType()))
			{
				return new Option[0];
			}

            List<Type> types = new List<Type>();
            types.Add(type);
            // Needed because GetProperties on an interface does not return properties of the
            // interfaces it extends, while GetInterfaces lists all of them.
            if (getInterfaces)
            {
                types.AddRange(type.GetInterfaces());
            }

			List<Option> options = new List<Option>();

			BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy | BindingFlags.GetProperty | BindingFlags.SetProperty;
            foreach (Type tipe in types)
			{
				PropertyInfo[] properties = tipe.GetProperties(bindingFlags);
				foreach (PropertyInfo propertyInfo in properties)
				{
					var attributes = (OptionTypeAttribute[])propertyInfo.GetCustomAttributes(typeof(OptionTypeAttribute), true);
					if (attributes.Length > 0)
					{
                        options.Add(new Option(serviceProvider, propertyInfo, attributes[0]));
					}
				}
			}

			if (sortByPriority && options.Count >= 2)
			{
				options.Sort(
					(Option left, Option right) =>
					{
						return left.OptionTypeAttribute.Priority.CompareTo(right.OptionTypeAttribute.Priority);
					}
				);
			}

			return options.ToArray();
		}

        public static Option[] GetOptions<T>(bool sortByPriority = false) where T : class, IService
        {
            // T is an IService, so this binds to the interface-scanning overload; an unregistered
            // service gives null and hence an empty array.
            T serviceProvider = Services.GetService<T>();
            return GetOptions(serviceProvider, sortByPriority);
        }

		/// <summary>
		/// Writes the pending value only if it differs by Equals from the property, then clears it
		/// either way. Example: the property holds 1.0 and the pending value is 0.5, so it writes
		/// 0.5 and returns true. With an equal pending value it returns false without writing.
		/// </summary>
		public bool Commit()
		{
			if (this.OptionTypeAttribute.Latent && this.latentValue != null)
			{
				object current = this.PropertyInfo.GetValue(this.Provider, null);
				bool modified = !this.latentValue.Equals(current);
				if (modified)
				{
					this.PropertyInfo.SetValue(this.Provider, this.latentValue, null);
				}
				this.latentValue = null;
				return modified;
			}
			return false;
		}

		/// <summary>
		/// Invokes the parameterless Check method on the provider. A bool result maps true to Ok
		/// and false to FailedUnknown. Any other return type, or no method at all, yields Ok.
		/// </summary>
		public OptionTypeConstrainedResult CheckConstraint()
		{
			if (this.checkConstraint != null)
			{
				var i = this.checkConstraint.Invoke(this.Provider, null);
				if (this.checkConstraint.ReturnType == typeof(OptionTypeConstrainedResult))
				{
					return (OptionTypeConstrainedResult)i;
				}
				else if (this.checkConstraint.ReturnType == typeof(Boolean))
				{
					return ((Boolean)i) ? OptionTypeConstrainedResult.Ok : OptionTypeConstrainedResult.FailedUnknown;
				}
			}
			return OptionTypeConstrainedResult.Ok;
		}

		/// <summary>
		/// Latent options return the pending value, seeding it from the property on first read; any
		/// exception while reading yields null.
		/// </summary>
		public object GetValue()
		{
			try
			{
				if (this.OptionTypeAttribute.Latent)
				{
					if (this.latentValue == null)
					{
						this.latentValue = this.PropertyInfo.GetValue(this.Provider, null);
					}
					return this.latentValue;
				}
				return this.PropertyInfo.GetValue(this.Provider, null);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Converts with Convert.ChangeType, so a float property holding 2.6 read as int gives 3; a
		/// failed read or conversion gives default(T).
		/// </summary>
		public T GetValue<T>()
		{
			try
			{
				if (this.OptionTypeAttribute.Latent)
				{
					if (this.latentValue == null)
					{
						this.latentValue = this.PropertyInfo.GetValue(this.Provider, null);
					}
					return (T)Convert.ChangeType(this.latentValue, typeof(T));
				}

				object currentValue = this.PropertyInfo.GetValue(this.Provider, null);
				T currentValueAsType = (T)Convert.ChangeType(currentValue, typeof(T));
				return currentValueAsType;
			}
			catch
			{
				return default(T);
			}
		}

		/// <summary>
		/// Goes through the Value setter, so a latent option only gets its pending value reset and
		/// needs Commit to reach the property.
		/// </summary>
		public void Restore()
		{
			this.Value = this.backupValue;
		}

		/// <summary>
		/// Converts to the property type first, so an int 3 stored into a float property becomes
		/// 3f. A null result is skipped. Any conversion or setter exception is swallowed, which
		/// leaves the property and the pending value unchanged.
		/// </summary>
		public void SetValue(object value)
		{
			try
			{
				object valueConverted = Convert.ChangeType(value, this.PropertyInfo.PropertyType);
				if (valueConverted != null)
				{
					if (this.OptionTypeAttribute.Latent)
					{
						this.latentValue = valueConverted;
					}
					else
					{
						this.PropertyInfo.SetValue(this.Provider, valueConverted, null);
					}
				}
			}
			catch (InvalidCastException)
			{
			}
			catch
			{

			}
		}

		/// <summary>
		/// Reads through Value, so a latent option with a pending edit snapshots that edit rather
		/// than the property.
		/// </summary>
		public void Store()
		{
			this.backupValue = this.Value;
		}
		#endregion
	}
}
