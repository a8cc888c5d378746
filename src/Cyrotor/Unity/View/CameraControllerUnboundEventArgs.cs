/*
 * Event data naming the controller being unbound; CameraManager raises it before calling the
 * controller's OnUnbindCamera.
 */
#region Using Directives

using System;

#endregion Using Directives

namespace Cyrotor.Unity.View
{
    public class CameraControllerUnboundEventArgs : EventArgs
    {
        public CameraControllerUnboundEventArgs(ICameraController cameraController)
        {
            this.CameraController = cameraController;
        }

        public ICameraController CameraController { get; private set; }
    }
}
