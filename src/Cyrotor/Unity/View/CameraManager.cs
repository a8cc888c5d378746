/*
 * Owns one Unity camera and lends it to a single ICameraController at a time. Binding a controller
 * saves the camera's near plane, far plane and field of view, then applies the controller's
 * positive overrides. Unbinding restores the saved values and releases the controller, with events
 * raised on each change. Each frame the bound controller updates the camera, and once Manager
 * binding finishes the manager registers itself as ICameraService.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

using Cyrotor.Unity.Framework;

using UnityEngine;

#endregion Using Directives

namespace Cyrotor.Unity.View
{
    public class CameraManager : Manager, ICameraService, IService
    {
        #region Public Delegates & Events

        public event EventHandler<EventArgs> CameraAspectRatioChanged;

        public event EventHandler<CameraControllerBoundEventArgs> CameraControllerBound;

        public event EventHandler<CameraControllerUnboundEventArgs> CameraControllerUnbound;

        #endregion Public Delegates & Events

        #region Public Properties

        public Camera Camera { get; private set; }

        /// <summary>
        /// Swapping controllers always unbinds the old one before binding the new one; assigning
        /// the same instance does nothing, and assigning null only unbinds.
        /// </summary>
        public ICameraController CameraController
        {
            get
            {
                return this.cameraController;
            }
            set
            {
                if (this.cameraController != value)
                {
                    if (this.cameraController != null)
                    {
                        this.OnUnbindCameraController();
                    }

                    // Both bind and unbind read this field, so it must change between them:
                    // OnUnbind still sees the old controller and OnBind sees the new one.
                    this.cameraController = value;

                    if (this.cameraController != null)
                    {
                        this.OnBindCameraController();
                    }
                }
            }
        }

        #endregion Public Properties

        #region Inherited from Manager

        public override System.Collections.IEnumerator BindServices()
        {
            yield return base.BindServices();

            // Registered only after the base binding has completed, because the yield waits for
            // it.
            Services.AddService<ICameraService>(this);
        }

        #endregion Inherited from Manager

        #region Protected Methods

        protected override void Awake()
        {
            base.Awake();
            // DefaultCamera has to be assigned before Awake runs; Camera starts as that instance
            // and is not reassigned in the code shown.
            Diagnostics.Assert(this.DefaultCamera != null, "The default camera is not set.");
            this.Camera = this.DefaultCamera;
        }

        protected virtual void OnBindCameraController()
        {
            if (this.cameraController != null)
            {
                // Saves the camera's own values before any override, so that
                // OnUnbindCameraController can put them back.
                this.nearPlane = this.Camera.nearClipPlane;
                this.farPlane = this.Camera.farClipPlane;
                this.fieldOfView = this.Camera.fieldOfView;

                // A value of zero or less means "keep the camera's setting"; for example, a
                // NearClipPlane of 0 leaves the camera's near plane untouched.
                if (this.cameraController.NearClipPlane > 0)
                {
                    this.Camera.nearClipPlane = this.cameraController.NearClipPlane;
                }

                if (this.cameraController.FarClipPlane > 0)
                {
                    this.Camera.farClipPlane = this.cameraController.FarClipPlane;
                }

                if (this.cameraController.FieldOfView > 0)
                {
                    this.Camera.fieldOfView = this.cameraController.FieldOfView;
                }

                // The controller receives the camera after the overrides are applied and before
                // Bound listeners are notified.
                this.cameraController.OnBindCamera(this.Camera);

                if (this.CameraControllerBound != null)
                {
                    this.CameraControllerBound(this, new CameraControllerBoundEventArgs(this.cameraController));
                }
            }
        }

        protected virtual void OnCameraAspectRatioChanged()
        {
            if (this.cameraController != null)
            {
                // Raised only while a controller is bound; the controller then receives the stored
                // aspectRatio field.
                if (this.CameraAspectRatioChanged != null)
                {
                    this.CameraAspectRatioChanged(this, EventArgs.Empty);
                }

                this.cameraController.OnAspectRatioChange(aspectRatio);
            }
        }

        protected virtual void OnUnbindCameraController()
        {
            if (this.cameraController != null)
            {
                // Restores only the values this controller overrode, using the same > 0 test as at
                // bind time, so the controller's values must not change while it is bound.
                if (this.cameraController.NearClipPlane > 0)
                {
                    this.Camera.nearClipPlane = this.nearPlane;
                }

                if (this.cameraController.FarClipPlane > 0)
                {
                    this.Camera.farClipPlane = this.farPlane;
                }

                if (this.cameraController.FieldOfView > 0)
                {
                    this.Camera.fieldOfView = this.fieldOfView;
                }

                if (this.CameraControllerUnbound != null)
                {
                    this.CameraControllerUnbound(this, new CameraControllerUnboundEventArgs(this.cameraController));
                }

                // Listeners run first, while the controller is still attached, and only then is
                // the controller told to release the camera.
                this.cameraController.OnUnbindCamera();
            }
        }

        protected virtual void Update()
        {
            // Forwards the per-frame tick only while a controller is bound.
            if (this.CameraController != null)
            {
                this.CameraController.OnUpdateCamera();
            }
        }

        #endregion Protected Methods

        #region Public Fields

        public Camera DefaultCamera;

        #endregion Public Fields

        #region Private Fields

        private ICameraController cameraController;

        /// <summary>
        /// The saved camera values are valid only between bind and unbind.
        /// </summary>
        private float aspectRatio;

        private float farPlane;

        private float fieldOfView;

        private float nearPlane;

        #endregion Private Fields
    }
}
