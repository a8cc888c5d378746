/*
 * Boots the host scene, then steps the engine loop and inspects the FMOD event system held by the
 * audio manager: which events play, listener positions, category volume and parameters. The tests
 * cover emitters, receivers acting as listeners, a GUI sound cue, logging of an unknown event, and
 * layered music with its priorities, themes, silences and layers. The frame counts asserted fit
 * sixty frames a second.
 */
using System.Collections.Generic;
using System.Reflection;

using Cyrotor.Tests.AgeGui;
using Cyrotor.Tests.Gui;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;

using FMOD;

using UnityEngine;

using Xunit;

namespace Cyrotor.Tests.Audio
{
	public class AudioTests
	{
		[Fact]
		public void AnEmittersAutomaticEventsPlayAndTheir3DAttributesFollowTheObject()
		{
			EventSystem eventSystem = AudioTests.Boot();
			GameObject source = new GameObject("Source");
			AudioEmitter emitter = source.AddComponent<AudioEmitter>();
			emitter.AutomaticEvents = new string[] { "Sfx/Shot" };
			emitter.AutomaticPersistentEvents = new string[] { "Sfx/Engine" };
			// Two frames let the emitter start both lists; the persistent engine is listed before
			// the shot.
			EngineLoop.Run(2);
			Assert.Equal(new[] { "Sfx/Engine", "Sfx/Shot" }, AudioTests.Playing(eventSystem));
			FMOD.Event shot = eventSystem.Playing[1];
			FMOD.Event engine = eventSystem.Playing[0];

			// Moving the object moves both events' 3D positions on the next frame.
			source.transform.position = new Vector3(4f, 5f, 6f);
			EngineLoop.Run(1);
			Assert.Equal(4f, shot.Position.x);
			Assert.Equal(6f, engine.Position.z);

			// The shot ends after its length; the persistent engine is played anew when it ends, until it is paused.
			EngineLoop.Run(62);
			Assert.Equal(new[] { "Sfx/Engine" }, AudioTests.Playing(eventSystem));
			Assert.NotSame(engine, eventSystem.Playing[0]);
			// Pausing stops the persistent event, and it is not started again on the next frame.
			emitter.PausePersistentEvent("Sfx/Engine");
			EngineLoop.Run(1);
			Assert.Empty(eventSystem.Playing);
		}

		[Fact]
		public void TheListenersFollowAWalkingCameraAndRecoverFromATeleportWithAndWithoutCategories()
		{
			EventSystem eventSystem = AudioTests.Boot();
			// The camera already carries a receiver after the boot. Head and ears are added in the
			// music category, each with its own teleport event, and only ears has the acceleration
			// limit off.
			AudioReceiver camera = Object.FindObjectOfType<AudioReceiver>();
			AudioReceiver head = new GameObject("Head").AddComponent<AudioReceiver>();
			head.CategoryNames = new string[] { "music" };
			head.TeleportEventName = "Sfx/Teleport";
			AudioReceiver ears = new GameObject("Ears").AddComponent<AudioReceiver>();
			ears.CategoryNames = new string[] { "music" };
			ears.TeleportEventName = "Sfx/Shot";
			ears.FixedMaxAcceleration = false;
			EngineLoop.Run(2);
			EventCategory music = null;
			eventSystem.getCategory("music", ref music);
			float volume = 0f;

			// Ten steps of half a unit, then a stop.
			for (int frame = 1; frame <= 11; frame++)
			{
				// The step is capped at 10, so the eleventh frame repeats x = 5 and the receivers
				// come to rest there.
				AudioTests.MoveTo(Mathf.Min(frame, 10) * 0.5f, camera, head, ears);
			}

			Assert.Equal(5f, AudioTests.Listener(eventSystem, camera.Id));
			Assert.Equal(5f, AudioTests.Listener(eventSystem, head.Id));

			// Without the acceleration limit, the teleport's sound plays once while the listener fades out.
			AudioTests.MoveTo(1000f, camera, head, ears);
			// The jump to 1000 plays the head's teleport event on that frame.
			Assert.Contains("Sfx/Teleport", AudioTests.Playing(eventSystem));
			EngineLoop.Run(5);
			// Five frames later the ears' teleport event, Sfx/Shot, is playing exactly once and
			// the music category's volume has been lowered.
			Assert.Single(AudioTests.Playing(eventSystem), "Sfx/Shot");
			music.getVolume(ref volume);
			Assert.True(volume < 1f);

			// After 325 more frames the volume is back to 1 and all three listeners stand at 1000.
			EngineLoop.Run(325);
			music.getVolume(ref volume);
			Assert.Equal(1f, volume);
			Assert.Equal(1000f, AudioTests.Listener(eventSystem, camera.Id));
			Assert.Equal(1000f, AudioTests.Listener(eventSystem, head.Id));
			Assert.Equal(1000f, AudioTests.Listener(eventSystem, ears.Id));
		}

