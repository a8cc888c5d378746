/*
 * Carries the outcome of creating a game: the created game, a failure exception and whether
 * creation was cancelled.
 */
using System;

using UnityEngine;


namespace Cyrotor.Unity.Game
{
    public class CreateGameCompleteEventArgs : EventArgs
    {
        public CreateGameCompleteEventArgs(IGame game, Exception exception, bool cancelled)
        {
            this.Cancelled = cancelled;
            this.Exception = exception;
            this.Game = game;
        }

        /// <summary>
        /// Game stays null, for outcomes that produced no game, such as failure or cancellation.
        /// </summary>
        public CreateGameCompleteEventArgs(Exception exception, bool cancelled)
        {
            this.Cancelled = cancelled;
            this.Exception = exception;
        }


        public bool Cancelled { get; private set; }
        
        public Exception Exception { get; private set; }
        
        public IGame Game { get; private set; }
    }
}
