/*
 * Rebuilds a renderer's materials from a Material mapping node. When the node names a shader found
 * in Resources, each material is replaced by a new one on that shader, and a short name taken from
 * the old material's name is kept. Texture slots are then filled from Resources paths built from
 * the evaluated node attributes, that short name and a per-slot key. The edited array is assigned
 * back to the renderer at the end.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Unity.View.Mapping.Xml;
using Cyrotor.Unity.View.Mapping.Xml.Advanced;
using UnityEngine;

namespace Cyrotor.Unity.View.Mapping.AddIns
{
	public class GameObjectMaterialAddIn : SimulationObjectTraversal.AddIn
	{
		/// <summary>
		/// Maps a texture-file key to the shader property it fills; the key is appended to each
		/// candidate path, so "_NORM" loads into "_BumpMap".
		/// </summary>
		private Dictionary<string, string> correspondence;

		public GameObjectMaterialAddIn()
		{
			this.correspondence = new Dictionary<string, string>();
			this.correspondence.Add("_DIFF", "_MainTex");
			this.correspondence.Add("_ILUM", "_SelfIlluminMap");
			this.correspondence.Add("_NORM", "_BumpMap");
			this.correspondence.Add("_OPA", "_AlphaMap");
			this.correspondence.Add("_SPEC", "_SpecMap");
		}

		public override void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
		{
			Renderer component = gameObject.GetComponent<Renderer>();
			if (component == null) return;
			if (node is XmlGameObjectMaterialNode)
			{
				XmlGameObjectMaterialNode xmlGameObjectMaterialNode = node as XmlGameObjectMaterialNode;
				
				Material[] materials = component.materials;
				List<string> materialNames = new List<string>(materials.Length);
				
				if (!string.IsNullOrEmpty(xmlGameObjectMaterialNode.ShaderName))
				{
					string shaderName = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.ShaderName).ToString();
					Shader shader = UnityEngine.Resources.Load(shaderName) as Shader;
					if (shader != null)
					{
						for (int i = 0; i < materials.Length; i++)
						{
							string name = materials[i].name;
							materials[i] = new Material(shader);
							
							// Short name derivation: "Rock-baseTop (Instance)" becomes
							// "Rock-baseTop", then "Top"; "Wall-A" becomes "A"; a name with no '-'
							// stays whole.
							name = name.Replace("(Instance)", string.Empty).Trim();
							
							
							if (name.Contains("-base"))
							{
								name = name.Substring(name.IndexOf("-base") + "-base".Length);
							}
							else
							{
								int lastIndexOfMinus = name.LastIndexOf('-');
								if (lastIndexOfMinus != -1)
								{
									name = name.Substring(lastIndexOfMinus + 1);
								}
							}
							
							materialNames.Add(name);
						}
						
					}
				}
				
				string directory = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Path).ToString();
				// Backslashes become '/' and a trailing '/' is added, so "a\b" yields "a/b/"; an
				// empty path stays empty.
				if (!directory.Equals(string.Empty))
				{
					directory = directory.Replace('\\', '/');
					if (!directory.EndsWith("/"))
					{
						directory += '/';
					}
				}
				string prefix = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Prefix).ToString();
				string baseName = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Name).ToString();
				string suffix = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Suffix).ToString();
				// materialNames is only filled when a shader loaded, so without one no textures
				// are set. With directory "Units/", baseName "Tank", suffix "_v2", short name
				// "Hull" and key "_DIFF", the tries are "Units/Tank_v2Hull_DIFF", then
				// "Units/TankHull_DIFF", then "Units/Tank_aHull_DIFF".
				for (int j = 0; j < materialNames.Count; j++)
				{
					string textureName = directory + prefix + baseName + suffix + materialNames[j];
					foreach (KeyValuePair<string, string> current in this.correspondence)
					{
						if (!this.SetTexture(ref materials[j], textureName + current.Key, current.Value))
						{
							string fallbackTextureName = directory + prefix + baseName + materialNames[j];
							if (!this.SetTexture(ref materials[j], fallbackTextureName + current.Key, current.Value))
							{
								fallbackTextureName = directory + prefix + baseName + "_a" + materialNames[j];
								this.SetTexture(ref materials[j], fallbackTextureName + current.Key, current.Value);
							}
						}
					}
				}
				component.materials = materials;
			}
		}

		/// <summary>
		/// Returns true when the material lacks the property, so no fallback path is tried for it;
		/// returns false only when the property exists but no Texture2D loads from path.
		/// </summary>
		private bool SetTexture(ref Material material, string path, string materialProperty)
		{
			if (material.HasProperty(materialProperty))
			{
				Texture2D texture2D = UnityEngine.Resources.Load(path) as Texture2D;
				if (texture2D != null)
				{
					material.SetTexture(materialProperty, texture2D);
					return true;
				}
				return false;
			}
			return true;
		}
	}
}
