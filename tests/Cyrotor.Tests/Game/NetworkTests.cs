using System;
using System.Collections.Generic;
using System.Threading;

using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Networking;
using Cyrotor.Unity.Session;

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
			EngineLoop.Frame();

			Assert.True(networkManager.FullySynchronized);
			Assert.InRange(networkManager.Time, 0.0, 1.0);
		}

		[Fact]
		public void AClientOfALobbySessionSynchronizesPartiallyThenFullyWithTheOwner()
		{
			NetworkManager networkManager = SteamBoot.Boot<NetworkManager>(true);
			SteamID steamIDLobby = SteamAPI.SteamMatchMaking.CreateLobby(SteamMatchMaking.ELobbyType.k_ELobbyTypePublic);

			UnityEngine.Object.FindObjectOfType<SessionManager>().OpenSession(SessionMode.Public, steamIDLobby);
			List<bool> states = new List<bool>();
			for (int frame = 0; frame < 3000 && !networkManager.FullySynchronized; frame++)
			{
				EngineLoop.Frame();
				states.Add(networkManager.PartiallySynchronized);
				Thread.Sleep(10);
			}

			Assert.True(networkManager.FullySynchronized);
			Assert.Contains(true, states.GetRange(0, states.Count - 1));
			Assert.InRange(networkManager.Time, 0.0, 60.0);
		}
	}
}
