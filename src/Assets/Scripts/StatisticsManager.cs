/*
 * Keeps all-time player statistics as numbers keyed by an enum and saves them as one JSON section
 * under the Statistics key. init registers with SaveGameSystem once, which loads the stored
 * section straight away if game data is already loaded. The update rule for each statistic comes
 * from the prefix of its enum name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class StatisticsManager : MonoSingleton<StatisticsManager>, ISaveGameDataHandler
{
    private const string SAVE_KEY = "Statistics";

    // Accumulated*: add, Highest*: keep the maximum, Current*: set
    public enum AllTimeStatisticsType
    {
        AccumulatedGold,
        AccumulatedClicks,
        AccumulatedMonsterKills,
        AccumulatedBossKills,
        AccumulatedGoldenMonstersKilled,
        AccumulatedCriticals,
        AccumulatedPrestiges,
        AccumulatedPlayTime,
        AccumulatedRelicsCollected,
        AccumulatedFairiesActivated,
        AccumulatedQueenSkillsLearned,
        AccumulatedQueenDiggingRewardCollected,
        AccumulatedGoldenRayBought,
        AccumulatedTemporalFluxBought,
        AccumulatedKillerCrabBought,
        AccumulatedTapperCrabBought,
        HighestDistanceReached,
        HighestAmethystEvolutions,
        HighestEmeraldEvolutions,
        HighestGarnetEvolutions,
        HighestAmethystEvolutionTier,
        HighestEmeraldEvolutionTier,
        HighestGarnetEvolutionTier,
        CurrentArtifactsOwned
    }

    /// <summary>
    /// Statistics that were never updated are absent and read as 0.
    /// </summary>
    private Dictionary<AllTimeStatisticsType, double> statistics = new Dictionary<AllTimeStatisticsType, double>();

    protected override void init()
    {
        if (isInit)
            return;

        base.init();
        SaveGameSystem.Instance.RegisterSaveGameData(SAVE_KEY, this);
    }

    // Returns true when the stored value changed (for Highest*: a new maximum)
    public bool UpdateStatistic(AllTimeStatisticsType type, double amount = 1)
    {
        double current = GetStatistic(type);
        string name = type.ToString();

        // The rule depends on the member's name, so renaming it to another prefix changes how it
        // is updated. E.g. with a Highest value of 30, amount 25 returns false and keeps 30, while
        // amount 40 stores 40 and returns true.
        if (name.StartsWith("Highest", StringComparison.Ordinal))
        {
            if (amount <= current)
                return false;

            statistics[type] = amount;
        }
        else if (name.StartsWith("Current", StringComparison.Ordinal))
        {
            // Current values are stored as given and return true even when unchanged.
            statistics[type] = amount;
        }
        else
        {
            // Accumulated and any other prefix add; with the default amount of 1 this counts one
            // event.
            statistics[type] = current + amount;
        }

        return true;
    }

    public double GetStatistic(AllTimeStatisticsType type)
    {
        double value;
        return statistics.TryGetValue(type, out value) ? value : 0d;
    }

    public string GetSaveGameData()
    {
        return JsonConvert.SerializeObject(statistics);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        // A null result, as from JSON null, starts over with an empty set.
        statistics = JsonConvert.DeserializeObject<Dictionary<AllTimeStatisticsType, double>>(dataString) ?? new Dictionary<AllTimeStatisticsType, double>();
    }
}
