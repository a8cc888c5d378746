/*
 * Defines the game's exception type, built from a message, an inner exception or a format string.
 */
using System;


namespace Cyrotor.Unity.Game
{
    public class GameException : Exception
    {
        public GameException()
        {
        }

        public GameException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public GameException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The format is applied first, so "{0} missing" with "map" gives "map missing".
        /// </summary>
        public GameException(string format, params string[] parameters)
            : base(string.Format(format, parameters))
        {
        }
    }
}
