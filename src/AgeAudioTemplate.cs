/*
 * Stores the six sound tags as an asset that several AgeAudio controls can share. AgeAudio copies
 * these values when its template is set or when it wakes, so changing a template afterwards does
 * not update controls that already copied it.
 */
using UnityEngine;

public class AgeAudioTemplate : ScriptableObject
{
    /// <summary>
    /// A null or empty tag here ends up silencing the matching event on every control that copies
    /// this template.
    /// </summary>
    [SerializeField]
    private string mouseEnterTag;

    [SerializeField]
    private string mouseLeaveTag;

    [SerializeField]
    private string mouseDownTag;

    [SerializeField]
    private string mouseUpTag;

    [SerializeField]
    private string onVisibleTag;

    [SerializeField]
    private string onInvisibleTag;

    public string MouseEnterTag
    {
        get
        {
            return this.mouseEnterTag;
        }
        // The equality check only skips assigning an identical value; the setters have no other
        // effect.
        set
        {
            if (this.mouseEnterTag != value)
            {
                this.mouseEnterTag = value;
            }
        }
    }

    public string MouseLeaveTag
    {
        get
        {
            return this.mouseLeaveTag;
        }
        set
        {
            if (this.mouseLeaveTag != value)
            {
                this.mouseLeaveTag = value;
            }
        }
    }

    public string MouseDownTag
    {
        get
        {
            return this.mouseDownTag;
        }
        set
        {
            if (this.mouseDownTag != value)
            {
                this.mouseDownTag = value;
            }
        }
    }

    public string MouseUpTag
    {
        get
        {
            return this.mouseUpTag;
        }
        set
        {
            if (this.mouseUpTag != value)
            {
                this.mouseUpTag = value;
            }
        }
    }

    public string OnVisibleTag
    {
        get
        {
            return this.onVisibleTag;
        }
        set
        {
            if (this.onVisibleTag != value)
            {
                this.onVisibleTag = value;
            }
        }
    }

    public string OnInvisibleTag
    {
        get
        {
            return this.onInvisibleTag;
        }
        set
        {
            if (this.onInvisibleTag != value)
            {
                this.onInvisibleTag = value;
            }
        }
    }

    /// <summary>
    /// Parameterless, as Unity needs for creating ScriptableObject instances and loading assets.
    /// </summary>
    public AgeAudioTemplate()
    {
    }
}
