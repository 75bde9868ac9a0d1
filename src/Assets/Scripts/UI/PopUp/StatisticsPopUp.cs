/*
 * Fills a statistics pop-up each time it is shown, from global stat bonuses, the player's prestige
 * data, the all-time counters in the statistics manager and per-slot evolution counts. Init only
 * attaches the share button handler; all text is rebuilt in PrepareBeforeShowPopUp, so the numbers
 * reflect the state at the moment of opening.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class StatisticsPopUp : PopUp
{
    /// <summary>
    /// The attribute keeps the value serialized under the earlier field name, so the scene
    /// reference survives the rename.
    /// </summary>
    [FormerlySerializedAs("totalQueenSkillsText")] public tk2dTextMesh totalQueenLevelsText;
    public tk2dTextMesh allDamageIncreaseText;
    public tk2dTextMesh allAmethystDamageIncreaseText;
    public tk2dTextMesh allEmeraldDamageIncreaseText;
    public tk2dTextMesh allGarnetDamageIncreaseText;
    public tk2dTextMesh timeSinceLastEcdysisText;
    public tk2dTextMesh goldDropMultiplierText;
    
    public tk2dTextMesh totalGoldText;
    public tk2dTextMesh totalClicksText;
    public tk2dTextMesh totalMonsterKillsText;
    public tk2dTextMesh totalBossKillsText;
    public tk2dTextMesh totalCriticalsText;
    public tk2dTextMesh furthestDistanceText;
    public tk2dTextMesh totalEcdysisText;
    public tk2dTextMesh amethystEvolutionsCollectedText;
    public tk2dTextMesh emeraldEvolutionsCollectedText;
    public tk2dTextMesh garnetEvolutionsCollectedText;
    public tk2dTextMesh goldenMonstersKilledText;
    public tk2dTextMesh playTimeText;
    public tk2dTextMesh dnaText;
    public tk2dTextMesh firefliesText;

    public SpriteButton facebookShareButton;

    public override void Init ()
    {
        base.Init ();

        facebookShareButton.OnClick += FacebookShareClickHandler;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        // Percent values are shown as stored with a "%" suffix, with no multiplication; an
        // increase of 150 shows "150%".
        string formatStr = "{0}%";
        totalQueenLevelsText.SetText(AutoCreatureSystem.Instance.GetTotalLevels().ToString (), true);
        allDamageIncreaseText.SetText(string.Format(formatStr, MonoSingleton<GlobalStatSystem>.Instance.AllCreatureDamageIncrease),
                                      true);
        allAmethystDamageIncreaseText.SetText(string.Format("{0}%", MonoSingleton<GlobalStatSystem>.Instance.AllKrillDamageIncrease),
                                              true);
        allEmeraldDamageIncreaseText.SetText(string.Format("{0}%", MonoSingleton<GlobalStatSystem>.Instance.AllCrabDamageIncrease),
                                             true);
        allGarnetDamageIncreaseText.SetText(string.Format("{0}%", MonoSingleton<GlobalStatSystem>.Instance.AllLobsterDamageIncrease),
                                            true);

        // With no prestige yet, there is no elapsed time to measure, so a dash is shown instead.
        if (PlayerSystem.Instance.PrestigeCount < 1)
        {
            timeSinceLastEcdysisText.SetText("-", true);
        }
        else
        {
            // The elapsed time is server UTC time minus the last prestige date, taken in total
            // seconds and converted to float for the hour/minute formatter.
            timeSinceLastEcdysisText.SetText(DateTimeEx.SecondsToHourMinutesString(Convert.ToSingle((MonoSingleton<TimeManager>.Instance.ServerUtcTime - PlayerSystem.Instance.LastPrestigeDate).TotalSeconds)),
                                             true);
        }

        goldDropMultiplierText.SetText(string.Format(formatStr, MonoSingleton<GlobalStatSystem>.Instance.GoldDropped),
                                       true);
        
        totalGoldText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGold)),
                              true);
        totalClicksText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks)),
                                true);
        totalMonsterKillsText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills)),
                                      true);
        totalBossKillsText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills)),
                                   true);
        totalCriticalsText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals)),
                                   true);
        // "N0" adds group separators and drops decimals, using the current culture; 12345 shows as
        // "12,345m".
        furthestDistanceText.SetText(string.Format("{0}m", MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached).ToString("N0")),
                                     true);
        totalEcdysisText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges).ToString("N0"),
                                 true);
        // Slots 0, 1 and 2 map to the amethyst, emerald and garnet labels, and each label shows
        // collected over total, as in "3/10".
        amethystEvolutionsCollectedText.SetText(string.Format("{0}/{1}", MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(0), MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(0)),
                                                true);
        emeraldEvolutionsCollectedText.SetText(string.Format("{0}/{1}", MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(1), MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(1)),
                                                true);
        garnetEvolutionsCollectedText.SetText(string.Format("{0}/{1}", MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(2), MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(2)),
                                                true);
        goldenMonstersKilledText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenMonstersKilled)),
                                         true);
        // Play time is the stored total plus the seconds since the save was loaded; for example, a
        // load at Time.time 100, now 400 and a stored 3600 give 3900 seconds.
        playTimeText.SetText(DateTimeEx.SecondsToHourMinutesString(Time.time - SaveGameSystem.Instance.LastSaveLoadTime + Convert.ToSingle(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPlayTime))),
                             true);
        dnaText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected)),
                        true);
        firefliesText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedFairiesActivated)),
                              true);
    }

    void FacebookShareClickHandler()
    {
    }
}
