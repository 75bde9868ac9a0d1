/*
 * Extends ToggleSpriteButton with a cost display and two optional caption texts. The cost display
 * is either an icon-plus-number IconText or a separate zero-cost text. The IsEnabled override
 * copies the enabled state onto the cost background sprite. The cost setters switch between
 * zeroCostText and costIconText so that at most one of them is active. The numeric overloads
 * format the value with NumberUtils and then hand it to the string overload, which writes the
 * text.
 */
using UnityEngine;

public class BuyButton : ToggleSpriteButton
{
    public ToggleSprite costBackgroundToggleSprite;
    public IconText costIconText;
    public tk2dTextMesh buttonText1;
    public tk2dTextMesh buttonText2;
    public tk2dTextMesh zeroCostText;
    
    #region UI Button Events intialization and handlers.
    
    /// <summary>
    /// The cost background is optional; when it is assigned, it toggles together with the button.
    /// </summary>
    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
        set
        {
            base.IsEnabled = value;

            if (costBackgroundToggleSprite != null)
            {
                costBackgroundToggleSprite.IsEnabled = value;
            }
        }
    }
    
    #endregion
	
	#region Layout Methods

    /// <summary>
    /// The int is widened to double so that both overloads share one zero check.
    /// </summary>
    public void UpdateCostText(int cost) { UpdateCostText((double) cost); }
    public void UpdateCostText(double cost)
    {
        // Any cost at or below Double.Epsilon counts as zero, so 0 or -5 show zeroCostText.
        // Without a zeroCostText, even a zero cost takes the else branch and is shown as a
        // formatted number.
        if (cost <= System.Double.Epsilon && zeroCostText != null)
        {
            zeroCostText.gameObject.SetActiveWithCheck(true);
            costIconText.gameObject.SetActiveWithCheck(false);
        }
        else
        {
            if (zeroCostText != null)
            {
                zeroCostText.gameObject.SetActiveWithCheck(false);
            }
            
            costIconText.gameObject.SetActiveWithCheck(true);
            
            // The string overload repeats the visibility toggles, then sets the text, which lets
            // IconText move its icon to the new text width.
            UpdateCostText(NumberUtils.ToGameDisplayString(cost));
        }
    }

    public void UpdateCostText(string costText)
    {
        // With no costIconText assigned nothing changes, and zeroCostText keeps its current state.
        if (costIconText != null)
        {
            if (zeroCostText != null)
            {
                zeroCostText.gameObject.SetActiveWithCheck(false);
            }
            
            costIconText.gameObject.SetActiveWithCheck(true);
            costIconText.SetText(costText);
        }
    }

    /// <summary>
    /// Without a zeroCostText, the given string appears in the icon cost text instead.
    /// </summary>
    public void UpdateZeroCostText(string cost)
    {
        if (zeroCostText != null)
        {
            zeroCostText.gameObject.SetActiveWithCheck(true);
            zeroCostText.SetText(cost);
            costIconText.gameObject.SetActiveWithCheck(false);
        }
        else
        {
            UpdateCostText(cost);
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
    /// Unlike the Update methods, these show and hide methods expect their text mesh to be
    /// assigned.
    /// </summary>
    public void HideButtonText1()
    {
        buttonText1.gameObject.SetActiveWithCheck(false);
    }

    public void ShowButtonText1()
    {
        buttonText1.gameObject.SetActiveWithCheck(true);
    }

    public void HideButtonText2()
    {
        buttonText2.gameObject.SetActiveWithCheck(false);
    }

    public void ShowButtonText2()
    {
        buttonText2.gameObject.SetActiveWithCheck(true);
    }

    /// <summary>
    /// Expects costIconText to be assigned.
    /// </summary>
    public void SetCostTextColor(Color _color)
    {
        costIconText.SetTextColor(_color);
    }

    public void SetButtonText2Color(Color _color)
    {
        if (buttonText2 != null) buttonText2.color = _color;
    }
    
    /// <summary>
    /// Colours only the two caption texts; the cost text keeps its colour.
    /// </summary>
    public void setAllTextColor(Color _color)
    {
        if (buttonText1 != null) buttonText1.color = _color;
        if (buttonText2 != null) buttonText2.color = _color;
    }

    #endregion
}
