/*
 * A drop-down selector that holds up to three tables of entries (texts, textures or colors) plus
 * optional tooltips, and pushes them to its child objects by SendMessage so that a child such as
 * AgeControlPopup builds the visible menu. A left mouse press opens or closes the menu; opening
 * computes a vertical offset that puts the menu below the button, or above it when the menu would
 * run past the screen height. The clicked item object comes back through OnItemClick, where its
 * toggle's switch data is matched against the tables to set SelectedItem, fire the selection
 * callback and close the menu. Hover and open state live in one interaction state that is handed
 * to NotifyChange, and the static ActiveDropList records the list opened last.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
*  \class AgeControlDropList
*  \brief GUI Wrapper for a complex and scalable drop list with control over its internal layout.
*  The logic of an AgeControlDropList is made with modular components for a full control of its interface.
*  
*/
[ExecuteInEditMode]
public class AgeControlDropList : AgeControl
{
    #region AgeControlDropList public data
    /// <summary>
    /// When both this object and OnSelectionMethod are set, the method receives this drop list's
    /// gameObject after a selection; RequireReceiver makes Unity log an error if no component has
    /// that method.
    /// </summary>
    public GameObject   OnSelectionObject               = null;                 //!< Callback receiver object on selection change
    public string       OnSelectionMethod               = string.Empty;         //!< Callback receiver method on selection change
    public string       OnSelectionData                 = string.Empty;         //!< Additional String type data to communicate through methods
    [SerializeField]
    public AgeTransform[]   HideOnReadOnlyTable   = null;                       //!< AgeTransform to switch between Visible and None when this AgeControlDropList goes in/out ReadOnly
    [SerializeField]
    public AgeTransform[]   FadeOnReadOnlyTable   = null;                       //!< AgeTransform in "Alpha" faded when this AgeControlDropList goes in/out ReadOnly
    #endregion 

    #region AgeControlDropList private data
    /// <summary>
    /// Set by MenuOpen and cleared by MenuClose only while it still refers to this instance, so
    /// closing one list never clears another list's registration.
    /// </summary>
    static public AgeControlDropList   ActiveDropList = null;                               //!< (STATIC) Only one drop can be opened at a time, always the last dropped.
    [SerializeField]
    private Color[]         colorTable = null;
    [SerializeField]
    private string[]        itemTable  = null;                                      //!< Item Table containing the texts for the menu. The item button should have an AgeControlText on children with the "Text" AgeTransformName
    [SerializeField]
    private Texture2D[]     imageTable = null;                                      //!< Item Table containing the images for the menu. The item button should have an AgeControlImage on children with the "Image" AgeTransformName
    [SerializeField]
    private string[]        tooltipTable = null;
    [SerializeField]
    private int             selectedItem    = 0;                                        //!< Index of the combobox drop item selected if any item is defined
    /// <summary>
    /// Hover mirrors Hovered and On mirrors MenuActive; the whole state is passed to NotifyChange.
    /// </summary>
    AgeControl.AgeControlInteractionState     interactionState    = new AgeControl.AgeControlInteractionState();         //!< Store interaction state for notification
    /// <summary>
    /// Scratch buffer for the color hex key, shared by SelectedItem, EnableItem and OnItemClick.
    /// </summary>
    string                  format;
    bool                    readOnly            = false;
    #endregion
    #region AgeControlDropList public properties
    /*! \brief Access control for the color table of the drop list. Color table must be the same thing between the items of the same generated menu */
    public Color[] ColorTable
    {
        get { return colorTable; }
        set
        {
            // The comparison is by reference, so assigning the same array again after editing its
            // contents does nothing; a null or empty table is stored but neither pushed to the
            // children nor resets the selection.
            if(colorTable != value)
            {
                colorTable = value;
                if(colorTable != null)
                {
                    if(colorTable.Length > 0)
                    {
                        UpdateDropColors();
                        // The selection is reset only after the children have received the new
                        // table, so the key sent with OnSetSelection refers to an item they
                        // already hold.
                        SelectedItem = 0;
                        AgeTransform.ApplyDirtyStructure();
                    }
                }
            }
        }
    }