		[Fact]
		public void ALayeredMusicPlaysItsEventsInTurnWithTheirSilencesUntilItIsStopped()
		{
			EventSystem eventSystem = AudioTests.Boot();

			// Each event of the main menu's music lasts two seconds and is followed by one second of silence.
			AgeAudio.AgeAudioInterface.PlayLayeredMusic("MainMenu", "Music", 1);
			// Two seconds of play is 120 frames and one second of silence 60. A theme plays at
			// frame 60, silence runs at 150, the other theme plays at 210, silence returns at 330
			// and a theme plays again at 390.
			EngineLoop.Run(60);
			string[] first = AudioTests.Playing(eventSystem);
			Assert.Single(first);
			EngineLoop.Run(90);
			Assert.Empty(eventSystem.Playing);
			EngineLoop.Run(60);
			string[] second = AudioTests.Playing(eventSystem);
			// The set compares the two themes without regard to which came first.
			Assert.Equal(new[] { "Music/MainMenu1", "Music/MainMenu2" }, new SortedSet<string>(new[] { first[0], second[0] }));
			EngineLoop.Run(120);
			Assert.Empty(eventSystem.Playing);
			EngineLoop.Run(60);
			Assert.Single(eventSystem.Playing);

			// A music of a lower priority does not take the name.
			AgeAudio.AgeAudioInterface.PlayLayeredMusic("Victory", "Music", 0);
			EngineLoop.Run(1);
			Assert.NotEqual("Music/Victory", eventSystem.Playing[0].Name);

			// Stopping clears the events at once, and no theme comes back over the next 240
			// frames.
			AgeAudio.AgeAudioInterface.StopLayeredMusic("Music");
			Assert.Empty(eventSystem.Playing);
			EngineLoop.Run(240);
			Assert.Empty(eventSystem.Playing);
		}

		[Fact]
		public void AMusicThatDoesNotRepeatEndsWithItsPlaylistAndGivesUpItsName()
		{
			EventSystem eventSystem = AudioTests.Boot();
			IAudioLayeredMusicService music = Services.GetService<IAudioLayeredMusicService>();
			Assert.NotNull(music.PlayLayeredMusic("Victory", "Music", 1));
			EngineLoop.Run(60);
			Assert.Equal(new[] { "Music/Victory" }, AudioTests.Playing(eventSystem));
			// While Victory holds the name, a request of lower priority gets null; once Victory's
			// playlist has ended, the same request succeeds.
			Assert.Null(music.PlayLayeredMusic("MainMenu", "Music", 0));

			EngineLoop.Run(180);
			Assert.Empty(eventSystem.Playing);
			Assert.NotNull(music.PlayLayeredMusic("MainMenu", "Music", 0));
		}

		[Fact]
		public void AMusicOfManyThemesShufflesThemAnewEachTimeItsPlaylistIsDone()
		{
			EventSystem eventSystem = AudioTests.Boot();
			LayeredEvent music = Services.GetService<IAudioLayeredMusicService>().PlayLayeredMusic("MainMenu", "Music", 1);
			for (int theme = 0; theme < 42; theme++)
			{
				music.AddTheme(theme % 2 == 0 ? "Music/MainMenu1" : "Music/MainMenu2", false);
			}

			// A sort by a random comparison throws now and then on a list of more than 16 items.
			for (int run = 0; run < 5000; run++)
			{
				// Each run asks for 45 themes, more than the 42 added; Update gets the run number
				// as its time and must return true every time.
				for (int theme = 0; theme < 45; theme++)
				{
					music.Next();
				}

				Assert.True(music.Update(Services.GetService<IAudioEventService>(), run + 1, 1f));
			}

			Assert.Single(eventSystem.Playing);
		}

		[Fact]
		public void AnInsertedThemeCutsInAndIsFollowedByItsOwnSilence()
		{
			EventSystem eventSystem = AudioTests.Boot();
			LayeredEvent music = Services.GetService<IAudioLayeredMusicService>().PlayLayeredMusic("MainMenu", "Music", 1);
			EngineLoop.Run(1);
			FMOD.Event theme = eventSystem.Playing[0];

			// The inserted Victory replaces the playing theme on the next frame. After it ends,
			// its 0.5-second silence, 30 frames, runs before the next theme.
			music.InsertTheme(-1, "Music/Victory", 0.5f);
			EngineLoop.Run(1);
			Assert.Equal(new[] { "Music/Victory" }, AudioTests.Playing(eventSystem));
			Assert.DoesNotContain(theme, eventSystem.Playing);

			EngineLoop.Run(195);
			Assert.Empty(eventSystem.Playing);
			EngineLoop.Run(30);
			Assert.Single(eventSystem.Playing);
		}

