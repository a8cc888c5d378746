using UnityEngine;

namespace Cyrotor.Unity.View
{
    /// <summary>
    /// Drives the camera while it is bound to the camera service; the game's views hand their own in.
    /// A clip plane or field of view of zero or less leaves the camera's own value.
    /// </summary>
    public interface ICameraController
    {
        float FarClipPlane { get; }

        float FieldOfView { get; }

        float NearClipPlane { get; }

        void OnAspectRatioChange(float aspectRatio);

        void OnBindCamera(Camera camera);

        void OnUnbindCamera();

        void OnUpdateCamera();
    }
}
