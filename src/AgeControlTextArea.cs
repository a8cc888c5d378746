/*
 * Implements an editable text control that owns a child AgePrimitiveLabel. KeyInput reads the
 * frame's typed characters and splices them into the label text at cursorPositionInText. It then
 * applies backspace and word-delete control characters, strips line breaks when IgnoreLineFeed
 * says so, filters by ValidChars and caps the length at TextMaxLength. After each edit it calls
 * HandleTextIfLarger, moves the cursor index to the end of the inserted text, fires the optional
 * change callback, re-lays out the label and calls ComputeCursor. ComputeCursor turns the text
 * into a pixel cursorPosition, which NotifyCursorChanged and ShowCursor send to child objects by
 * message name, while focus and hover changes update the interaction state reported through
 * NotifyChange.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class AgeControlTextArea : AgeControl
{
    protected Vector2 cursorPosition = Vector2.zero;
    /// <summary>
    /// Character index of the cursor within the label text; int.MaxValue means past the end, so
    /// KeyInput appends and the subclass ComputeCursor clamps it to the text length.
    /// </summary>
    protected int cursorPositionInText = int.MaxValue;
    /// <summary>
    /// Zero or any negative value turns the length limit in KeyInput off.
    /// </summary>
    public int TextMaxLength = -1;
    /// <summary>
    /// Characters treated as word boundaries by IndexOfLastWord and IndexOfNextWord.
    /// </summary>
    public string WordSparators = " ";
    /// <summary>
    /// When non-empty, KeyInput removes every character of the edited left part that is not found
    /// in this string.
    /// </summary>
    public string ValidChars = string.Empty;
    /// <summary>
    /// Receives OnChangeMethod with this control's game object after every KeyInput pass, whether
    /// or not the text actually changed.
    /// </summary>
    public GameObject OnChangeObject;
    public string OnChangeMethod = string.Empty;
    public string OnChangeData = string.Empty;
    public GameObject OnGainFocusObject;
    public string OnGainFocusMethod = string.Empty;
    public string OnGainFocusData = string.Empty;
    public GameObject OnLoseFocusObject;
    public string OnLoseFocusMethod = string.Empty;
    public string OnLoseFocusData = string.Empty;
    private AgeControl.AgeControlInteractionState interactionState;
    private AgePrimitiveLabel privateLabel;
    /// <summary>
    /// Working copy of the text up to and including the inserted characters during KeyInput; its
    /// final length becomes the new cursor index.
    /// </summary>
    private string newText;

    public AgePrimitiveLabel AgePrimitiveLabel
    {
        get
        {
            // Outside play mode the label is searched for on every access; in play mode the child
            // found in Awake is returned.
            if (!Application.isPlaying)
            {
                return GetComponentInChildren<AgePrimitiveLabel>();
            }
            return this.privateLabel;
        }
    }

    public bool Focused
    {
        get
        {
            return this.interactionState.On;
        }
        private set
        {
            if (this.interactionState.On != value)
            {
                this.interactionState.On = value;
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

    public override bool IsKeyExclusive
    {
        get
        {
            return true;
        }
    }

    public override void MouseEnter(Vector2 cursor)
    {
        // Reports hover only on the transition into the control, so repeated enter events do not
        // notify again.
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

    public override void KeyDown()
    {
    }

    public override void KeyInput()
    {
        if (this.AgePrimitiveLabel != null)
        {
            this.newText = this.AgePrimitiveLabel.Text;
            // Holds the text right of the cursor; it is kept out of the control-character and
            // filter passes, so those edits only touch the left part.
            string empty = string.Empty;
            // Cursor at or past the end appends the typed characters; otherwise the text is split
            // at the cursor and they go between the two halves.
            if (this.cursorPositionInText >= this.newText.Length)
            {
                this.newText += Input.inputString;
            }
            else
            {
                this.newText = this.AgePrimitiveLabel.Text.Substring(0, this.cursorPositionInText) + Input.inputString;
                empty = this.AgePrimitiveLabel.Text.Substring(this.cursorPositionInText);
            }
            // Repeats until a full pass changes nothing, because each step removes only one
            // occurrence.
            bool flag = true;
            while (flag)
            {
                flag = false;
                // A backspace removes itself and the character before it, so "ab" followed by a
                // backspace becomes "a"; one at index 0 has nothing to erase and is just dropped.
                int num = this.newText.IndexOf('\b');
                if (num > 0)
                {
                    this.newText = this.newText.Remove(num - 1, 2);
                    flag = true;
                }
                else if (num == 0)
                {
                    this.newText = this.newText.Remove(0, 1);
                    flag = true;
                }
                // The DEL character deletes back to the start of the previous word: for "foo bar"
                // followed by DEL, IndexOfLastWord("foo bar") returns 4 and the text becomes "foo
                // ".
                int num2 = this.newText.LastIndexOf('\u007f');
                if (num2 > 0)
                {
                    this.newText = this.newText.Remove(num2, 1);
                    int startIndex = this.IndexOfLastWord(this.newText.Substring(0, num2));
                    this.newText = this.newText.Substring(0, startIndex) + this.newText.Substring(num2);
                    flag = true;
                }
                else if (num2 == 0)
                {
                    this.newText = this.newText.Remove(0, 1);
                    flag = true;
                }
                // Single-line subclasses lose every carriage return and line feed, one of each per
                // pass.
                if (this.IgnoreLineFeed())
                {
                    int num3 = this.newText.LastIndexOf('\n');
                    if (num3 >= 0)
                    {
                        this.newText = this.newText.Remove(num3, 1);
                        flag = true;
                    }
                    num3 = this.newText.LastIndexOf('\r');
                    if (num3 >= 0)
                    {
                        this.newText = this.newText.Remove(num3, 1);
                        flag = true;
                    }
                }
            }
            // Removes the first disallowed character and rescans from the start until none is
            // left; with ValidChars "0123456789", "1a2b" becomes "12".
            if (!string.IsNullOrEmpty(this.ValidChars) && this.newText.Length > 0)
            {
                flag = true;
                while (flag)
                {
                    flag = false;
                    for (int i = 0; i < this.newText.Length; i++)
                    {
                        bool flag2 = false;
                        for (int j = 0; j < this.ValidChars.Length; j++)
                        {
                            if (this.newText[i] == this.ValidChars[j])
                            {
                                flag2 = true;
                            }
                        }
                        if (!flag2)
                        {
                            this.newText = this.newText.Remove(i, 1);
                            flag = true;
                            break;
                        }
                    }
                }
            }
            // Trims the left part first and gives the suffix only the room that remains: with a
            // limit of 10, an 8-character left part and suffix "xyz", the left part stays and the
            // suffix becomes "xy".
            if (this.TextMaxLength > 0 && this.newText.Length + empty.Length > this.TextMaxLength)
            {
                this.newText = this.newText.Substring(0, Mathf.Min(this.newText.Length, this.TextMaxLength));
                empty = empty.Substring(0, this.TextMaxLength - this.newText.Length);
            }
            this.AgePrimitiveLabel.Text = this.newText + empty;

            // Runs after the label text is set and before the cursor index moves, so an override
            // sees the full new text.
            this.HandleTextIfLarger();

            // Puts the cursor right after the inserted text, before the untouched suffix.
            this.cursorPositionInText = this.newText.Length;
            if (this.AgePrimitiveLabel.Text != null && !string.IsNullOrEmpty(this.OnChangeMethod) && this.OnChangeObject != null)
            {
                this.OnChangeObject.SendMessage(this.OnChangeMethod, base.gameObject, SendMessageOptions.RequireReceiver);
            }
            // ComputeText runs before ComputeCursor, which reads the label's TextLines.
            this.AgePrimitiveLabel.ComputeText();
            this.ComputeCursor();
        }
    }

    public override void FocusGain()
    {
        base.FocusGain();
        this.Focused = true;
        this.NotifyChange(this.interactionState);
        // Resetting to int.MaxValue places the cursor at the end of whatever text the label holds.
        this.cursorPositionInText = int.MaxValue;
        this.ComputeCursor();
        this.ShowCursor(true);
        if (this.OnGainFocusObject && !string.IsNullOrEmpty(this.OnGainFocusMethod))
        {
            this.OnGainFocusObject.SendMessage(this.OnGainFocusMethod, base.gameObject, SendMessageOptions.RequireReceiver);
        }
    }

    public override void FocusLoss()
    {
        base.FocusLoss();
        this.Focused = false;
        this.ShowCursor(false);
        this.NotifyChange(this.interactionState);
        if (this.OnLoseFocusObject && !string.IsNullOrEmpty(this.OnLoseFocusMethod))
        {
            this.OnLoseFocusObject.SendMessage(this.OnLoseFocusMethod, base.gameObject, SendMessageOptions.RequireReceiver);
        }
    }

    public override void OnPositionRecomputed()
    {
        base.OnPositionRecomputed();
        this.ComputeCursor();
    }

    /// <summary>
    /// Returns the index where the last word starts once trailing separators are ignored, that is
    /// the position after the nearest separator before it; "foo bar  " gives 4, and text with no
    /// separator gives 0.
    /// </summary>
    protected int IndexOfLastWord(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0;
        }
        char[] array = this.WordSparators.ToCharArray();
        text = text.TrimEnd(array);
        int num = text.Length - 1;
        while (num > 0)
        {
            if (array.Contains<char>(text[num - 1]))
            {
                break;
            }
            num--;
        }
        return num;
    }

    /// <summary>
    /// Returns an offset into the text after its leading separators are trimmed: the position just
    /// past the first separator, or the trimmed length if there is none; "ab cd" gives 3 and "ab"
    /// gives 2.
    /// </summary>
    protected int IndexOfNextWord(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0;
        }
        char[] array = this.WordSparators.ToCharArray();
        text = text.TrimStart(array);
        int num = 1;
        while (num < text.Length && !array.Contains<char>(text[num - 1]))
        {
            num++;
        }
        return num;
    }

    /// <summary>
    /// Places the cursor after the end of the label's last line and ignores cursorPositionInText: x
    /// is the left margin plus the width of that cleaned, optionally upper-cased line, and y is the
    /// line index times the line height plus half the spare height.
    /// </summary>
    protected virtual void ComputeCursor()
    {
        if (this.AgePrimitiveLabel != null)
        {
            if (this.AgePrimitiveLabel.TextLines.Count == 0 || string.IsNullOrEmpty(this.AgePrimitiveLabel.Text))
            {
                this.cursorPosition.x = (float)this.AgePrimitiveLabel.AgeTransform.PixelMarginLeft;
                this.cursorPosition.y = 0.5f * (this.AgeTransform.Height - this.AgePrimitiveLabel.Font.LineHeight - 1f);
            }
            else
            {
                AgeUtils.CleanLine(this.AgePrimitiveLabel.TextLines[this.AgePrimitiveLabel.TextLines.Count - 1], ref AgePrimitiveLabel.CleanLine);
                string text = AgePrimitiveLabel.CleanLine.ToString();
                if (this.AgePrimitiveLabel.ForceCaps)
                {
                    text = this.AgePrimitiveLabel.RaiseCaps(text);
                }
                this.cursorPosition.x = (float)this.AgePrimitiveLabel.AgeTransform.PixelMarginLeft + this.AgePrimitiveLabel.Font.ComputeTextWidth(text, false, false);
                this.cursorPosition.y = (float)(this.AgePrimitiveLabel.TextLines.Count - 1) * this.AgePrimitiveLabel.Font.LineHeight + 0.5f * (this.AgeTransform.Height - this.AgePrimitiveLabel.Font.LineHeight);
            }
        }
        // Listeners are notified even when no label exists, with the last computed position.
        this.NotifyCursorChanged();
    }

    /// <summary>
    /// Subclasses return true to make the control single-line, which also turns on the width
    /// trimming in HandleTextIfLarger.
    /// </summary>
    protected virtual bool IgnoreLineFeed()
    {
        return false;
    }

    protected override void Awake()
    {
        base.Awake();
        this.privateLabel = base.GetComponentInChildren<AgePrimitiveLabel>();
    }

    /// <summary>
    /// Sends OnCursorPosition to the direct children, through the AgeTransform hierarchy in play
    /// mode and through Unity's Transform children in the editor; children without a handler are
    /// passed over without error.
    /// </summary>
    protected void NotifyCursorChanged()
    {
        if (Application.isPlaying)
        {
            List<AgeTransform> children = this.AgeTransform.GetChildren();
            for (int i = 0; i < children.Count; i++)
            {
                children[i].gameObject.SendMessage("OnCursorPosition", this.cursorPosition, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            foreach (object obj in base.transform)
            {
                Transform transform = (Transform)obj;
                transform.SendMessage("OnCursorPosition", this.cursorPosition, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// For single-line controls, removes characters from the end of the label text one at a time
    /// until the measured width fits the label's transform width or the text is empty; the raw text
    /// is measured when DontFormatSymbols is set, otherwise the cleaned line.
    /// </summary>
    protected virtual void HandleTextIfLarger()
    {
        if (IgnoreLineFeed() && this.AgePrimitiveLabel.Font != null)
        {
            float num;
            if (this.AgePrimitiveLabel.DontFormatSymbols)
            {
                num = this.AgePrimitiveLabel.Font.ComputeTextWidth(this.AgePrimitiveLabel.Text, false, false);
            }
            else
            {
                AgeUtils.CleanLine(this.AgePrimitiveLabel.Text, ref AgePrimitiveLabel.CleanLine);
                num = this.AgePrimitiveLabel.Font.ComputeTextWidth(AgePrimitiveLabel.CleanLine.ToString(), false, false);
            }
            float width = this.AgePrimitiveLabel.AgeTransform.Width;
            while (num > width && this.AgePrimitiveLabel.Text.Length > 0)
            {
                this.AgePrimitiveLabel.Text = this.AgePrimitiveLabel.Text.Substring(0, this.AgePrimitiveLabel.Text.Length - 1);
                if (this.AgePrimitiveLabel.DontFormatSymbols)
                {
                    num = this.AgePrimitiveLabel.Font.ComputeTextWidth(this.AgePrimitiveLabel.Text, false, false);
                }
                else
                {
                    AgeUtils.CleanLine(this.AgePrimitiveLabel.Text, ref AgePrimitiveLabel.CleanLine);
                    num = this.AgePrimitiveLabel.Font.ComputeTextWidth(AgePrimitiveLabel.CleanLine.ToString(), false, false);
                }
            }
        }
    }

    /// <summary>
    /// Drops focus through FocusLoss, so the lose-focus callback fires, then clears hover and
    /// notifies once more.
    /// </summary>
    private void OnResetInteraction()
    {
        FocusLoss();
        Hovered = false;
        NotifyChange(this.interactionState);
    }

    /// <summary>
    /// Sends OnShowCursor to the children the same way NotifyCursorChanged sends the position.
    /// </summary>
    private void ShowCursor(bool visible)
    {
        if (Application.isPlaying)
        {
            List<AgeTransform> children = this.AgeTransform.GetChildren();
            for (int i = 0; i < children.Count; i++)
            {
                children[i].gameObject.SendMessage("OnShowCursor", visible, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            foreach (object obj in base.transform)
            {
                Transform transform = (Transform)obj;
                transform.SendMessage("OnShowCursor", visible, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
