#define ENABLE_DIAGNOSTICS // Comment this line to remove assertions in this file.

#region Using Directives

using System;

using Cyrotor.Unity.Framework;

using UnityEngine;

using Application = Cyrotor.Unity.Framework.Application;

#endregion Using Directives

namespace Cyrotor.Unity.Video
{
    #region Diagnostics

#if ENABLE_DIAGNOSTICS
    [Diagnostics.TagAttribute("Video")]
#endif

    #endregion Diagnostics

    /// <summary>
    /// Represents a <see cref="VideoManager"/> service responsible of managing display parameters.
    /// </summary>
    #region Diagnostics

#if ENABLE_DIAGNOSTICS
    [Diagnostics.TagAttribute("Video")]
#endif

    #endregion Diagnostics

    public class VideoManager : Manager, IService, IVideoSettingsService
    {
        public static class Registers
        {
            public static StaticString DisplaySubtitles = "Settings/Video/DisplaySubtitles";
            public static StaticString Fullscreen = "Settings/Video/Fullscreen";
            public static StaticString QualityLevel = "Settings/Video/QualityLevel";
            public static StaticString RefreshRate = "Settings/Video/RefreshRate";
            public static StaticString Resolution = "Settings/Video/Resolution";
            public static StaticString TargetFrameRate = "Settings/Video/TargetFrameRate";
            public static StaticString VSyncCount = "Settings/Video/VSyncCount";
        }

        #region Public Events

        public event EventHandler<VideoResolutionChangeEventArgs> ResolutionChange;

        public event EventHandler<VideoQualityLevelChangeEventArgs> QualityChange;

        #endregion Public Events

        #region Public Properties

        public bool ApplyImmediate { get; set; }

        public bool Fullscreen
        {
            get
            {
                return UnityEngine.Screen.fullScreen;
            }
            set
            {
                if (value != this.fullscreen)
                {
                    this.fullscreen = value;
                    if (this.ApplyImmediate)
                    {
                        this.ChangeDisplaySettings();
                    }
                }
            }
        }

        public string QualityLevel
        {
            get
            {
                if (!string.IsNullOrEmpty(this.qualityLevel))
                {
                    return this.qualityLevel;
                }
                this.qualityLevelIndex = QualitySettings.GetQualityLevel();
                this.qualityLevel = QualitySettings.names[this.qualityLevelIndex];
                return this.qualityLevel;
            }
            set
            {
                for (int i = 0; i < QualitySettings.names.Length; i++)
                {
                    if (QualitySettings.names[i] == value)
                    {
                        this.qualityLevel = value;
                        this.qualityLevelIndex = i;

                        Application.Registry.SetValue(Registers.QualityLevel, this.qualityLevel);

                        Diagnostics.Log("Setting the general quality level to '{0}'.", i);
                        QualitySettings.SetQualityLevel(i, true);
                        QualitySettings.vSyncCount = this.vsyncCount;
                        this.OnQualityLevelChange();

                        break;
                    }
                }
            }
        }

        public int QualityLevelIndex
        {
            get
            {
                if (this.qualityLevelIndex == -1)
                {
                    this.qualityLevelIndex = QualitySettings.GetQualityLevel();
                }
                return this.qualityLevelIndex;
            }
        }

        public int RefreshRate { get { return this.resolution.refreshRate; }
            set
            {
                if (value != this.resolution.refreshRate)
                {
                    foreach (UnityEngine.Resolution resolution in Screen.resolutions)
                    {
                        if (resolution.width == this.resolution.width &&
                            resolution.height == this.resolution.height &&
                            resolution.refreshRate == value)
                        {
                            this.resolution = resolution;
                            if (this.ApplyImmediate)
                            {
                                this.ChangeDisplaySettings();
                            }
                        }
                    }
                }
            }
        }

