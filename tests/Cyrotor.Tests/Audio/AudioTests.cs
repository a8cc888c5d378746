using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;

using UnityEngine;

using Xunit;

namespace Cyrotor.Tests.Audio
{
	public class AudioTests
	{
		[Fact]
		public void TheStartServesTheNullAudioManagerToEmittersAndReceivers()
		{
			TestEngine.Reset();
			Host.BootScene.Build();
			GameObject listener = new GameObject("Listener");
			AudioReceiver receiver = listener.AddComponent<AudioReceiver>();
			receiver.CategoryNames = new string[0];
			AudioEmitter emitter = listener.AddComponent<AudioEmitter>();
			emitter.AutomaticEvents = new string[] { "Ambiance" };

			EngineLoop.Run(30);

			Assert.IsType<NullAudioManager>(Services.GetService<IAudioService>());
			Assert.Equal(0, receiver.Id);
			Assert.True(emitter.IsReady);
			Assert.Null(emitter.PlayEvent("Click"));
		}

		[Fact]
		public void AnEmitterPlaysItsEventsAndPushesTheir3DAttributesEachFrame()
		{
			TestEngine.Reset();
			TestAudioService audio = new TestAudioService();
			Services.AddService<IAudioEventService>(audio);
			GameObject source = new GameObject("Source");
			AudioEmitter emitter = source.AddComponent<AudioEmitter>();
			emitter.AutomaticEvents = new string[] { "Shot" };
			emitter.AutomaticPersistentEvents = new string[] { "Engine" };
			EngineLoop.Run(2);
			FMOD.Event persistent = emitter.PlayPersistantEvent("Engine");

			source.transform.position = new Vector3(4f, 5f, 6f);
			EngineLoop.Run(1);

			Assert.Equal(new[] { "Engine", "Shot" }, audio.Played);
			Assert.Equal(4f, persistent.Position.x);
			Assert.Equal(6f, persistent.Position.z);

			// A persistent event that ends is played anew; a paused one is not.
			persistent.stop(true);
			EngineLoop.Run(1);
			Assert.Equal(new[] { "Engine", "Shot", "Engine" }, audio.Played);
			emitter.PausePersistentEvent("Engine");
			EngineLoop.Run(1);
			Assert.Equal(3, audio.Played.Count);
		}

		[Fact]
		public void AReceiverFadesItsCategoriesOutAndInWhenTeleported()
		{
			TestEngine.Reset();
			TestAudioService audio = new TestAudioService();
			Services.AddService<IAudioService>(audio);
			GameObject listener = new GameObject("Listener");
			AudioReceiver receiver = listener.AddComponent<AudioReceiver>();
			receiver.CategoryNames = new string[] { "Music" };
			receiver.TeleportEventName = "Teleport";
			receiver.FixedMaxAcceleration = false;
			EngineLoop.Run(2);

			listener.transform.position = new Vector3(1000f, 0f, 0f);
			EngineLoop.Run(1);
			float volume = 0f;
			audio.Category.getVolume(ref volume);

			Assert.Equal("Teleport", audio.Played[0]);
			Assert.True(volume < 1f);
			Assert.Equal(Vector3.zero, audio.ListenerPosition);

			EngineLoop.Run(60);
			audio.Category.getVolume(ref volume);
			Assert.Equal(1f, volume);
			Assert.Equal(1000f, audio.ListenerPosition.x);
		}

		[Fact]
		public void ALayeredEventPlaysItsPlaylistWithSilencesShuffledAndRepeated()
		{
			LayeredEvent music = new LayeredEvent(Definition("IsRepeat=\"true\""), "Music", 1f);
			TestAudioService audio = new TestAudioService();
			List<float> startTimes = new List<float>();

			// Each event lasts two seconds and is followed by one second of silence.
			for (float time = 0f; time <= 10.5f; time += 0.5f)
			{
				int count = audio.Played.Count;
				Assert.True(music.Update(audio, time, 0.5f));
				if (audio.Played.Count != count)
				{
					startTimes.Add(time);
				}
			}

			Assert.Equal(new[] { 0f, 3.5f, 7f, 10.5f }, startTimes);
			Assert.Equal(new[] { "A", "B", "C" }, audio.Played.Take(3).OrderBy(name => name));
			Assert.Equal(1, audio.Events.Count(fmodEvent => IsPlaying(fmodEvent)));
		}

		[Fact]
		public void ALayeredEventWithoutRepeatEndsWithItsPlaylist()
		{
			LayeredEvent music = new LayeredEvent(Definition(string.Empty), "Music", 1f);
			TestAudioService audio = new TestAudioService();
			float time = 0f;
			while (music.Update(audio, time, 0.5f))
			{
				time += 0.5f;
			}

			Assert.Equal(10.5f, time);
			Assert.Equal(3, audio.Played.Count);
		}

		[Fact]
		public void AnInsertedThemeCutsInAndIsFollowedByItsOwnSilence()
		{
			LayeredEvent music = new LayeredEvent(Definition("IsRepeat=\"true\""), "Music", 1f);
			TestAudioService audio = new TestAudioService();
			music.Update(audio, 0f, 0f);

			music.InsertTheme(-1, "Fanfare", 0.5f);
			music.Update(audio, 0.5f, 0.5f);
			music.Update(audio, 3f, 2.5f);

			Assert.Equal(new[] { audio.Played[0], "Fanfare" }, audio.Played);
			Assert.False(IsPlaying(audio.Events[0]));
			music.Update(audio, 3.5f, 0.5f);
			Assert.Equal(3, audio.Played.Count);
		}

		[Fact]
		public void ALayerFadesItsParameterAndThePrimaryParameterIsKeyedOff()
		{
			LayeredEvent music = new LayeredEvent(Definition("IsRepeat=\"true\""), "Music", 1f);
			TestAudioService audio = new TestAudioService();
			music.Update(audio, 0f, 0f);
			FMOD.EventParameter intensity = null;
			audio.Events[0].getParameter("Intensity", ref intensity);

			music.SetLayerValue("Tension", 5f);
			music.Update(audio, 0.5f, 0.5f);
			Assert.Equal(2f, music.GetLayerValue("Tension"));
			music.Update(audio, 1.5f, 1f);
			float value = 0f;
			intensity.getValue(ref value);
			Assert.Equal(4f, value);
			music.SetLayerValue("Tension", 3f);
			music.Update(audio, 2f, 0.125f);
			Assert.Equal(3.5f, music.GetLayerValue("Tension"));

			music.KeyOff();
			Assert.True(intensity.KeyedOff);
		}

		private static bool IsPlaying(FMOD.Event fmodEvent)
		{
			FMOD.EVENT_STATE state = FMOD.EVENT_STATE.ERROR;
			fmodEvent.getState(ref state);
			return (state & FMOD.EVENT_STATE.CHANNELSACTIVE) != 0;
		}

		private static LayeredEventDefinition Definition(string attributes)
		{
			string xml = "<LayeredMusic Name=\"Music\" EventIntervalDuration=\"1,1\" " + attributes + ">" +
				"<EventLayer Name=\"Tension\" ParameterName=\"Intensity\" MininumValue=\"0\" MaximumValue=\"4\" FadeDuration=\"1\" />" +
				"<Event>A</Event><Event>B</Event><Event>C</Event></LayeredMusic>";
			return (LayeredEventDefinition)new XmlSerializer(typeof(LayeredMusicDefinition)).Deserialize(new StringReader(xml));
		}
	}
}
