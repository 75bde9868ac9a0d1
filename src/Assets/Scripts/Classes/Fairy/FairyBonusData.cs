/*
 * Holds the settings for one fairy bonus: weight, flags, icon and analytics name. It also provides
 * three localized texts from the Fairy sheet, keyed "fairy_<shortKey>_" followed by text, adtitle
 * or addescription.
 */
using UnityEngine;

public class FairyBonusData : ScriptableObject
{
    const string LOCALIZATION_SHEET_NAME = "Fairy";

    public Fairy.Bonus bonus;
    public int weight;
    public string shortKey;
    public string analyticsName;
    public bool hasTimer;
    public bool canAppearConsecutively;
    public tk2dSpriteData icon;

    public string InfoTextFormat
    {
        get
        {
            // For shortKey "gold", this looks up "fairy_gold_text".
            var key = string.Format("fairy_{0}_{1}", shortKey, "text");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string AdTitle
    {
        get
        {
            var key = string.Format("fairy_{0}_{1}", shortKey, "adtitle");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string AdDescriptionFormat
    {
        get
        {
            var key = string.Format("fairy_{0}_{1}", shortKey, "addescription");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

}