        public string Resolution { get { return string.Format("{0}x{1} ({2})", resolution.width, resolution.height, resolution.refreshRate); }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        string[] tokens = value.Split(VideoManager.ResolutionSeparators, StringSplitOptions.RemoveEmptyEntries);
                        if (2 <= tokens.Length)
                        {
                            int width = int.Parse(tokens[0].Trim());
                            int height = int.Parse(tokens[1].Trim());
                            int refreshRate = this.resolution.refreshRate;
                            if (3 <= tokens.Length)
                            {
                                refreshRate = int.Parse(tokens[2].Trim());
                            }

                            if (width != this.resolution.width || height != this.resolution.height || refreshRate != this.resolution.refreshRate)
                            {
                                foreach (UnityEngine.Resolution resolution in Screen.resolutions)
                                {
                                    if (resolution.width == width &&
                                        resolution.height == height &&
                                        resolution.refreshRate == refreshRate)
                                    {
                                        this.resolution = resolution;
                                        if (this.ApplyImmediate)
                                        {
                                            this.ChangeDisplaySettings();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        public float TargetFrameRate
        {
            get
            {
                return UnityEngine.Application.targetFrameRate;
            }
            set
            {
                UnityEngine.Application.targetFrameRate = (int)value;
                Application.Registry.SetValue(Registers.TargetFrameRate, UnityEngine.Application.targetFrameRate.ToString());
            }
        }

        public int VSyncCount
        {
            get
            {
                return vsyncCount;
            }
            set
            {
                if (value != this.vsyncCount)
                {
                    this.vsyncCount = value;
                    if (this.ApplyImmediate)
                    {
                        this.ChangeDisplaySettings();
                    }
                }
            }
        }

        public bool DisplaySubtitles
        {
            get
            {
                return this.displaySubtitles;
            }
            set
            {
                if (this.displaySubtitles != value)
                {
                    this.displaySubtitles = value;

                    Application.Registry.SetValue(Registers.DisplaySubtitles, this.displaySubtitles.ToString());
                }
            }
        }

        #endregion Public Properties

        #region Public Methods

        public void ChangeDisplaySettings()
        {
            Diagnostics.Log("Changing display settings to " + resolution.width + "x" + resolution.height + ", " + resolution.refreshRate + "Hz...");

            UnityEngine.Resolution targetResolution = UnityEngine.Screen.currentResolution;

            // First, try for an exact match...
            bool found = false;
            foreach (UnityEngine.Resolution resolution in UnityEngine.Screen.resolutions)
            {
                if (resolution.width == this.resolution.width &&
                    resolution.height == this.resolution.height &&
                    resolution.refreshRate == this.resolution.refreshRate)
                {
                    found = true;
                    targetResolution = resolution;
                    break;
                }
            }

            // Next, try for a mere match on width and height
            if (!found)
            {
                foreach (UnityEngine.Resolution resolution in UnityEngine.Screen.resolutions)
                {
                    if (resolution.width == this.resolution.width &&
                        resolution.height == this.resolution.height)
                    {
                        found = true;
                        targetResolution = resolution;
                        break;
                    }
                }
            }

            Application.Registry.SetValue(VideoManager.Registers.VSyncCount, this.vsyncCount.ToString());
            UnityEngine.QualitySettings.vSyncCount = this.vsyncCount;

            if (found)
            {
                // Override resolution with the chosen matching resolution.
                this.resolution = targetResolution;

                // Store (as string) all setting
                Application.Registry.SetValue(VideoManager.Registers.Fullscreen, this.fullscreen.ToString());
                Application.Registry.SetValue(VideoManager.Registers.RefreshRate, this.resolution.refreshRate.ToString());
                Application.Registry.SetValue(VideoManager.Registers.Resolution, this.Resolution);

                if (this.fullscreen && Screen.currentResolution.width == this.resolution.width && Screen.currentResolution.height == this.resolution.height && Screen.fullScreen == this.fullscreen && Screen.currentResolution.refreshRate == this.resolution.refreshRate)
                {
                    Diagnostics.Log("... skipped change because resolution remains the same.");
                    return;
                }

                Diagnostics.Log("... switching to " + this.Resolution + " " + (this.fullscreen ? "fullscreen" : "windowed") + "...");

                int width = this.resolution.width;
                int height = this.resolution.height;

                if (!this.fullscreen)
                {
                    this.AdjustWindowRect(ref width, ref height);
                }

                Screen.SetResolution(width, height, this.fullscreen, this.resolution.refreshRate);

                if (!this.resolutionChanged)
                {
                    this.resolutionChanged = true;
                    this.StartCoroutine(this.OnVideoResolutionChange());
                }
            }
            else
            {
                Diagnostics.LogWarning("... failed to set matching resolution.");
            }
        }

        #endregion Public Methods

        #region Protected Methods

        protected virtual void AdjustWindowRect(ref int width, ref int height)
        {
        }

        protected virtual System.Collections.IEnumerator BindVideoSettingsService()
        {
            Services.AddService<IVideoSettingsService>(this);

            this.fullscreen = Application.Registry.GetValue(Registers.Fullscreen, ((IVideoSettingsService)this).Fullscreen);
            this.resolution = UnityEngine.Screen.currentResolution;
            this.resolution.refreshRate = Application.Registry.GetValue(Registers.RefreshRate, this.resolution.refreshRate);
            this.vsyncCount = Application.Registry.GetValue(Registers.VSyncCount, this.VSyncCount);
            this.displaySubtitles = Application.Registry.GetValue(Registers.DisplaySubtitles, this.displaySubtitles);

            try
            {
                string[] tokens = Application.Registry.GetValue(Registers.Resolution, this.Resolution).Split(VideoManager.ResolutionSeparators, StringSplitOptions.RemoveEmptyEntries);
                if (2 <= tokens.Length)
                {
                    int width = int.Parse(tokens[0].Trim());
                    int height = int.Parse(tokens[1].Trim());
                    int refreshRate = this.resolution.refreshRate;
                    if (3 <= tokens.Length)
                    {
                        refreshRate = int.Parse(tokens[2].Trim());
                    }

                    if (width != UnityEngine.Screen.currentResolution.width || height != UnityEngine.Screen.currentResolution.height || refreshRate != UnityEngine.Screen.currentResolution.refreshRate)
                    {
                        foreach (UnityEngine.Resolution resolution in UnityEngine.Screen.resolutions)
                        {
                            if (resolution.width == width &&
                                resolution.height == height &&
                                resolution.refreshRate == this.resolution.refreshRate)
                            {
                                this.resolution = resolution;
                                break;
                            }
                        }
                    }
                }
            }
            catch { }

            this.ChangeDisplaySettings();
            ((IVideoSettingsService)this).QualityLevel = Application.Registry.GetValue(Registers.QualityLevel, ((IVideoSettingsService)this).QualityLevel);
            ((IVideoSettingsService)this).TargetFrameRate = Application.Registry.GetValue(Registers.TargetFrameRate, 100);

            yield return null;
        }

        private void OnQualityLevelChange()
        {
            if (this.QualityChange != null)
            {
                QualityChange(this, new VideoQualityLevelChangeEventArgs());
            }
        }

        private System.Collections.IEnumerator OnVideoResolutionChange()
        {
            yield return null;

            Diagnostics.Log("Resolution has been changed.");

            if (this.ResolutionChange != null)
            {
                this.ResolutionChange(this, new VideoResolutionChangeEventArgs(this.resolution));
            }

            this.resolutionChanged = false;
        }

        #endregion Protected Methods

        #region Inherited from Manager

        public override System.Collections.IEnumerator BindServices()
        {
            yield return base.BindServices();
            yield return this.BindVideoSettingsService();
        }

        #endregion Inherited from Manager

        #region Private Fields

        public static char[] ResolutionSeparators = new char[] { 'x', ' ', '(', ')' };

        private bool resolutionChanged = false;
        
        // Desired fullscreen state ; if required, it will be forced when calling ChangeDisplaySettings()
        private bool fullscreen = true;

        private string qualityLevel = string.Empty;

        private int qualityLevelIndex = -1;

        // Resolution that any in-game widget would understand
        // It is either the actual resolution (when it succeed to match),
        // or the current one (when no match)
        private UnityEngine.Resolution resolution = new UnityEngine.Resolution { width = 0, height = 0, refreshRate = 0 };

        // The number of vertical syncs of the refresh-cycle the frame-rate is allowed to use
        private int vsyncCount = 1;

        private bool displaySubtitles = true;

        #endregion Private Fields
    }
}
