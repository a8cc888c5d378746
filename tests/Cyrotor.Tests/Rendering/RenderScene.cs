using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Cyrotor.Tests.AgeGui;

using UnityEngine;

namespace Cyrotor.Tests.Rendering
{
	/// <summary>
	/// An 800 x 600 GUI drawn by an AgeRenderer on a camera, with an atlas and a mesh builder whose clip
	/// image is 16 pixels wide. The first frame lays the GUI out, builds the atlas and draws the meshes.
	/// </summary>
	public static class RenderScene
	{
		public static AgeRenderer Build()
		{
			GameObject gui = AgeGuiScene.Build().gameObject;
			gui.AddComponent<AgeAtlas>().AtlasMaterial = new Material(Shader.Find("Age/Atlas")) { name = "Atlas" };
			gui.AddComponent<Camera>();
			AgeMeshBuilder builder = gui.AddComponent<AgeMeshBuilder>();
			builder.ClipImage = new Texture2D(16, 16);
			builder.DynamicMaterialModel = new Material(Shader.Find("Age/Dynamic"));
			return gui.AddComponent<AgeRenderer>();
		}

		public static Texture2D Texture(string name, int width, int height)
		{
			return new Texture2D(width, height) { name = name };
		}

		public static T Add<T>(AgeRenderer renderer, float x, float y, float width, float height) where T : Component
		{
			return AgeGuiScene.Add<T>(renderer.AgeTransform, x, y, width, height);
		}

		public static AgePrimitiveImage Image(AgeTransform parent, float x, float y, float width, float height, Texture2D image)
		{
			AgePrimitiveImage primitive = AgeGuiScene.Add<AgePrimitiveImage>(parent, x, y, width, height);
			primitive.Image = image;
			return primitive;
		}

		/// <summary>
		/// Writes a movie file of the stand-ins' plain format under StreamingAssets: frame i is filled with the red
		/// value 10 * (i + 1).
		/// </summary>
		public static void Movie(string name, int width, int height, int frames)
		{
			Directory.CreateDirectory(UnityEngine.Application.streamingAssetsPath);
			using (BinaryWriter writer = new BinaryWriter(File.Create(System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, name))))
			{
				writer.Write(width);
				writer.Write(height);
				writer.Write(frames);
				for (int frame = 0; frame < frames; frame++)
				{
					for (int pixel = 0; pixel < width * height; pixel++)
					{
						writer.Write(new byte[] { (byte)(10 * (frame + 1)), 0, 0, 255 });
					}
				}
			}
		}

		/// <summary>The meshes drawn by the last pass.</summary>
		public static List<AgeMesh> Meshes(AgeRenderer renderer)
		{
			return renderer.MeshBuilder.MeshList.Where(mesh => mesh.VertexList.Count > 0).ToList();
		}

		/// <summary>The vertices' x and screen y (y down) of the mesh, from index on.</summary>
		public static List<Vector2> Corners(AgeMesh mesh, int index, int count)
		{
			return mesh.VertexList.Skip(index).Take(count).Select(vertex => new Vector2(vertex.x, Screen.height + 1 - vertex.y)).ToList();
		}
	}
}
