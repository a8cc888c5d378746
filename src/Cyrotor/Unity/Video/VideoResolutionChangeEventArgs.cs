/*
 * Event data that wraps a Unity resolution, built either from a Resolution value or from text in
 * the "WIDTHxHEIGHT (RATE)" form that VideoManager writes.
 */
#region Using Directives

using System;

#endregion Using Directives

namespace Cyrotor.Unity.Video
{
    public class VideoResolutionChangeEventArgs : EventArgs
    {
        public VideoResolutionChangeEventArgs(UnityEngine.Resolution resolution)
        {
            this.Resolution = resolution;
        }

        public VideoResolutionChangeEventArgs(string resolution)
        {
            // The refresh rate stays 0 when the text gives only a width and a height.
            int width = 0; int height = 0; int refreshRate = 0;

            // Splitting "1920x1080 (60)" on 'x', space and parentheses, with empty entries
            // dropped, gives ["1920", "1080", "60"].
            string[] tokens = resolution.Split(VideoManager.ResolutionSeparators, StringSplitOptions.RemoveEmptyEntries);
            if (2 <= tokens.Length)
            {
                // int.Parse throws FormatException on a token that is not a number, so "abcx1080"
                // fails here and not at the length check.
                width = int.Parse(tokens[0].Trim());
                height = int.Parse(tokens[1].Trim());
                if (3 <= tokens.Length)
                {
                    refreshRate = int.Parse(tokens[2].Trim());
                }
            }
            else
            {
                throw new FormatException("Invalid format for resolution string.");
            }

            this.Resolution = new UnityEngine.Resolution { height = height, refreshRate = refreshRate, width = width };
        }

        public UnityEngine.Resolution Resolution { get; private set; }
    }
}
