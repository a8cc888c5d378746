// Stand-in for the Steam client: the local user's statistics and achievements, kept in memory.
// They are readable once requested; set values last until the next request unless stored.
namespace Cyrotor.Interop.Steamworks
{
    using System.Collections.Generic;

    public class SteamUserStats
    {
        private Dictionary<string, object> current = new Dictionary<string, object>();

        private Dictionary<string, object> stored = new Dictionary<string, object>();

        private bool received;

        public bool GetAchievement(string name, out bool achieved)
        {
            return this.Get(name, out achieved);
        }

        // One user on this machine: the global statistics are that user's stored ones.
        public bool GetGlobalStat(string name, out long value)
        {
            object stat;
            bool found = this.stored.TryGetValue(name, out stat) && stat is int;
            value = found ? (int)stat : 0L;
            return found;
        }

        public bool GetGlobalStatF(string name, out double value)
        {
            object stat;
            bool found = this.stored.TryGetValue(name, out stat) && stat is float;
            value = found ? (float)stat : 0.0;
            return found;
        }

        public bool GetStat(string name, out int value)
        {
            return this.Get(name, out value);
        }

        public bool GetStatF(string name, out float value)
        {
            return this.Get(name, out value);
        }

        /// <summary>
        /// Stats are readable as soon as this returns, before UserStatsReceived is delivered,
        /// whereas the Steam client fills them only when that callback arrives.
        /// </summary>
        public bool RequestCurrentStats()
        {
            this.current = new Dictionary<string, object>(this.stored);
            this.received = true;
            SteamAPI.Post(new UserStatsReceived());
            return true;
        }

        public bool ResetAllStatistics(bool achievementsToo)
        {
            foreach (KeyValuePair<string, object> stat in new List<KeyValuePair<string, object>>(this.current))
            {
                if (achievementsToo || !(stat.Value is bool))
                {
                    this.current.Remove(stat.Key);
                }
            }

            return this.StoreStats();
        }

        public bool SetAchievement(string name)
        {
            return this.Set(name, true);
        }

        public bool SetStat(string name, int value)
        {
            return this.Set(name, value);
        }

        public bool SetStatF(string name, float value)
        {
            return this.Set(name, value);
        }

        public bool StoreStats()
        {
            if (this.received)
            {
                this.stored = new Dictionary<string, object>(this.current);
            }

            return this.received;
        }

        // An entry never set reads as its type's default; one set with another type cannot be read.
        private bool Get<T>(string name, out T value)
        {
            object stat = null;
            value = default(T);
            if (!this.received || string.IsNullOrEmpty(name) || (this.current.TryGetValue(name, out stat) && !(stat is T)))
            {
                return false;
            }

            value = stat == null ? default(T) : (T)stat;
            return true;
        }

        /// <summary>
        /// Any nonempty name can be set here, making a new entry, whereas Steam accepts only the
        /// stats and achievements defined for the app and returns false for others.
        /// </summary>
        private bool Set(string name, object value)
        {
            object stat;
            if (!this.received || string.IsNullOrEmpty(name) || (this.current.TryGetValue(name, out stat) && stat.GetType() != value.GetType()))
            {
                return false;
            }

            this.current[name] = value;
            return true;
        }
    }
}
