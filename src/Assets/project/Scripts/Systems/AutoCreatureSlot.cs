/*
 * Keeps an auto creature slot's skill unlocks, evolution, auto-spawn switch and a timed digging
 * task, and saves them as JSON. Skills unlock in array order: CurrentSkillUnlock indexes the next
 * one, and evolution is only offered once no next skill remains. Digging is a state machine driven
 * by digEndTime compared with the TimeManager's server UTC time. Loading takes back the stat
 * bonuses of the skills unlocked so far before applying the loaded count, so call order there
 * matters.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class AutoCreatureSlot : CreatureSlot, IAutoSpawnCreatureSlot
{
	public enum DiggingState
	{
		Locked,
		Available,
		InProgress,
		Completed
	}

	/// <summary>
	/// JSON shape of the slot; Lvl comes from the base save class. A null DigEnd means no dig is
	/// running.
	/// </summary>
	private class SaveData : CreatureSlotSaveData
	{
		public int Skill;
		public bool Evo;
		public DateTime? DigEnd;
	}

	public double FinalDPSBeforeSkill;
	public double FinalDPS;
	public float FinalSpawnInterval;

	public int CurrentSkillUnlock { get; set; }
	public int EvolveLevel { get; private set; }
	public bool IsEvolved { get; private set; }

	/// <summary>
	/// Null when no dig has started or after the reward was collected; otherwise the server UTC
	/// time the dig ends.
	/// </summary>
	private DateTime? digEndTime;

	public CreatureSkill[] CreatureSkills
	{
		get
		{
			return ((AutoCreatureSlotBaseSetting)BaseSetting).skills ?? new CreatureSkill[0];
		}
	}

	public float SpawnInterval
	{
		get
		{
			return ((AutoCreatureSlotBaseSetting)BaseSetting).spawnInterval;
		}
	}

	#region Skills and evolution
	public CreatureSkill NextCreatureSkill
	{
		get
		{
			CreatureSkill[] skills = CreatureSkills;
			return skills.HasIndex(CurrentSkillUnlock) ? skills[CurrentSkillUnlock] : null;
		}
	}

	public int NextCreatureSkillLevelRequirement
	{
		get
		{
			CreatureSkill skill = NextCreatureSkill;
			if (skill == null)
			{
				return 0;
			}
			// Evolving raises every later requirement by EvolveLevel: a skill needing level 25
			// with EvolveLevel 100 needs 125 once evolved, 25 before.
			return skill.levelRequirement + (IsEvolved ? EvolveLevel : 0);
		}
	}

	public bool IsNextSkillRequirementMet
	{
		get
		{
			return !IsLocked && NextCreatureSkill != null && Level >= NextCreatureSkillLevelRequirement;
		}
	}

	public bool IsEvolveRequirementMet
	{
		get
		{
			// Evolution needs every skill unlocked first, since NextCreatureSkill must be null.
			return !IsLocked && !IsEvolved && NextCreatureSkill == null && Level >= EvolveLevel;
		}
	}

	public void SetEvolveLevel(int level)
	{
		EvolveLevel = level;
	}

	public void Evolve()
	{
		// Returns silently when unmet, so callers get no error and no events.
		if (!IsEvolveRequirementMet)
		{
			return;
		}

		IsEvolved = true;
		TriggerStatsChanged();
		TriggerCreatureChanged();
	}
	#endregion

	#region Auto spawn
	public float AutoSpawnInterval
	{
		get
		{
			return FinalSpawnInterval;
		}
	}

	public bool IsAutoSpawnEnabled
	{
		get
		{
			return !IsLocked && Level > 0;
		}
	}
	#endregion

	#region Digging
	private static DateTime Now
	{
		get
		{
			return MonoSingleton<TimeManager>.Instance.ServerUtcTime;
		}
	}

	public DiggingState CurrentDiggingState
	{
		get
		{
			// The lock check comes first, so an unlocked dig timer still reads Locked if the slot
			// drops below the digging level.
			if (IsLocked || Level < CreatureSettings.Instance.autoCreatureDiggingLevel)
			{
				return DiggingState.Locked;
			}
			if (digEndTime == null)
			{
				return DiggingState.Available;
			}
			// Example: with 30 seconds left it is InProgress; once Now passes the end time it
			// stays Completed until collected.
			return DiggingRemainingTime > 0f ? DiggingState.InProgress : DiggingState.Completed;
		}
	}

	public float DiggingRemainingTime
	{
		get
		{
			if (digEndTime == null)
			{
				return 0f;
			}
			// Clamped at zero so a finished dig never reports negative time.
			return Mathf.Max(0f, (float)(digEndTime.Value - Now).TotalSeconds);
		}
	}

	public void StartDig()
	{
		// Only starts from Available, so calls during a running dig do not extend it.
		if (CurrentDiggingState == DiggingState.Available)
		{
			digEndTime = Now.AddSeconds(CreatureSettings.Instance.autoCreatureDiggingTime);
		}
	}

	public void CollectDigReward()
	{
		// Only clears the timer; this method grants no reward itself.
		if (CurrentDiggingState == DiggingState.Completed)
		{
			digEndTime = null;
		}
	}
	#endregion

	#region Save and Load
	public override string GetSaveGameData()
	{
		SaveData saveData = new SaveData();
		saveData.Lvl = Level;
		saveData.Skill = CurrentSkillUnlock;
		saveData.Evo = IsEvolved;
		saveData.DigEnd = digEndTime;
		return JsonConvert.SerializeObject(saveData);
	}

	public override void LoadSaveGameData(int versionNumber, string dataString)
	{
		SaveData saveData = JsonConvert.DeserializeObject<SaveData>(dataString);

		// Take back the stats of the skills learned so far, then apply the loaded ones
		CreatureSkill[] skills = CreatureSkills;
		// Uses the pre-load CurrentSkillUnlock, so it must run before that property is overwritten
		// below.
		for (int i = 0; i < CurrentSkillUnlock && i < skills.Length; i++)
		{
			if (skills[i].statBonus != null)
				RemoveStat(skills[i].statBonus);
		}

		Level = saveData.Lvl;
		// The lock follows the saved level: level 0 or below loads as locked.
		isLocked = Level <= 0;
		IsEvolved = saveData.Evo;
		digEndTime = saveData.DigEnd;
		// Clamped to the skill count, e.g. a saved 7 with 5 skills becomes 5, so the add loop
		// stays in range.
		CurrentSkillUnlock = Mathf.Clamp(saveData.Skill, 0, skills.Length);

		for (int i = 0; i < CurrentSkillUnlock; i++)
		{
			if (skills[i].statBonus != null)
				AddStat(skills[i].statBonus);
		}

		TriggerStatsChanged();
		TriggerCreatureChanged();
	}
	#endregion
}
