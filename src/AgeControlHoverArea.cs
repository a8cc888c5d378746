using UnityEngine;
using System;

/*! \class AgeControlHoverArea
    \brief Detect mouse hover the AgeTransform has AgeControl component. Allow object/method callbacks. Does not catch clicks.
*/
[ExecuteInEditMode]
public class AgeControlHoverArea : AgeControl
{
    #region AgeControlHoverArea public data
    public GameObject   OnMouseEnterObject      = null;                     //!< Callback receiver object on mouse enter action
    public string       OnMouseEnterMethod      = string.Empty;             //!< Callback receiver method on mouse enter action
    public string       OnMouseEnterData        = string.Empty;             //!< Additional String type data to communicate through methods
    public object       OnMouseEnterDataObject  = null;                     //!< Additional object type data to communicate through methods
    public GameObject   OnMouseLeaveObject      = null;                     //!< Callback receiver object on mouse leave action
    public string       OnMouseLeaveMethod      = string.Empty;             //!< Callback receiver method on mouse leave action
    public string       OnMouseLeaveData        = string.Empty;             //!< Additional String type data to communicate through methods
    public object       OnMouseLeaveDataObject  = null;                     //!< Additional object type data to communicate through methods
    #endregion 
    #region AgeControlHoverArea private data
    AgeControl.AgeControlInteractionState     interactionState    = new AgeControl.AgeControlInteractionState();         //!< Store interaction state for notification
    Rect                                                oldPosition;
    #endregion
    #region AgeControlHoverArea public properties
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
    #endregion

    #region AgeControlHoverArea Mono Behaviour events
    /*! \brief Trigger the animation of "NotifyChange" */
    public override void MouseEnter(Vector2 cursor)
    {
        if(!Hovered)
        {
            Hovered = true;

            NotifyChange(interactionState);
            if(OnMouseEnterObject != null && !(String.IsNullOrEmpty(OnMouseEnterMethod)))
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
            if(OnMouseLeaveObject != null && !(String.IsNullOrEmpty(OnMouseLeaveMethod)))
                OnMouseLeaveObject.SendMessage(OnMouseLeaveMethod, gameObject, SendMessageOptions.RequireReceiver);

        }
        base.MouseLeave(cursor);
    }

    /*! \brief Editor preview update. */
    public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        if(!Application.isPlaying)
        {
            NotifyChange(interactionState);
        }
    }

    /*! \brief Notifies the parent when the position has changed. */
    public override void OnPositionRecomputed()
    {
        base.OnPositionRecomputed();
        if(oldPosition != AgeTransform.Position)
        {
            if(Application.isPlaying)
            {
                AgeTransform.GetParent().SendMessage("OnRaisePositionRecomputed", SendMessageOptions.DontRequireReceiver);
            }
            oldPosition = AgeTransform.Position;
        }
    }

    /*! \brief Upon external call, this child becomes forgiven and admit its not hovered anymore. */
    void OnResetInteraction()
    {
        Hovered = false;
        interactionState.On = false;
        NotifyChange(interactionState);
    }
    #endregion
}
