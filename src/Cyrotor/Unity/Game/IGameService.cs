/*
 * Declares a service exposing the current game and a GameChange event.
 */
namespace Cyrotor.Unity.Game
{
	using System;

	using Cyrotor.Unity.Framework;

	public interface IGameService : IService
	{
		event EventHandler<GameChangeEventArgs> GameChange;

		IGame Game { get; }
	}
}
