/*
 * Event data that holds the name of Unity's active quality level at the moment the event is
 * raised.
 */
#region Using Directives

using System;

using UnityEngine;

#endregion Using Directives

namespace Cyrotor.Unity.Video
{
    public class VideoQualityLevelChangeEventArgs : EventArgs
    {
        public VideoQualityLevelChangeEventArgs()
        {
            int index = QualitySettings.GetQualityLevel();
            // The index comes from GetQualityLevel at construction, so later level changes do not
            // alter this value.
            this.QualityLevel = QualitySettings.names[index];
        }

        public string QualityLevel { get; private set; }
    }
}
