using UnityEngine;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.View
{
    /// <summary>
    /// The camera service: the scene's camera and the controller that drives it.
    /// </summary>
    public interface ICameraService : IService
    {
        Camera Camera { get; }

        ICameraController CameraController { get; set; }
    }
}
