/*
 * Reports a progress value for game creation along with the game it concerns. Both are fixed at
 * construction.
 */
using System;

using UnityEngine;


namespace Cyrotor.Unity.Game
{
    public class CreateGameProgressChangeEventArgs : EventArgs
    {
        public CreateGameProgressChangeEventArgs(float progress, IGame game)
        {
            this.Progress = progress;
            this.Game = game;
        }


        public float Progress { get; private set; }
        
        public IGame Game { get; private set; }
    }
}
