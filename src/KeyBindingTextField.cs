/*
 * Captures a single key press for key binding. Typed text is ignored, and each key press fires the
 * key-down callback and starts a coroutine that waits for any key release and then fires the
 * key-up callback. UpdateFocused also fires key-up once KeyMapStartTime has been set and more than
 * a second has passed.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class KeyBindingTextField : AgeControlTextField
{
    private const float TimeToValidateKey = 1f;
    public GameObject OnKeyUpObject;
    public string OnKeyUpMethod = string.Empty;
    private bool firstInput;
    private KeyCode[] unityKeyCodes;

    public float KeyMapStartTime { get; set; } = int.MaxValue;

    public bool AnyKeyUp()
    {
        // Checks every KeyCode value on each call, caching the value list on first use.
        if (this.unityKeyCodes == null)
        {
            this.unityKeyCodes = (KeyCode[])System.Enum.GetValues(typeof(KeyCode));
        }
        return this.unityKeyCodes.Where(key => Input.GetKeyUp(key)).ToList().Count > 0;
    }

    public override void FocusGain()
    {
        // Does not call the base focus handling, so its anchoring and cursor changes do not
        // happen; only the gain-focus callback fires and firstInput is armed.
        if (this.OnGainFocusObject && !string.IsNullOrEmpty(this.OnGainFocusMethod))
        {
            this.OnGainFocusObject.SendMessage(this.OnGainFocusMethod, base.gameObject, SendMessageOptions.RequireReceiver);
        }
        this.firstInput = true;
    }

    public override void FocusLoss()
    {
        base.FocusLoss();
        base.StopCoroutine("TriggerKeyUp");
    }

    public override void KeyDown()
    {
        // Ignores the first left mouse press after focus gain, once.
        if (Input.GetKeyDown(KeyCode.Mouse0) && this.firstInput)
        {
            this.firstInput = false;
            return;
        }
        if (this.OnKeyDownObject != null && !string.IsNullOrEmpty(this.OnKeyDownMethod))
        {
            this.OnKeyDownObject.SendMessage(this.OnKeyDownMethod, base.gameObject, SendMessageOptions.RequireReceiver);
        }
        // Stopping before starting leaves a single waiting coroutine; the string overloads are
        // used so it can be stopped by name.
        base.StopCoroutine("TriggerKeyUp");
        base.StartCoroutine("TriggerKeyUp");
    }

    public override void KeyInput()
    {
    }

    public void KeyUp()
    {
        if (this.OnKeyUpObject != null && !string.IsNullOrEmpty(this.OnKeyUpMethod))
        {
            this.OnKeyUpObject.SendMessage(this.OnKeyUpMethod, base.gameObject, SendMessageOptions.RequireReceiver);
        }
    }

    public IEnumerator TriggerKeyUp()
    {
        while (!AnyKeyUp())
        {
            yield return null;
        }

        this.KeyUp();
    }

    public override void UpdateFocused()
    {
        // int.MaxValue means not armed; when set at 10.0, the check fires at any time past 11.0,
        // cancels the waiting coroutine, fires KeyUp and disarms.
        if (KeyMapStartTime != int.MaxValue && (Time.time - KeyMapStartTime) > TimeToValidateKey)
        {
            base.StopCoroutine("TriggerKeyUp");
            KeyUp();
            KeyMapStartTime = int.MaxValue;
        }
    }
}
