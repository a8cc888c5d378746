// Stand-in for the FMOD Ex event system: the result codes, states, modes and value types its callers use.
using System;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_EVENT_FAILED,
        ERR_EVENT_NOTFOUND,
        ERR_FILE_BAD,
        ERR_FILE_NOTFOUND,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
    }

    [Flags]
    public enum EVENT_STATE
    {
        READY = 1,
        ERROR = 2,
        CHANNELSACTIVE = 4,
        STARVING = 8,
        PLAYING = 16,
    }

    [Flags]
    public enum EVENT_MODE
    {
        DEFAULT = 0,
        NONBLOCKING = 1,
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct EVENT_INFO
    {
        /// <summary>Length of the event in milliseconds, -1 when it loops forever.</summary>
        public int lengthms;
    }

    public static class Error
    {
        public static string String(RESULT result)
        {
            switch (result)
            {
                case RESULT.OK:
                    return "No errors.";
                case RESULT.ERR_EVENT_FAILED:
                    return "The event failed.";
                case RESULT.ERR_EVENT_NOTFOUND:
                    return "No event or category of that name is in the event data.";
                case RESULT.ERR_FILE_BAD:
                    return "The event data file is not in its format.";
                case RESULT.ERR_FILE_NOTFOUND:
                    return "The event data file was not found.";
                case RESULT.ERR_INVALID_HANDLE:
                    return "The handle is invalid.";
                case RESULT.ERR_INVALID_PARAM:
                    return "An invalid parameter was passed.";
                default:
                    return "Unknown error.";
            }
        }
    }

    /// <summary>A group of events loaded together; nothing of it is called.</summary>
    public class EventGroup
    {
    }

    /// <summary>A volume shared by the events of one category.</summary>
    public class EventCategory
    {
        private float volume = 1f;

        public RESULT getVolume(ref float volume)
        {
            volume = this.volume;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            this.volume = Math.Max(0f, Math.Min(1f, volume));
            return RESULT.OK;
        }
    }
}
