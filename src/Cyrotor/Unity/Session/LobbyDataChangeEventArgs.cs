/*
 * Carries one changed lobby data entry as a key and an untyped value; the empty constructor leaves
 * both unset.
 */
using System;

namespace Cyrotor.Unity.Session
{
    public class LobbyDataChangeEventArgs : EventArgs
    {
        public LobbyDataChangeEventArgs()
        {
        }

        public LobbyDataChangeEventArgs(StaticString key, object data)
        {
            this.Key = key;
            this.Data = data;
        }

        public object Data { get; private set; }

        public StaticString Key { get; private set; }
    }
}
