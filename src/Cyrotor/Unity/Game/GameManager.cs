/*
 * Creates and tears down one game instance from a prefab, and registers itself as the game service
 * once the base bindings finish. CreateGame checks its preconditions and starts a coroutine. The
 * coroutine instantiates the prefab under this manager, waits one frame, finds the Game component
 * in the new hierarchy and yields its ignition. It then raises progress, completion and a Created
 * change, in that order. If anything inside the coroutine throws, the exception handler records
 * error -1, reports a failed completion and calls ReleaseGame to undo any partial state.
 * ReleaseGame raises Releasing and Released around the teardown.
 */
#pragma warning disable 0108
namespace Cyrotor.Unity.Game
{
	using System;
	using System.Collections;

	using Cyrotor;
	using Cyrotor.Unity;
	using Cyrotor.Unity.Framework;

	using UnityEngine;

	[Diagnostics.TagAttribute("Game")]
	public class GameManager : Manager, IGameService
	{
#pragma warning restore 0108

		#region Fields

		/// <summary>
		/// Must be assigned before CreateGame, and it must contain a Game component somewhere in
		/// its hierarchy.
		/// </summary>
		public GameObject GamePrefab;

		/// <summary>
		/// Root object of the instantiated prefab. It is set before the game field, so it can be
		/// non-null while the game is still null, both during creation and after a failed attempt.
		/// </summary>
		private GameObject currentGame;
		
		private Game game;

		#endregion

		#region Constructors

		public GameManager()
		{
		}

		#endregion

		#region Events

		public event EventHandler<CreateGameCompleteEventArgs> CreateGameComplete;

		public event EventHandler<CreateGameProgressChangeEventArgs> CreateGameProgressChange;

		public event EventHandler<GameChangeEventArgs> GameChange;

		#endregion

		#region Properties

		public IGame Game
		{
			get { return this.game; }
		}

		#endregion

		#region Methods

		public override IEnumerator BindServices()
		{
			// Wait until all services have been properly added, otherwise the AddService is overriden by the dependency injector.
			yield return base.BindServices();

			// Adding the service.
			Services.AddService<IGameService>(this);
		}

		/// <summary>
		/// Throws right away if the call is reused or misconfigured; otherwise it returns at once,
		/// and the result arrives later through CreateGameComplete.
		/// </summary>
		public void CreateGame()
		{
			// Both fields are checked so that a creation still in progress, with the instance made
			// but no game found yet, also blocks a second call.
			if (this.Game != null || (this.currentGame) != null)
			{
				throw new InvalidOperationException("The game has already been created; consider releasing the current game first.");
			}

			if (this.GamePrefab == null)
			{
				throw new InvalidOperationException("The game prefab has not been set; the game cannot be created nor loaded.");
			}

			// Exceptions thrown inside the coroutine go to the handler, not to the caller of
			// CreateGame.
			UnityCoroutine.StartCoroutine(this, this.CreateGameAsync(), this.CreateGameAsync_CoroutineExceptionHandler);
		}

		public virtual void ReleaseGame()
		{
			// When neither field is set nothing happens, so a second call raises no events.
			if (this.game != null || this.currentGame != null)
			{ 
				// Releasing fires before teardown so handlers can still use the game. Released
				// also carries the old game, because the fields are cleared only after it is
				// raised.
				this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Releasing, this.game));
				if (this.game != null)
				{
					this.game.Release();
				}

				if (this.currentGame != null)
				{
					// DestroyImmediate removes the object at once rather than at the end of the
					// frame, so it is gone before Released is raised.
					UnityEngine.Object.DestroyImmediate(this.currentGame);
				}

				this.OnGameChange(new GameChangeEventArgs(GameChangeAction.Released, this.game));
				this.game = null;
				this.currentGame = null;
			}
		}

		protected virtual IEnumerator OnCreateGameAsync()
		{
			// Resets the error state before each attempt; a failure sets it to -1 in the exception
			// handler.
			SetLastError(0);

			if (this.GamePrefab == null)
			{
				throw new GameException("Invalid null game prefab, please set a game prefab on the game manager.");
			}

			this.currentGame = UnityEngine.Object.Instantiate(this.GamePrefab) as GameObject;
			if (this.currentGame == null)
			{
				throw new GameException("Error while instantiating the game prefab; the game object is null.");
			}

			// Parents the instance under this manager, so the game hierarchy sits below the
			// manager's transform.
			this.currentGame.transform.parent = this.transform;

			// Wait a single frame so all initialization from the prefab is completed.
			yield return null;

			Game game = this.currentGame.GetComponentInChildren<Game>();
			if (game == null)
			{
				throw new GameException("Invalid null game behavior. The game prefab does not contain a game behavior.");
			}

			this.game = game;
			// The result of Ignite is yielded, so the completion events in CreateGameAsync fire
			// only after ignition finishes.
			yield return this.game.Ignite();
		}

		protected virtual void OnGameChange(GameChangeEventArgs e)
		{
			if (this.GameChange != null)
			{
				this.GameChange(this, e);
			}
		}

		private IEnumerator CreateGameAsync()
		{
			// The events below are reached only when OnCreateGameAsync finishes without throwing.
			yield return OnCreateGameAsync();
			OnCreateGameProgress(new CreateGameProgressChangeEventArgs(1f, this.game));
			OnCreateGameComplete(new CreateGameCompleteEventArgs(this.game, null, false));
			OnGameChange(new GameChangeEventArgs(GameChangeAction.Created, this.game));
		}

		private void CreateGameAsync_CoroutineExceptionHandler(object sender, CoroutineExceptionEventArgs args)
		{
			// Wraps the coroutine's exception as the inner exception. Its text becomes the
			// last-error message with code -1.
			GameException exception = new GameException("The game creation has failed.", args.Exception);
			SetLastError(-1, exception.ToString());

			OnCreateGameComplete(new CreateGameCompleteEventArgs(exception, false));
			// Runs after the failure is reported, which raises Releasing and Released and destroys
			// any partly created instance.
			this.ReleaseGame();
		}

		private void OnCreateGameComplete(CreateGameCompleteEventArgs e)
		{
			if (this.CreateGameComplete != null)
			{
				this.CreateGameComplete(this, e);
			}
		}

		private void OnCreateGameProgress(CreateGameProgressChangeEventArgs e)
		{
			if (this.CreateGameProgressChange != null)
			{
				this.CreateGameProgressChange(this, e);
			}
		}

		#endregion
	}
}
