/*
 * Connects the achievement and statistics manager to Steam user stats. BindServices runs the base
 * binding, obtains the Steam service, subscribes to its shutdown event, registers a stats-received
 * callback while Steam is running, then calls Load, which requests the current stats once. Until
 * that callback sets SteamStatsAndAchievementsReceived, LoadAchievements and LoadStatistics only
 * log instead of calling the base loaders. The callback then calls Load again and raises
 * OnLoadingFinished. Every read, write, commit and reset goes through steamUserStats, which is
 * nulled on shutdown or release, so those calls then quietly do nothing.
 */
using System.Collections;
using System;
using Steamworks = Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Steam;
namespace Cyrotor.Unity.Achievement
{
    public class SteamAchievementManager : NetworkAchievementManager
    {
        public delegate void LoadingFinishedHandler();

        /// <summary>
        /// Keeps the registered delegate in a static field so it stays referenced for as long as
        /// the native registration may call it; the shutdown handler clears it.
        /// </summary>
        private static class SteamClientCallbacks
        {
            public static Steamworks.UserStatsReceivedCallback UserStatsReceived;
        }

        /// <summary>
        /// Null until Load finds Steam user stats, and again after a Steam shutdown or Releasing;
        /// every member that reads or writes stats checks it first.
        /// </summary>
        private Steamworks.SteamUserStats steamUserStats;
        private ISteamService steamService;
        public event SteamAchievementManager.LoadingFinishedHandler OnLoadingFinished;
        private Steamworks.Callbacks SteamCallbacks
        {
            get;
            set;
        }
        public bool SteamStatsAndAchievementsReceived
        {
            get;
            private set;
        }
        public bool SteamStatsAndAchievementsRequested
        {
            get;
            private set;
        }
        public SteamAchievementManager() : base()
        {
        }
        /// <summary>
        /// Registers the stats-received callback only when the Steam service is present and
        /// running; otherwise nothing is bound, so SteamStatsAndAchievementsReceived never becomes
        /// true by this path.
        /// </summary>
        private IEnumerator InitializeSteamCallbacks()
        {
            if (this.steamService != null && this.steamService.IsSteamRunning)
            {
                this.SetLastError(0, "Initializing the steam client callbacks...");
                this.SteamCallbacks = new Steamworks.Callbacks();
                SteamClientCallbacks.UserStatsReceived = new Steamworks.UserStatsReceivedCallback(this.SteamClientCallbacks_UserStatsReceivedCallback);
                try
                {
                    this.SteamCallbacks.Bind(Steamworks.SteamAPI.RegisterUserStatsReceivedDelegate(SteamClientCallbacks.UserStatsReceived, false));
                }
                catch (DllNotFoundException)
                {
                    this.SetLastError(-1, "Exception caught! check with the console log for details.");
                    // The error state is recorded before rethrowing, so the exception still aborts
                    // the binding coroutine.
                    throw;
                }
                catch
                {
                    this.SetLastError(-1);
                    throw;
                }
            }
            yield break;
        }
        /// <summary>
        /// Runs once Steam has delivered the requested stats. The flag must be set before Load so
        /// the gated LoadAchievements and LoadStatistics overrides pass to the base loaders.
        /// </summary>
        private void SteamClientCallbacks_UserStatsReceivedCallback(ref Steamworks.UserStatsReceived message)
        {
            Diagnostics.Log("SteamClientCallbacks_UserStatsReceivedCallback");
            this.SteamStatsAndAchievementsReceived = true;
            // The request flag is already set, so this call skips the request step and only runs
            // the base Load.
            this.Load();
            if (this.OnLoadingFinished != null)
            {
                this.OnLoadingFinished();
            }
        }
        /// <summary>
        /// Both flags are reset before binding so a rebind starts a fresh request and reception
        /// cycle.
        /// </summary>
        public override IEnumerator BindServices()
        {
            yield return base.BindServices();
            this.SteamStatsAndAchievementsRequested = false;
            this.SteamStatsAndAchievementsReceived = false;
            this.SetLastError(0, "Waiting for service dependencies...");
            yield return this.BindService<ISteamService>(delegate(ISteamService service)
            {
                this.steamService = service;
            });
            // The shutdown subscription and callback registration need steamService, so they must
            // come after the service binding above.
            yield return this.InitializeSteam();
            yield return this.InitializeSteamCallbacks();
            this.Load();
        }
        /// <summary>
        /// The -1 default is kept only when steamUserStats is null, because the short-circuit skips
        /// the out call; once GetGlobalStatF runs, its out value replaces it even when it reports
        /// failure.
        /// </summary>
        public double GetNetworkGlobalStatisticFloat(StaticString statisticName)
        {
            double result = -1.0;
            if (this.steamUserStats != null && !this.steamUserStats.GetGlobalStatF((string)statisticName, out result))
            {
                Diagnostics.LogWarning("Can't get global statistic (name: '{0}') from Steam.", new object[]
				{
					statisticName
				});
            }
            return result;
        }
        public long GetNetworkGlobalStatisticInteger(StaticString statisticName)
        {
            long result = -1L;
            if (this.steamUserStats != null && !this.steamUserStats.GetGlobalStat((string)statisticName, out result))
            {
                Diagnostics.LogWarning("Can't get global statistic (name: '{0}') from Steam.", new object[]
				{
					statisticName
				});
            }
            return result;
        }
        /// <summary>
        /// Requests the current stats on the first call only. When Steam user stats are
        /// unavailable, the manager is marked disabled and the base Load is skipped entirely.
        /// </summary>
        public override void Load()
        {
            if (!this.SteamStatsAndAchievementsRequested)
            {
                this.steamUserStats = Steamworks.SteamAPI.SteamUserStats;
                if (this.steamUserStats == null)
                {
                    Diagnostics.LogWarning("Steam achievements are disabled in offline mode.");
                    this.IsDisabled = true;
                    return;
                }
                this.steamUserStats.RequestCurrentStats();
                this.SteamStatsAndAchievementsRequested = true;
            }
            base.Load();
        }
        protected override void Awake()
        {
            base.Awake();
        }
        /// <summary>
        /// Returns false when stats are unavailable; otherwise it returns whatever the out
        /// parameter holds, even after a logged failure.
        /// </summary>
        protected override bool GetNetworkAchievement(string achievementName)
        {
            bool result = false;
            if (this.steamUserStats != null && !this.steamUserStats.GetAchievement(achievementName, out result))
            {
                Diagnostics.LogWarning("Can't get achievement (name: '" + achievementName + "') from Steam.");
            }
            return result;
        }
        protected override float GetNetworkStatisticFloat(StaticString statisticName)
        {
            float result = -1f;
            if (this.steamUserStats != null && !this.steamUserStats.GetStatF((string)statisticName, out result))
            {
                Diagnostics.LogWarning("Can't get statistic (name: '" + statisticName + "') from Steam.");
            }
            return result;
        }
        protected override int GetNetworkStatisticInteger(StaticString statisticName)
        {
            int result = -1;
            if (this.steamUserStats != null && !this.steamUserStats.GetStat((string)statisticName, out result))
            {
                Diagnostics.LogWarning("Can't get statistic (name: '" + statisticName + "') from Steam.");
            }
            return result;
        }
        /// <summary>
        /// Passes to the base loader only after the reception callback; before that it logs whether
        /// a request is still pending or was never made.
        /// </summary>
        protected override void LoadAchievements()
        {
            if (this.SteamStatsAndAchievementsReceived)
            {
                base.LoadAchievements();
            }
            else
            {
                if (this.SteamStatsAndAchievementsRequested)
                {
                    Diagnostics.Log("Waiting for Steam statistics and achievements reception callback...");
                }
                else
                {
                    Diagnostics.LogWarning("Steam statistics and achievements haven't been requested yet.");
                }
            }
        }
        protected override void LoadStatistics()
        {
            if (this.SteamStatsAndAchievementsReceived)
            {
                base.LoadStatistics();
            }
            else
            {
                if (this.SteamStatsAndAchievementsRequested)
                {
                    Diagnostics.Log("Waiting for Steam statistics and achievements reception callback...");
                }
                else
                {
                    Diagnostics.LogWarning("Steam statistics and achievements haven't been requested yet.");
                }
            }
        }
        /// <summary>
        /// Does nothing when stats are unavailable, so changes set while offline or after shutdown
        /// are never stored.
        /// </summary>
        protected override void NetworkCommit()
        {
            Diagnostics.Log("StoreStats");
            if (this.steamUserStats != null)
            {
                this.steamUserStats.StoreStats();
            }
        }
        /// <summary>
        /// Stats are nulled before the base release, so any commit or write it triggers becomes a
        /// no-op.
        /// </summary>
        protected override void Releasing()
        {
            this.steamUserStats = null;
            base.Releasing();
            // Reuses the shutdown handler to unbind the callbacks; passing this as sender with
            // null args suppresses its "disabled" log.
            this.SteamService_SteamShutdown(this, null);
            if (this.steamService != null)
            {
                Diagnostics.Log("Steam achievement manager has been released.");
                this.steamService.SteamShutdown -= new EventHandler<SteamShutdownEventArgs>(this.SteamService_SteamShutdown);
            }
        }
        protected override void ResetNetworkStatistics()
        {
            if (this.steamUserStats != null)
            {
                this.steamUserStats.ResetAllStatistics(true);
            }
        }
        protected override void SetNetworkAchievement(string achievementName)
        {
            if (this.steamUserStats != null && !this.steamUserStats.SetAchievement(achievementName))
            {
                Diagnostics.LogWarning("Couldn't set achievement (name: '" + achievementName + "') to Steam.");
            }
        }
        /// <summary>
        /// False for a null or empty name, when stats are unavailable, or when Steam rejects the
        /// value.
        /// </summary>
        protected override bool SetNetworkStatisticFloat(StaticString statisticName, float value)
        {
            return this.steamUserStats != null && !StaticString.IsNullOrEmpty(statisticName) && this.steamUserStats.SetStatF((string)statisticName, value);
        }
        protected override bool SetNetworkStatisticInteger(StaticString statisticName, int value)
        {
            return this.steamUserStats != null && !StaticString.IsNullOrEmpty(statisticName) && this.steamUserStats.SetStat((string)statisticName, value);
        }
        /// <summary>
        /// Subscribes to the service's shutdown event; Releasing removes the same handler.
        /// </summary>
        private IEnumerator InitializeSteam()
        {
            this.steamService.SteamShutdown += new EventHandler<SteamShutdownEventArgs>(this.SteamService_SteamShutdown);
            yield return null;
        }
        /// <summary>
        /// Unbinds all Steam callbacks and drops the stats reference, so later stat calls do
        /// nothing. The log appears only for a real shutdown event, not for the call made from
        /// Releasing.
        /// </summary>
        private void SteamService_SteamShutdown(object sender, SteamShutdownEventArgs e)
        {
            if (this.SteamCallbacks != null)
            {
                this.SteamCallbacks.UnbindAll();
                this.SteamCallbacks = null;
            }
            SteamClientCallbacks.UserStatsReceived = null;
            this.steamUserStats = null;
            if (sender != this && e != null)
            {
                Diagnostics.Log("Achievements have been disabled due to a Steam shutdown.");
            }
        }
    }
}
