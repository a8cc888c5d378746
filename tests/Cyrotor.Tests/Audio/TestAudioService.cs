using System.Collections.Generic;

using Cyrotor.Unity.Audio;

using FMOD;

using UnityEngine;

namespace Cyrotor.Tests.Audio
{
	/// <summary>
	/// The game's audio manager as the tests need it: it hands out the FMOD stand-in's events
	/// (two seconds long, with an "Intensity" parameter), plays and stops them, and keeps what it was told.
	/// </summary>
	public class TestAudioService : IAudioService, IAudioEventService
	{
		public readonly List<string> Played = new List<string>();

		public readonly List<FMOD.Event> Events = new List<FMOD.Event>();

		public readonly EventCategory Category = new EventCategory();

		public bool MasterMute
		{
			get { return false; }
		}

		public float MasterVolume
		{
			get { return 1f; }
		}

		public Vector3 ListenerPosition { get; private set; }

		public EventCategory GetCategoryByFmodName(string categoryFmodName)
		{
			return this.Category;
		}

		public FMOD.Event Get2DEvent(StaticString eventName, EVENT_MODE mode)
		{
			FMOD.Event fmodEvent = new FMOD.Event((string)eventName, 2000, "Intensity");
			this.Events.Add(fmodEvent);
			return fmodEvent;
		}

		public FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, VECTOR position, VECTOR velocity, VECTOR orientation)
		{
			return this.Get2DEvent(eventName, mode);
		}

		public FMOD.Event Get3DEvent(StaticString eventName, EVENT_MODE mode, Vector3 position, Vector3 velocity, Vector3 orientation)
		{
			return this.Get2DEvent(eventName, mode);
		}

		public FMOD.Event Play2DEvent(StaticString eventName)
		{
			FMOD.Event fmodEvent = this.Get2DEvent(eventName, EVENT_MODE.NONBLOCKING);
			this.PlayEvent(fmodEvent);
			return fmodEvent;
		}

		public void PlayEvent(FMOD.Event fmodEvent)
		{
			this.Played.Add(fmodEvent.Name);
			fmodEvent.start();
		}

		public void StopEvent(FMOD.Event fmodEvent, bool immediate = true, bool silent = false)
		{
			fmodEvent.stop(immediate);
		}

		public int RegisterListener(AudioReceiver listener)
		{
			return 1;
		}

		public void Set3DListenerAttributes(int listenerId, Vector3 position, Vector3 velocity, Vector3 forward, Vector3 up)
		{
			this.ListenerPosition = position;
		}
	}
}
