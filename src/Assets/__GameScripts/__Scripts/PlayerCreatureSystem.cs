/*
 * Builds and maintains the player's creature slots: one regular slot and one shadow slot per entry
 * in the player creature settings, each backed by an object pool named after the slot's prefab. A
 * lazily created singleton rebuilds all slots on creation, on prestige and (for evolved slots)
 * after loading a save. Unlock events feed an ordered list of unlocked slots plus a parallel
 * weights array, and random spawns draw from the two together. Evolution, stat recalculation and
 * averaging update slot stats, set the shared recalculation flag and raise events for listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Begin class PlayerCreatureSystem

public class PlayerCreatureSystem : CreatureSystem
{
    #region Constants

    /// <summary>
    /// Starting object count for each creature pool; pools are created in AutoGrow mode, so this is
    /// not a cap.
    /// </summary>
    private const int CREATURE_POOL_INITIAL_SIZE = 20;

    #endregion


    #region Static references

    private static PlayerCreatureSystem instance;

    #endregion


    #region Properties

    public ShadowCreatureSlot[] ShadowCreatureSlots { get; protected set; }

    public double AverageDamage { get; protected set; }

    public int AverageCriticalChance { get; protected set; }

    public int AverageCriticalDamage { get; protected set; }

    public int AverageDodgeChance { get; protected set; }

    public float AverageSpeed { get; protected set; }

    public int AverageDamageVsBoss { get; protected set; }

    /// <summary>
    /// Every read calls Init, so the first access builds the instance, builds its slots and
    /// registers it with the save system.
    /// </summary>
    public static PlayerCreatureSystem Instance
    {
        get
        {
            Init();

            return instance;
        }
    }

    #endregion


    #region Events

    public event Action<CreatureSlot> OnCreatureSlotStatsChanged;

    public event Action<CreatureSlot> OnCreatureSlotStatsRecalculated;

    public event Action OnCreatureLevelUpgraded;

    public event Action OnAverageStatsRecalculated;

    #endregion


    #region Methods

    /// <summary>
    /// Kept in unlock order; position i matches creatureSlotWeights[i], which is how weighted
    /// selection pairs a slot with its weight.
    /// </summary>
    private List<CreatureSlot> UnlockedCreatureSlotsList;
    private List<ShadowCreatureSlot> UnlockedShadowCreatureSlotsList;
    private int[] creatureSlotWeights = new int[3];

    public static void DestroyInstance()
    {
        instance = null;
    }

    public static void Init()
    {
        if (instance == null)
        {
            instance = new PlayerCreatureSystem();
            instance.ResetCreatureSlots();

            // Registered under the key "Queen"; the same key must be used when the data is read
            // back.
            SaveGameSystem.Instance.RegisterSaveGameData("Queen", instance);
        }
    }

    /// <summary>
    /// Swaps a slot's creature and rebuilds its pool. A null slot is ignored. If the slot already
    /// holds a creature with the same name, nothing changes and no creature-changed event fires.
    /// </summary>
    public void ChangeCreature(PlayerCreatureSlot slot, CreatureData newCreatureData, bool isAsync = false)
    {
        if (slot != null)
        {
            if (slot.CreatureData != null)
            {
                // No need to change if it's the same
                if (slot.CreatureData.creature.name == newCreatureData.creature.name)
                {
                    return;
                }

                // The old pool is destroyed under the prefab name the slot holds before
                // ChangeCreatureData runs.
                ObjectPoolManager.Instance.DestroyPool(slot.CreaturePrefabName);
            }
        }
        else
        {
            return;
        }

        slot.ChangeCreatureData(newCreatureData);

        // Each object the pool creates has its Creature component's OriginCreatureSlot set to this
        // slot. isAsync is passed straight through to the pool.
        ObjectPoolManager.Instance.CreatePool(
            slot.CreaturePrefabName,
            slot.Creature,
            GameManager.Instance.creaturesContainer,
            CREATURE_POOL_INITIAL_SIZE,
            ObjectPool.GrowMode.AutoGrow,
            true,
            (newCreatureObject) =>
            {
                newCreatureObject.GetComponent<Creature>().OriginCreatureSlot = slot;
            },
            isAsync
        );

        slot.TriggerCreatureChanged();
    }

    /// <summary>
    /// Applies one evolution choice from the slot's next tier. It does nothing if there is no next
    /// tier or the index is past the end of the choices.
    /// </summary>
    public void Evolve(PlayerCreatureSlot slot, int evolutionIndex)
    {
        if (slot.NextEvolutionTierData == null)
        {
            return;
        }

        if (slot.NextEvolutionTierData.evolutionChoices.Length <= evolutionIndex)
        {
            return;
        }

        // Get evolution data based on index
        EvolutionData evolutionData = slot.NextEvolutionTierData.evolutionChoices[evolutionIndex];

        // The selection is stored on the slot; LoadSaveGameData later uses the count of selections
        // to decide whether to restore an evolved creature.
        slot.EvolutionSelections.Add(evolutionIndex);

        // Records the evolution against the slot's position in CreatureSlots.
        MonoSingleton<EvolutionManager>.Instance.RecordEvolution(Array.IndexOf(CreatureSlots, slot), evolutionData);

        ChangeCreature(slot, evolutionData.creatureData, true);

        foreach (Stat evolutionBonusStat in evolutionData.statBonus)
        {
            slot.AddStat(evolutionBonusStat);
        }

        // Alongside the slot's own bonus stats, the evolution adds a global stat built from
        // dpsToDamageIncrease to the GlobalStatSystem.
        var dpsPercentBonusToAllPlayerCreatures = new Stat(Stat.Type.AllPlayerCreatureBonusFromAutoDamage, evolutionData.dpsToDamageIncrease);
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(dpsPercentBonusToAllPlayerCreatures);

        IsCreatureSlotsRequireRecalculation = true;
    }

    /// <summary>
    /// Calls Upgrade on each slot, then raises OnCreatureLevelUpgraded once, not once per slot.
    /// </summary>
    public void UpgradeAllCreatures(int upgradeLevels)
    {
        for (int i = 0; i < CreatureSlots.Length; i++)
        {
            CreatureSlots[i].Upgrade(upgradeLevels);
        }

        if (OnCreatureLevelUpgraded != null)
            OnCreatureLevelUpgraded();
    }

    public void ResetCreatureSlots()
    {
        // Revert the unlocks to prevent memory leak
        for (int i = 0; i < CreatureSlots.Length; i++)
        {
            // This loop walks the arrays from the previous build, so it relies on
            // ShadowCreatureSlots having at least as many entries as CreatureSlots.
            CreatureSlots[i].OnUnlocked -= CreatureSlotUnlockedHandler;
            CreatureSlots[i].OnLocked -= CreatureSlotLockedHandler;
            CreatureSlots[i].OnStatsChanged -= CreatureSlotStatsChanged;
            
            ShadowCreatureSlots[i].OnUnlocked -= ShadowCreatureSlotUnlockedHandler;

            if (CreatureSlots[i] != null && CreatureSlots[i].CreatureData != null)
            {
                // Immediate destruction frees each pool name before the rebuild below creates
                // pools under the base creatures' names.
                ObjectPoolManager.Instance.DestroyPoolImmediate(CreatureSlots[i].CreaturePrefabName);
            }

            if (ShadowCreatureSlots[i] != null && ShadowCreatureSlots[i].CreatureData != null)
            {
                ObjectPoolManager.Instance.DestroyPoolImmediate(ShadowCreatureSlots[i].CreaturePrefabName);
            }
        }

        // The unlocked lists and weights start empty here because Unlock calls further down refill
        // them through the unlock handlers.
        UnlockedCreatureSlotsList = new List<CreatureSlot>(3);
        creatureSlotWeights = new int[3];

        UnlockedShadowCreatureSlotsList = new List<ShadowCreatureSlot>(3);

        // Create the creature slots
        var creatureSetting = CreatureSettings.Instance;
        var creatureBaseSettings = creatureSetting.PlayerCreatures;
        maxCreatureSlots = creatureBaseSettings.Length;
        CreatureSlots = new PlayerCreatureSlot[maxCreatureSlots];
        ShadowCreatureSlots = new ShadowCreatureSlot[maxCreatureSlots];
        // For example, three entries in PlayerCreatures produce three regular slots and three
        // shadow slots, with shadow slot i tied to regular slot i.
        for (int baseIndex = 0; baseIndex < maxCreatureSlots; baseIndex++)
        {
            CreatureSlots[baseIndex] = new PlayerCreatureSlot();

            // Assign base settings
            CreatureSlots[baseIndex].BaseSetting = creatureBaseSettings[baseIndex];
            CreatureSlots[baseIndex].CreatureType = UpgradeSystem.CreatureUpgradeType.PlayerCreature;
            // On a new slot CreatureData is null, so no old pool is destroyed; the pool is built
            // synchronously.
            ChangeCreature((PlayerCreatureSlot)CreatureSlots[baseIndex], creatureBaseSettings[baseIndex].creatureData);

            // Assign events
            CreatureSlots[baseIndex].OnUnlocked += CreatureSlotUnlockedHandler;
            // Handlers are attached before any Unlock call, so the unlocks below are recorded in
            // UnlockedCreatureSlotsList.
            CreatureSlots[baseIndex].OnLocked += CreatureSlotLockedHandler;
            CreatureSlots[baseIndex].OnStatsChanged += CreatureSlotStatsChanged;
            
            ShadowCreatureSlots[baseIndex] = new ShadowCreatureSlot();
            ShadowCreatureSlots[baseIndex].CreatureType = UpgradeSystem.CreatureUpgradeType.PlayerCreature;
            ShadowCreatureSlots[baseIndex].AssignBaseCreatureSlot((PlayerCreatureSlot)CreatureSlots[baseIndex]);
            ShadowCreatureSlots[baseIndex].OnUnlocked += ShadowCreatureSlotUnlockedHandler;
        }
        
        // Every slot is raised by one level after creation, which also raises
        // OnCreatureLevelUpgraded.
        UpgradeAllCreatures(1);

        // Unlock at least the crab
        CreatureSlots[0].Unlock();

        // Unlock other slots if prestiged
        if (PlayerSystem.Instance.PrestigeCount > 0)
        {
            // After at least one prestige, every remaining slot starts unlocked as well, in index
            // order.
            for (int i = 1; i < CreatureSlots.Length; i++)
            {
                CreatureSlots[i].Unlock();
            }
        }

        // Auto recalculate stats on load
        IsCreatureSlotsRequireRecalculation = true;
    }

    public GameObject GetRandomCreature()
    {
        // Each unlocked slot is picked in proportion to the spawn weight recorded when it was
        // unlocked.
        CreatureSlot slot = RandomEx.WeightedChoice(UnlockedCreatureSlotsList, creatureSlotWeights);

        return GetCreature(slot);
    }

    public GameObject GetCreature(CreatureSlot slot)
    {
        return ObjectPoolManager.Instance.RequestObject(slot.CreaturePrefabName);
    }

    public GameObject GetRandomShadowCreature()
    {
        // The shadow list uses the same weights array, so its i-th entry gets the weight recorded
        // for the i-th unlocked regular slot.
        ShadowCreatureSlot slot = RandomEx.WeightedChoice(UnlockedShadowCreatureSlotsList, creatureSlotWeights);

        return slot.CreaturePool.RequestObject();
    }

    protected override void CreatureSlotUnlockedHandler(CreatureSlot slot)
    {
        base.CreatureSlotUnlockedHandler(slot);

        UnlockedCreatureSlotsList.Add(slot);
        // Writes the weight at the index just taken by the new list entry. For example, the second
        // unlock stores its spawnWeight at index 1.
        creatureSlotWeights[UnlockedCreatureSlotsList.Count - 1] = ((PlayerCreatureSlotBaseSetting)slot.BaseSetting).spawnWeight;
    }

    protected void ShadowCreatureSlotUnlockedHandler(CreatureSlot slot)
    {
        UnlockedShadowCreatureSlotsList.Add((ShadowCreatureSlot)slot);
    }

    public override void RecalculateCreatureSlotStats(CreatureSlot slot)
    {
        base.RecalculateCreatureSlotStats(slot);

        // A slot at level 0 gets zero final damage instead of a formula result.
        if (slot.Level > 0)
        {
            slot.FinalDamage = FormulaCalculations.CalculateCreatureDamage(slot, slot.Level, true);
        }
        else
        {
            slot.FinalDamage = 0f;
        }

        IsCreatureSlotsRequireRecalculation = true;

        // The slot's own event fires before the system-wide OnCreatureSlotStatsRecalculated.
        slot.TriggerStatsRecalculated();

        if (OnCreatureSlotStatsRecalculated != null)
            OnCreatureSlotStatsRecalculated(slot);
    }

    protected override void CreatureSlotStatsChanged(CreatureSlot slot)
    {
        base.CreatureSlotStatsChanged(slot);

        if (OnCreatureSlotStatsChanged != null)
            OnCreatureSlotStatsChanged(slot);
    }

    /// <summary>
    /// After the base class restores slot data, any slot with evolution selections is switched to
    /// its current evolution's creature. Its pool is rebuilt synchronously, unless the creature
    /// name already matches.
    /// </summary>
    public override void LoadSaveGameData(int versionNumber, string dataString)
    {
        base.LoadSaveGameData(versionNumber, dataString);

        // This is to load the evolved creature
        for (int i = 0; i < CreatureSlots.Length; i++)
        {
            PlayerCreatureSlot slot = (PlayerCreatureSlot)CreatureSlots[i];

            // Is this creature evolved?
            if (slot.EvolutionSelections.Count > 0)
            {
                EvolutionData evolvedData = slot.CurrentEvolutionData;

                // Change to evolved creature data
                ChangeCreature(slot, evolvedData.creatureData);
            }
        }
    }

    public double GetAverageDamage()
    {
        double totalDamage = 0f;
        foreach (var creatureSlot in UnlockedCreatureSlotsList)
        {
            totalDamage += creatureSlot.FinalDamage;
        }

        // Rounds the total before dividing and floors the result. For example, 10.4 + 20.9 = 31.3,
        // rounds to 31, and 31 / 2 = 15.5 floors to 15.
        return Math.Floor(Math.Round(totalDamage) / UnlockedCreatureSlotsList.Count);
    }

    /// <summary>
    /// Each average is reset to zero before summing, so a repeat call does not add onto earlier
    /// results.
    /// </summary>
    public void RecalculateAverageStats()
    {
        AverageDamage = 0;
        AverageCriticalChance = 0;
        AverageCriticalDamage = 0;
        AverageDodgeChance = 0;
        AverageSpeed = 0;
        AverageDamageVsBoss = 0;

        for (int i = 0; i < UnlockedCreatureSlotsList.Count; i++)
        {
            AverageDamage += UnlockedCreatureSlotsList[i].FinalDamage;
            AverageCriticalChance += UnlockedCreatureSlotsList[i].FinalCriticalChance;
            AverageCriticalDamage += UnlockedCreatureSlotsList[i].FinalCriticalDamage;
            AverageDodgeChance += UnlockedCreatureSlotsList[i].FinalDodgeChance;
            AverageSpeed += UnlockedCreatureSlotsList[i].FinalSpeed;
            AverageDamageVsBoss += UnlockedCreatureSlotsList[i].FinalDamageVsBoss;
        }

        // Damage is rounded, divided and floored as in GetAverageDamage.
        AverageDamage = Math.Floor(Math.Round(AverageDamage) / UnlockedCreatureSlotsList.Count);
        // The other stats divide as floats and round up. For example, critical chances 5 and 6
        // give 11 / 2 = 5.5, which becomes 6.
        AverageCriticalChance = Mathf.CeilToInt(AverageCriticalChance * 1f / UnlockedCreatureSlotsList.Count);
        AverageCriticalDamage = Mathf.CeilToInt(AverageCriticalDamage * 1f / UnlockedCreatureSlotsList.Count);
        AverageDodgeChance = Mathf.CeilToInt(AverageDodgeChance * 1f / UnlockedCreatureSlotsList.Count);
        AverageSpeed = Mathf.Ceil(AverageSpeed / UnlockedCreatureSlotsList.Count);
        AverageDamageVsBoss = Mathf.CeilToInt(AverageDamageVsBoss * 1f / UnlockedCreatureSlotsList.Count);

        if (OnAverageStatsRecalculated != null)
            OnAverageStatsRecalculated();
    }

    public int GetCrabUpgradeLevel()
    {
        return CreatureSlots[0].Level;
    }

    /// <summary>
    /// A prestige rebuilds every slot from settings, discarding levels, unlocks and evolved
    /// creatures.
    /// </summary>
    public void PrestigeReset()
    {
        ResetCreatureSlots();
    }

    #endregion
}

#endregion
