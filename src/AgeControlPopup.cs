/*
 * The menu part of a drop list: it receives messages from its parent AgeControlDropList, clones
 * its first child as a template so there is one "Item" child per entry, and labels each item with
 * its display value and an identifier string. The height is rebuilt by adding up the item heights
 * and is copied to the position modifier, if there is one, for the open animation. Open and close
 * messages move and enable the menu and run its modifiers, while enable, disable and selection
 * messages are forwarded to every item.
 */
using UnityEngine;
using System.Collections.Generic;

/** \class AgeControlPopup
 *  \brief Display a popup menu from an AgeControlDropList, generated with the drop list data.
 */
[ExecuteInEditMode]
public class AgeControlPopup : AgeControl
{
    #region Private Members
    /// <summary>
    /// Optional; when present, its EndHeight receives the rebuilt menu height after each table
    /// change.
    /// </summary>
    private AgeModifierPosition              ageModifierPosition;
    /// <summary>
    /// Scratch buffer for the color hex key used as the item identifier.
    /// </summary>
    private string                          format = string.Empty;
    #endregion
    #region Private Methods

    protected override void Awake()
    {
        base.Awake();
        ageModifierPosition = GetComponent<AgeModifierPosition>();
        AgeTransform.OverrideClip = true;
    }

    // FUNCTIONS / MENU OPENNED && MENU CLOSED

    void OnOpenMenu(float y)
    {
        // The offset comes from AgeControlDropList.MenuOpen: positive places the menu below the
        // button, negative above it.
        AgeTransform.Y = y;
        AgeTransform.Enable = true;
        AgeTransform.Z = 0.99f;
        List<AgeTransform> children = AgeTransform.GetChildren();
        for(int i = 0; i < children.Count; ++i)
        {
            // Each item's interaction state is reset before the modifiers start, so a hover or
            // press left over from the last opening does not show.
            children[i].gameObject.SendMessage("OnResetInteraction", SendMessageOptions.DontRequireReceiver);
            children[i].gameObject.SendMessage("OnDontPropagateInteraction", SendMessageOptions.DontRequireReceiver);
        }
        // Opening starts the modifiers with true and the animated close starts them with false.
        AgeTransform.StartAllModifiers(true, false);
    }

    void OnCloseMenu(bool instant)
    {
        if(instant)
        {
            // The instant close resets the modifiers and hides the menu through Alpha 0 without
            // clearing Enable; the animated branch disables it instead.
            AgeTransform.ResetAllModifiers(true, false);
            AgeTransform.Alpha = 0;
        }
        else
        {
            AgeTransform.StartAllModifiers(false, false);
            AgeTransform.Enable = false;
        }
    }

    // FUNTIONS / ON SET

    void OnSetColors(Color[] colors)
    {
        // Items are built only while playing, for a non-empty table, with table arrangement on and
        // at least one existing child to act as the template.
        if(Application.isPlaying && colors != null && colors.Length > 0 && AgeTransform.TableArrangement && AgeTransform.GetChildren().Count > 0)
        {
            // Reset to 0 because RefreshColor adds the height of each item; for example, 5 items
            // 20 high give a height of 100.
            AgeTransform.Height = 0;

            bool highDefinition = AgeUtils.HighDefinition;
            // High definition is switched off only while the template is cloned and is restored
            // right after.
            AgeUtils.HighDefinition = false;

            AgeTransform.ReserveChildren(colors.Length, AgeTransform.GetChildren()[0].transform, "Item");
            AgeUtils.HighDefinition = highDefinition;

            // RefreshColor runs for each item and entry, setting the identifier and color and
            // adding to the height.
            AgeTransform.RefreshChildrenArray<Color>(colors, RefreshColor, true, false);

            if(ageModifierPosition != null)
                ageModifierPosition.EndHeight = AgeTransform.Height;
        }
    }

