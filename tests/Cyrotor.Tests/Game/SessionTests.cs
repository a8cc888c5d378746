/*
 * Checks SessionManager.OpenSession for lobby sessions. With SteamID.Zero it hosts a new lobby of
 * the requested mode, owned by the local user, and raises Created then Opened. A lobby ID that
 * does not exist, or a missing Steam client, is refused. Also checks how each SessionMode maps to
 * a Steam lobby type.
 */
using System;
using System.Collections.Generic;

using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Session;

using Xunit;

namespace Cyrotor.Tests.Game
{
	public class SessionTests
	{
		[Fact]
		public void OpeningALobbySessionRaisesSessionChangeWithTheHostedLobby()
		{
			SessionManager sessionManager = SteamBoot.Boot<SessionManager>(true);
			List<SessionChangeEventArgs> changes = new List<SessionChangeEventArgs>();
			sessionManager.SessionChange += (sender, e) => changes.Add(e);

			sessionManager.OpenSession(SessionMode.Private, SteamID.Zero);

			Assert.Equal(new[] { SessionChangeAction.Created, SessionChangeAction.Opened }, changes.ConvertAll(change => change.Action).ToArray());
			Session session = changes[1].Session;
			Assert.True(session.IsHosting);
			Assert.Equal(SessionMode.Private, session.SessionMode);
			Assert.Equal(SteamAPI.SteamUser.SteamID, SteamAPI.SteamMatchMaking.GetLobbyOwner(session.SteamIDLobby));
		}

		[Fact]
		public void ALobbySessionNeedsSteamAndAnExistingLobby()
		{
			SessionManager sessionManager = SteamBoot.Boot<SessionManager>(true);
			// Steam ID 5 names no lobby created in this run, so opening it throws
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => sessionManager.OpenSession(SessionMode.Public, new SteamID(5UL)));

			sessionManager = SteamBoot.Boot<SessionManager>(false);
			// Without Steam the same call throws InvalidOperationException and leaves Session
			// null.
			Assert.Throws<InvalidOperationException>(() => sessionManager.OpenSession(SessionMode.Public, SteamID.Zero));
			Assert.Null(sessionManager.Session);
		}

		[Fact]
		public void SessionModeExtensionMapsEachLobbyModeToALobbyType()
		{
			Assert.Equal(SteamMatchMaking.ELobbyType.k_ELobbyTypePrivate, SessionMode.Private.ToSteamMatchMakingLobbyType());
			Assert.Equal(SteamMatchMaking.ELobbyType.k_ELobbyTypeFriendsOnly, SessionMode.Protected.ToSteamMatchMakingLobbyType());
			Assert.Equal(SteamMatchMaking.ELobbyType.k_ELobbyTypePublic, SessionMode.Public.ToSteamMatchMakingLobbyType());
			// SessionMode.Single has no lobby type and throws ArgumentException.
			Assert.Throws<ArgumentException>(() => SessionMode.Single.ToSteamMatchMakingLobbyType());
		}
	}
}
