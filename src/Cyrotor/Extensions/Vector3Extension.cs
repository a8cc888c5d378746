using UnityEngine;

namespace Cyrotor.Extensions
{
    /// <summary>
    /// Provides extension methods for Vector3
    /// </summary>
    public static class Vector3Extension
    {
        /// <summary>
        /// Converts an engine vector to the sound system's vector.
        /// </summary>
        public static FMOD.VECTOR ToFmodVector(this Vector3 vector)
        {
            return new FMOD.VECTOR { x = vector.x, y = vector.y, z = vector.z };
        }
    }
}
