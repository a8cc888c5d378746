using System;
using System.Collections;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Base of the scene's managers. The application runs BindServices on each manager as a
	/// coroutine once the scene is up; a manager waits there for the services it needs and then
	/// registers its own.
	/// </summary>
	public abstract class Manager : Behaviour
	{
		public int LastError { get; private set; }

		public string LastMessage { get; private set; }

		public virtual IEnumerator BindServices()
		{
			yield break;
		}

		/// <summary>
		/// Waits, frame after frame, until a service of type T is registered, then hands it to the action.
		/// </summary>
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

		internal void Release()
		{
			this.Releasing();
		}

		protected virtual void Releasing()
		{
		}

		protected void SetLastError(int error)
		{
			this.LastError = error;
		}

		protected void SetLastError(int error, string message)
		{
			this.SetLastError(error, "{0}", message);
		}

		protected void SetLastError(int error, string format, params object[] args)
		{
			this.LastError = error;
			this.LastMessage = string.Format(format, args);
			if (error != Error.None)
			{
				Diagnostics.LogError(this.LastMessage);
			}
			else
			{
				Diagnostics.Log(this.LastMessage);
			}
		}
	}
}
