// Part of the stand-in for the Unity engine: the rest of the input that the Age GUI reads, as state the host sets.
namespace UnityEngine
{
    public static partial class Input
    {
        /// <summary>The wheel's move this frame (in y), which the host sets.</summary>
        public static Vector2 mouseScrollDelta { get; set; }

        /// <summary>True in the frame a key or a mouse button went down.</summary>
        public static bool anyKeyDown
        {
            get { return Pressed.Count > 0; }
        }

        /// <summary>The "Mouse ScrollWheel" axis follows the wheel; no other axis is wired, so they read 0.</summary>
        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f;
        }
    }
}
