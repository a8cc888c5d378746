/*
 * BindServices runs the base binding, then calls SteamAPI.Init. Only when Init succeeds does it
 * bind the P2P request callback; either way it registers itself as all three Steam services.
 * Update pumps Steam callbacks, which reach SteamClientCallbacks_P2PSessionRequest and then
 * ClientP2PSessionRequest. Releasing unbinds the callbacks, shuts the API down, then raises
 * SteamShutdown.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using System.Collections;
    using Cyrotor.Interop.Steamworks;
    using Cyrotor.Unity.Framework;

    /// <summary>
    /// Starts the Steam client API, runs its callbacks every frame and raises them as the Steam services' events.
    /// </summary>
    [Diagnostics.Tag("Steam")]
    public class SteamManager : Manager, ISteamService, ISteamClientService, ISteamServerService
    {
        /// <summary>
        /// Keeps the callback bindings so Releasing can unbind them; it is set only when Init
        /// succeeded.
        /// </summary>
        private Callbacks steamCallbacks;

        public event EventHandler<P2PSessionRequestEventArgs> ClientP2PSessionRequest;

        public event EventHandler<SteamShutdownEventArgs> SteamShutdown;

        public bool IsSteamRunning { get; private set; }

        public SteamApps SteamApps
        {
            get { return SteamAPI.SteamApps; }
        }

        public SteamUser SteamUser
        {
            get { return SteamAPI.SteamUser; }
        }

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();

            this.IsSteamRunning = SteamAPI.Init();
            if (this.IsSteamRunning)
            {
                this.steamCallbacks = new Callbacks();
                // The binding is stored in steamCallbacks so that UnbindAll can undo it.
                this.steamCallbacks.Bind(SteamAPI.RegisterP2PSessionRequestDelegate(this.SteamClientCallbacks_P2PSessionRequest, false));
            }
            else
            {
                Diagnostics.LogWarning("Steam is not running.");
            }

            // The services are registered even when Init failed, so consumers must test
            // IsSteamRunning before using SteamApps or SteamUser.
            Services.AddService<ISteamService>(this);
            Services.AddService<ISteamClientService>(this);
            Services.AddService<ISteamServerService>(this);
        }

        protected override void Releasing()
        {
            base.Releasing();
            // When this is true, steamCallbacks was set in BindServices, so it is not null here.
            if (this.IsSteamRunning)
            {
                this.steamCallbacks.UnbindAll();
                SteamAPI.Shutdown();
                // It is cleared before the event, so SteamShutdown handlers see false and a second
                // release does nothing.
                this.IsSteamRunning = false;
                if (this.SteamShutdown != null)
                {
                    this.SteamShutdown(this, new SteamShutdownEventArgs());
                }
            }
        }

        protected virtual void Update()
        {
            // Each call dispatches Steam's pending callbacks, which is when the P2P request
            // handler runs.
            if (this.IsSteamRunning)
            {
                SteamAPI.RunCallbacks();
            }
        }

        private void SteamClientCallbacks_P2PSessionRequest(ref P2PSessionRequest message)
        {
            // With no subscribers, the request is dropped.
            if (this.ClientP2PSessionRequest != null)
            {
                this.ClientP2PSessionRequest(this, new P2PSessionRequestEventArgs(message));
            }
        }
    }
}
