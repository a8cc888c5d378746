/*
 * Tests the camera service. A bound controller receives the camera, sets its clip planes and is
 * updated once per frame. Setting the controller to null unbinds it, and the clip planes return to
 * Unity's defaults. TestCameraController records the camera it is bound to and counts its updates.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.View;

using UnityEngine;

using Xunit;

namespace Cyrotor.Tests.View
{
	public class CameraManagerTests
	{
		[Fact]
		public void ABoundControllerSetsTheCameraAndIsDrivenEachFrameUntilUnbound()
		{
			TestEngine.Reset();
			Host.BootScene.Build();
			EngineLoop.Run(3);
			ICameraService cameraService = Services.GetService<ICameraService>();
			Camera camera = cameraService.Camera;
			TestCameraController controller = new TestCameraController { NearClipPlane = 1f, FarClipPlane = 50f };

			cameraService.CameraController = controller;
			EngineLoop.Run(3);

			Assert.Same(camera, controller.BoundCamera);
			Assert.Equal(1f, camera.nearClipPlane);
			Assert.Equal(50f, camera.farClipPlane);
			// The controller leaves FieldOfView at 0, and the camera reads 60, Unity's default.
			Assert.Equal(60f, camera.fieldOfView);
			// Three frames give three updates, one per frame.
			Assert.Equal(3, controller.Updates);

			cameraService.CameraController = null;
			EngineLoop.Run(1);

			Assert.Null(controller.BoundCamera);
			// 0.3 and 1000 are Unity's default near and far clip planes.
			Assert.Equal(0.3f, camera.nearClipPlane);
			Assert.Equal(1000f, camera.farClipPlane);
			// Once unbound, the controller gets no more updates.
			Assert.Equal(3, controller.Updates);
		}
	}

	public class TestCameraController : ICameraController
	{
		public Camera BoundCamera { get; private set; }

		public float FarClipPlane { get; set; }

		public float FieldOfView { get; set; }

		public float NearClipPlane { get; set; }

		public int Updates { get; private set; }

		public void OnAspectRatioChange(float aspectRatio)
		{
		}

		public void OnBindCamera(Camera camera)
		{
			this.BoundCamera = camera;
		}

		public void OnUnbindCamera()
		{
			this.BoundCamera = null;
		}

		public void OnUpdateCamera()
		{
			this.Updates++;
		}
	}
}
