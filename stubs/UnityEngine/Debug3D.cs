// Part of the stand-in for the Unity engine: meshes, their renderers and gizmos. A mesh keeps the
// data it is given; nothing is drawn. Gizmos keeps the shapes of the pass in Gizmos.Drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Mesh : Object
    {
        public Vector3[] normals { get; set; }

        public MeshTopology topology { get; private set; }

        public void MarkDynamic()
        {
        }

        public int[] GetIndices(int submesh)
        {
            return (int[])this.indices.Clone();
        }
    }

    public partial class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public partial class MeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public static partial class EngineLoop
    {
        /// <summary>The editor's gizmo pass: sends OnDrawGizmos to the behaviours of active objects.</summary>
        public static void DrawGizmos()
        {
            SendToActive("OnDrawGizmos");
        }
    }

    public static partial class Gizmos
    {
        /// <summary>The shapes drawn, one line each, in the order of the calls.</summary>
        public static readonly List<string> Drawn = new List<string>();

        public static Color color = Color.white;

        public static void DrawIcon(Vector3 center, string name, bool allowScaling)
        {
            Gizmos.Drawn.Add(string.Format("Icon {0} {1}", center, name));
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            Gizmos.Drawn.Add(string.Format("Line {0} {1} {2}", from, to, Gizmos.color));
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
            Gizmos.Drawn.Add(string.Format("Sphere {0} {1} {2}", center, radius, Gizmos.color));
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            Gizmos.Drawn.Add(string.Format("WireCube {0} {1} {2}", center, size, Gizmos.color));
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            Gizmos.Drawn.Add(string.Format("WireSphere {0} {1} {2}", center, radius, Gizmos.color));
        }
    }
}