		[Fact]
		public void ALayerFadesItsParameterAndThePrimaryParameterIsKeyedOff()
		{
			EventSystem eventSystem = AudioTests.Boot();
			LayeredEvent music = Services.GetService<IAudioLayeredMusicService>().PlayLayeredMusic("MainMenu", "Music", 1);
			EngineLoop.Run(1);
			FMOD.EventParameter intensity = null;
			eventSystem.Playing[0].getParameter("Intensity", ref intensity);

			// The layer's range, 0 to 4, is crossed in one second.
			music.SetLayerValue("Tension", 5f);
			// Asking for 5 stops the fade at the range's top, 4. Reading 2 after 30 frames is half
			// the range in half a second. Coming down to 3 takes a quarter second, within the 30
			// frames run.
			EngineLoop.Run(30);
			Assert.Equal(2f, music.GetLayerValue("Tension"), 3);
			EngineLoop.Run(40);
			float value = 0f;
			intensity.getValue(ref value);
			Assert.Equal(4f, value);
			music.SetLayerValue("Tension", 3f);
			EngineLoop.Run(30);
			Assert.Equal(3f, music.GetLayerValue("Tension"));

			// KeyOff acts on the event's Intensity parameter fetched earlier through FMOD.
			music.KeyOff();
			Assert.True(intensity.KeyedOff);
		}

		[Fact]
		public void AGuiButtonsSoundCueMakesAnEvent()
		{
			EventSystem eventSystem = AudioTests.Boot();
			AgeTransform screen = AgeManager.Instance.GetComponentInChildren<AgeTransform>();
			AgeControlButton button = AgeGuiScene.Add<AgeControlButton>(screen, 0f, 0f, 100f, 100f);
			// Pressing the mouse, with no release, is enough to start the MouseDownTag event.
			button.gameObject.AddComponent<AgeAudio>().MouseDownTag = "Gui/Click";

			AgeGuiScene.MoveTo(50f, 50f);
			AgeGuiScene.Press(0);

			Assert.Equal(new[] { "Gui/Click" }, AudioTests.Playing(eventSystem));
		}

		[Fact]
		public void AnUnknownEventNameIsLoggedWithTheFmodErrorAndGivesNull()
		{
			AudioTests.Boot();
			List<string> log = new List<string>();
			// Diagnostics.MessageLogged is a static event, so the handler is detached in finally;
			// otherwise it would keep collecting messages in later tests.
			Diagnostics.MessageLoggedEventHandler logged = message => log.Add(message.Message);
			Diagnostics.MessageLogged += logged;
			try
			{
				Assert.Null(AgeAudio.AgeAudioInterface.PlaySound("Gui/Missing"));
				EngineLoop.Run(1);
			}
			finally
			{
				Diagnostics.MessageLogged -= logged;
			}

			// The logged line joins the event's name with FMOD's text for ERR_EVENT_NOTFOUND.
			Assert.Contains("Can't get the event <Gui/Missing>: " + FMOD.Error.String(RESULT.ERR_EVENT_NOTFOUND), log);
		}

		/// <summary>Boots the host's scene until its GUI is up, and gives the audio manager's event system.</summary>
		private static EventSystem Boot()
		{
			GuiBoot.Boot();
			// The event system is a private instance field of AudioManager, so it is read by
			// reflection, by name, from the scene's AudioManager.
			FieldInfo field = typeof(AudioManager).GetField("eventSystem", BindingFlags.NonPublic | BindingFlags.Instance);
			return (EventSystem)field.GetValue(Object.FindObjectOfType<AudioManager>());
		}

		private static string[] Playing(EventSystem eventSystem)
		{
			// Names of the playing events, in the event system's own order.
			return eventSystem.Playing.ConvertAll(fmodEvent => fmodEvent.Name).ToArray();
		}

		private static float Listener(EventSystem eventSystem, int listener)
		{
			// Only x of the position is returned, the one axis MoveTo changes.
			VECTOR position = default(VECTOR);
			VECTOR velocity = default(VECTOR);
			VECTOR forward = default(VECTOR);
			VECTOR up = default(VECTOR);
			eventSystem.get3DListenerAttributes(listener, ref position, ref velocity, ref forward, ref up);
			return position.x;
		}

		/// <summary>
		/// Moves every receiver to (x, 0, 0), then runs one frame so the listeners take the new
		/// position.
		/// </summary>
		private static void MoveTo(float x, params AudioReceiver[] receivers)
		{
			foreach (AudioReceiver receiver in receivers)
			{
				receiver.transform.position = new Vector3(x, 0f, 0f);
			}

			EngineLoop.Run(1);
		}
	}
}
