/*
 * Carries a session change to event handlers: the constructor takes an action and a session,
 * asserts the session is present, and stores both in properties that only the class itself can
 * set.
 */
namespace Cyrotor.Unity.Session
{
    #region Namespaces
    #region Cyrotor
    using Cyrotor;
    #endregion

    using System;
    using Cyrotor.Collections;
    #endregion

    [Diagnostics.Tag("Session")]
    public class SessionChangeEventArgs : EventArgs
    {
        #region Constructors
        public SessionChangeEventArgs(SessionChangeAction action, Session session)
        {
            Diagnostics.Assert(session != null);
            this.Action = action;
            this.Session = session;
        }
        #endregion

        #region Properties
        public SessionChangeAction Action { get; private set; }

        public Session Session { get; private set; }
        #endregion
    }
}
