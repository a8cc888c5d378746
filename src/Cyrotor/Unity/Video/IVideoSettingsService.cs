/*
 * A service that exposes fullscreen state, a named quality level and a write-only frame-rate
 * target.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Video
{
    public interface IVideoSettingsService : IService
    {
        bool Fullscreen { get; }

        string QualityLevel { get; set; }

        float TargetFrameRate { set; }
    }
}
