/*
 * Holds the data for one artifact: level cap, cost factors, icon and stat bonuses. Its localized
 * name and description come from the Artifacts sheet under keys such as "artifact_<shortKey>_name"
 * and "artifact_<shortKey>_desc".
 */
using UnityEngine;

public class ArtifactData : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "Artifacts";

    public int id;
    public string shortKey;
    public string analyticsName;
    public int maxLevel;
    public float costFactorX;
    public float costFactorY;
    public tk2dSpriteData icon;
    public Stat.Type[] bonusStatType;
    public int[] bonusStatAmountBase;
    public int[] bonusStatAmountPerLevel;

    public string Name
    {
        get
        {
            var key = string.Format("artifact_{0}_{1}", shortKey, "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get
        {
            var key = string.Format("artifact_{0}_{1}", shortKey, "desc");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
}
