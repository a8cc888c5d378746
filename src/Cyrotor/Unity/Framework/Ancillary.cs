#pragma warning disable 0067

using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using Cyrotor;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace Cyrotor.Unity.Framework
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class AncillaryAttribute : Attribute
	{
	}

	/// <summary>
	/// Base class for ancillary which bindings are checked in a queue.
	/// </summary>
	public abstract class Ancillary : Cyrotor.Unity.Framework.Behaviour
	{
		#region Constructors

		public Ancillary()
		{ }

		~Ancillary()
		{ }

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value indicating whether this instance has been ignited.
		/// </summary>
		public bool HasBeenIgnited { get; private set; }

		/// <summary>
		/// Gets the last error.
		/// </summary>
		public int LastError { get; private set; }

		/// <summary>
		/// Gets the last message
		/// </summary>
		public string LastMessage { get; private set; }

		#endregion

		#region Events

		public virtual IEnumerator BindServices()
		{
			yield return null;
		}

		public virtual IEnumerator Ignite()
		{
			if (this.HasBeenIgnited == true)
			{
				yield break;
			}

			this.SetLastError(0, "Igniting...");

			if (typeof(IService).IsAssignableFrom(this.GetType()))
			{
				yield return this.BindServices();
			}

			this.HasBeenIgnited = true;
			this.enabled = true;
		}

		#region UNITY MEHTODS

		protected override void Awake()
		{
			base.Awake();

			this.HasBeenIgnited = false;
			this.enabled = false;
		}

		#endregion

		public void Release()
		{
			if (this.HasBeenIgnited == false)
			{
				return;
			}

			this.Releasing();

			this.HasBeenIgnited = false;
			this.enabled = false;
		}

		#endregion Methods

		#region Methods

		protected IEnumerator BindService<T>(Action<T> action) where T : class, IService
		{
			T service = Services.GetService<T>();
			while (service == null)
			{
				yield return null;
				service = Services.GetService<T>();
			}

			if (action != null)
			{
				action(service);
			}
		}

		protected virtual void Releasing()
		{ }

		/// <summary>
		/// Sets the last error.
		/// </summary>
		/// <param name="error">The error.</param>
		protected void SetLastError(
			int error)
		{
			this.LastError = error;
		}

		/// <summary>
		/// Sets the last error.
		/// </summary>
		/// <param name="error">The error.</param>
		/// <param name="message">The message.</param>
		protected void SetLastError(
			int error,
			string message)
		{
			this.LastError = error;
			if (error != 0)
			{
				Diagnostics.LogError(message);
			}
		}

		/// <summary>
		/// Sets the last error.
		/// </summary>
		/// <param name="error">The error.</param>
		/// <param name="format">The format.</param>
		/// <param name="args">The args.</param>
		protected void SetLastError(
			int error,
			string format,
			params object[] args)
		{
			this.LastError = error;
			if (error != 0)
			{
				Diagnostics.LogError(format, args);
			}
		}

		/// <summary>
		/// Sets the last message.
		/// </summary>
		/// <param name="message">The message.</param>
		[Conditional("ENABLE_PROFILER")]
		protected void SetLastMessage(
			string message)
		{
			this.LastMessage = message;
		}

		/// <summary>
		/// Sets the last message.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="args">The args.</param>
		[Conditional("ENABLE_PROFILER")]
		protected void SetLastMessage(
			string format,
			params object[] args)
		{
			this.LastMessage = string.Format(format, args);
		}

		#endregion Methods
	}
}

#pragma warning restore 0067
