using System;
using System.Collections.Generic;
using Cyrotor.Unity.View.Mapping.Xml;
using Cyrotor.Unity.View.Mapping.Xml.Advanced;
using UnityEngine;

namespace Cyrotor.Unity.View.Mapping.AddIns
{
	public class GameObjectMaterialAddIn : SimulationObjectTraversal.AddIn
	{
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
				List<string> list = new List<string>(materials.Length);
				
				if (!string.IsNullOrEmpty(xmlGameObjectMaterialNode.ShaderName))
				{
					string text = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.ShaderName).ToString();
					Shader shader = UnityEngine.Resources.Load(text) as Shader;
					if (shader != null)
					{
						for (int i = 0; i < materials.Length; i++)
						{
							string name = materials[i].name;
							materials[i] = new Material(shader);
							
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
							
							list.Add(name);
						}
						
					}
				}
				
				string text2 = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Path).ToString();
				if (!text2.Equals(string.Empty))
				{
					text2 = text2.Replace('\\', '/');
					if (!text2.EndsWith("/"))
					{
						text2 += '/';
					}
				}
				string text3 = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Prefix).ToString();
				string text4 = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Name).ToString();
				string text5 = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Suffix).ToString();
				for (int j = 0; j < list.Count; j++)
				{
					string text6 = text2 + text3 + text4 + text5 + list[j];
					foreach (KeyValuePair<string, string> current in this.correspondence)
					{
						if (!this.SetTexture(ref materials[j], text6 + current.Key, current.Value))
						{
							string text7 = text2 + text3 + text4 + list[j];
							if (!this.SetTexture(ref materials[j], text7 + current.Key, current.Value))
							{
								text7 = text2 + text3 + text4 + "_a" + list[j];
								this.SetTexture(ref materials[j], text7 + current.Key, current.Value);
							}
						}
					}
				}
				component.materials = materials;
			}
		}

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
