using System;
using System.Collections;
using System.IO;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// The class the engine calls first. It loads the registry, brings up the managers of its
	/// scene (each one binds its services in a coroutine of its own), raises OnApplicationUpdate
	/// every frame, keeps track of the focus, and releases the managers and saves the registry
	/// when it goes.
	/// </summary>
	[Diagnostics.Tag("Application")]
	public class Application : Behaviour
	{
		public string RegistryFileName = "Registry.xml";

		static Application()
		{
			Application.HasFocus = true;
			Application.Registry = new Registry();
		}

		public static event Action OnApplicationUpdate;

		public static bool DebugNetwork { get; set; }

		public static bool HasFocus { get; private set; }

		public static Registry Registry { get; private set; }

		private string RegistryPath
		{
			get { return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, this.RegistryFileName); }
		}

		protected override void Awake()
		{
			base.Awake();

			Application.Registry.Clear();
			if (File.Exists(this.RegistryPath))
			{
				Application.Registry.Import(this.RegistryPath, true, null);
			}
		}

		protected override IEnumerator Start()
		{
			foreach (Manager manager in this.GetComponentsInChildren<Manager>())
			{
				Diagnostics.Log("Binding the services of '{0}'...", manager.GetType().Name);
				UnityCoroutine.StartCoroutine(manager, manager.BindServices());
			}

			yield break;
		}

		private void Update()
		{
			if (Application.OnApplicationUpdate != null)
			{
				Application.OnApplicationUpdate();
			}
		}

		private void OnApplicationFocus(bool focus)
		{
			Application.HasFocus = focus;
		}

		private void OnDestroy()
		{
			foreach (Manager manager in this.GetComponentsInChildren<Manager>())
			{
				manager.Release();
			}

			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(this.RegistryPath));
			Application.Registry.Export(this.RegistryPath);
		}
	}
}
