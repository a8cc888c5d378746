/*
 * Specialises the text area into a single-line field with a movable cursor: KeyDown handles
 * Delete, arrows with and without Ctrl, Home, End and Enter, and every key then reaches the
 * optional key-down callback. While focused, the label is anchored to the right and
 * HandleTextIfLarger widens it to fit the text instead of trimming, so long text extends
 * leftwards. FocusGain records the starting width and FocusLoss restores left anchoring.
 * ComputeCursor places the cursor at cursorPositionInText by measuring the text before it, and
 * ReadOnly hides, fades and disables configured transforms.
 */
using System.Text;
using UnityEngine;

[ExecuteInEditMode]
public class AgeControlTextField : AgeControlTextArea
{
    public GameObject OnValidateObject;
    public string OnValidateMethod = string.Empty;
    public string OnValidateData = string.Empty;
    public GameObject OnKeyDownObject;
    public string OnKeyDownMethod = string.Empty;
    public string OnKeyDownData = string.Empty;
    [SerializeField]
    public AgeTransform[] HideOnReadOnlyTable;
    [SerializeField]
    public AgeTransform[] FadeOnReadOnlyTable;
    private StringBuilder tmpStringBuilder = new StringBuilder();
    private bool readOnly;
    /// <summary>
    /// Label width available at focus time, the control width minus the label's left and right
    /// pixel margins; HandleTextIfLarger never makes the label narrower than this.
    /// </summary>
    private float initialAgePrimitiveLabelWidth;

    public bool ReadOnly
    {
        get
        {
            return this.readOnly;
        }
        // Acts only on a change: read-only hides the HideOnReadOnlyTable entries, sets the
        // FadeOnReadOnlyTable entries to 0.7 alpha and disables this control's transform, and
        // switching back restores all three.
        set
        {
            if (this.readOnly != value)
            {
                this.readOnly = value;
                for (int i = 0; i < this.HideOnReadOnlyTable.Length; i++)
                {
                    this.HideOnReadOnlyTable[i].Visible = !this.readOnly;
                }
                for (int j = 0; j < this.FadeOnReadOnlyTable.Length; j++)
                {
                    this.FadeOnReadOnlyTable[j].Alpha = (this.readOnly ? 0.7f : 1f);
                }
                this.AgeTransform.Enable = !this.readOnly;
            }
        }
    }

