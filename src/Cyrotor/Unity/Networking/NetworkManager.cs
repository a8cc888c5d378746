/*
 * Keeps a clock shared by the peers of a Steam P2P session: Time is the local SystemTime minus
 * DeltaTime, an estimated offset to the host's clock. BindServices hooks session changes and
 * incoming messages once Steam is available. When a networked session opens or changes owner, a
 * host restarts its clock at zero, while a client runs the Synchronize coroutine, which sends
 * timed requests to the lobby owner. Every peer answers requests with its own Time, and each reply
 * becomes a sample. The samples list, DeltaTime and the two flags are shared between the coroutine
 * and the message handler.
 */
#region Header

using System;
using System.Collections;
using System.Collections.Generic;

using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Session;
using Cyrotor.Unity.Steam;
using Cyrotor.Unity.Runtime;
using Cyrotor.Interop.Steamworks;

using UnityEngine;

#endregion

namespace Cyrotor.Unity.Networking
{
	[Diagnostics.Tag("Net")]
	public class NetworkManager : Manager, ITimeSynchronizationService
	{
		/// <summary>
		/// Base request spacing in seconds. Synchronize multiplies it by Random.Range(1, 5), whose
		/// integer form excludes 5, so the waits are 0.2, 0.4, 0.6 or 0.8 seconds.
		/// </summary>
		public static readonly double TimeSynchronisationInterval = 0.2f;
		/// <summary>
		/// Synchronize keeps requesting until this many samples are kept. Filtering removes
		/// samples, so more replies than this may be needed.
		/// </summary>
		public static readonly int NumberOfTimeSynchronisationSamplesRequired = 10;
		/// <summary>
		/// From this count on, each reply runs the outlier filter and averaging. Before it, only
		/// the first sample sets DeltaTime.
		/// </summary>
		public static readonly int MinimumNumberOfTimeSynchronisationSamplesRequired = 5;

		private UnityCoroutine coroutine;
		private double lastTimeSynchronisationRequestTime = 0.0;
		private double timeSynchronisationInterval = TimeSynchronisationInterval;
		/// <summary>
		/// Filtering removes outliers from this list in place, and the list is cleared only when a
		/// client starts Synchronize.
		/// </summary>
		private List<TimeSynchronizationSample> timeSynchronizationSamples = new List<TimeSynchronizationSample>();
		private int totalSamples;

		public NetworkManager()
		{
			DeltaTime = 0;
			FullySynchronized = false;
			PartiallySynchronized = false;
		}

		public double DeltaTime { get; private set; }

		public bool FullySynchronized { get; private set; }

		public bool PartiallySynchronized { get; private set; }

		/// <summary>
		/// DateTime ticks are 100 ns, so dividing by 10,000,000 gives seconds.
		/// </summary>
		public double SystemTime
		{
			get { return (double)(System.DateTime.Now.Ticks) / 10000000.0; }
		}

		public double Time
		{
			get { return SystemTime - DeltaTime; }
		}

		protected ISessionService SessionService { get; private set; }

		protected SteamNetworkingProxy SteamNetworkingProxy { get; private set; }

		protected ISteamNetworkingService SteamNetworkingService { get; private set; }

		/// <summary>
		/// Polls once per frame until the Steam service exists. If Steam is not running, no session
		/// or message hooks are made, so DeltaTime stays 0, Time equals SystemTime and both flags
		/// stay false; the manager still registers as the time service.
		/// </summary>
		public override IEnumerator BindServices()
		{
			yield return base.BindServices();

			ISteamService steamService = Services.GetService<ISteamService>();
			while (steamService == null)
			{
				yield return null;
				steamService = Services.GetService<ISteamService>();
			}

			if (steamService.IsSteamRunning)
			{
				SetLastError(0, "Waiting for service dependencies...");

				yield return BindService<ISessionService>(delegate(ISessionService service) { this.SessionService = service; });
                yield return BindService<ISteamNetworkingService>(delegate(ISteamNetworkingService service) { this.SteamNetworkingService = service; });

				SteamNetworkingService.RegisterMessageClass<TimeSynchronizationRequestMessage>();
				SteamNetworkingService.RegisterMessageClass<TimeSynchronizationResponseMessage>();

				SteamNetworkingProxy = new SteamNetworkingProxy(SteamAPI.SteamNetworking, false);

				SessionService.SessionChange += new System.EventHandler<SessionChangeEventArgs>(SessionService_SessionChange);

				// Register on any new session request. Some p2p clients can send a request before the host has created the session!
				ISteamClientService steamClientService = Services.GetService<ISteamClientService>();
				steamClientService.ClientP2PSessionRequest += new System.EventHandler<Cyrotor.Unity.Steam.P2PSessionRequestEventArgs>(ISteamclientService_P2PSessionRequest);
			}

			Services.AddService<ITimeSynchronizationService>(this);
		}

