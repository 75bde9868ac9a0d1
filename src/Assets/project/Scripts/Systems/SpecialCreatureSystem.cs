/*
 * Lazily builds a singleton special creature system with one SpecialCreatureSlot per CreatureType
 * value and registers it with the save system under "Special". Each slot is wired to stat-change
 * and unlock handlers and given an auto spawn. Unlocking lifts the level to at least 1 and turns
 * its spawn on. A special slot's damage follows the player creature system's average damage times
 * its setting's multiplier.
 */
using System;
using UnityEngine;

public class SpecialCreatureSystem : CreatureSystem
{
	public enum CreatureType
	{
		EvmevanCrab
	}

	private static SpecialCreatureSystem instance;

	/// <summary>
	/// Every access goes through Init, so the first read creates, fills and registers the instance.
	/// </summary>
	public static SpecialCreatureSystem Instance
	{
		get
		{
			Init();
			return instance;
		}
	}

	public static void DestroyInstance()
	{
		// The next Instance read builds a fresh system and registers it again.
		instance = null;
	}

	public static void Init()
	{
		if (instance == null)
		{
			instance = new SpecialCreatureSystem();
			instance.CreateCreatureSlots();
			SaveGameSystem.Instance.RegisterSaveGameData("Special", instance);
		}
	}

	private void CreateCreatureSlots()
	{
		CreatureSettings settings = CreatureSettings.Instance;

		// Sized from the enum, so each CreatureType value needs a slot assigned below before the
		// loop casts and subscribes to it.
		CreatureSlots = new CreatureSlot[Enum.GetValues(typeof(CreatureType)).Length];
		maxCreatureSlots = CreatureSlots.Length;

		SpecialCreatureSlot evmevanCrabSlot = new SpecialCreatureSlot();
		evmevanCrabSlot.CreatureType = UpgradeSystem.CreatureUpgradeType.PlayerCreature;
		evmevanCrabSlot.BaseSetting = settings.evmevanCrabSetting;
		CreatureSlots[(int)CreatureType.EvmevanCrab] = evmevanCrabSlot;

		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			SpecialCreatureSlot slot = (SpecialCreatureSlot)CreatureSlots[i];
			slot.OnStatsChanged += CreatureSlotStatsChanged;
			slot.OnUnlocked += CreatureSlotUnlockedHandler;
			CreatureSpawnManager.Instance.CreateAutoSpawn(slot, false);
		}

		// Marks the slots for a later stat recalculation.
		IsCreatureSlotsRequireRecalculation = true;
	}

	public SpecialCreatureSlot GetCreatureSlotByCreatureType(CreatureType type)
	{
		return (SpecialCreatureSlot)CreatureSlots[(int)type];
	}

	public override void RecalculateCreatureSlotStats(CreatureSlot slot)
	{
		base.RecalculateCreatureSlotStats(slot);

		SpecialCreatureSlot specialSlot = (SpecialCreatureSlot)slot;
		specialSlot.RecalculateStats();

		// A special crab hits as hard as the player's average crab times its multiplier
		double damage = PlayerCreatureSystem.Instance.AverageDamage;
		EvmevanCrabBaseSetting evmevanCrabSetting = slot.BaseSetting as EvmevanCrabBaseSetting;
		if (evmevanCrabSetting != null)
		{
			// Multipliers below 1 count as 1: an average of 200 with a multiplier of 3 gives 600,
			// and 0.5 keeps it at 200.
			damage *= Mathf.Max(1, evmevanCrabSetting.damageMultiplier);
		}
		specialSlot.FinalDamage = damage;

		specialSlot.TriggerStatsRecalculated();
	}

	protected override void CreatureSlotUnlockedHandler(CreatureSlot slot)
	{
		// A newly unlocked slot gets level 1 if it had none.
		if (slot.Level <= 0)
		{
			slot.SetLevel(1);
		}

		IsCreatureSlotsRequireRecalculation = true;

		SpecialCreatureSlot specialSlot = (SpecialCreatureSlot)slot;
		CreatureSpawnManager.Instance.SetAutoSpawnActive(specialSlot, true);
		CreatureSpawnManager.Instance.UnlockSpecialCreatureSpawn(specialSlot);
	}

	public void PrestigeReset()
	{
		// Bought creatures are kept; only their stats follow the reset crabs
		IsCreatureSlotsRequireRecalculation = true;
	}
}
