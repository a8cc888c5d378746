/*
 * Checks how NetworkManager keeps the network clock. Without Steam its Time follows the wall clock
 * in seconds. A single-player session or the host of a lobby is synchronized with Time starting
 * near zero, and a client of an existing lobby becomes partially and then fully synchronized. Two
 * tests read private fields by reflection, so renaming timeSynchronizationSamples or the
 * MessageReceived event breaks them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Networking;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Steam;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Game
{
	public class NetworkTests
	{
		[Fact]
		public void WithoutSteamTheNetworkTimeIsTheWallClock()
		{
			NetworkManager networkManager = SteamBoot.Boot<NetworkManager>(false);

			// DateTime ticks are 100 ns, so dividing by 10^7 gives seconds; Time is read first, so
			// it may trail the later clock read by up to a second but not lead it.
			Assert.InRange(networkManager.Time - (DateTime.Now.Ticks / 10000000.0), -1.0, 0.0);
			Assert.False(networkManager.PartiallySynchronized);
		}

		[Fact]
		public void ASinglePlayerSessionSynchronizesTheClockLocally()
		{
			NetworkManager networkManager = SteamBoot.Boot<NetworkManager>(true);

			UnityEngine.Object.FindObjectOfType<SessionManager>().OpenSession(SessionMode.Single, SteamID.Zero);

			Assert.True(networkManager.FullySynchronized);
			Assert.InRange(networkManager.Time, 0.0, 1.0);
		}

		[Fact]
		public void TheHostOfALobbySessionIsSynchronizedAtOnce()
		{
			NetworkManager networkManager = SteamBoot.Boot<NetworkManager>(true);

			UnityEngine.Object.FindObjectOfType<SessionManager>().OpenSession(SessionMode.Public, SteamID.Zero);
			// Unlike the single-player case, the lobby host is checked only after one frame.
			EngineLoop.Frame();

			Assert.True(networkManager.FullySynchronized);
			Assert.InRange(networkManager.Time, 0.0, 1.0);
		}

		[Fact]
		public void AClientOfALobbySessionSynchronizesPartiallyThenFullyWithTheOwner()
		{
			NetworkManager networkManager = SteamBoot.Boot<NetworkManager>(true);
			// The lobby is created directly through SteamAPI, not by the session, so the session
			// opens on a lobby that already exists.
			SteamID steamIDLobby = SteamAPI.SteamMatchMaking.CreateLobby(SteamMatchMaking.ELobbyType.k_ELobbyTypePublic);

			UnityEngine.Object.FindObjectOfType<SessionManager>().OpenSession(SessionMode.Public, steamIDLobby);
			List<bool> states = new List<bool>();
			// The kept samples take some tens of replies, a few hundred at worst, one each 0.2 to 0.8 s.
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < 300 && !networkManager.FullySynchronized)
			{
				EngineLoop.Frame();
				states.Add(networkManager.PartiallySynchronized);
				Thread.Sleep(10);
			}

			Assert.True(networkManager.FullySynchronized);
			// The last state is left out, so some earlier frame must have been partially
			// synchronized before full synchronization.
			Assert.Contains(true, states.GetRange(0, states.Count - 1));
			// Full synchronisation waits for the samples kept, not for the replies.
			System.Collections.IList kept = (System.Collections.IList)typeof(NetworkManager).GetField("timeSynchronizationSamples", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(networkManager);
			Assert.True(kept.Count >= NetworkManager.NumberOfTimeSynchronisationSamplesRequired);
			Assert.InRange(networkManager.Time, 0.0, 300.0);
		}

		[Fact]
		public void HostingThenJoiningLeavesOneHandlerForTheClockMessages()
		{
			NetworkManager networkManager = SteamBoot.Boot<NetworkManager>(true);
			SessionManager sessionManager = UnityEngine.Object.FindObjectOfType<SessionManager>();

			sessionManager.OpenSession(SessionMode.Public, SteamID.Zero);
			EngineLoop.Frame();
			sessionManager.OpenSession(SessionMode.Public, SteamAPI.SteamMatchMaking.CreateLobby(SteamMatchMaking.ELobbyType.k_ELobbyTypePublic));

			Delegate handlers = (Delegate)typeof(SteamNetworkingManager).GetField("MessageReceived", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<SteamNetworkingManager>());
			// After hosting and then joining, exactly one handler on MessageReceived may belong to
			// the network manager, not one per session.
			Assert.Single(handlers.GetInvocationList(), handler => handler.Target == networkManager);
		}
	}
}
