using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Settings kept as strings under slash-separated keys ("Settings/Video/Fullscreen"). A registry
	/// file is XML whose nested elements spell the keys and whose leaf texts are the values.
	/// </summary>
	public class Registry
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public void Clear()
		{
			this.values.Clear();
		}

		public T GetValue<T>(StaticString key, T defaultValue)
		{
			string storedValue;
			if (key == null || !this.values.TryGetValue(key.ToString(), out storedValue))
			{
				return defaultValue;
			}

			try
			{
				return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(storedValue);
			}
			catch (Exception)
			{
				Diagnostics.LogWarning("Registry value '{0}' of key '{1}' is not a {2}.", storedValue, key, typeof(T).Name);
				return defaultValue;
			}
		}

		public void SetValue<T>(StaticString key, T value)
		{
			this.values[key.ToString()] = Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads the values of a registry file; with clear set, the values held before are dropped
		/// first, and a prefix, when given, is put before each key read.
		/// </summary>
		public void Import(string path, bool clear, string prefix)
		{
			XmlDocument document = new XmlDocument();
			document.Load(path);
			if (clear)
			{
				this.Clear();
			}

			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				this.Import(node, prefix);
			}
		}

		/// <summary>
		/// Writes every value to a registry file that Import reads back.
		/// </summary>
		public void Export(string path)
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateElement("Registry"));
			List<string> keys = new List<string>(this.values.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string key in keys)
			{
				XmlElement element = document.DocumentElement;
				foreach (string name in key.Split('/'))
				{
					XmlElement child = element[name];
					if (child == null)
					{
						child = (XmlElement)element.AppendChild(document.CreateElement(name));
					}

					element = child;
				}

				element.InnerText = this.values[key];
			}

			document.Save(path);
		}

		private void Import(XmlNode node, string prefix)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				return;
			}

			string key = string.IsNullOrEmpty(prefix) ? node.Name : prefix + "/" + node.Name;
			if (node.SelectSingleNode("*") == null)
			{
				this.values[key] = node.InnerText;
				return;
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				this.Import(child, key);
			}
		}
	}
}