    /*! Hovered state */
    public bool Hovered
    {
        get { return interactionState.Hover; }
        private set
        {
            if(interactionState.Hover != value)
                interactionState.Hover = value;
        }
    }

    /*! \brief Access control for the item table of the drop list. Item Table must be the same thing between the items of the same generated menu */
    public string[] ItemTable
    {
        get { return itemTable; }
        set
        {
            if(itemTable != value)
            {
                // Same rules as ColorTable: reference comparison, and only a non-empty table is
                // pushed and resets the selection to entry 0.
                itemTable = value;
                if(itemTable != null)
                {
                    if(itemTable.Length > 0)
                    {
                        UpdateDropItems();
                        SelectedItem = 0;
                        AgeTransform.ApplyDirtyStructure();
                    }
                }
            }
        }
    }

    /*! \brief Access control for the image table of the drop list. Texture table must be the same thing between the items of the same generated menu */
    public Texture2D[] ImageTable
    {
        get { return imageTable; }
        set
        {
            if(imageTable != value)
            {
                // Same rules as ColorTable: reference comparison, and only a non-empty table is
                // pushed and resets the selection to entry 0.
                imageTable = value;
                if(imageTable != null)
                {
                    if(imageTable.Length > 0)
                    {
                        UpdateDropImages();
                        SelectedItem = 0;
                        AgeTransform.ApplyDirtyStructure();
                    }
                }
            }
        }
    }
    public override bool IsKeyExclusive { get { return true; } }