		/// <summary>
		/// Created makes Time start from zero. Opened and OwnerChanged stop any running
		/// synchronization (StopAllCoroutines stops every coroutine on this component) and start
		/// over: single-player is synchronized at once and networked modes run Synchronize.
		/// Releasing, Released and Closed detach the handler and clear the flags but keep
		/// DeltaTime.
		/// </summary>
		private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
		{
			switch (e.Action)
			{
				case SessionChangeAction.Created:
					DeltaTime = SystemTime;
					break;

				case SessionChangeAction.Reopened:
					break;

				case SessionChangeAction.Opened:
				case SessionChangeAction.OwnerChanged:
					if (e.Action == SessionChangeAction.OwnerChanged)
					{
						Diagnostics.Log("[TimeSync] OwnerChanged");
					}

					if (coroutine != null)
					{
						StopAllCoroutines();
						coroutine = null;
					}

					FullySynchronized = false;
					PartiallySynchronized = false;

					switch (e.Session.SessionMode)
					{
						case SessionMode.Single:
							DeltaTime = SystemTime;
							FullySynchronized = true;
							PartiallySynchronized = true;
							break;

						case SessionMode.Public:
						case SessionMode.Protected:
						case SessionMode.Private:
							// Removing first keeps the handler attached only once when these
							// actions repeat.
							SteamNetworkingService.MessageReceived -= new System.EventHandler<SteamNetworkingMessageReceivedEventArgs>(SteamNetworkingService_MessageReceived);
							SteamNetworkingService.MessageReceived += new System.EventHandler<SteamNetworkingMessageReceivedEventArgs>(SteamNetworkingService_MessageReceived);
							coroutine = UnityCoroutine.StartCoroutine(this, Synchronize(e.Session), null);
							break;
					}

					break;

				case SessionChangeAction.Releasing:
				case SessionChangeAction.Released:
				case SessionChangeAction.Closed:
					SteamNetworkingService.MessageReceived -= new System.EventHandler<SteamNetworkingMessageReceivedEventArgs>(SteamNetworkingService_MessageReceived);

					if (coroutine != null)
					{
						StopAllCoroutines();
						coroutine = null;
					}

					FullySynchronized = false;
					PartiallySynchronized = false;
					break;
			}
		}

		/// <summary>
		/// Request and response IDs are 400 and 401, as set by the message constructors. A lost
		/// unreliable message just yields no sample, since Synchronize keeps sending requests.
		/// </summary>
		private void SteamNetworkingService_MessageReceived(object sender, SteamNetworkingMessageReceivedEventArgs e)
		{
			switch (e.Message.ID)
			{
				case 400:
					{
						TimeSynchronizationRequestMessage timeSynchronisationRequestMessage = e.Message as TimeSynchronizationRequestMessage;

						if (timeSynchronisationRequestMessage != null)
						{
							TimeSynchronizationResponseMessage timeSynchronisationResponseMessage = new TimeSynchronizationResponseMessage(timeSynchronisationRequestMessage.SendTime, this.Time);

							SteamNetworkingProxy.SendP2PMessage(e.SteamIDRemote, timeSynchronisationResponseMessage, SteamNetworking.EP2PSend.k_EP2PSendUnreliableNoDelay);
						}

						break;
					}

				case 401:
					{
						TimeSynchronizationResponseMessage timeSynchronisationResponseMessage = e.Message as TimeSynchronizationResponseMessage;

						if (timeSynchronisationResponseMessage != null)
						{
							double currentTime = this.SystemTime;
							// Half the round trip is taken as the one-way latency. For example, a
							// request sent at local time 100.0 gets a response at 100.4 carrying
							// ReplyTime 5.0. Then latency = 0.2 and deltaTime = 100.4 - 5.0 - 0.2
							// = 95.2, so Time at 100.4 is 5.2: the host's 5.0 plus the travel
							// time.
							double latency = (currentTime - timeSynchronisationResponseMessage.SendTime) * 0.5;
							double deltaTime = currentTime - timeSynchronisationResponseMessage.ReplyTime - latency;

							timeSynchronizationSamples.Add(new TimeSynchronizationSample(latency, deltaTime));
							totalSamples++;

							// We want to be able to start a game as soon as possible without
							// waiting for enough samples to have an accurate time synchronisation.
							// To achieve maximum responsiveness we set the first non discarded
							// sample to be the system's time delta relative to the network.
							if (timeSynchronizationSamples.Count == 1)
							{
								this.DeltaTime = deltaTime;
								this.PartiallySynchronized = true;

								Diagnostics.Log("[Net] Network time now partially synchronized.");
							}
							else if (timeSynchronizationSamples.Count >= MinimumNumberOfTimeSynchronisationSamplesRequired)
							{
								// Sort our samples by latency
								timeSynchronizationSamples.Sort(
									delegate(TimeSynchronizationSample a, TimeSynchronizationSample b)
									{
										return a.Latency.CompareTo(b.Latency);
									}
								);

								// For example, take latencies 0.05, 0.06, 0.07, 0.08 and 0.50. The
								// median is 0.07, and the squared distances from it sum to 0.1855.
								// Divided by 4 and rooted, that gives about 0.215, so the cutoff
								// is about 0.285. Only the 0.50 sample is removed, and the deltas
								// of the other four are averaged.
								double medianLatency = 0.0;

								if (timeSynchronizationSamples.Count % 2 == 0)
								{
									medianLatency = (timeSynchronizationSamples[(timeSynchronizationSamples.Count / 2) - 1].Latency + timeSynchronizationSamples[timeSynchronizationSamples.Count / 2].Latency) * 0.5;
								}
								else
								{
									medianLatency = timeSynchronizationSamples[timeSynchronizationSamples.Count / 2].Latency;
								}

								// Compute standard deviation
								double standardDeviation = 0;

								for (int i = 0; i < timeSynchronizationSamples.Count; i++)
								{
									double difference = medianLatency - timeSynchronizationSamples[i].Latency;
									standardDeviation += (difference * difference);
								}

								// Spread is measured around the median and divided by Count - 1,
								// which is at least 4 here.
								standardDeviation /= (float)(timeSynchronizationSamples.Count - 1);

								standardDeviation = System.Math.Sqrt(standardDeviation);

								deltaTime = 0;

								int index = 0;
								// The index advances only on a kept sample, because RemoveAt
								// shifts the next sample into the current slot. Removed samples
								// stay gone for later replies.
								while (index < timeSynchronizationSamples.Count)
								{
									if (timeSynchronizationSamples[index].Latency <= medianLatency + standardDeviation)
									{
										deltaTime += timeSynchronizationSamples[index++].DeltaTime;
									}
									else
									{
										timeSynchronizationSamples.RemoveAt(index);
									}
								}

								if (timeSynchronizationSamples.Count > 0)
								{
									this.DeltaTime = deltaTime / (double)timeSynchronizationSamples.Count;
								}
								else
								{
									Diagnostics.LogWarning("All samples were discarded.");
								}
							}
						}

						break;
					}
			}
		}

