/*
 * Holds one achievement's authored settings. Its name and description are looked up in the
 * Achievements sheet under keys built from shortKey; for example, shortKey "boss" gives
 * "achievement_boss_name".
 */
using System;
using UnityEngine;

[Serializable]
public class AchievementData : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "Achievements";

    public string shortKey;
    public AchievementProgressType achievementProgressType;
    public StatisticsManager.AllTimeStatisticsType trackingStatistic;
    public double[] targets;
    public int[] rewards;
    public string[] gameCenterId;
    public string[] googlePlayId;

    public string Name
    {
        get
        {
            var key = string.Format("achievement_{0}_{1}", shortKey, "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string DescriptionFormat
    {
        get
        {
            // Uses the same key scheme as Name but with the suffix "desc", so both entries share
            // the "achievement_<shortKey>_" prefix.
            var key = string.Format("achievement_{0}_{1}", shortKey, "desc");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
}
