/*
 * Carries the per-pass rendering state that AgeRenderer fills in and passes to
 * AgeTransform.Render: the mesh builder, the atlas, the render area, a clip rectangle with cached
 * reciprocal sizes, the camera projection values and a matrix list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AgeRenderInfo
{
    public AgeMeshBuilder MeshBuilder = null;
    public AgeAtlas Atlas = null;
    public bool LocalMatrix = false;

    public Rect RenderArea = new Rect(0, 0, 0, 0);        // Area to clip to

    public float InvClipWidth = 1; // = 1 / ClipWidth
    public float InvClipHeight = 1; // = 1 / ClipHeight

    public Rect Clip
    {
        get
        {
            return clip;
        }
        // A zero size keeps the previous reciprocal rather than dividing by zero; a 200-wide clip
        // gives InvClipWidth 0.005, and a later 0-wide clip leaves it at 0.005.
        set
        {
            clip = value;
            if (clip.width != 0)
            {
                InvClipWidth = 1 / clip.width;
            }
            if (clip.height != 0)
            {
                InvClipHeight = 1 / clip.height;
            }
        }
    }
    private Rect clip = new Rect(0, 0, 0, 0);

    public Rect RenderPosition = new Rect(0, 0, 0, 0);    // Position and size of rendering surface within render area
    public float NearClipPlane = 0.1f;
    public float FarClipPlane = 1000f;
    public float FieldOfView = 90.0f;
    public List<Matrix4x4> MatrixList = new List<Matrix4x4>();
};