    void OnSetItems(string[] items)
    {
        if(Application.isPlaying && items != null && items.Length > 0 && AgeTransform.TableArrangement && AgeTransform.GetChildren().Count > 0)
        {
            // Reset to 0 because RefreshItem adds the height of each item.
            AgeTransform.Height = 0;

            bool isHigh = AgeUtils.HighDefinition;
            // When high definition is on, the hierarchy is scaled by 1/factor before cloning and
            // by the factor afterwards; with a factor of 2 that is 0.5 and then 2, so the clones
            // match the rescaled tree.
            if(AgeUtils.HighDefinition)
            {
                AgeUtils.HighDefinition = false;
                AgeTransform.ApplyHighDefinitionHierarchical(1.0f / AgeUtils.HighDefinitionFactor);
            }

            AgeTransform.ReserveChildren(items.Length, AgeTransform.GetChildren()[0].transform, "Item");

            if (isHigh)
            {
                AgeUtils.HighDefinition = true;
                AgeTransform.ApplyHighDefinitionHierarchical(AgeUtils.HighDefinitionFactor);
            }

            AgeTransform.RefreshChildrenArray<string>(items, RefreshItem, true, false);
            
            if(ageModifierPosition != null)
                ageModifierPosition.EndHeight = AgeTransform.Height;
        }
    }

    void OnSetImages(Texture2D[] images)
    {
        if(Application.isPlaying && images != null && images.Length > 0 && AgeTransform.TableArrangement && AgeTransform.GetChildren().Count > 0)
        {
            // Reset to 0 because RefreshImage adds the height of each item.
            AgeTransform.Height = 0;

            bool highDefinition = AgeUtils.HighDefinition;
            AgeUtils.HighDefinition = false;

            AgeTransform.ReserveChildren(images.Length, AgeTransform.GetChildren()[0].transform, "Item");
            AgeUtils.HighDefinition = highDefinition;

            AgeTransform.RefreshChildrenArray<Texture2D>(images, RefreshImage, true, false);

            if(ageModifierPosition != null)
                ageModifierPosition.EndHeight = AgeTransform.Height;
        }
    }

    void OnSetItemTooltips(string[] tooltips)
    {
        if(Application.isPlaying && tooltips != null && tooltips.Length > 0)
        {
            List<AgeTransform> children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                // Tooltips pair with children by index, and children beyond the end of the tooltip
                // array get none.
                if(i < tooltips.Length)
                    children[i].gameObject.SendMessage("OnSetTooltip", tooltips[i], SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnSetDisable(string itemData)
    {
        if(Application.isPlaying)
        {
            List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                // Each item receives the identifier and decides for itself whether it is the item
                // being disabled.
                children[i].gameObject.SendMessage("OnSetDisable", itemData, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnSetEnable(string itemData)
    {
        if(Application.isPlaying)
        {
            List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                children[i].gameObject.SendMessage("OnSetEnable", itemData, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnSetSelection(string item)
    {
        if(Application.isPlaying)
        {
            List<AgeTransform>  children = AgeTransform.GetChildren();
            for(int i = 0; i < children.Count; ++i)
            {
                // Forwarded unchanged, so each item can compare the selection key with its own
                // switch data.
                children[i].gameObject.SendMessage("OnSetSelection", item, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    #endregion

    #region Callback Function
    private void RefreshColor(AgeTransform tableitem, Color color, int index)
    {
        // The key is the identifier the drop list computes the same way when it selects and
        // matches colors.
        AgeUtils.ColorToHexaKey(color, out format);
        
        tableitem.gameObject.SendMessage("OnApplySwitchData", format, SendMessageOptions.DontRequireReceiver);
        tableitem.gameObject.SendMessage("OnApplyColorSpecialHierarchical", color, SendMessageOptions.DontRequireReceiver);
        tableitem.OverrideClip = true;
        AgeTransform.Height = AgeTransform.Height + tableitem.Height;
    }

    private void RefreshItem(AgeTransform tableitem, string itemText, int index)
    {
        tableitem.gameObject.SendMessage("OnApplySwitchData", itemText, SendMessageOptions.DontRequireReceiver);
        tableitem.gameObject.SendMessage("OnApplyTextHierarchical", itemText, SendMessageOptions.DontRequireReceiver);
        tableitem.OverrideClip = true;
        // The popup grows by each item's height; this is why the callers set Height to 0 first.
        AgeTransform.Height = AgeTransform.Height + tableitem.Height;
    }

    private void RefreshImage(AgeTransform tableitem, Texture2D image, int index)
    {
        // The texture name is the identifier, matching what AgeControlDropList compares in
        // OnItemClick and sends in SelectedItem.
        tableitem.gameObject.SendMessage("OnApplySwitchData", image.name, SendMessageOptions.DontRequireReceiver);
        tableitem.gameObject.SendMessage("OnApplyImageSpecialHierarchical", image, SendMessageOptions.DontRequireReceiver);
        tableitem.OverrideClip = true;
        AgeTransform.Height = AgeTransform.Height + tableitem.Height;
    }
    #endregion
}
