/*
 * Holds tooltip data for an AgeTransform: text content, a class string, client data of any type,
 * and an anchor with its mode. The AgeTransform is cached in Awake for play mode and looked up
 * live in the editor.
 */
using UnityEngine;


public class AgeTooltip : MonoBehaviour
{
    void Awake()
    {
        privateTransform = gameObject.GetComponent<AgeTransform>();
    }

    public AgeTransform AgeTransform
    {
        get
        {
            if (Application.isPlaying)
            {
                return privateTransform;
            }
            else
            {
                return gameObject.GetComponent<AgeTransform>();
            }
        }
        private set
        {
        }
    }

    private AgeTransform privateTransform;

    public string Content = string.Empty;
    public string Class = string.Empty;
    public object ClientData;
    public AgeTransform Anchor;
    public AgeTooltipAnchorMode AnchorMode;

    /// <summary>
    /// Assigns the field values, so ClientData and Anchor end up referring to the same objects as
    /// other's.
    /// </summary>
    public void Copy(AgeTooltip other)
    {
        Content = other.Content;
        Class = other.Class;
        ClientData = other.ClientData;
        Anchor = other.Anchor;
        AnchorMode = other.AnchorMode;
    }

    private void OnSetTooltip(string content)
    {
        Content = content;
    }
}
