/*
 * Works as a two-tap confirm button. The first tap in Enabled mode switches to AlternateEnabled
 * and plays a click sound. The second tap runs the base click action and returns the button to
 * Enabled. Every real mode change is copied to the cost background sprite and announced through
 * OnButtonModeChanged. The text setters write the cost and the captions and skip any text mesh
 * that is not assigned.
 */
using UnityEngine;
using System;

public class ConfirmBuyButton : ThreeModeSpriteButton
{

    public ThreeModeSprite costBackgroundThreeModeSprite;
    public IconText costIconText;
    public tk2dTextMesh buttonText1;
    public tk2dTextMesh buttonText2;

    public event Action<ThreeModeSprite.Mode> OnButtonModeChanged;

    protected override void UIItemClickHandler(tk2dUIItem uiItem)
    {
        // A tap in any mode other than Enabled or AlternateEnabled is ignored.
        if (buttonMode == ThreeModeSprite.Mode.Enabled)
        {
            ChangeButtonMode(ThreeModeSprite.Mode.AlternateEnabled);
            PlayClickAudio();
        }
        else if (buttonMode == ThreeModeSprite.Mode.AlternateEnabled)
        {
            base.UIItemClickHandler(uiItem);    // Execute confirm action.
            ChangeButtonMode(ThreeModeSprite.Mode.Enabled);
        }
    }


    protected override void ChangeButtonMode(ThreeModeSprite.Mode mode)
    {
        // Setting the mode the button already has does nothing, so listeners and the background
        // never see a change that did not happen.
        if (buttonMode == mode)
        {
            return;
        }

        base.ChangeButtonMode(mode);
        costBackgroundThreeModeSprite.SpriteMode = mode;

        if (OnButtonModeChanged != null)
        {
            OnButtonModeChanged(mode);
        }
    }

    /// <summary>
    /// A double goes through the game's display formatting, while an int is shown with plain
    /// ToString, so an int of 1500 reads "1500".
    /// </summary>
    public void UpdateCostText(double cost)
    {
        if (costIconText != null)
        {
            costIconText.SetText(NumberUtils.ToGameDisplayString(cost));
        }
    }

    public void UpdateCostText(int cost)
    {
        if (costIconText != null)
        {
            costIconText.SetText(cost.ToString());
        }
    }
    
    public void UpdateCostText(string cost)
    {
        if (costIconText != null)
        {
            costIconText.SetText(cost);
        }
    }

    public void UpdateButtonText1(string text)
    {
        if (buttonText1 != null)
        {
            buttonText1.SetText(text);
        }
    }

    public void UpdateButtonText2(string text)
    {
        if (buttonText2 != null)
        {
            buttonText2.SetText(text);
        }
    }

    /// <summary>
    /// These show and hide methods expect their caption to be assigned.
    /// </summary>
    public void HideButtonText1()
    {
        buttonText1.gameObject.SetActive(false);
    }

    public void ShowButtonText1()
    {
        buttonText1.gameObject.SetActive(true);
    }

    public void HideButtonText2()
    {
        buttonText2.gameObject.SetActive(false);
    }

    public void ShowButtonText2()
    {
        buttonText2.gameObject.SetActive(true);
    }
}
