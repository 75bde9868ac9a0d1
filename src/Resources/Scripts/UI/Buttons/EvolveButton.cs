/*
 * A toggle button that shows either one enabled text or two lines of disabled text, depending on
 * IsEnabled. Three methods fill the two disabled lines with localized strings from the "Game"
 * table. They cover the evolve level, the unlock progress level and maximum evolution.
 */
using UnityEngine;

public class EvolveButton : ToggleSpriteButton
{
    public tk2dTextMesh enabledText;
    public tk2dTextMesh disabledText1;
    public tk2dTextMesh disabledText2;

    public override bool IsEnabled
    {
        get { return base.IsEnabled;  }
        set
        {
            base.IsEnabled = value;

            // Needs all three text meshes assigned; exactly one group is visible at a time.
            if (value)
            {
                enabledText.gameObject.SetActive(true);

                disabledText1.gameObject.SetActive(false);
                disabledText2.gameObject.SetActive(false);
            }
            else
            {
                enabledText.gameObject.SetActive(false);

                disabledText1.gameObject.SetActive(true);
                disabledText2.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Only the disabled lines change, so the new text is seen while IsEnabled is false. The level
    /// is passed as the first argument to the localized format string.
    /// </summary>
    public void UpdateEvolveLevelText(int evolveLevel)
    {
        disabledText1.SetText(Language.Get("ui_text_evolve", "Game"));
        disabledText2.SetText(string.Format(Language.Get("ui_textformat_evolvelevel", "Game"), evolveLevel));
    }

    public void UpdateUnlockLevelText(int unlockLevel)
    {
        disabledText1.SetText(Language.Get("ui_textformat_unlockbyprogress_line1", "Game"));
        disabledText2.SetText(string.Format(Language.Get("ui_textformat_unlockbyprogress_line2", "Game"), unlockLevel));
    }

    public void UpdateMaxEvolutionText()
    {
        disabledText1.SetText(Language.Get("ui_textformat_evolvemax_line1", "Game"));
        disabledText2.SetText(Language.Get("ui_textformat_evolvemax_line2", "Game"));
    }
}
