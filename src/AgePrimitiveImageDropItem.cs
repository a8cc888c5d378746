/*
 * Image primitive whose two handlers assign Image and TintColor through their properties.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveImageDropItem : AgePrimitiveImage
{
    void OnApplyImageSpecial ( Texture2D newImage )
    {
        Image = newImage;
    }

    void OnApplyColorSpecial ( Color newColor )
    {
        TintColor = newColor;
    }
}
