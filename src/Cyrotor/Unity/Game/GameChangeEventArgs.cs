/*
 * Pairs a change action with the concrete Game it applies to. Both are fixed at construction.
 */
using System;


namespace Cyrotor.Unity.Game
{
    public class GameChangeEventArgs : EventArgs
    {
        public GameChangeEventArgs(GameChangeAction action, Game game)
        {
            this.Action = action;
            this.Game = game;
        }


        public GameChangeAction Action { get; private set; }

        public Game Game { get; private set; }
    }
}
