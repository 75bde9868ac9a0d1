/*
 * Prestige toggle button that rewrites its label whenever its enabled state is set. It shows the
 * localized prestige text when enabled. When disabled it shows an unlock hint, with the prestige
 * level requirement filled into the localized format string.
 */
using UnityEngine;
/// <summary>
/// PrestigeButton.cs
/// </summary>
public class PrestigeButton : ToggleSpriteButton
{
    #region members

    public tk2dTextMesh buttonText1;

    #endregion members

    #region public methods

    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
        set
        {
            // The base state is applied before the label changes, so the text always follows the
            // latest value.
            base.IsEnabled = value;

            if(value)
            {
                buttonText1.SetText(Language.Get("ui_text_prestige", "Game"), true);
            }
            else
            {
                buttonText1.SetText(string.Format(Language.Get("ui_textformat_unlockbylevel_2lines", "Game"), FormulaSettings.Instance.gameVars.prestigeLevelRequirement), true);
            }
        }
    }

    #endregion public methods
}
