/*
 * Turns mouse wheel movement into zoom callbacks: a single step of at least IncrementTrigger sends
 * the zoom-in message, and one of at most minus IncrementTrigger sends the zoom-out message.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlZoomArea : AgeControl
{
    public GameObject OnZoomInObject;
    public object OnZoomInDataObject;
    public string OnZoomInMethod = string.Empty;
    public string OnZoomInData = string.Empty;
    public GameObject OnZoomOutObject;
    public object OnZoomOutDataObject;
    public string OnZoomOutMethod = string.Empty;
    public string OnZoomOutData = string.Empty;
    [SerializeField]
    private float incrementTrigger = 1f;

    public float IncrementTrigger
    {
        get
        {
            return this.incrementTrigger;
        }
        set
        {
            this.incrementTrigger = value;
        }
    }

    public override void MouseWheel(float increment)
    {
        // With the default trigger of 1, an increment of 0.5 or -0.5 does nothing, and smaller
        // steps are not added up across calls.
        if (increment >= 0f && increment >= IncrementTrigger)
        {
            if (OnZoomInObject && !string.IsNullOrEmpty(OnZoomInMethod))
            {
                OnZoomInObject.SendMessage(OnZoomInMethod, base.gameObject, SendMessageOptions.RequireReceiver);
            }
        }
        else if (increment <= 0f && increment <= -IncrementTrigger && OnZoomOutObject && !string.IsNullOrEmpty(OnZoomOutMethod))
        {
            OnZoomOutObject.SendMessage(OnZoomOutMethod, base.gameObject, SendMessageOptions.RequireReceiver);
        }
    }
}
