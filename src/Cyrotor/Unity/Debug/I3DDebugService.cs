/*
 * Declares a service that draws 3D debug shapes at world positions: named icons, colored lines,
 * solid and wire spheres, and wire cubes.
 */
using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Cyrotor.Unity.Debug
{
    public interface I3DDebugService : IService
    {
        void DrawIcon(Vector3 center, string name, bool allowScaling = true);

        void DrawLine(Vector3 from, Vector3 to, Color color);

        void DrawSphere(Vector3 center, float radius, Color color);

        void DrawWireCube(Vector3 center, Vector3 size, Color color);

        void DrawWireSphere(Vector3 center, float radius, Color color);
    }
}
