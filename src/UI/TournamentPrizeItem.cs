/*
 * Formats one tournament prize row: a rank range wrapped in a localized format, plus gem, crystal
 * and skill point amounts with the number highlighted.
 */
using UnityEngine;

public class TournamentPrizeItem : MonoBehaviour
{
    /// <summary>
    /// Arguments are amount, localized label, highlight color code and white color code, so the
    /// text reads: highlight code, amount, white code, a space, then the label.
    /// </summary>
    const string AMOUNT_TEXT_FORMAT = "{2}{0}{3} {1}";
    const string RANK_STRING_FORMAT = "{0}-{1}";

    public tk2dTextMesh rankText;
    public tk2dTextMesh gemText;
    public tk2dTextMesh crystalText;
    public tk2dTextMesh skillPointText;

    public void UpdateRankText(int lowerBound, int upperBound)
    {
        string rankString;

        // Equal bounds show one rank, so 1 and 1 give "1"; otherwise 4 and 10 give "4-10".
        if (lowerBound == upperBound)
        {
            rankString = lowerBound.ToString();
        }
        else
        {
            rankString = string.Format(RANK_STRING_FORMAT, lowerBound.ToString(), upperBound.ToString());
        }

        // The localized rank format decides where the rank string is placed.
        rankText.SetText(string.Format(Language.Get("ui_textformat_rank", "Game"), rankString), true);
    }

    public void UpdateGemText(int amount)
    {
        gemText.SetText(string.Format(AMOUNT_TEXT_FORMAT, amount.ToString(), Language.Get("ui_text_gem", "Game"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
    }

    public void UpdateCrystalText(int amount)
    {
        crystalText.SetText(string.Format(AMOUNT_TEXT_FORMAT, amount.ToString(), Language.Get("ui_text_crystal", "Game"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
    }

    public void UpdateSkillPointText(int amount)
    {
        skillPointText.SetText(string.Format(AMOUNT_TEXT_FORMAT, amount.ToString(), Language.Get("ui_text_skillpoint", "Game"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
    }
}
