/*
 * Event data naming the camera controller that CameraManager has just bound to its camera.
 */
#region Using Directives

using System;

#endregion Using Directives

namespace Cyrotor.Unity.View
{
    public class CameraControllerBoundEventArgs : EventArgs
    {
        public CameraControllerBoundEventArgs(ICameraController cameraController)
        {
            this.CameraController = cameraController;
        }

        public ICameraController CameraController { get; private set; }
    }
}
