/*
 * Scans an asset bundle folder during service binding and loads each *.assetbundle file in turn
 * through a WWW file URL. It logs the names in the bundle's listing asset, then unloads the bundle
 * again. Only after all files are handled does the manager register itself as
 * IResourceManagementService. The Load methods forward to UnityEngine.Resources.Load.
 */
#region Header

using System;
using System.Collections;
using System.Collections.Generic;

using Cyrotor;
using Cyrotor.Unity.Framework;

using UnityEngine;

#endregion

namespace Cyrotor.Unity.Resources
{
	// Represents the listing of the provided asset bundle.
	public class AssetBundleListing : ScriptableObject
	{
		public string[] Names;
	}

	public class ResourceManager : Manager, IResourceManagementService
	{
		// Relative path to the root of all Asset Bundles
		public string AssetBundlesFolder = "Public/AssetBundles";

		public ResourceManager()
		{
		}

		public override IEnumerator BindServices()
		{
			yield return base.BindServices();

			yield return LoadAssetBundles();

			Services.AddService<IResourceManagementService>(this);
		}

		public UnityEngine.Object Load(string path)
		{
			return UnityEngine.Resources.Load(path);
		}

		public UnityEngine.Object Load(string path, System.Type type)
		{
			return UnityEngine.Resources.Load(path, type);
		}

		private IEnumerator LoadAssetBundle(string url)
		{
			SetLastError(0, "Loading asset bundle from url '{0}'...", url);

			/* See http://unity3d.com/support/documentation/ScriptReference/WWW.html */
			WWW www = new WWW(url);
			yield return www;

			if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
			{
				Diagnostics.LogWarning("Failed to load asset bundle from url '" + url + "': " + www.error);
				www.Dispose();
				yield break;
			}

			AssetBundle bundle = www.assetBundle;

			AssetBundleListing listing = bundle.Load("#AssetBundleListing") as AssetBundleListing;
			if (listing != null)
			{
				foreach (string name in listing.Names)
				{
					UnityEngine.Debug.Log("-- " + name);
				}
			}

			// Unload(true) also unloads objects loaded from the bundle, so nothing from it stays
			// loaded once the listing is logged.
			www.assetBundle.Unload(true);
			www.Dispose();
		}

		private IEnumerator LoadAssetBundles()
		{
			string applicationPath = Cyrotor.Unity.Framework.Path.GetFullPath(AssetBundlesFolder);

			string[] files = null;
			// A missing or unreadable folder throws here. The exception is swallowed and the
			// method ends with no bundles loaded.
			try
			{
				files = System.IO.Directory.GetFiles(applicationPath, "*.assetbundle");
			}
			catch
			{ }

			if (files == null)
			{
				yield break;
			}

			if (files.Length == 0)
			{
				yield break;
			}

			foreach (string file in files)
			{
				string url = "file://" + file.Replace('\\', '/');

				Coroutine coroutine = Coroutine.StartCoroutine(LoadAssetBundle(url), null);

				// The child coroutine is stepped by hand once per frame, so bundles load strictly
				// one after another.
				while (!coroutine.IsFinished)
				{
					coroutine.Run();
					yield return null;
				}
			}

		}
	}
}
