/*
 * Stores newline-separated tags on a component that sits next to an AgeTransform, and exposes them
 * either raw or as a list.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AgeTransform))]
public class AgeTagList : MonoBehaviour
{
    [SerializeField]
    private string tags;

    public string Tags
    {
        get
        {
            return tags;
        }
        set
        {
            tags = value;
        }
    }

    // Returns a list of the tags
    public List<string> TagsAsList
    {
        get
        {
            // Builds a new list on each call; an empty string yields a single empty entry.
            return new List<string>(tags.Split('\n'));
        }
    }

    protected virtual void Awake()
    {
    }
}
