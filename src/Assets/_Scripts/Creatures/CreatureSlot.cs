/*
 * Holds one player's state for a creature: level, lock state, summed stat bonuses, and read-only
 * access to the base values in its BaseSetting. Changes are announced through events with the slot
 * as argument; subclasses and listeners react to these, and the Final* fields are written from
 * outside since nothing here assigns them. Stat modifiers of creature types are summed by
 * UpdateStat and tracked in statList; other types are passed to GlobalStatSystem. Only the level
 * goes into save data, as JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

///
/// This class represents an active creature used in the game by a player.It will store the player's upgrades to that
/// creature, like leveling. It utilizes the creature's scriptable ofject for base stats.
///
public class CreatureSlot : ISaveGameDataHandler {

	#region Creature Events
	/// <summary>
	/// Each event is raised only when it has subscribers.
	/// </summary>
	public event Action<CreatureSlot> OnLocked;
	public event Action<CreatureSlot> OnUnlocked;
	public event Action<CreatureSlot> OnStatsRecalculated;
	public event Action<CreatureSlot> OnCreatureChanged;
	public event Action<CreatureSlot> OnStatsChanged;
	public event Action<CreatureSlot> OnUpgraded;
	#endregion

	// Base stat related
	public UpgradeSystem.CreatureUpgradeType CreatureType { get; set; }
	/// <summary>
	/// Changed through Upgrade, SetLevel, Reset and LoadSaveGameData.
	/// </summary>
	public int Level {
		get;
		protected set;
	}

	#region Calculate Final Stat Increases
	// Modified stat variables. Where the base stats are tweaked through upgrades
	public int DamageIncrease;
	public int CriticalChanceIncrease;
	public int CriticalDamageIncrease;
	public int DodgeChanceIncrease;
	public int SpeedIncrease;
	public int DamageVsBoss;
	public int SkillDamageIncrease;
	public int SkillSpeedIncrease;
	public int SelfDestruct;
	public int Thorn;

	// Final stats for in-game calculations. Created to avoid redundancy
	public double FinalDamage;
	public int FinalCriticalChance;
	public int FinalCriticalDamage;
	public int FinalDodgeChance;
	public float FinalSpeed;
	public int FinalDamageVsBoss;
	public double FinalCriticalExtraDamage;
	#endregion
	public virtual bool UseAlternateDamageFormula {
		get {
			return false;
		}
	}

	public virtual bool UseAlternateCostFormula {
		get {
			return false;
		}
	}

	public virtual CreatureSlotBaseSetting BaseSetting { get; set; }
	/// <summary>
	/// These getters read BaseSetting directly and need it to be assigned.
	/// </summary>
	public double BaseDamage { get {
			return BaseSetting.baseDamage;
		} }
	public float BaseSpeed { get {
			return BaseSetting.baseSpeed;
		} }
	public int BaseCriticalChance { get {
			return BaseSetting.baseCriticalChance;
		} }
	public int BaseCriticalDamage { get {
			return BaseSetting.baseCriticalDamage;
		} }
	public int BaseDodge { get {
			return BaseSetting.baseDodge;
		} }

	// Setting
	public int Id { get { return BaseSetting.id; } }
	public Creature.Family CreatureFamily { get { return BaseSetting.family; } }
	/// <summary>
	/// Families other than these three yield an empty string.
	/// </summary>
	public string CreatureFamilyName {
		get {
			switch (CreatureFamily) {
			case global::Creature.Family.Krill:
				return Language.Get ("ui_text_family1", "Game");
			case global::Creature.Family.Crab:
				return Language.Get ("ui_text_family2", "Game");
			case global::Creature.Family.Lobster:
				return Language.Get ("ui_text_family3", "Game");
			default:
				return string.Empty;
			}
		}
	}
	public string CreatureFamilyNameColored {
		get {
			switch (CreatureFamily) {
			case global::Creature.Family.Krill:
				// The localized format string receives the family's color code and white as its
				// two arguments.
				return string.Format(Language.Get("ui_textformat_family1_colored", "Game"), 
					Tk2dExtensions.ToTk2dTextColorCode(MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily1Color),
					Tk2dExtensions.ToTk2dTextColorCode(Color.white));
			case global::Creature.Family.Crab:
				return string.Format(Language.Get("ui_textformat_family2_colored", "Game"), 
					Tk2dExtensions.ToTk2dTextColorCode(MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily2Color),
					Tk2dExtensions.ToTk2dTextColorCode(Color.white));
			case global::Creature.Family.Lobster:
				return string.Format(Language.Get("ui_textformat_family3_colored", "Game"), 
					Tk2dExtensions.ToTk2dTextColorCode(MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily3Color),
					Tk2dExtensions.ToTk2dTextColorCode(Color.white));
			default:
				return string.Empty;
			}
		}
	}

	// Data
	public CreatureSlot() {
		// A new slot starts locked at level 0.
		Level = 0;
		isLocked = true;
	}

	// Visual
	public virtual CreatureData CreatureData { get { return BaseSetting.creatureData; } }

	public virtual string CreatureName { get { return this.CreatureData.name; } }
	public virtual string CreatureDescription { get { return string.Empty; } }
	public virtual tk2dSpriteData CreatureThumbnailSprite { get { return this.CreatureData.upgradeThumbnail; } }
	public virtual GameObject Creature { get { return this.CreatureData.creature; } }
	public virtual string CreaturePrefabName { get { return Creature.name; } }

	// Functional
	protected bool isLocked;

	public virtual bool IsLocked {
		get {
			return isLocked;
		}
	}

	/// <summary>
	/// Built on the virtual IsLocked, so an override of IsLocked also changes this.
	/// </summary>
	public virtual bool IsEnabled {
		get {
			return !IsLocked;
		}
	}

	/// <summary>
	/// Bonus damage multiplier to apply to raw hit, that will then be negated by boss defense
	/// </summary>
	public float FinalCriticalDamageMultiplier {
		get {
			// Never below 1; FinalCriticalDamage 150 gives 1.5 and 80 gives 1.0. Dividing by 100f
			// keeps the fraction.
			return Mathf.Max(FinalCriticalDamage / 100f, 1f);
		}
	}

	public float FinalDamageVsBossMultiplier {
		get {
			// FinalDamageVsBoss 25 gives 1.25; 0 gives 1.
			return 1 + (FinalDamageVsBoss / 100f);
		}
	}

	// Creature Stat Modifiers
	protected List<Stat> statList = new List<Stat>();

	public virtual void Lock() {
		// Events fire only on a real state change, so repeated calls raise nothing.
		if (!isLocked) {
			isLocked = true;

			if (OnLocked != null) {
				OnLocked (this);
			}
		}
	}

	public virtual void Unlock() {
		if (isLocked) {
			isLocked = false;

			if (OnUnlocked != null) {
				OnUnlocked (this);
			}
		}
	}

	public virtual void Upgrade(int levels) {
		// Adds to the current level; OnUpgraded fires before OnStatsChanged, and listeners relying
		// on the new stats should use the second.
		Level += levels;

		if (OnUpgraded != null) {
			OnUpgraded (this);
		}

		if (OnStatsChanged != null) {
			OnStatsChanged (this);
		}
	}

	/// <summary>
	/// Unlike Upgrade, this raises only OnStatsChanged, not OnUpgraded.
	/// </summary>
	public void SetLevel(int level) {
		Level = level;

		if (OnStatsChanged != null) {
			OnStatsChanged (this);
		}
	}

	public void TriggerCreatureChanged() {
		if (OnCreatureChanged != null) {
			OnCreatureChanged (this);
		}
	}

	public void TriggerStatsRecalculated() {
		if (OnStatsRecalculated != null) {
			OnStatsRecalculated (this);
		}
	}

	public void TriggerStatsChanged() {
		if (OnStatsChanged != null) {
			OnStatsChanged (this);
		}
	}

	public virtual void AddStat(Stat stat) {
		if (statList.Contains(stat)) {
			return;
		}

		bool addedStat = true;

		// Types UpdateStat does not handle are sent to GlobalStatSystem and kept out of statList.
		addedStat = UpdateStat (stat.type, stat.amount);

		if (addedStat) {
			statList.Add (stat);

			if (OnStatsChanged != null) {
				OnStatsChanged (this);
			}
		} else {
			MonoSingleton<GlobalStatSystem>.Instance.AddStat (stat);
		}
	}

	public virtual void RemoveStat(Stat stat) {
		// Stats that AddStat sent to the global system never enter statList, so those removals are
		// forwarded there too.
		if (!statList.Contains(stat)) {
			MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(stat);
			return;
		}

		bool removedStat = true;

		// Passes the negated amount so the same switch subtracts what AddStat added.
		removedStat = UpdateStat (stat.type, -stat.amount);

		if (removedStat) {
			statList.Remove (stat);

			if (OnStatsChanged != null) {
				OnStatsChanged (this);
			}
		} else {
			MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(stat);
		}
	}

	/// <summary>
	/// Override for creature slots that apply unique stats.
	/// </summary>
	/// <param name="type"></param>
	/// <param name="amount"></param>
	public virtual bool UpdateStat(Stat.Type type, int amount) {
		// Returns false for any type outside the ten creature stats, which callers use to choose
		// the global system instead.
		bool statUpdated = true;
		switch (type) {
		case Stat.Type.CreatureCriticalChanceIncrease:
			CriticalChanceIncrease += amount;
			break;
		case Stat.Type.CreatureCriticalDamageIncrease:
			CriticalDamageIncrease += amount;
			break;
		case Stat.Type.CreatureDamageIncrease:
			DamageIncrease += amount;
			break;
		case Stat.Type.CreatureDodgeChanceIncrease:
			DodgeChanceIncrease += amount;
			break;
		case Stat.Type.CreatureSpeedIncrease:
			SpeedIncrease += amount;
			break;
		case Stat.Type.CreatureDamageVsBoss:
			DamageVsBoss += amount;
			break;
		case Stat.Type.CreatureSkillDamageIncrease:
			SkillDamageIncrease += amount;
			break;
		case Stat.Type.CreatureSkillSpeedIncrease:
			SkillSpeedIncrease += amount;
			break;
		case Stat.Type.CreatureSelfDestruct:
			SelfDestruct += amount;
			break;
		case Stat.Type.CreatureThorn:
			Thorn += amount;
			break;
		default:
			statUpdated = false;
			break;
		}

		return statUpdated;
	}

	public virtual void Reset() {
		Level = 0;
		// Sets the flag directly, so OnLocked is not raised; only OnStatsChanged fires. The Final*
		// fields are left as they were.
		isLocked = true;

		DamageIncrease = 0;
		CriticalChanceIncrease = 0;
		CriticalDamageIncrease = 0;
		DodgeChanceIncrease = 0;
		SpeedIncrease = 0;
		DamageVsBoss = 0;
		SkillDamageIncrease = 0;
		SkillSpeedIncrease = 0;
		SelfDestruct = 0;
		Thorn = 0;
		statList.Clear ();

		if (OnStatsChanged != null) {
			OnStatsChanged (this);
		}
	}

	public virtual string GetSaveGameData()
	{
		CreatureSlotSaveData saveData = new CreatureSlotSaveData ();
		// Only the level is saved; lock state and stat bonuses are not part of the saved data.
		saveData.Lvl = Level;
		return JsonConvert.SerializeObject (saveData);
	}

	public virtual void LoadSaveGameData(int versionNumber, string dataString)
	{
		CreatureSlotSaveData saveData = JsonConvert.DeserializeObject<CreatureSlotSaveData> (dataString);

		// Restores the level without raising any event.
		Level = saveData.Lvl;
	}
}
