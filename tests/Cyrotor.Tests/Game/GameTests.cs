/*
 * Drives GameManager through creating and releasing a game with Steam off. CreateGame puts an
 * instance of GamePrefab under the manager and lets it ignite over later frames.
 * CreateGameComplete then reports the game, or, if Ignite throws, a GameException wrapping the
 * error, after which the game is released. GameChange records Created, Releasing and Released in
 * that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Game;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Game
{
	public class GameTests
	{
		private readonly List<GameChangeAction> changes = new List<GameChangeAction>();

		/// <summary>
		/// Set by CreateGameComplete; tests poll it with RunUntil because creation finishes over
		/// several frames.
		/// </summary>
		private CreateGameCompleteEventArgs complete;

		[Fact]
		public void CreateGameIgnitesTheGameAndReleaseGameDestroysIt()
		{
			GameManager gameManager = this.Boot(null);
			float progress = 0f;
			gameManager.CreateGameProgressChange += (sender, e) => progress = e.Progress;

			gameManager.CreateGame();
			Assert.True(SteamBoot.RunUntil(() => this.complete != null));

			Cyrotor.Unity.Game.Game game = (Cyrotor.Unity.Game.Game)this.complete.Game;
			Assert.Null(this.complete.Exception);
			Assert.Same(game, Services.GetService<IGameService>().Game);
			Assert.True(game.HasBeenIgnited);
			Assert.Same(gameManager.transform, game.transform.parent);
			Assert.Equal(1f, progress);

			gameManager.ReleaseGame();

			Assert.Equal(new[] { GameChangeAction.Created, GameChangeAction.Releasing, GameChangeAction.Released }, this.changes.ToArray());
			Assert.False(game.HasBeenIgnited);
			// Compared with == rather than Assert.Null: the released game must compare equal to
			// null although the variable still holds it.
			Assert.True(game == null);
			Assert.Null(gameManager.Game);
		}

		[Fact]
		public void AnExceptionInIgniteEndsTheCreationWithItAndReleasesTheGame()
		{
			GameManager gameManager = this.Boot(typeof(FailingGame));

			gameManager.CreateGame();
			Assert.True(SteamBoot.RunUntil(() => this.complete != null));

			Assert.IsType<GameException>(this.complete.Exception);
			Assert.Equal("Ignition failed.", this.complete.Exception.InnerException.Message);
			Assert.Null(this.complete.Game);
			// With a failing Ignite no Created change is raised, only Releasing and Released.
			Assert.Equal(new[] { GameChangeAction.Releasing, GameChangeAction.Released }, this.changes.ToArray());
			Assert.Null(gameManager.Game);
			Assert.Null(gameManager.GetComponentInChildren<FailingGame>());
		}

		[Fact]
		public void CreateGameRefusesASecondGameAndAMissingPrefab()
		{
			GameManager gameManager = this.Boot(null);
			gameManager.CreateGame();
			SteamBoot.RunUntil(() => this.complete != null);

			// A second CreateGame while a game exists throws, and so does one after GamePrefab is
			// set to null.
			Assert.Throws<InvalidOperationException>(() => gameManager.CreateGame());
			gameManager.ReleaseGame();
			gameManager.GamePrefab = null;
			Assert.Throws<InvalidOperationException>(() => gameManager.CreateGame());
		}

		[Fact]
		public void PlayerControllerRaisesEmpireChangeWhenTheEmpireChanges()
		{
			PlayerController playerController = new PlayerController();
			List<Empire> empires = new List<Empire>();
			playerController.EmpireChange += (sender, e) => empires.Add(e.Empire);
			Empire empire = new Empire();

			playerController.Empire = empire;
			// Assigning the same empire again raises nothing; setting null raises EmpireChange
			// with null.
			playerController.Empire = empire;
			playerController.Empire = null;

			Assert.Equal(new[] { empire, null }, empires);
		}

		private GameManager Boot(Type gameType)
		{
			GameManager gameManager = SteamBoot.Boot<GameManager>(false);
			// A null gameType keeps the scene's prefab; otherwise a new GameObject with that
			// component replaces it.
			gameManager.GamePrefab = gameType == null ? gameManager.GamePrefab : new GameObject("Game", gameType);
			gameManager.CreateGameComplete += (sender, e) => this.complete = e;
			gameManager.GameChange += (sender, e) => this.changes.Add(e.Action);
			return gameManager;
		}

		private class FailingGame : Cyrotor.Unity.Game.Game
		{
			/// <summary>
			/// Yields once before throwing, so the failure comes on a later frame and not during
			/// the CreateGame call.
			/// </summary>
			public override IEnumerator Ignite()
			{
				yield return null;
				throw new InvalidOperationException("Ignition failed.");
			}
		}
	}
}
