using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Base for systems that hold an array of creature slots. The slots are saved as JSON with one
/// string per slot, in index order.
/// </summary>
public abstract class CreatureSystem : ISaveGameDataHandler
{
    public System.Action OnGameDataLoaded;

	public CreatureSlot[] CreatureSlots { get; protected set; }
    public bool IsCreatureSlotsRequireRecalculation { get; set; }
    
	protected int maxCreatureSlots;

	/// <summary>
	/// Each instance listens to GlobalStatSystem. A global change only sets
	/// IsCreatureSlotsRequireRecalculation, whereas a slot change recalculates that slot at once.
	/// </summary>
	public CreatureSystem()
	{
		// Starts empty so loops run before slots are built do nothing.
		CreatureSlots = new CreatureSlot[0];
		GlobalStatSystem.Instance.OnStatsChanged += GlobalStatsChangedHandler;
	}

	#region Save and Load
	public virtual string GetSaveGameData()
	{
		CreatureSystemSaveData data = new CreatureSystemSaveData();
		data.Slots = new string[CreatureSlots.Length];
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			data.Slots[i] = CreatureSlots[i].GetSaveGameData();
		}

		return JsonConvert.SerializeObject(data);
	}

	public virtual void LoadSaveGameData(int versionNumber, string dataString)
	{
		CreatureSystemSaveData data = JsonConvert.DeserializeObject<CreatureSystemSaveData>(dataString);
		
		// Saved entries are matched to slots by index. Entries beyond the current slot count are
		// ignored, and slots beyond the saved count keep their state.
		for(int i = 0; i < data.Slots.Length; i++)
		{
			if(CreatureSlots.Length > i)
				CreatureSlots[i].LoadSaveGameData(versionNumber, data.Slots[i]);
		}

		// Loading does not recalculate stats. It only flags that recalculation is needed.
		IsCreatureSlotsRequireRecalculation = true;

		if (OnGameDataLoaded != null)
            OnGameDataLoaded();
	}
	#endregion

	public virtual void UnlockCreatureSlot(int slotIndex)
	{
		// Indices at or above maxCreatureSlots are ignored without error.
		if(slotIndex >= maxCreatureSlots)
		{
			return; // Invalid
		}

		UnlockCreatureSlot(CreatureSlots[slotIndex]);
	}

	public virtual void UnlockCreatureSlot(CreatureSlot slot)
	{
		slot.Unlock();
	}



	#region Stat Calculation
	/// <summary>
	/// Base + Upgrade + GlobalBonus (Triple Razz)
	/// </summary>
	/// <param name="slot"></param>
	public virtual void RecalculateCreatureSlotStats(CreatureSlot slot)
    {
		// Critical Chance affected by:
		// + Base
		// + Upgrade
		// + Global bonus from Skills and Artifacts
		slot.FinalCriticalChance = FormulaCalculations.CalculateCriticalChance(slot);

		// Critical Damage affected by:
		// + Base
		// + Upgrade
		// + Global bonus from Skills and Artifacts
		slot.FinalCriticalDamage = FormulaCalculations.CalculateCriticalDamage(slot);

		// Dodge affected by:
		// + Base
		// + Upgrade
		// + Global bonus from Skills and Artifacts
		slot.FinalDodgeChance = FormulaCalculations.CalculateDodge(slot);

		// Damage vs Boss affected by:
		// + Base
		// + Upgrade
		// + Global bonus from Skills and Artifacts
		slot.FinalDamageVsBoss = FormulaCalculations.CalculateDamageVsBoss(slot);

		// Speed affected by:
		// + Base
		// + Global bonus from Skills and Artifacts
		slot.FinalSpeed = FormulaCalculations.CalculateSpeed(slot);
	}

	/// <summary>
	/// Null slots are skipped.
	/// </summary>
	public virtual void RecalculateAllCreatureSlotStats()
	{
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
            if (CreatureSlots[i] != null)
            {
			    RecalculateCreatureSlotStats(CreatureSlots[i]);
            }
		}
	}

	

	/// <summary>
	/// Extra stats are not part of RecalculateCreatureSlotStats and must be recalculated
	/// separately.
	/// </summary>
	public virtual void RecalculateCreatureSlotExtraStats(CreatureSlot slot)
    {
		// Critical Extra Damage affected by:
		// + Base
		// + Global bonus from Skills and Artifacts
		slot.FinalCriticalExtraDamage = FormulaCalculations.CalculateCriticalExtraDamage(slot);
	}

	public virtual void RecalculateAllCreatureSlotExtraStats()
	{
		for (int i = 0; i < CreatureSlots.Length; i++)
		{
			if(CreatureSlots[i] != null)
            {
				RecalculateCreatureSlotExtraStats(CreatureSlots[i]);
			}
		}
	}
	#endregion

	#region Stats
	public virtual void AddStat(CreatureSlot slot, Stat stat)
	{
		slot.AddStat(stat);
    }

    public virtual void RemoveStat(CreatureSlot slot, Stat stat)
    {
		slot.RemoveStat(stat);
    }
    #endregion

    #region Event Handlers
    protected virtual void CreatureSlotLockedHandler(CreatureSlot slot)
	{
	}

	protected virtual void CreatureSlotUnlockedHandler(CreatureSlot slot)
	{
	}
	protected virtual void CreatureSlotStatsChanged(CreatureSlot slot)
	{
		RecalculateCreatureSlotStats(slot);
	}

	private void GlobalStatsChangedHandler()
	{
		IsCreatureSlotsRequireRecalculation = true;
	}

	#endregion
}
