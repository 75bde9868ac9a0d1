/*
 * Tracks how often each player creature evolution has been unlocked, per creature slot, and turns
 * those counts into global damage-bonus stats. Load walks every slot's evolution settings once. It
 * builds a per-slot counter map plus flat lookups by short key. The same info objects are shared
 * between the per-slot and flat maps, so a count changed through one is seen through the other.
 * RecordEvolution raises a count, reapplies stats and reports statistics and analytics events.
 * Save data is JSON keyed by short key without its prefix, and loading it overwrites counts and
 * then reapplies stats.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using Newtonsoft.Json;

public class EvolutionManager : MonoSingleton<EvolutionManager>, ISaveGameDataHandler
{
    const string KEY_PREFIX = "playercreature_";

    /// <summary>
    /// Indexed by slot; each map holds only that slot's evolution choices, not its base creature.
    /// </summary>
    Dictionary<string, EvolutionCreatureInfo>[] evolutionCounterList;
    /// <summary>
    /// Every creature by short key, base creatures included; base entries start at count 1 but
    /// never reach GetSlotEvolutionCount, since they are absent from evolutionCounterList.
    /// </summary>
    Dictionary<string, EvolutionCreatureInfo> evolutionList = new Dictionary<string, EvolutionCreatureInfo>();
    Dictionary<string, EvolutionData> evolutionDataList = new Dictionary<string, EvolutionData>();
    /// <summary>
    /// Stats currently added to GlobalStatSystem, kept so RemoveStats can take exactly these back
    /// out.
    /// </summary>
    List<Stat> appliedStats = new List<Stat>();
    /// <summary>
    /// Read by slot number in ReapplyStats, so slot i receives the i-th bonus type.
    /// </summary>
    static Stat.Type[] evolutionBonusStats =
    {
        Stat.Type.AllKrillEvolutionBonusDamageIncrease,
        Stat.Type.AllCrabEvolutionBonusDamageIncrease,
        Stat.Type.AllLobsterEvolutionBonusDamageIncrease,
    };

    public void Load()
    {
        // Needs PlayerCreatureSystem's slots to exist already; Dictionary.Add throws if a short
        // key repeats across slots, tiers or branches.
        evolutionCounterList = new Dictionary<string, EvolutionCreatureInfo>[PlayerCreatureSystem.Instance.CreatureSlots.Length];

        for (int i = 0; i < PlayerCreatureSystem.Instance.CreatureSlots.Length; i++)
        {
            PlayerCreatureSlot creatureSlot = (PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[i];
            Dictionary<string, EvolutionCreatureInfo> evolutionCounter = new Dictionary<string, EvolutionCreatureInfo>();

            EvolutionCreatureInfo baseInfo = new EvolutionCreatureInfo();
            baseInfo.creatureData = creatureSlot.BaseSetting.creatureData;
            baseInfo.slotIndex = i;
            baseInfo.evolutionCount = 1;

            evolutionList.Add(creatureSlot.BaseSetting.creatureData.shortKey, baseInfo);

            InitEvolutionCounterRecursive(ref evolutionCounter, ((PlayerCreatureSlotBaseSetting)creatureSlot.BaseSetting).evolutions, i);

            evolutionCounterList[i] = evolutionCounter;
        }

        // Registered after the maps are filled, because LoadSaveGameData only updates keys that
        // are already present.
        SaveGameSystem.Instance.RegisterSaveGameData("Evolution", this);
    }

    /// <summary>
    /// Depth first: adds every choice of every tier at this level, then descends into each branch.
    /// New infos keep the default count 0 until unlocked.
    /// </summary>
    void InitEvolutionCounterRecursive(ref Dictionary<string, EvolutionCreatureInfo> evolutionCounter, EvolutionSettings evolutionSettings, int slotIndex)
    {
        for (int i = 0; i < evolutionSettings.tiers.Length; i++)
        {
            for (int j = 0; j < evolutionSettings.tiers[i].evolutionChoices.Length; j++)
            {
                EvolutionCreatureInfo info = new EvolutionCreatureInfo();
                info.creatureData = evolutionSettings.tiers[i].evolutionChoices[j].creatureData;
                info.slotIndex = slotIndex;
                evolutionCounter.Add(evolutionSettings.tiers[i].evolutionChoices[j].creatureData.shortKey, info);
                evolutionList.Add(evolutionSettings.tiers[i].evolutionChoices[j].creatureData.shortKey, info);
                evolutionDataList.Add(evolutionSettings.tiers[i].evolutionChoices[j].creatureData.shortKey, evolutionSettings.tiers[i].evolutionChoices[j]);
            }
        }

        for (int i = 0; i < evolutionSettings.branches.Length; i++)
        {
            InitEvolutionCounterRecursive(ref evolutionCounter, evolutionSettings.branches[i], slotIndex);
        }
    }

    public EvolutionData GetEvolutionData(string key)
    {
        return evolutionDataList.ContainsKey(key) ? evolutionDataList[key] : null;
    }

    public void RecordEvolution(int slotIndex, EvolutionData evolutionData)
    {
        Dictionary<string, EvolutionCreatureInfo> evolutionCounter = evolutionCounterList[slotIndex];

        // A creature that is not in this slot's map is not counted, but the statistics and
        // analytics below still run.
        if (evolutionCounter.ContainsKey(evolutionData.creatureData.shortKey))
        {
            evolutionCounter[evolutionData.creatureData.shortKey].evolutionCount++;
            ReapplyStats();

            //  Mark it as a new evolution if it is the first time, they unlock it.
            if (evolutionCounter[evolutionData.creatureData.shortKey].evolutionCount == 1)
            {
                evolutionCounter[evolutionData.creatureData.shortKey].isNewEvolution = true;
            }

        }
        // Tier is read from the slot as it stands now; for example, tier 3 gives the event suffix
        // T03 through the D2 format.
        int evolutionTier = (PlayerCreatureSystem.Instance.CreatureSlots[slotIndex] as PlayerCreatureSlot).CurrentTier;
        bool newHighestTierInFamily = false;
        string analyticsName = String.Empty;

        switch (PlayerCreatureSystem.Instance.CreatureSlots[slotIndex].CreatureFamily)
        {
            // In each family, the result of the tier UpdateStatistic call marks a new highest
            // tier; a family outside these three sends no tier event.
            case Creature.Family.Krill:
                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestAmethystEvolutions, GetSlotEvolutionCount(slotIndex));
                newHighestTierInFamily = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestAmethystEvolutionTier, evolutionTier);
                analyticsName = "Evolutions:HighestTier:AmethystT" + evolutionTier.ToString("D2");
                break;
            case Creature.Family.Crab:
                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestEmeraldEvolutions, GetSlotEvolutionCount(slotIndex));
                newHighestTierInFamily = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestEmeraldEvolutionTier, evolutionTier);
                analyticsName = "Evolutions:HighestTier:EmeraldT" + evolutionTier.ToString("D2");
                break;
            case Creature.Family.Lobster:
                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestGarnetEvolutions, GetSlotEvolutionCount(slotIndex));
                newHighestTierInFamily = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestGarnetEvolutionTier, evolutionTier);
                analyticsName = "Evolutions:HighestTier:GarnetT" + evolutionTier.ToString("D2");
                break;
        }
        if (newHighestTierInFamily)
        {
            GameAnalytics.NewDesignEvent(analyticsName);
        }

        GameAnalytics.NewDesignEvent("Evolutions:Choice:" + evolutionData.analyticsName);

    }

    // Starts at 2
    public int GetNextCount(int currentCount)
    {
        // Integer division makes this the next even number above currentCount: 0 gives 2, 3 gives
        // 4, and 4 gives 6.
        return (currentCount / 2 + 1) * 2;
    }

    /// <summary>
    /// Counts distinct unlocked evolutions (count above 0) in the slot, not the sum of their
    /// counts.
    /// </summary>
    public int GetSlotEvolutionCount(int slotIndex)
    {
        Dictionary<string, EvolutionCreatureInfo> evolutionCounter = evolutionCounterList[slotIndex];
        int counter = 0;
        foreach (KeyValuePair<string, EvolutionCreatureInfo> pair in evolutionCounter)
        {
            if (pair.Value.evolutionCount > 0)
            {
                counter++;
            }
        }
        return counter;
    }

    /// <summary>
    /// All possible evolutions in the slot, unlocked or not.
    /// </summary>
    public int GetSlotTotalEvolutionCount(int slotIndex)
    {
        return evolutionCounterList[slotIndex].Count;
    }

    public int GetEvolutionCount(string shortKey)
    {
        // Resolves the slot from the flat map, then defers to the per-slot lookup; a base
        // creature's key falls through to the default of 1.
        int slotIndex = GetEvolutionCreatureInfo(shortKey).slotIndex;
        return GetEvolutionCount(slotIndex, shortKey);
    }

    public int GetEvolutionCount(int slotIndex, string shortKey)
    {
        // Defaults to 1 when the slot index is out of range or the key is not one of that slot's
        // evolutions.
        return evolutionCounterList.HasIndex(slotIndex) && evolutionCounterList[slotIndex].ContainsKey(shortKey) ? evolutionCounterList[slotIndex][shortKey].evolutionCount : 1;
    }

    public EvolutionCreatureInfo GetEvolutionCreatureInfo(string shortKey)
    {
        return evolutionList.ContainsKey(shortKey) ? evolutionList[shortKey] : null;
    }

    public int GetStatAmount(int count)
    {
        // With n = count / 2, this is 5 * n(n+1)/2, and n(n+1) is always even so the division is
        // exact. Example: count 5 gives n 2, then 2*3 = 6, /2 = 3, *5 = 15; count 1 gives 0.
        return count / 2 * (count / 2 + 1) / 2 * 5;
    }

    public void ReapplyStats()
	{
		// Removing first keeps bonuses from stacking when this runs repeatedly.
		RemoveStats ();

        for (int i = 0; i < evolutionCounterList.Length; i++)
        {
            Stat stat = new Stat();
            stat.type = evolutionBonusStats[i];
            int count = GetSlotEvolutionCount(i);
            // A slot with no unlocked evolutions adds no stat and is not tracked.
            if (count > 0)
            {
                stat.amount = GetStatAmount(count);
                MonoSingleton<GlobalStatSystem>.Instance.AddStat(stat);
                appliedStats.Add(stat);
            }
        }
    }

	public void RemoveStats() {
		foreach (Stat stat in appliedStats) {
			MonoSingleton<GlobalStatSystem>.Instance.RemoveStat ((stat));
		}
		appliedStats.Clear ();
	}

	public void PrestigeReset() {
		// Forgets the tracked stats without calling RemoveStat, then adds fresh ones from the
		// current counts.
		appliedStats.Clear ();
		ReapplyStats ();
	}

	public string GetSaveGameData()
    {
        EvolutionManagerSaveData saveData = new EvolutionManagerSaveData();
        saveData.Evolutions = new Dictionary<string, EvolutionSaveData>();
        foreach (var pair in evolutionList)
        {
            // Drops the first KEY_PREFIX.Length characters of each key, and LoadSaveGameData adds
            // the prefix back; base creatures are saved too.
            saveData.Evolutions.Add(pair.Key.Remove(0, KEY_PREFIX.Length), new EvolutionSaveData
            {
                Count = pair.Value.evolutionCount,
                New = pair.Value.isNewEvolution,
            });
        }

        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        EvolutionManagerSaveData saveData = JsonConvert.DeserializeObject<EvolutionManagerSaveData>(dataString);
        foreach (var pair in saveData.Evolutions)
        {
            // Saved keys with no matching creature are skipped, and creatures missing from the
            // save keep their current values.
            if (evolutionList.ContainsKey(KEY_PREFIX + pair.Key))
            {
                evolutionList[KEY_PREFIX + pair.Key].evolutionCount = pair.Value.Count;
                evolutionList[KEY_PREFIX + pair.Key].isNewEvolution = pair.Value.New;
            }
        }
		// Counts may have changed, so the global bonus is rebuilt from them.
		ReapplyStats ();
    }
}