    public override void KeyDown()
    {
        if (Input.GetKeyDown(KeyCode.Delete))
        {
            // Delete removes the character at the cursor, then KeyInput rebuilds the text around
            // the unchanged cursor: "abc" with the cursor at 1 becomes "ac" and the cursor stays
            // at 1.
            if (this.cursorPositionInText < this.AgePrimitiveLabel.Text.Length)
            {
                this.AgePrimitiveLabel.Text = this.AgePrimitiveLabel.Text.Remove(this.cursorPositionInText, 1);
            }
            this.KeyInput();
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                // Ctrl+Left jumps to the start of the word before the cursor, found by
                // IndexOfLastWord on the text left of it.
                this.cursorPositionInText = this.IndexOfLastWord(this.AgePrimitiveLabel.Text.Substring(0, this.cursorPositionInText));
                this.ComputeCursor();
            }
            else if (this.cursorPositionInText > 0)
            {
                this.cursorPositionInText--;
                this.ComputeCursor();
            }
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                // Ctrl+Right adds the offset from IndexOfNextWord, measured on the text right of
                // the cursor, to the current index.
                this.cursorPositionInText = this.cursorPositionInText + this.IndexOfNextWord(this.AgePrimitiveLabel.Text.Substring(this.cursorPositionInText));
                this.ComputeCursor();
            }
            else if (this.cursorPositionInText < this.AgePrimitiveLabel.Text.Length)
            {
                this.cursorPositionInText++;
                this.ComputeCursor();
            }
        }
        else if (Input.GetKeyDown(KeyCode.Home))
        {
            this.cursorPositionInText = 0;
            this.ComputeCursor();
        }
        else if (Input.GetKeyDown(KeyCode.End))
        {
            this.cursorPositionInText = this.AgePrimitiveLabel.Text.Length;
            this.ComputeCursor();
        }
        else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            // Enter or keypad Enter fires the validate callback and leaves the text unchanged.
            if (!string.IsNullOrEmpty(this.OnValidateMethod) && this.OnValidateObject != null)
            {
                this.OnValidateObject.SendMessage(this.OnValidateMethod, base.gameObject, SendMessageOptions.RequireReceiver);
            }
        }
        // Runs after any key, handled above or not; when it is set, the empty base KeyDown is
        // skipped.
        if (this.OnKeyDownObject != null && !string.IsNullOrEmpty(this.OnKeyDownMethod))
        {
            this.OnKeyDownObject.SendMessage(this.OnKeyDownMethod, base.gameObject, SendMessageOptions.RequireReceiver);
            return;
        }
        base.KeyDown();
    }

    public override void FocusGain()
    {
        // Width is captured while the label is still left-anchored, before the anchoring switch.
        this.initialAgePrimitiveLabelWidth = this.AgeTransform.Width - (float)this.AgePrimitiveLabel.AgeTransform.PixelMarginRight - (float)this.AgePrimitiveLabel.AgeTransform.PixelMarginLeft;
        this.AgePrimitiveLabel.AgeTransform.AttachLeft = false;
        this.AgePrimitiveLabel.AgeTransform.AttachRight = true;
        // Called last because base FocusGain runs ComputeCursor, which reads the new right
        // anchoring.
        base.FocusGain();
    }

    public override void FocusLoss()
    {
        base.FocusLoss();
        this.AgePrimitiveLabel.AgeTransform.AttachLeft = true;
        this.AgePrimitiveLabel.AgeTransform.AttachRight = false;
    }

    /// <summary>
    /// Sets the text directly, so ValidChars, TextMaxLength and the change callback are not
    /// applied; the cursor moves to the end.
    /// </summary>
    public void ReplaceInputText(string newText)
    {
        this.AgePrimitiveLabel.Text = newText;
        this.cursorPositionInText = this.AgePrimitiveLabel.Text.Length;
        this.ComputeCursor();
    }

    protected override void ComputeCursor()
    {
        if (this.AgePrimitiveLabel != null)
        {
            // With right anchoring, the label's left edge is derived from the parent: parent width
            // 200, right margin 10, PercentRight 100, label width 150 and no offset give round(190
            // - 150) = 40.
            if (this.AgePrimitiveLabel.AgeTransform.AttachRight)
            {
                AgeTransform agePrimitiveLabel = this.AgePrimitiveLabel.AgeTransform;
                AgeTransform parent = agePrimitiveLabel.GetParent();
                this.cursorPosition.x = Mathf.Round((parent.Width - (float)agePrimitiveLabel.PixelMarginRight) * 0.01f * agePrimitiveLabel.PercentRight - agePrimitiveLabel.Width - (float)agePrimitiveLabel.PixelOffsetRight);
            }
            else
            {
                this.cursorPosition.x = this.AgePrimitiveLabel.AgeTransform.X;
            }
            this.cursorPosition.y = 0.5f * (this.AgeTransform.Height - this.AgePrimitiveLabel.Font.LineHeight - 1f);
            // Clamps the index, turning the int.MaxValue set on focus into the end of the text.
            this.cursorPositionInText = Mathf.Min(this.cursorPositionInText, this.AgePrimitiveLabel.Text.Length);
            if (!string.IsNullOrEmpty(this.AgePrimitiveLabel.Text))
            {
                string str;
                if (!this.AgePrimitiveLabel.DontFormatSymbols)
                {
                    AgeUtils.CleanLine(this.AgePrimitiveLabel.Text, ref AgePrimitiveLabel.CleanLine);
                    str = AgePrimitiveLabel.CleanLine.ToString();
                }
                else
                {
                    str = this.AgePrimitiveLabel.Text;
                }
                // Clamped again against the string actually measured, which may differ in length
                // from the label text.
                if (this.cursorPositionInText > str.Length)
                {
                    this.cursorPositionInText = str.Length;
                }
                string textBeforeCursor = str.Substring(0, this.cursorPositionInText);
                if (this.AgePrimitiveLabel.ForceCaps)
                {
                    textBeforeCursor = this.AgePrimitiveLabel.RaiseCaps(textBeforeCursor);
                }
                this.cursorPosition.x = this.cursorPosition.x + this.AgePrimitiveLabel.Font.ComputeTextWidth(textBeforeCursor, false, false);
            }
        }
        this.NotifyCursorChanged();
    }

    protected override bool IgnoreLineFeed()
    {
        return true;
    }

    /// <summary>
    /// Sets the label width to the larger of the measured text width and the focus-time width, so
    /// an initial 120 and a measured 180 give 180 and, with right anchoring, the text grows to the
    /// left; cleaning uses this field's own StringBuilder and ForceCaps is passed to the
    /// measurement.
    /// </summary>
    protected override void HandleTextIfLarger()
    {
        float textWidth;
        if (this.AgePrimitiveLabel.DontFormatSymbols)
        {
            textWidth = this.AgePrimitiveLabel.Font.ComputeTextWidth(this.AgePrimitiveLabel.Text, this.AgePrimitiveLabel.ForceCaps, false);
        }
        else
        {
            AgeUtils.CleanLine(this.AgePrimitiveLabel.Text, ref this.tmpStringBuilder);
            textWidth = this.AgePrimitiveLabel.Font.ComputeTextWidth(this.tmpStringBuilder.ToString(), this.AgePrimitiveLabel.ForceCaps, false);
        }
        this.AgePrimitiveLabel.AgeTransform.Width = Mathf.Max(textWidth, this.initialAgePrimitiveLabelWidth);
    }
}
