/*
 * Adapts AgeAudioInterface calls to the audio services: sound events go to IAudioEventService as
 * 2D events, and layered music goes to IAudioLayeredMusicService. Both services are resolved once
 * in the constructor and asserted non-null, so the proxy must be created after they are
 * registered. An empty event name is ignored; the other members throw ArgumentNullException on
 * missing arguments.
 */
namespace Cyrotor.Unity.Gui.Proxies
{
    using System;
    using Cyrotor.Unity.Audio;
    using Cyrotor.Unity.Framework;
    using UnityEngine;

    using Object = UnityEngine.Object;
    using Debug = UnityEngine.Debug;
    using Diagnostics = Cyrotor.Diagnostics;

    public class GuiAudioProxy : AgeAudioInterface
    {
        private IAudioLayeredMusicService layeredMusicService;

        private IAudioEventService soundService;

        /// <summary>
        /// Services are looked up only here; a service registered after construction is never seen.
        /// </summary>
        public GuiAudioProxy()
        {
            this.soundService = Services.GetService<IAudioEventService>();
            Diagnostics.Assert(this.soundService != null);
            this.layeredMusicService = Services.GetService<IAudioLayeredMusicService>();
            Diagnostics.Assert(this.layeredMusicService != null);
        }

        /// <summary>
        /// An empty name returns null without touching the service, so callers must handle a null
        /// event.
        /// </summary>
        public override FMOD.Event PlaySound(StaticString eventName)
        {
            if (StaticString.IsNullOrEmpty(eventName))
            {
                return null;
            }

            Diagnostics.Assert(this.soundService != null);
            return this.soundService.Play2DEvent(eventName);
        }

        public override void StopSound(FMOD.Event fmodEvent, bool immediate)
        {
            if (fmodEvent == null)
            {
                throw new ArgumentNullException("fmodEvent");
            }

            Diagnostics.Assert(this.soundService != null);
            this.soundService.StopEvent(fmodEvent, immediate, false);
        }

        /// <summary>
        /// Both names are required; priority is passed through unchanged.
        /// </summary>
        public override void PlayLayeredMusic(StaticString layeredMusicDefinitionReference, StaticString musicName, int priority)
        {
            if (StaticString.IsNullOrEmpty(layeredMusicDefinitionReference))
            {
                throw new ArgumentNullException("layeredMusicDefinitionReference");
            }

            if (StaticString.IsNullOrEmpty(musicName))
            {
                throw new ArgumentNullException("musicName");
            }

            Diagnostics.Assert(this.layeredMusicService != null);
            this.layeredMusicService.PlayLayeredMusic(layeredMusicDefinitionReference, musicName, priority);
        }

        public override void StopLayeredMusic(StaticString musicName)
        {
            if (StaticString.IsNullOrEmpty(musicName))
            {
                throw new System.ArgumentNullException("musicName");
            }

            Diagnostics.Assert(this.layeredMusicService != null);
            this.layeredMusicService.StopMusic(musicName);
        }
    }
}
