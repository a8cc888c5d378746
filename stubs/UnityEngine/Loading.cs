// Part of the stand-in for the Unity engine: file downloads, asset bundles and layer names.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Reads a file:// (or plain path) URL at once; it is done when created.</summary>
    public partial class WWW
    {
        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
            try
            {
                this.bytes = File.ReadAllBytes(path);
            }
            catch (Exception exception)
            {
                this.error = exception.Message;
            }
        }

        public string url { get; private set; }

        public byte[] bytes { get; private set; }

        public string error { get; private set; }

        public void Dispose()
        {
            this.bytes = null;
        }

        public bool isDone
        {
            get { return true; }
        }

        /// <summary>The stand-in reads no bundle format: a bundle holds the file's bytes and no assets.</summary>
        public AssetBundle assetBundle
        {
            get { return this.bytes == null ? null : new AssetBundle(this.bytes); }
        }
    }

    public partial class AssetBundle : Object
    {
        private byte[] bytes;

        public AssetBundle(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public Object Load(string name)
        {
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            this.bytes = null;
        }
    }

    public partial struct LayerMask
    {
        private static readonly string[] BuiltinLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(BuiltinLayers, layerName);
        }
    }
}
