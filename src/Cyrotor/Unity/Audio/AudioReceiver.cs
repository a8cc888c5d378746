/*
 * Makes a Unity object act as a 3D audio listener by sending its position, velocity and
 * orientation to the audio service every frame. Start polls every 0.1 s until an IAudioService
 * exists, registers with it, and looks up the named FMOD categories whose volumes may be faded.
 * Update does nothing until registration returns a non-negative Id. After that, each frame derives
 * velocity from the previous position, can limit the change in speed through ComputePosition, and
 * can dip category volumes through FadeDuringTeleport when speed exceeds MaximumVelocityMagnitude.
 * lastPosition and lastVelocityMagnitude carry the per-frame state between these steps.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Unity.Framework;
using FMOD;
using UnityEngine;

namespace Cyrotor.Unity.Audio
{
    [Diagnostics.Tag("Audio")]
    public class AudioReceiver : Cyrotor.Unity.Framework.Behaviour
    {
        /// <summary>
        /// When true, Update calls FadeDuringTeleport every frame, so category volumes dip and then
        /// recover around each teleport.
        /// </summary>
        public bool AutoFade = true;
        /// <summary>
        /// FMOD category names resolved once in Start. A name that is not found, or whose starting
        /// volume is below MinimumFadeVolume, leaves a null slot that fading skips.
        /// </summary>
        public string[] CategoryNames;
        /// <summary>
        /// When true, ComputePosition limits how much the speed may change from one frame to the
        /// next.
        /// </summary>
        public bool FixedMaxAcceleration = true;
        /// <summary>
        /// Seconds for a full fade between a category's starting volume and MinimumFadeVolume.
        /// </summary>
        public float FadeDuration = 0.2f;
        /// <summary>
        /// Speed in units per second above which movement counts as a teleport. Such a frame plays
        /// TeleportEventName, starts a fade-out and reports zero velocity.
        /// </summary>
        public float MaximumVelocityMagnitude = 100f;
        /// <summary>
        /// Largest change in speed allowed per frame. It is applied per frame and is not scaled by
        /// deltaTime.
        /// </summary>
        public float MaximumAccelerationMagnitude = 16f;
        /// <summary>
        /// Volume floor that fade-outs stop at. A category that starts below it is excluded from
        /// fading.
        /// </summary>
        public float MinimumFadeVolume = 0.3f;
        public string TeleportEventName;
        protected IAudioService audioService;
        /// <summary>
        /// Three arrays share the indices of CategoryNames. categoriesVolume holds the current
        /// faded volume, and maximumCategoriesVolume holds the volume read in Start.
        /// </summary>
        protected EventCategory[] categories;
        protected float[] categoriesVolume;
        protected float[] maximumCategoriesVolume;
        /// <summary>
        /// Default, FadeOut or FadeIn. FadeOut also stops Update from sending listener attributes.
        /// </summary>
        private AudioListenerState audioListenerState;
        private Vector3 lastPosition;
        private float lastVelocityMagnitude;

        /// <summary>
        /// Handle returned by RegisterListener and passed back in Set3DListenerAttributes. It is -1
        /// until registration succeeds.
        /// </summary>
        public int Id
        {
            get;
            protected set;
        }

        protected bool IsReady
        {
            get { return this.Id >= 0; }
        }

        protected Transform ParentTransform
        {
            get;
            private set;
        }

        protected override IEnumerator Start()
        {
            base.Start();
            // Set before the first yield so that IsReady stays false while the service is awaited.
            this.Id = -1;
            this.ParentTransform = base.transform;
            this.lastPosition = this.ParentTransform.position;
            this.lastVelocityMagnitude = 0f;
            this.audioService = Services.GetService<IAudioService>();
            // The coroutine keeps waiting for as long as no audio service is registered.
            while (this.audioService == null)
            {
                yield return new WaitForSeconds(0.1f);
                this.audioService = Services.GetService<IAudioService>();
            }

            this.Id = this.audioService.RegisterListener(this);
            // A negative id means registration failed. The coroutine ends here, IsReady stays
            // false, and Update remains idle.
            if (0 > this.Id)
            {
                Diagnostics.LogError("Failed to register the audio listener.");
                yield break;
            }

            if (this.CategoryNames != null)
            {
                this.categories = new EventCategory[this.CategoryNames.Length];
                this.categoriesVolume = new float[this.CategoryNames.Length];
                this.maximumCategoriesVolume = new float[this.CategoryNames.Length];
                for (int i = 0; i < this.CategoryNames.Length; i++)
                {
                    this.categories[i] = this.audioService.GetCategoryByFmodName(this.CategoryNames[i]);
                    if (this.categories[i] != null)
                    {
                        this.categories[i].getVolume(ref this.categoriesVolume[i]);
                        this.maximumCategoriesVolume[i] = this.categoriesVolume[i];
                        // A category that starts below the floor would be raised to it by the fade
                        // clamp, so it is nulled and skipped instead.
                        if (this.maximumCategoriesVolume[i] < this.MinimumFadeVolume)
                        {
                            this.categories[i] = null;
                        }
                    }
                    else
                    {
                        Diagnostics.LogWarning("Category <" + this.CategoryNames[i] + "> not found.");
                    }
                }
            }

            this.audioListenerState = AudioListenerState.Default;
            yield break;
        }

        protected virtual void Update()
        {
            if (!this.IsReady)
            {
                return;
            }

            Vector3 position = this.ParentTransform.position;
            // Velocity is a finite difference; moving 2 units in 0.02 s gives 100 units/s. A zero
            // deltaTime gives zero velocity and avoids dividing by zero.
            Vector3 velocity = ((Time.deltaTime > 0f) ? ((position - this.lastPosition) / Time.deltaTime) : Vector3.zero);
            float magnitude = velocity.magnitude;
            // The teleport sound uses the raw speed, measured before ComputePosition limits it. It
            // fires on every frame in which that speed stays above the limit.
            if (!string.IsNullOrEmpty(this.TeleportEventName) && magnitude > this.MaximumVelocityMagnitude)
            {
                this.audioService.Play2DEvent((StaticString)this.TeleportEventName);
            }

            // From here on, position, velocity and magnitude may be the limited values, and the
            // fade and the zero-velocity check both use them.
            this.ComputePosition(ref position, ref velocity, ref magnitude);
            if (this.AutoFade)
            {
                this.FadeDuringTeleport(magnitude);
            }

            // Speed that is still too high after limiting is not reported as motion to the
            // listener.
            if (magnitude > this.MaximumVelocityMagnitude)
            {
                velocity = Vector3.zero;
            }

            // While fading out, the audio service keeps the last listener pose it received.
            if (this.audioListenerState != AudioListenerState.FadeOut)
            {
                Diagnostics.Assert(this.audioService != null);
                Diagnostics.Assert(this.ParentTransform != null);
                this.audioService.Set3DListenerAttributes(this.Id, position, velocity, this.ParentTransform.forward, this.ParentTransform.up);
            }

            // The stored position is the possibly limited one, so the next frame measures its
            // velocity from the point that was actually reported.
            this.lastPosition = position;
        }

        /// <summary>
        /// Limits the change in speed to MaximumAccelerationMagnitude per frame by scaling this
        /// frame's displacement. Example of speeding up: last speed 10, limit 16, new speed 50
        /// gives scale 26/50 = 0.52, so the reported speed becomes 26. Example of slowing down:
        /// last 40, new 10 gives 24/10 = 2.4, so the reported speed becomes 24. A speed of exactly
        /// 0 skips both branches, so stopping takes effect at once.
        /// </summary>
        private void ComputePosition(ref Vector3 position, ref Vector3 velocity, ref float velocityMagnitude)
        {
            if (!this.FixedMaxAcceleration)
            {
                return;
            }

            if (velocityMagnitude > this.lastVelocityMagnitude + this.MaximumAccelerationMagnitude)
            {
                float scale = (this.lastVelocityMagnitude + this.MaximumAccelerationMagnitude) / velocityMagnitude;
                position = this.lastPosition + (velocity * scale * Time.deltaTime);
                velocity = (position - this.lastPosition) / Time.deltaTime;
                velocityMagnitude = velocity.magnitude;
            }
            else if (velocityMagnitude > 0f && velocityMagnitude < this.lastVelocityMagnitude - this.MaximumAccelerationMagnitude)
            {
                float scale = (this.lastVelocityMagnitude - this.MaximumAccelerationMagnitude) / velocityMagnitude;
                scale = (scale > 0f) ? scale : 0f;
                position = this.lastPosition + (velocity * scale * Time.deltaTime);
                velocity = (position - this.lastPosition) / Time.deltaTime;
                velocityMagnitude = velocity.magnitude;
            }

            // Recording the limited speed makes a large jump ramp up over several frames. From
            // rest to 100 units/s takes seven frames with a limit of 16.
            this.lastVelocityMagnitude = velocityMagnitude;
        }

        /// <summary>
        /// Moves every faded category linearly toward the floor in FadeOut and back to its maximum
        /// in FadeIn. The rate is (max - floor) / FadeDuration per second; with max 1, floor 0.3
        /// and duration 0.2, that is 3.5 per second. Reaching the floor switches to FadeIn, and
        /// passing the maximum switches to Default. The state is shared, so the first category to
        /// hit a bound changes the state for the categories after it in the same loop.
        /// </summary>
        private void FadeDuringTeleport(float velocityMagnitude)
        {
            if (velocityMagnitude > this.MaximumVelocityMagnitude)
            {
                this.audioListenerState = AudioListenerState.FadeOut;
            }

            for (int i = 0; i < this.categories.Length; i++)
            {
                if (this.categories[i] != null)
                {
                    switch (this.audioListenerState)
                    {
                        case AudioListenerState.Default:
                            break;
                        case AudioListenerState.FadeIn:
                            this.categoriesVolume[i] += Time.deltaTime / this.FadeDuration * (this.maximumCategoriesVolume[i] - this.MinimumFadeVolume);
                            break;
                        case AudioListenerState.FadeOut:
                            this.categoriesVolume[i] -= Time.deltaTime / this.FadeDuration * (this.maximumCategoriesVolume[i] - this.MinimumFadeVolume);
                            break;
                    }

                    // Clamps at the floor and starts the recovery. A volume already at the floor
                    // in Default state also triggers FadeIn.
                    if (this.MinimumFadeVolume >= this.categoriesVolume[i])
                    {
                        this.categoriesVolume[i] = this.MinimumFadeVolume;
                        this.audioListenerState = AudioListenerState.FadeIn;
                    }
                    else if (this.categoriesVolume[i] > this.maximumCategoriesVolume[i])
                    {
                        this.categoriesVolume[i] = this.maximumCategoriesVolume[i];
                        this.audioListenerState = AudioListenerState.Default;
                    }

                    if (this.categoriesVolume[i] <= this.maximumCategoriesVolume[i])
                    {
                        this.categories[i].setVolume(this.categoriesVolume[i]);
                    }
                }
            }

            // With no category to fade, the state returns to Default so that FadeOut cannot stick
            // and block listener updates forever.
            if (Array.TrueForAll(this.categories, category => category == null))
            {
                this.audioListenerState = AudioListenerState.Default;
            }
        }
    }
}
