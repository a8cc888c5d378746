/*
 * Unity manager that, while binding services, registers one of two I3DDebugService implementations
 * chosen by the serialized debugDisplayMethod. The gizmo implementation is drawn from
 * OnDrawGizmos. The geometry implementation is built with the wire and filled materials and drawn
 * in LateUpdate. Only the chosen one is created, so the other field stays null and its draw hook
 * does nothing.
 */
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

        /// <summary>
        /// Read once, in BindServices; changing it afterwards does not switch the implementation.
        /// </summary>
        [SerializeField]
        DebugDisplayMethod debugDisplayMethod;
        UnityEngineGeometryDebugManager unityEngineGeometryDebugManager;
        /// <summary>
        /// Passed to Draw on every LateUpdate of the geometry implementation.
        /// </summary>
        public bool TestUnitaire;

        public override System.Collections.IEnumerator BindServices()
        {
            // The base binding completes before the debug service is added.
            yield return base.BindServices();
            if (this.debugDisplayMethod == DebugDisplayMethod.UnityEngineGizmos)
            {
                this.UnityEngineGizmoDebugManager = new UnityEngineGizmoDebugManager();
                Services.AddService<I3DDebugService>(this.UnityEngineGizmoDebugManager);
            }
            else
            {
                this.unityEngineGeometryDebugManager = new UnityEngineGeometryDebugManager(this.WireMaterial, this.FilledMaterial, this.transform);
                Services.AddService<I3DDebugService>(this.unityEngineGeometryDebugManager);
            }
        }

        protected virtual void LateUpdate()
        {
            if (this.unityEngineGeometryDebugManager != null)
            {
                // The current material fields are handed over every frame, not only at
                // construction.
                this.unityEngineGeometryDebugManager.SetWireMaterialIFN(this.WireMaterial);
                this.unityEngineGeometryDebugManager.SetFilledMaterialIFN(this.FilledMaterial);
                this.unityEngineGeometryDebugManager.Draw(this.TestUnitaire);
            }
        }

        protected virtual void OnDrawGizmos()
        {
            if (this.UnityEngineGizmoDebugManager != null)
            {
                this.UnityEngineGizmoDebugManager.DrawGizmos();
            }
        }

        public enum DebugDisplayMethod
        {
            UnityEngineGizmos,
            UnityEngineGeometry
        }
    } // END CLASS: DebugManager
} // END NAMESPACE: Cyrotor.Unity.Debug