		/// <summary>
		/// As an iterator, it runs the null check and the resets only on its first step inside the
		/// coroutine runner. A client polls every frame until enough samples are kept. A failed
		/// lobby or owner lookup logs an error and leaves FullySynchronized false.
		/// </summary>
		private IEnumerator Synchronize(Session.Session session)
		{
			Diagnostics.Log("[TimeSync] Synchronize.");

			if (session == null)
			{
				throw new System.ArgumentNullException("session");
			}

			// Start synchronizing time
			DeltaTime = SystemTime;
			FullySynchronized = false;
			PartiallySynchronized = false;
			totalSamples = 0;

			if (session.IsHosting)
			{
				FullySynchronized = true;
				PartiallySynchronized = true;
			}
			else
			{
				SteamMatchMaking steamMatchMaking = SteamAPI.SteamMatchMaking;
				if (steamMatchMaking != null)
				{
					if (session.SteamIDLobby.IsValid)
					{
						SteamID steamIDLobbyOwner = steamMatchMaking.GetLobbyOwner(session.SteamIDLobby);

						if (steamIDLobbyOwner.IsValid)
						{
							timeSynchronizationSamples.Clear();

							// Zeroing both makes the first pass send a request at once.
							lastTimeSynchronisationRequestTime = 0;
							timeSynchronisationInterval = 0;

							while (timeSynchronizationSamples.Count < NumberOfTimeSynchronisationSamplesRequired)
							{
								if (this.SystemTime - lastTimeSynchronisationRequestTime >= timeSynchronisationInterval)
								{
									lastTimeSynchronisationRequestTime = this.SystemTime;
									timeSynchronisationInterval = TimeSynchronisationInterval * UnityEngine.Random.Range(1, 5);

									// Send a time synchronisation request

									TimeSynchronizationRequestMessage timeSynchronizationRequestMessage = new TimeSynchronizationRequestMessage(this.SystemTime);

									SteamNetworkingProxy.SendP2PMessage(steamIDLobbyOwner, timeSynchronizationRequestMessage, SteamNetworking.EP2PSend.k_EP2PSendUnreliableNoDelay);
								}

								yield return null;
							}

							FullySynchronized = true;
						}
						else
						{
							Diagnostics.LogError("Invalid lobby owner (steamIDLobby: {0}, steamIDLobbyOwner: {1}).", session.SteamIDLobby.ToString(), steamIDLobbyOwner.ToString());
						}
					}
					else
					{
						Diagnostics.LogError("Invalid lobby identifier (steamIDLobby: {0}).", session.SteamIDLobby.ToString());
					}
				}
				else
				{
					Diagnostics.LogError("Steam matchmaking is null.");
				}
			}

			coroutine = null;
		}

    	/// <summary>
    	/// Accepts the session with the remote user named in each request.
    	/// </summary>
    	void ISteamclientService_P2PSessionRequest(object sender, P2PSessionRequestEventArgs e)
		{
			SteamNetworkingProxy.SteamNetworking.AcceptP2PSessionWithUser(e.Message.m_steamIDRemote);
		}
	}
}
