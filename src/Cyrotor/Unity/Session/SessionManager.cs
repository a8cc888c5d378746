/*
 * Opens sessions as the session service and reports each change through SessionChange. OpenSession
 * does the Steam lobby work first, so a failure throws before the current session is touched. It
 * then announces the old session's Releasing, Released and Closed, and the new session's Created
 * and Opened.
 */
namespace Cyrotor.Unity.Session
{
    using System;
    using System.Collections;
    using Cyrotor.Interop.Steamworks;
    using Cyrotor.Unity.Framework;

    /// <summary>
    /// Opens the session: a single player one, or a lobby through Steam, hosted or joined.
    /// </summary>
    [Diagnostics.Tag("Session")]
    public class SessionManager : Manager, ISessionService
    {
        public event EventHandler<SessionChangeEventArgs> SessionChange;

        public Session Session { get; private set; }

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();

            Services.AddService<ISessionService>(this);
        }

        /// <summary>
        /// Opens a session, closing the current one; a lobby session hosts a new lobby, or joins the given one.
        /// </summary>
        public void OpenSession(SessionMode sessionMode, SteamID steamIDLobby)
        {
            // An invalid lobby ID means hosting; in single mode this flag and the ID are kept as
            // given, with no Steam call.
            bool isHosting = !steamIDLobby.IsValid;
            if (sessionMode != SessionMode.Single)
            {
                SteamMatchMaking steamMatchMaking = SteamAPI.SteamMatchMaking;
                if (steamMatchMaking == null)
                {
                    throw new InvalidOperationException("Steam matchmaking is null; a lobby session cannot be opened.");
                }

                if (isHosting)
                {
                    // The created lobby's ID replaces the invalid one passed in.
                    steamIDLobby = steamMatchMaking.CreateLobby(sessionMode.ToSteamMatchMakingLobbyType());
                }
                else if (!steamMatchMaking.JoinLobby(steamIDLobby))
                {
                    throw new ArgumentException(string.Format("The lobby '{0}' cannot be joined.", steamIDLobby), "steamIDLobby");
                }
            }

            // The three closing events all carry the old session and are raised before it is
            // replaced.
            if (this.Session != null)
            {
                this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Releasing, this.Session));
                this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Released, this.Session));
                this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Closed, this.Session));
            }

            this.Session = new Session(sessionMode, steamIDLobby, isHosting);
            this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Created, this.Session));
            this.OnSessionChange(new SessionChangeEventArgs(SessionChangeAction.Opened, this.Session));
        }

        /// <summary>
        /// Every change passes through this virtual method, so a subclass can intercept them all.
        /// </summary>
        protected virtual void OnSessionChange(SessionChangeEventArgs e)
        {
            if (this.SessionChange != null)
            {
                this.SessionChange(this, e);
            }
        }
    }
}
