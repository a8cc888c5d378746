using UnityEngine;
using System;

/*! \class AgeControlMouseCaptureArea
    \brief Handler of mouse click-drag capture
*/
[ExecuteInEditMode]
public class AgeControlMouseCaptureArea : AgeControl
{
    #region AgeControlMouseCaptureArea public data
    public string       OnDragStartedMethod     = string.Empty;         //!< Callback receiver method on detected drag start under the mouse
    public string       OnDragStartedData       = string.Empty;         //!< Additional String type data to communicate through methods
    public GameObject   OnDragStartedObject     = null;                 //!< Callback receiver object on detected drag start under the mouse
    public object       OnDragStartedDataObject = null;                 //!< Additional object type data to communicate through methods
    public string       OnDragMovedMethod       = string.Empty;         //!< Callback receiver method on drag move detected under the captured mouse
    public string       OnDragMovedData         = string.Empty;         //!< Additional String type data to communicate through methods
    public GameObject   OnDragMovedObject       = null;                 //!< Callback receiver object on drag move detected under the captured mouse
    public object       OnDragMovedDataObject   = null;                 //!< Additional object type data to communicate through methods
    public string       OnDragCompletedMethod   = string.Empty;         //!< Callback receiver method on drag release. This is the mouse release detection.
    public string       OnDragCompletedData     = string.Empty;         //!< Additional String type data to communicate through methods
    public GameObject   OnDragCompletedObject   = null;                 //!< Callback receiver object on drag release. This is the mouse release detection.
    public object       OnDragCompletedDataObject = null;               //!< Additional object type data to communicate through methods
    public string       OnMouseEnterMethod      = string.Empty;         //!< Callback receiver method on mouse enter action
    public string       OnMouseEnterData        = string.Empty;         //!< Additional String type data to communicate through methods
    public GameObject   OnMouseEnterObject      = null;                 //!< Callback receiver object on mouse enter action
    public object       OnMouseEnterDataObject  = null;                 //!< Additional object type data to communicate through methods
    public string       OnMouseLeaveMethod      = string.Empty;         //!< Callback receiver method on mouse leave action
    public string       OnMouseLeaveData        = string.Empty;         //!< Additional String type data to communicate through methods
    public GameObject   OnMouseLeaveObject      = null;                 //!< Callback receiver object on mouse leave action
    public object       OnMouseLeaveDataObject  = null;                 //!< Additional object type data to communicate through methods
    public string       OnMouseDownMethod       = string.Empty;         //!< Callback receiver method on click detected on this object
    public string       OnMouseDownData         = string.Empty;         //!< Additional String type data to communicate through methods
    public GameObject   OnMouseDownObject       = null;                 //!< Callback receiver object on click detected on this object
    public object       OnMouseDownDataObject   = null;                 //!< Additional object type data to communicate through methods
    public string       OnMouseUpMethod         = string.Empty;         //!< Callback receiver method on mouse release when the object was armed
    public string       OnMouseUpData           = string.Empty;         //!< Additional String type data to communicate through methods
    public GameObject   OnMouseUpObject         = null;                 //!< Callback receiver object on mouse release when the object was armed
    public object       OnMouseUpDataObject     = null;                 //!< Additional object type data to communicate through methods
    #endregion 
    #region AgeControlMouseCaptureArea private data
    AgeControl.AgeControlInteractionState     interactionState    = new AgeControl.AgeControlInteractionState();         //!< Store interaction state for notification
    bool    dragging    = false;
    #endregion
    #region AgeControlMouseCaptureArea public properties
    /*! \brief Hover state. */
    public bool Hovered
    {
        get { return interactionState.Hover; }
        private set
        {
            if(interactionState.Hover != value)
                interactionState.Hover = value;
        }
    }
    /*! Armed state */
    public bool Armed
    {
        get { return interactionState.On; }
        private set
        {
            if(interactionState.On != value)
                interactionState.On = value;
        }
    }
    /*! Dragging state */
    public bool Dragging
    {
        get { return dragging; }
        private set
        {
            if(dragging != value)
            {
                dragging = value;
                if(dragging && Armed)
                {
                    if(OnDragStartedObject != null && !String.IsNullOrEmpty(OnDragStartedMethod))
                        OnDragStartedObject.SendMessage(OnDragStartedMethod, gameObject, SendMessageOptions.RequireReceiver);
                }
                else if(!dragging && Armed)
                {
                    if(OnDragCompletedObject != null && !String.IsNullOrEmpty(OnDragCompletedMethod))
                        OnDragCompletedObject.SendMessage(OnDragCompletedMethod, gameObject, SendMessageOptions.RequireReceiver);
                }
            }
        }
    }

    #endregion

    #region AgeControlMouseCaptureArea Mono Behaviour events
    /*! \brief Trigger the animation of "NotifyChange" */
    public override void MouseEnter(Vector2 cursor)
    {
        if(!Hovered)
        {
            Hovered = true;
            NotifyChange(interactionState);
            if(OnMouseEnterObject != null && !String.IsNullOrEmpty(OnMouseEnterMethod))
                OnMouseEnterObject.SendMessage(OnMouseEnterMethod, gameObject, SendMessageOptions.RequireReceiver);
        }
        base.MouseEnter(cursor);
    }
    /*! \brief Trigger the animation of "NotifyChange" */
    public override void MouseLeave(Vector2 cursor)
    {
        if(Hovered)
        {
            Hovered = false;
            NotifyChange(interactionState);
            if(OnMouseLeaveObject != null && !String.IsNullOrEmpty(OnMouseLeaveMethod))
                OnMouseLeaveObject.SendMessage(OnMouseLeaveMethod, gameObject, SendMessageOptions.RequireReceiver);
        }
        base.MouseLeave(cursor);
    }
    public override void MouseDown(AgeMouseEventData mouseEventData)
    {
        if(mouseEventData.MouseButtonIndex == 0)
        {
            if(Hovered)
            {
                Armed = true;
                NotifyChange(interactionState);
                if(OnMouseDownObject != null && !String.IsNullOrEmpty(OnMouseDownMethod))
                    OnMouseDownObject.SendMessage(OnMouseDownMethod, gameObject, SendMessageOptions.RequireReceiver);
            }
        }
    }
    public override void MouseUp(AgeMouseEventData mouseEventData)
    {
        if(mouseEventData.MouseButtonIndex == 0)
        {
            if(Armed)
            {
                Dragging = false;
                if(OnMouseUpObject != null && !String.IsNullOrEmpty(OnMouseUpMethod))
                    OnMouseUpObject.SendMessage(OnMouseUpMethod, gameObject, SendMessageOptions.RequireReceiver);
            }
            Armed = false;
            NotifyChange(interactionState);
        }
    }

    public override void MouseDrag(Vector2 offset)
    {
        if(Armed && !Dragging)
        {
            Dragging = true;
        }
        if(Dragging)
        {
            if(OnDragMovedObject != null && !String.IsNullOrEmpty(OnDragMovedMethod))
                OnDragMovedObject.SendMessage(OnDragMovedMethod, offset, SendMessageOptions.RequireReceiver);
        }
    }
    /*! \brief Editor preview update. */
    public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        if(!Application.isPlaying)
        {
            NotifyChange(interactionState);
        }
    }

    /*! \brief Upon external call, this child becomes forgiven and admit its not hovered anymore. */
    void OnResetInteraction()
    {
        Hovered = false;
        Armed = false;
        Dragging = false;
        NotifyChange(interactionState);
    }
    #endregion
}
