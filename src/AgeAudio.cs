/*
 * Plays sound tags through the shared static AgeAudioInterface when a control is hovered,
 * left-clicked, released, shown or hidden. Each event has its own tag, and a tag left null or
 * empty, or a missing interface, makes that event silent. Tags can be set one by one or copied
 * from an AgeAudioTemplate, both in Awake and whenever AudioTemplate is assigned a different
 * non-null template. The copy is a snapshot, so later template edits do not reach this control.
 */
using Cyrotor;
using System;
using UnityEngine;
using String = System.String;

public class AgeAudio : MonoBehaviour
{
    [SerializeField]
    private AgeAudioTemplate audioTemplate;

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

    private AgeTransform privateTransform;

    /// <summary>
    /// Shared by every AgeAudio; it must be assigned elsewhere before any sound can play.
    /// </summary>
    public static AgeAudioInterface AgeAudioInterface = null;

    public AgeAudioTemplate AudioTemplate
    {
        get
        {
            return this.audioTemplate;
        }
        set
        {
            // Assigning null keeps the previously copied tags, and reassigning the same template
            // does not recopy it.
            if (this.audioTemplate != value)
            {
                this.audioTemplate = value;
                if (this.audioTemplate != null)
                {
                    this.CopyTemplate(this.audioTemplate);
                }
            }
        }
    }

    public string MouseEnterTag
    {
        get
        {
            return this.mouseEnterTag;
        }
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

    public AgeTransform AgeTransform
    {
        get
        {
            // In play mode the component cached in Awake is returned; outside play mode it is
            // looked up on every call.
            if (Application.isPlaying)
            {
                return this.privateTransform;
            }
            return base.GetComponent<AgeTransform>();
        }
        // The setter does nothing, so the value cannot be replaced.
        private set
        {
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

    public void MouseEnter(Vector2 cursor)
    {
        // The cursor position is not used; only the tag and the interface are checked.
        if (!String.IsNullOrEmpty(this.MouseEnterTag) && AgeAudio.AgeAudioInterface != null)
        {
            AgeAudio.AgeAudioInterface.PlaySound(this.MouseEnterTag);
        }
    }

    public void MouseLeave(Vector2 cursor)
    {
        if (!String.IsNullOrEmpty(this.MouseLeaveTag) && AgeAudio.AgeAudioInterface != null)
        {
            AgeAudio.AgeAudioInterface.PlaySound(this.MouseLeaveTag);
        }
    }

    public void MouseDown(AgeMouseEventData mouseEventData)
    {
        // Only button index 0 plays the cue; other buttons are ignored.
        if (mouseEventData.MouseButtonIndex == 0)
        {
            if (!String.IsNullOrEmpty(this.MouseDownTag) && AgeAudio.AgeAudioInterface != null)
            {
                AgeAudio.AgeAudioInterface.PlaySound(this.MouseDownTag);
            }
        }
    }

    public void MouseUp(AgeMouseEventData mouseEventData)
    {
        // Same button rule as MouseDown, so a left press and its release play as a pair.
        if (mouseEventData.MouseButtonIndex == 0)
        {
            if (!String.IsNullOrEmpty(this.MouseUpTag) && AgeAudio.AgeAudioInterface != null)
            {
                AgeAudio.AgeAudioInterface.PlaySound(this.MouseUpTag);
            }
        }
    }

    /// <summary>
    /// Virtual so a derived control can change the cue; true plays OnVisibleTag, false plays
    /// OnInvisibleTag.
    /// </summary>
    public virtual void OnVisible(bool visible)
    {
        if (visible)
        {
            if (!String.IsNullOrEmpty(this.OnVisibleTag) && AgeAudio.AgeAudioInterface != null)
            {
                AgeAudio.AgeAudioInterface.PlaySound(this.OnVisibleTag);
            }
        }
        else if (!String.IsNullOrEmpty(this.OnInvisibleTag) && AgeAudio.AgeAudioInterface != null)
        {
            AgeAudio.AgeAudioInterface.PlaySound(this.OnInvisibleTag);
        }
    }

    private void Awake()
    {
        this.privateTransform = base.GetComponent<AgeTransform>();
        // A serialized template is copied at startup, overwriting any tags set directly on this
        // component.
        if (this.AudioTemplate != null)
        {
            this.CopyTemplate(this.AudioTemplate);
        }
    }

    /// <summary>
    /// Goes through the property setters, so a null or empty template tag overwrites this control's
    /// tag and silences that event.
    /// </summary>
    private void CopyTemplate(AgeAudioTemplate template)
    {
        this.MouseEnterTag = template.MouseEnterTag;
        this.MouseLeaveTag = template.MouseLeaveTag;
        this.MouseDownTag = template.MouseDownTag;
        this.MouseUpTag = template.MouseUpTag;
        this.OnVisibleTag = template.OnVisibleTag;
        this.OnInvisibleTag = template.OnInvisibleTag;
    }
}
