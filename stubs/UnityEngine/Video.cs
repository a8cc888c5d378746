// Part of the stand-in for the Unity engine: quality levels and the hardware cursor. The
// quality level is state the host and tests set; nothing is shown.
namespace UnityEngine
{
    public static partial class QualitySettings
    {
        public static string[] names = new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        public static int vSyncCount = 1;

        private static int qualityLevel = 3;

        public static int GetQualityLevel()
        {
            return QualitySettings.qualityLevel;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            QualitySettings.qualityLevel = Mathf.Clamp(index, 0, QualitySettings.names.Length - 1);
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware,
    }

    public static partial class Cursor
    {
        /// <summary>The hardware cursor is the machine's: nothing is shown.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
