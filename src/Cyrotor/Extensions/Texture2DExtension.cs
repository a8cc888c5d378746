using UnityEngine;

namespace Cyrotor.Extensions
{
    /// <summary>
    /// Provides extension methods for Texture2D
    /// </summary>
    public static class Texture2DExtension
    {
        /// <summary>
        /// Fills the whole texture with one color and applies it.
        /// </summary>
        public static void SetColor(this Texture2D texture, Color color)
        {
            Color[] pixels = new Color[texture.width * texture.height];
            for (int index = 0; index < pixels.Length; index++)
            {
                pixels[index] = color;
            }

            texture.SetPixels(pixels);
            texture.Apply();
        }
    }
}
