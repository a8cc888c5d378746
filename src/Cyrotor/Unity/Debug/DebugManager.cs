using Cyrotor;
using Cyrotor.Unity.Framework;
using UnityEngine;

namespace Cyrotor.Unity.Debug
{
    [Diagnostics.Tag("Debug")]
    public class DebugManager : Manager, IService
    {
        public UnityEngine.Material WireMaterial;
        public UnityEngine.Material FilledMaterial;

        public UnityEngineGizmoDebugManager UnityEngineGizmoDebugManager { get; private set; }

        [SerializeField]
        DebugDisplayMethod debugDisplayMethod;
        UnityEngineGeometryDebugManager unityEngineGeometryDebugManager;
        public bool TestUnitaire;

        public enum DebugDisplayMethod
        {
            UnityEngineGizmos,
            UnityEngineGeometry
        }
    } // END CLASS: DebugManager
} // END NAMESPACE: Cyrotor.Unity.Debug