    /*! \brief Access control for the item tooltips of the menu. Must have the same item count as an item table or it'll be ignored */
    public string[] TooltipTable
    {
        get { return tooltipTable; }
        set
        {
            if(tooltipTable != value)
            {
                // Unlike the other tables, a new tooltip table leaves the selection and the
                // structure alone and is only forwarded to the children.
                tooltipTable = value;
                if(tooltipTable != null)
                {
                    if(tooltipTable.Length > 0)
                    {
                        UpdateItemTooltips();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Stored in interactionState.On, so NotifyChange sees the open menu as the "on" state.
    /// </summary>
    public bool MenuActive
    {
        get { return interactionState.On; }
        private set
        {
            if(interactionState.On != value)
                interactionState.On = value;
        }
    }
    /*! Selected item in the drop list */
    public int SelectedItem
    {
        get { return selectedItem;}
        // Only the upper bound is checked, so callers must pass a non-negative index. The text
        // table wins, then images, then colors. For example, with ItemTable null, a three-entry
        // ImageTable and value 2, each child gets texture 2 and its name as the selection key.
        set { selectedItem = value;
            System.Collections.Generic.List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                if(ItemTable != null && selectedItem < ItemTable.Length)
                {
                    children[i].gameObject.SendMessage("OnApplyText", ItemTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                    children[i].gameObject.SendMessage("OnSetSelection", ItemTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                }
                else if(ImageTable != null && selectedItem < ImageTable.Length)
                {
                    children[i].gameObject.SendMessage("OnApplyImageSpecial", ImageTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                    // The texture name is the identifier, which matches the switch data
                    // AgeControlPopup.RefreshImage gives each item.
                    children[i].gameObject.SendMessage("OnSetSelection", ImageTable[selectedItem].name, SendMessageOptions.DontRequireReceiver);
                }
                else if(ColorTable != null && selectedItem < ColorTable.Length)
                {
                    // The hex key is the same string AgeControlPopup.RefreshColor sets as the
                    // item's switch data, so the popup can find the selected item.
                    AgeUtils.ColorToHexaKey(ColorTable[selectedItem], out format);
                    children[i].gameObject.SendMessage("OnApplyColorSpecial", ColorTable[selectedItem], SendMessageOptions.DontRequireReceiver);
                    children[i].gameObject.SendMessage("OnSetSelection", format, SendMessageOptions.DontRequireReceiver);
                }
            }
            if(TooltipTable != null && selectedItem < TooltipTable.Length)
            {
                // Sent to this object itself rather than to the children, so the drop button's own
                // tooltip handler shows the tooltip of the selected entry.
                SendMessage("OnSetTooltip", TooltipTable[selectedItem], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    public bool ReadOnly
    {
        get { return readOnly; }
        set
        {
            if(readOnly != value)
            {
                readOnly = value;
                for(int i = 0; i < HideOnReadOnlyTable.Length; ++i)
                {
                    HideOnReadOnlyTable[i].Visible = !readOnly;
                }
                for(int i = 0; i < FadeOnReadOnlyTable.Length; ++i)
                {
                    FadeOnReadOnlyTable[i].Alpha = (readOnly ? 0.7f : 1.0f);
                }
                // Disabling the transform stops interaction while read-only; both tables are
                // updated before this happens.
                AgeTransform.Enable = !readOnly;
            }
        }
    }
    #endregion

    #region AgeControlDropList methods
    /*! \brief Disable/Enable an item */
    public void EnableItem(int itemNumber, bool state)
    {
        // Each child receives the item's identifier (text, texture name or color hex key) with the
        // same precedence as SelectedItem; an index outside every table sends nothing.
        List<AgeTransform>  children = AgeTransform.GetChildren();
        for(int i = 0; i < children.Count; ++i)
        {
            if(ItemTable != null && itemNumber < ItemTable.Length)
            {
                if(state)
                    children[i].gameObject.SendMessage("OnSetEnable", ItemTable[itemNumber], SendMessageOptions.DontRequireReceiver);
                else
                    children[i].gameObject.SendMessage("OnSetDisable", ItemTable[itemNumber], SendMessageOptions.DontRequireReceiver);
            }
            else if(ImageTable != null && itemNumber < ImageTable.Length)
            {
                if(state)
                    children[i].gameObject.SendMessage("OnSetEnable", ImageTable[itemNumber].name, SendMessageOptions.DontRequireReceiver);
                else
                    children[i].gameObject.SendMessage("OnSetDisable", ImageTable[itemNumber].name, SendMessageOptions.DontRequireReceiver);
            }
            else if(ColorTable != null && itemNumber < ColorTable.Length)
            {
                AgeUtils.ColorToHexaKey(ColorTable[itemNumber], out format);
                if(state)
                    children[i].gameObject.SendMessage("OnSetEnable", format, SendMessageOptions.DontRequireReceiver);
                else
                    children[i].gameObject.SendMessage("OnSetDisable", format, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    #endregion

    #region AgeControl override
    public override void MouseEnter(Vector2 cursor)
    {
        // NotifyChange fires only on a real transition, so repeated enter events do not restart
        // the visuals.
        if(!Hovered)
        {
            Hovered = true;
            NotifyChange(interactionState);
        }
        base.MouseEnter(cursor);
    }

    public override void MouseLeave(Vector2 cursor)
    {
        if(Hovered)
        {
            Hovered = false;
            NotifyChange(interactionState);
        }
        base.MouseLeave(cursor);
    }
    /// <summary>
    /// Only the left button (index 0) acts. The press changes state but does not notify; the visual
    /// update happens in MouseUp.
    /// </summary>
    public override void MouseDown(AgeMouseEventData mouseEventData)
    {
        if(mouseEventData.MouseButtonIndex == 0)
        {
            if(MenuActive)
            {
                Rect  position;
                AgeTransform.ComputeGlobalPosition(out position);
                // The press may land outside the button, for example when closing the menu by
                // clicking elsewhere, so hover is recomputed from the button's global rectangle
                // rather than kept.
                Hovered = position.Contains(mouseEventData.Cursor);
                MenuClose(false);
            }
            else if(Hovered)
            {
                MenuOpen();
            }
        }
    }
    public override void MouseUp(AgeMouseEventData mouseEventData)
    {
        if(mouseEventData.MouseButtonIndex == 0)
        {
            NotifyChange(interactionState);
        }
    }
    /// <summary>
    /// Losing focus closes the menu with the animated (non-instant) path and clears hover before
    /// the single notification.
    /// </summary>
    public override void FocusLoss()
    {
        base.FocusLoss();
        Hovered = false;
        MenuClose(false);
        NotifyChange(interactionState);
    }

    #endregion
    #region AgeControlDropList editor stuff
    /*! \brief Editor preview update. Dustributes colors through childrens. */
    public override void EditorRender(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        // In edit mode every editor render re-pushes each non-empty table to the children, so
        // edits made in the inspector show up without entering play mode.
        if(!Application.isPlaying)
        {
            NotifyChange(interactionState);
            if(((ItemTable != null) && ItemTable.Length > 0))
            {
                UpdateDropItems();
            }
            if(((ImageTable != null) && ImageTable.Length > 0))
            {
                UpdateDropImages();
            }
            if(((ColorTable != null) && ColorTable.Length > 0))
            {
                UpdateDropColors();
            }
        }
    }

    /*! \brief Set the tooltip for the given index in the item table */
    public void SetItemTooltip(int index, string tooltip)
    {
        // A null table or an index past its end is ignored. The edit is made in place, and the
        // table is then pushed directly because the TooltipTable setter would skip the same
        // reference.
        if(tooltipTable != null && index < tooltipTable.Length)
        {
            tooltipTable[index] = tooltip;
            UpdateItemTooltips();
        }
    }
    #endregion

    #region AgeControlDropList private methods
    void MenuOpen()
    {
        if(!MenuActive)
        {
            // When several tables are filled, the last non-empty one checked sets the count, so
            // colors override images, which override texts; for example, 4 texts and 6 colors give
            // 6.
            int itemCount = 0;
            if(ItemTable != null && ItemTable.Length > 0)
                itemCount = ItemTable.Length;
            if(ImageTable != null && ImageTable.Length > 0)
                itemCount = ImageTable.Length;
            if(ColorTable != null && ColorTable.Length > 0)
                itemCount = ColorTable.Length;

            MenuActive = true;

            ActiveDropList = this;
            Rect  dropbuttonposition;
            AgeTransform.ComputeGlobalPosition(out dropbuttonposition);
            float menuY;
            // The menu height is estimated as itemCount times the button height. Example: y 500,
            // height 30, 8 items and a screen 700 high give 500 + 30 + 240 = 770 > 700, so menuY
            // becomes -240; otherwise menuY would be 30.
            if((dropbuttonposition.y + dropbuttonposition.height + itemCount * dropbuttonposition.height) > Screen.height)
            {
                //openning bottom would be out screen. Open top instead
                menuY = -(itemCount * dropbuttonposition.height);
            }
            else
            {
                menuY = dropbuttonposition.height;
            }

            List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                // AgeControlPopup.OnOpenMenu uses this value as its Y position.
                children[i].gameObject.SendMessage("OnOpenMenu", menuY, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    void MenuClose(bool instant)
    {
        // With instant set, the close runs even when the menu is not marked active;
        // OnResetInteraction relies on this to force every child closed.
        if(MenuActive || instant)
        {
            MenuActive = false;
            if(ActiveDropList == this)
            {
                ActiveDropList = null;
            }
            List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                children[i].gameObject.SendMessage("OnCloseMenu", instant, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// The clicked item is matched by its AgeControlToggle.OnSwitchData, and the first equal entry
    /// wins when entries repeat. The text branch runs whether or not the menu is open, and it also
    /// clears hover and notifies. The image and color branches need MenuActive, so once the text
    /// branch has closed the menu they are skipped. When nothing matches, the selection stays the
    /// same but the menu still closes.
    /// </summary>
    void OnItemClick(GameObject obj)
    {

        if(ItemTable != null && ItemTable.Length > 0)
        {
            AgeControlToggle    itemToggle = obj.GetComponent<AgeControlToggle>();
            for(int i = 0; i < ItemTable.Length; ++i)
            {
                if(ItemTable[i] == itemToggle.OnSwitchData)
                {
                    SelectedItem = i;
                    if(OnSelectionObject && !String.IsNullOrEmpty(OnSelectionMethod))
                        OnSelectionObject.SendMessage(OnSelectionMethod, gameObject, SendMessageOptions.RequireReceiver);
                    break;
                }
            }
            MenuClose(false);
            Hovered = false;
            NotifyChange(interactionState);
        }
        if(MenuActive && (ImageTable != null && ImageTable.Length > 0))
        {
            AgeControlToggle    imageToggle = obj.GetComponent<AgeControlToggle>();
            for(int i = 0; i < ImageTable.Length; ++i)
            {
                if(ImageTable[i].name == imageToggle.OnSwitchData)
                {
                    SelectedItem = i;
                    if(OnSelectionObject && !String.IsNullOrEmpty(OnSelectionMethod))
                        OnSelectionObject.SendMessage(OnSelectionMethod, gameObject, SendMessageOptions.RequireReceiver);
                    break;
                }
            }
            MenuClose(false);
        }
        if(MenuActive && (ColorTable != null && ColorTable.Length > 0))
        {
            AgeControlToggle    colorToggle = obj.GetComponent<AgeControlToggle>();
            for(int i = 0; i < ColorTable.Length; ++i)
            {
                AgeUtils.ColorToHexaKey(ColorTable[i], out format);
                if(format == colorToggle.OnSwitchData)
                {
                    SelectedItem = i;
                    if(OnSelectionObject && !String.IsNullOrEmpty(OnSelectionMethod))
                        OnSelectionObject.SendMessage(OnSelectionMethod, gameObject, SendMessageOptions.RequireReceiver);
                    break;
                }
            }
            MenuClose(false);
        }
    }
	
    /// <summary>
    /// The menu closes instantly, the selection returns to entry 0 and every non-empty table is
    /// pushed to the children again.
    /// </summary>
    void OnResetInteraction()
	{
        MenuClose(true);
        Hovered = false;
        SelectedItem = 0;
        NotifyChange(interactionState);
        if(((ItemTable != null) && ItemTable.Length > 0))
        {
            UpdateDropItems();
        }
        if(((ImageTable != null) && ImageTable.Length > 0))
        {
            UpdateDropImages();
        }
        if(((ColorTable != null) && ColorTable.Length > 0))
        {
            UpdateDropColors();
        }
        UpdateItemTooltips();
	}

    void UpdateDropColors()
    {
        // In play mode the AgeTransform child list is used; in edit mode the loop walks the Unity
        // Transform's direct children instead.
        if(Application.isPlaying)
        {
            List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                children[i].gameObject.SendMessage("OnSetColors", ColorTable, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            foreach(Transform child in transform)
            {
                child.SendMessage("OnSetColors", ColorTable, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void UpdateDropItems()
    {
        if(Application.isPlaying)
        {
            List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                children[i].gameObject.SendMessage("OnSetItems", ItemTable, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            foreach(Transform child in transform)
            {
                child.SendMessage("OnSetItems", ItemTable, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void UpdateDropImages()
    {
        if(Application.isPlaying)
        {
            List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                children[i].gameObject.SendMessage("OnSetImages", ImageTable, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            foreach(Transform child in transform)
            {
                child.SendMessage("OnSetImages", ImageTable, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    /// <summary>
    /// There is no edit-mode branch, so tooltips reach the children only while playing.
    /// </summary>
    void UpdateItemTooltips()
    {
        if(Application.isPlaying)
        {
            List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                children[i].gameObject.SendMessage("OnSetItemTooltips", TooltipTable, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    #endregion
}
