/*
 * Implements a two-state toggle: a left click flips State and fires the switch callback, while
 * right and middle clicks fire their own callbacks on the same target. Hover and on/off live in an
 * interaction state that NotifyChange reports to listeners. The private string handlers enable,
 * disable or select the toggle only when the string equals OnSwitchData, so several toggles
 * receiving the same string can act as a group.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlToggle : AgeControl
{
    [SerializeField]
    private bool state;
    public GameObject OnSwitchObject;
    public object OnSwitchDataObject;
    public string OnSwitchMethod = string.Empty;
    public string OnRightClickMethod = string.Empty;
    public string OnMiddleClickMethod = string.Empty;
    public string OnSwitchData = string.Empty;
    private AgeControlInteractionState interactionState;

    public bool State
    {
        get
        {
            return this.state;
        }
        // Keeps interactionState.On in step with the stored state and notifies only on an actual
        // change.
        set
        {
            if (this.state != value)
            {
                this.state = value;
                this.interactionState.On = value;
                this.NotifyChange(this.interactionState);
            }
        }
    }

    public bool Hovered
    {
        get
        {
            return this.interactionState.Hover;
        }
        private set
        {
            if (this.interactionState.Hover != value)
            {
                this.interactionState.Hover = value;
            }
        }
    }

    public override void Init()
    {
        // Runs once: copies the serialized state into the interaction state and clears hover
        // before the first notification.
        if (!this.initialized)
        {
            base.Init();
            this.interactionState.On = this.State;
            this.OnResetInteraction();
        }
    }

    public override void MouseEnter(Vector2 cursor)
    {
        if (!this.Hovered)
        {
            this.Hovered = true;
            this.NotifyChange(this.interactionState);
        }
        base.MouseEnter(cursor);
    }

    public override void MouseLeave(Vector2 cursor)
    {
        if (this.Hovered)
        {
            this.Hovered = false;
            this.NotifyChange(this.interactionState);
        }
        base.MouseLeave(cursor);
    }

    public override void MouseDown(AgeMouseEventData mouseEventData)
    {
        // Button indices follow Unity's numbering of 0 for left, 1 for right and 2 for middle;
        // other buttons only reach the base handler.
        switch (mouseEventData.MouseButtonIndex)
        {
            case 0:
                // The setter already notifies on a change; the NotifyChange below reports again
                // after the callback.
                State = !State;
                if ((bool)OnSwitchObject && !string.IsNullOrEmpty(OnSwitchMethod))
                {
                    OnSwitchObject.SendMessage(OnSwitchMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                }
                NotifyChange(interactionState);
                break;
            case 1:
                if ((bool)OnSwitchObject && !string.IsNullOrEmpty(OnRightClickMethod))
                {
                    OnSwitchObject.SendMessage(OnRightClickMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                }
                break;
            case 2:
                if ((bool)OnSwitchObject && !string.IsNullOrEmpty(OnMiddleClickMethod))
                {
                    OnSwitchObject.SendMessage(OnMiddleClickMethod, base.gameObject, SendMessageOptions.RequireReceiver);
                }
                break;
        }
        base.MouseDown(mouseEventData);
    }

    public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        // In the editor, pushes the current interaction state to listeners on every render; base
        // rendering is not called.
        if (!Application.isPlaying)
        {
            this.NotifyChange(this.interactionState);
        }
    }

    private void OnApplySwitchData(string callbackData)
    {
        // Replaces the data string that the enable, disable and selection handlers compare
        // against.
        this.OnSwitchData = callbackData;
        this.NotifyChange(this.interactionState);
    }

    private void OnResetInteraction()
    {
        this.Hovered = false;
        this.NotifyChange(this.interactionState);
    }

    private void OnSetDisable(string itemData)
    {
        if (this.OnSwitchData == itemData)
        {
            this.AgeTransform.Enable = false;
        }
    }

    private void OnSetEnable(string itemData)
    {
        if (this.OnSwitchData == itemData)
        {
            this.AgeTransform.Enable = true;
        }
    }

    private void OnSetSelection(string newSelection)
    {
        // Turns this toggle on when the selection equals its OnSwitchData and off otherwise; no
        // switch callback fires.
        this.State = (newSelection == this.OnSwitchData);
    }
}
