/*
 * Declares the session service, which exposes the SessionChange event.
 */
namespace Cyrotor.Unity.Session
{
    using System;
    using Cyrotor.Unity.Framework;

    public interface ISessionService : IService
    {
        event EventHandler<SessionChangeEventArgs> SessionChange;
    }
}
