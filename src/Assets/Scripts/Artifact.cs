/*
 * Holds one artifact's level and relic spend, and turns its data into stat bonuses registered with
 * the global stat system. GetStats builds each bonus as base plus per-level amount times (Level −
 * 1). ReapplyStats replaces whatever was registered before, and appliedStats records the exact
 * Stat objects so RemoveStats can take them back out. UpgradeLevel and Sell change the level, then
 * reapply or remove stats and raise OnUpdated. They also notify the parent set when ownership
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Artifact
{
    public ArtifactData data;
    public ArtifactSet parentSet;
    
    public bool IsBonusStatsApplied { get; set; }
    public int Level { get; set; }
    public int RelicsUsed { get; set; }

    public int Id { get { return data.id; } }

    public string Name { get { return data.Name; } }
    public string Description { get { return data.Description; } }

    public int MaxLevel { get { return data.maxLevel; } }
    public float CostFactorX { get { return data.costFactorX; } }
    public float CostFactorY { get { return data.costFactorY; } }

    public tk2dSpriteData Icon { get { return data.icon; } }

    /// <summary>
    /// A MaxLevel of 0 means the artifact has no cap and is never reported as maxed.
    /// </summary>
    public bool IsLevelMaxed { get { return MaxLevel != 0 && Level >= MaxLevel; } }

    public event System.Action OnUpdated;

    /// <summary>
    /// Keeps the same Stat instances that were added, because RemoveStat is called with these
    /// objects rather than recomputed ones.
    /// </summary>
    List<Stat> appliedStats = new List<Stat>();

    public Stat[] GetStats()
    {
        Stat[] baseBonusStats = new Stat[0];

        if (Level > 0)
        {
            baseBonusStats = new Stat[data.bonusStatType.Length];

            for (int i = 0; i < data.bonusStatType.Length; i++)
            {
                // Level 1 gives only the base amount. With a base of 10 and 2 per level, Level 3
                // gives 10 + 2×2 = 14.
                baseBonusStats[i] = new Stat(data.bonusStatType[i], data.bonusStatAmountBase[i] + data.bonusStatAmountPerLevel[i] * Mathf.Max(0, Level - 1));
            }
        }

        return baseBonusStats;
    }

    public Stat[] GetPerLevelStats()
    {
        Stat[] bonusPerLevelStats = new Stat[data.bonusStatType.Length];

        for (int i = 0; i < data.bonusStatType.Length; i++)
        {
            bonusPerLevelStats[i] = new Stat(data.bonusStatType[i], data.bonusStatAmountPerLevel[i]);
        }

        return bonusPerLevelStats;
    }

    public Stat[] GetNextLevelStats()
    {
        // When Level is 0, the array keeps its length but every entry stays null.
        Stat[] bonusNextLevelStats = new Stat[data.bonusStatType.Length];
        
        if (Level > 0)
        {
            for (int i = 0; i < data.bonusStatType.Length; i++)
            {
                // Uses Level instead of Level − 1, so the same example at Level 3 previews 10 +
                // 2×3 = 16.
                bonusNextLevelStats[i] = new Stat(data.bonusStatType[i], data.bonusStatAmountBase[i] + data.bonusStatAmountPerLevel[i] * Mathf.Max(0, Level));
            }
        }

        return bonusNextLevelStats;
    }

    public void ReapplyStats()
    {
        // Removing first clears IsBonusStatsApplied, so the branch below always runs and swaps the
        // old values for ones at the new level.
        RemoveStats();

        if (!IsBonusStatsApplied)
        {
            Stat[] newStats = GetStats();
            foreach (var newStat in newStats)
            {
                MonoSingleton<GlobalStatSystem>.Instance.AddStat(newStat);
                appliedStats.Add(newStat);
            }

            IsBonusStatsApplied = true;
        }
    }

    public void RemoveStats()
    {
        if (IsBonusStatsApplied)
        {
            foreach (var appliedStat in appliedStats)
            {
                MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(appliedStat);
            }
            
            appliedStats.Clear();

            IsBonusStatsApplied = false;
        }
    }

    public void UpgradeLevel(int cost)
    {
        Level++;
        RelicsUsed += cost;

        ReapplyStats();

        OnUpdated?.Invoke();
        // Only the step from 0 to 1 changes whether the set can be complete, so later upgrades do
        // not notify the set.
        if (Level == 1 && parentSet != null)
        {
            parentSet.TriggerUpdated();
        }
    }

    public int Sell()
    {
        Level = 0;
        int relicsUsed = RelicsUsed;
        RelicsUsed = 0;

        RemoveStats();

        OnUpdated?.Invoke();
        if (parentSet != null)
        {
            parentSet.TriggerUpdated();
        }

        return relicsUsed;
    }

    public void PrestigeReset()
    {
        // Drops the tracking without calling RemoveStat on the global stat system.
        IsBonusStatsApplied = false;
        appliedStats.Clear();
    }
}
