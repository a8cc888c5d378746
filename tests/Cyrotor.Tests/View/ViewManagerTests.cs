/*
 * Tests the view manager. Views added as children are switched by posted changes, which take
 * effect over later engine frames. The new view becomes active, loaded and focused, and its camera
 * controller is set on the camera service. A back stack returns to backed up views, and a static
 * view pops the stack back to itself. A timed transition keeps both views active until it ends.
 * MenuView is static, and WorldView supplies a TestCameraController.
 */
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;
using Cyrotor.Unity.View;

using UnityEngine;

using Xunit;

namespace Cyrotor.Tests.View
{
	public class ViewManagerTests
	{
		[Fact]
		public void AViewIsActivatedThenFocusedOnceLoadedWithItsCameraController()
		{
			ViewManager viewManager = Boot();
			MenuView menu = AddView<MenuView>(viewManager);
			WorldView world = AddView<WorldView>(viewManager);
			// Three frames run before the first change, and eight after each change, so each
			// posted change has completed before the assertions.
			EngineLoop.Run(3);

			viewManager.PostViewChange(typeof(MenuView));
			EngineLoop.Run(8);
			// Parameters posted with a change are handed to the new view.
			viewManager.PostViewChange(typeof(WorldView), "north");
			EngineLoop.Run(8);

			Assert.Same(world, viewManager.CurrentView);
			Assert.Same(menu, viewManager.LastView);
			Assert.True(world.IsActive && world.HasBeenLoaded && world.IsFocused);
			Assert.False(menu.IsActive || menu.IsFocused);
			Assert.Equal(new object[] { "north" }, world.Parameters);
			Assert.Same(world.CameraController, Services.GetService<ICameraService>().CameraController);

			// The menu is destroyed before the game is created; the world view is given the game
			// and the destroyed menu is not.
			Object.Destroy(menu.gameObject);
			EngineLoop.Run(1);
			GameManager gameManager = viewManager.transform.parent.GetComponentInChildren<GameManager>();
			gameManager.CreateGame();
			EngineLoop.Run(20);
			Assert.Same(gameManager.Game, world.Game);
			Assert.Null(menu.Game);
		}

		[Fact]
		public void TheBackStackReturnsToTheBackedUpViewAndAStaticViewPopsItBack()
		{
			ViewManager viewManager = Boot();
			MenuView menu = AddView<MenuView>(viewManager);
			WorldView world = AddView<WorldView>(viewManager);
			OptionsView options = AddView<OptionsView>(viewManager);
			EngineLoop.Run(3);
			viewManager.PostViewChange(typeof(MenuView));
			EngineLoop.Run(8);

			// The current view, the menu, is pushed, so going back returns to it once and then
			// finds the stack empty.
			viewManager.BackupView();
			viewManager.PostViewChange(typeof(WorldView));
			EngineLoop.Run(8);
			Assert.True(viewManager.PostViewChangeBack());
			EngineLoop.Run(8);
			Assert.Same(menu, viewManager.CurrentView);
			Assert.False(viewManager.PostViewChangeBack());

			// The static menu, backed up below two views, is popped back to.
			viewManager.BackupView();
			viewManager.PostViewChange(typeof(WorldView));
			EngineLoop.Run(8);
			viewManager.BackupView();
			viewManager.PostViewChange(typeof(OptionsView));
			EngineLoop.Run(8);
			// Posting the static menu pops the stack down to it, so there is nothing left to go
			// back to.
			viewManager.PostViewChange(typeof(MenuView));
			EngineLoop.Run(8);
			Assert.Same(menu, viewManager.CurrentView);
			Assert.False(viewManager.PostViewChangeBack());

			// Without a stack, going back goes to the default view.
			Assert.False(viewManager.PostViewChangeBack(typeof(OptionsView)));
			EngineLoop.Run(8);
			Assert.Same(options, viewManager.CurrentView);
		}

		[Fact]
		public void ATimedTransitionShowsBothViewsUntilItEndsAndHandsOnTheParameters()
		{
			ViewManager viewManager = Boot();
			MenuView menu = AddView<MenuView>(viewManager);
			WorldView world = AddView<WorldView>(viewManager);
			// The transition from menu to world lasts half a second.
			viewManager.Transitions = new[] { new ViewTransition { From = menu.gameObject, To = world.gameObject, Duration = 0.5f } };
			EngineLoop.Run(3);
			viewManager.PostViewChange(typeof(MenuView));
			EngineLoop.Run(8);

			viewManager.PostViewChange(typeof(WorldView), "north");
			EngineLoop.Run(8);
			// Eight frames in, both views are active and the menu is still current, but it has
			// lost focus.
			Assert.True(menu.IsActive && world.IsActive);
			Assert.Same(menu, viewManager.CurrentView);
			Assert.False(menu.IsFocused);

			// By the time the transition ends, the menu is inactive, the world view is focused and
			// it holds the parameters.
			EngineLoop.Run(30);
			Assert.Same(world, viewManager.CurrentView);
			Assert.False(menu.IsActive);
			Assert.True(world.IsFocused);
			Assert.Equal(new object[] { "north" }, world.Parameters);
		}

		private static ViewManager Boot()
		{
			TestEngine.Reset();
			return Host.BootScene.Build().GetComponentInChildren<ViewManager>();
		}

		private static T AddView<T>(ViewManager viewManager) where T : Cyrotor.Unity.View.View
		{
			GameObject view = new GameObject(typeof(T).Name);
			// The view is made a child of the manager's transform, where the manager finds its
			// views.
			view.transform.parent = viewManager.transform;
			return view.AddComponent<T>();
		}
	}

	public class MenuView : Cyrotor.Unity.View.View
	{
		public MenuView()
		{
			// The constructor marks every MenuView as static.
			this.Static = true;
		}
	}

	public class WorldView : Cyrotor.Unity.View.View
	{
		/// <summary>
		/// The getter returns the same instance each time, so the test can compare it with
		/// Assert.Same.
		/// </summary>
		private readonly TestCameraController cameraController = new TestCameraController();

		public override ICameraController CameraController
		{
			get { return this.cameraController; }
		}
	}

	public class OptionsView : Cyrotor.Unity.View.View
	{
	}
}
