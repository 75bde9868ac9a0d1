/*
 * Creates on first use a system that holds the auto creature slots. It builds one slot per entry
 * in CreatureSettings.AutoCreatures and pairs each slot with an auto spawn from
 * CreatureSpawnManager. When a slot reports changed stats, the base handler calls the override
 * here. That override fills in the shared stats through the base class, then works out DPS, spawn
 * interval and damage per spawn, and flags the system for recalculation. RecalculateTotalDPS adds
 * up the slot values and raises an event. Saving and loading go through the base class under the
 * key "Crab".
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class AutoCreatureSystem : CreatureSystem
{
	private static AutoCreatureSystem instance;

	public event Action OnTotalAutoCreatureDPSRecalculated;

	public double TotalAutoCreatureDPSBeforeSkill;
    public double TotalAutoCreatureDPS;

	public static AutoCreatureSystem Instance { 
		get 
		{ 
			Init();
			return instance;
		} 
	}

	/// <summary>
	/// Only clears the field. The next read of Instance builds a fresh system and registers it
	/// again.
	/// </summary>
	public static void DestroyInstance()
	{
		instance = null;
	}

	public static void Init()
	{
		// Building the slots and registering with SaveGameSystem happen only when no instance
		// exists, so together they run once per created instance.
		if (instance == null)
		{
			instance = new AutoCreatureSystem();
			instance.ResetCreatureSlots(); // Initialize a few slots
			SaveGameSystem.Instance.RegisterSaveGameData("Crab", instance);
		}
	}

	#region Save and Load
	public override string GetSaveGameData()
	{
		return base.GetSaveGameData();
	}

	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		base.LoadSaveGameData(versionNumber, dataString);
	}
	#endregion

	// THIS MUST HAPPEN AFTER SKILL ARRAY LOADED
	public void ResetCreatureSlots()
	{
        // Detaches the handler from the old slots before the array is replaced, so the discarded
        // slots no longer trigger recalculation on this system.
        for(int i = 0; i < CreatureSlots.Length; i++)
        {
            CreatureSlots[i].OnStatsChanged -= CreatureSlotStatsChanged;
        }

        CreatureSpawnManager.Instance.DestroyAllAutoSpawns();

        CreatureSettings settings = CreatureSettings.Instance;

		AutoCreatureSlotBaseSetting[] autoCreatures = settings.AutoCreatures;
        
		// The slot count follows the settings: one slot per AutoCreatures entry.
		maxCreatureSlots = autoCreatures.Length;
        CreatureSlots = new AutoCreatureSlot[maxCreatureSlots];
        for (int i = 0; i < maxCreatureSlots; i++)
        {
            CreatureSlots[i] = new AutoCreatureSlot();
            CreatureSlots[i].CreatureType = UpgradeSystem.CreatureUpgradeType.AutoCreature;
			CreatureSlots[i].BaseSetting = autoCreatures[i];
			(CreatureSlots[i] as AutoCreatureSlot).SetEvolveLevel(settings.autoCreatureEvolveLevel);

            CreatureSpawnManager.Instance.CreateAutoSpawn((AutoCreatureSlot)CreatureSlots[i], false);
        }

		// Handlers attach only after every slot and its spawn exist, so the setup loop above runs
		// with no handler attached.
		for (int i = 0; i < CreatureSlots.Length; i++)
        {
			CreatureSlots[i].OnStatsChanged += CreatureSlotStatsChanged;
		}

        IsCreatureSlotsRequireRecalculation = true;
    }

	#region Stat Calculation

	/// <summary>
	/// Base + Upgrade + GlobalBonus (Triple Razz)
	/// </summary>
	/// <param name="slot"></param>
	public override void RecalculateCreatureSlotStats(CreatureSlot slot)
	{
		// Base Damage affected by:
		// + Upgrade
		// + Global bonus from Skills and Artifacts
		base.RecalculateCreatureSlotStats(slot);

		AutoCreatureSlot autoCreatureSlot = slot as AutoCreatureSlot;

		// Slots at level 0 give no DPS, but their spawn interval and FinalDamage are still set
		// below.
		if (autoCreatureSlot.Level > 0)
		{
			// Skill
			int skillDamageBonus = autoCreatureSlot.SkillDamageIncrease + GlobalStatSystem.Instance.AllCreatureSkillDamageIncrease + GlobalStatSystem.Instance.AllAutoCreatureSkillDamageIncrease;
			autoCreatureSlot.FinalDPSBeforeSkill = FormulaCalculations.CalculateCreatureDamage(autoCreatureSlot, autoCreatureSlot.Level, false);
			// Skill bonuses are percents added from the slot and two global totals. With 20 + 10 +
			// 5 = 35 and a FinalDPSBeforeSkill of 200, FinalDPS is 200 * 1.35 = 270. The float
			// cast stops 35 / 100 from rounding down to 0.
			autoCreatureSlot.FinalDPS = autoCreatureSlot.FinalDPSBeforeSkill * (1f + (float)skillDamageBonus / 100f);
		}
		else
		{
			autoCreatureSlot.FinalDPSBeforeSkill = 0;
			autoCreatureSlot.FinalDPS = 0;
		}
		
		autoCreatureSlot.FinalSpawnInterval = FormulaCalculations.CalculateSpawnInterval(autoCreatureSlot);

		// Damage per spawn: a FinalDPS of 270 with a FinalSpawnInterval of 2 gives 540.
		autoCreatureSlot.FinalDamage = autoCreatureSlot.FinalDPS * autoCreatureSlot.FinalSpawnInterval;

		IsCreatureSlotsRequireRecalculation = true;

		autoCreatureSlot.TriggerStatsRecalculated();
	}

	public void LearnNextSkill(AutoCreatureSlot slot)
	{
		// CurrentSkillUnlock is the index of the next skill. The caller must keep it below the
		// length of skills, or the lookup throws.
		AddStat(slot, ((AutoCreatureSlotBaseSetting)slot.BaseSetting).skills[slot.CurrentSkillUnlock].statBonus);
		slot.CurrentSkillUnlock++;
	}
	#endregion

	/// <summary>
	/// Adds up the per-slot values as they were last computed, so slot stats must be recalculated
	/// first for the totals to be current.
	/// </summary>
	public void RecalculateTotalDPS()
    {
        TotalAutoCreatureDPSBeforeSkill = 0;
        TotalAutoCreatureDPS = 0;

        for (int i = 0; i < CreatureSlots.Length; i++)
        {
            TotalAutoCreatureDPSBeforeSkill += (CreatureSlots[i] as AutoCreatureSlot).FinalDPSBeforeSkill;
            TotalAutoCreatureDPS += (CreatureSlots[i] as AutoCreatureSlot).FinalDPS;
        }

        if (OnTotalAutoCreatureDPSRecalculated != null)
            OnTotalAutoCreatureDPSRecalculated();
    }

    public int GetTotalSkillsLearned()
	{
		int returnValue = 0;
		foreach(CreatureSlot slot in CreatureSlots)
		{
			returnValue += (slot as AutoCreatureSlot).CurrentSkillUnlock;
		}

		return returnValue;
	}

	public int GetTotalLevels()
	{
		int returnValue = 0;
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			returnValue += CreatureSlots[i].Level;
		}

		return returnValue;
	}

	/// <summary>
	/// Rebuilds every slot and spawn from the settings, which drops the levels and skill unlocks
	/// held by the old slots.
	/// </summary>
	public void PrestigeReset()
	{
		ResetCreatureSlots();
	}
}
