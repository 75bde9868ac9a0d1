/*
 * Holds game-wide bonus totals as public int fields, along with the list of Stat objects that
 * produced them. AddStat and RemoveStat use statList to stop a stat from being applied twice or
 * removed when it was never added. They push the stat's amount, or its negation, into the matching
 * field through UpdateStat, and raise OnStatsChanged only when the type has a case. CreatureSystem
 * subscribes to that event and marks its slots for recalculation, and AutoCreatureSystem reads the
 * skill damage totals directly when it recomputes DPS. PrestigeReset clears the list and the
 * totals, except the badge and crystal bonuses, which carry over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fields are public, so a direct write changes a total without touching statList or raising
/// OnStatsChanged.
/// </summary>
public class GlobalStatSystem : MonoSingleton<GlobalStatSystem>
{
	/// <summary>
	/// Raised after an AddStat or RemoveStat that changed a total. It is not raised by
	/// PrestigeReset or by direct writes to the fields.
	/// </summary>
	public event Action OnStatsChanged;

	// Creature
	public int AllCreatureDamageIncrease;
	/// <summary>
	/// From AllCreatureDamageIncrease down to the Krill block, PrestigeReset zeroes each total,
	/// except the badges and crystal full set fields below.
	/// </summary>
	public int AllCreatureCriticalChanceIncrease;
	public int AllCreatureCriticalDamageIncrease;
	public int AllCreatureDodgeChanceIncrease;
	public int AllCreatureSpeedIncrease;
	public int AllCreatureDamageVsBoss;
	/// <summary>
	/// Not zeroed by PrestigeReset, and stats of this type stay in statList, so this total carries
	/// over a prestige.
	/// </summary>
	public int AllCreatureBadgesBonusDamageIncrease;
    /// <summary>
    /// Carries over a prestige in the same way as the badges total: its stats stay listed and the
    /// field is not zeroed.
    /// </summary>
    public int AllCreatureCrystalFullSetDamageMultiplierIncrease;

	// Specimen Stats
	public int AllKrillDamageIncrease;
	public int AllKrillCriticalChanceIncrease;
	public int AllKrillCriticalDamageIncrease;
	public int AllKrillDodgeChanceIncrease;
	public int AllKrillSpeedIncrease;
	public int AllKrillSpecialDamageBySpeed;
	public int AllKrillSpecialCriticalDamageByQueen;
	public int AllKrillEvolutionBonusDamageIncrease;
	/// <summary>
	/// Both krill crystal totals, this one and the set multiplier below, are left alone by
	/// PrestigeReset, along with their stats.
	/// </summary>
	public int AllKrillCrystalBonusDamageIncrease; // The Kings Crystal bonus
    public int AllKrillCrystalSetDamageMultiplierIncrease;

    // Specimen Stats
    public int AllCrabDamageIncrease;
	public int AllCrabCriticalChanceIncrease;
	public int AllCrabCriticalDamageIncrease;
	public int AllCrabDodgeChanceIncrease;
	public int AllCrabSpeedIncrease;
	public int AllCrabSpecialSelfDestruct;
	/// <summary>
	/// Filled by the AllCrabSpecialGoldDrop stat type, whose name is not the same as this field's.
	/// </summary>
	public int AllCrabSpecialGoldDropOnDeath;
	public int AllCrabEvolutionBonusDamageIncrease;
	/// <summary>
	/// Both crab crystal totals are kept through PrestigeReset, like the krill ones.
	/// </summary>
	public int AllCrabCrystalBonusDamageIncrease; // The Kings Crystal bonus
	public int AllCrabCrystalSetDamageMultiplierIncrease; // The Kings Crystal bonus

	// Specimen Stats
	public int AllLobsterDamageIncrease;
	public int AllLobsterCriticalChanceIncrease;
	public int AllLobsterCriticalDamageIncrease;
	public int AllLobsterDodgeChanceIncrease;
	public int AllLobsterSpeedIncrease;
	public int AllLobsterSpecialThornDamage;
	public int AllLobsterSpecialBossDamage;
	public int AllLobsterEvolutionBonusDamageIncrease;
	/// <summary>
	/// Both lobster crystal totals are kept through PrestigeReset, like the krill and crab ones.
	/// </summary>
	public int AllLobsterCrystalBonusDamageIncrease; // The Kings Crystal bonus
	public int AllLobsterCrystalSetDamageMultiplierIncrease; // The Kings Crystal bonus

    // Monster
    public int GoldDropped;
	public int MonsterGoldBoost;

	/// <summary>
	/// Extra creature counts are summed like any other total, so two applied stats of amount 1 give
	/// 2.
	/// </summary>
	public int ExtraPlayerCreature;
	public int ExtraAutoCreature;

	public int ConstantDamageToMonster;

	// Auto
	public int AllAutoCreatureDamageIncrease;
	public int AllAutoCreatureDamageVsBoss;
	public int AllAutoCreatureSpawnSpeedIncrease;
	
	/// <summary>
	/// AutoCreatureSystem adds AllCreatureSkillDamageIncrease and
	/// AllAutoCreatureSkillDamageIncrease to a slot's own skill bonus and treats the sum as a
	/// percent. A combined 50 multiplies that slot's DPS by 1.5.
	/// </summary>
	public int AllCreatureSkillDamageIncrease;
	public int AllPlayerCreatureSkillDamageIncrease;
	public int AllAutoCreatureSkillDamageIncrease;
	public int AllCreatureSkillSpeedIncrease;
	public int AllPlayerCreatureBonusFromAutoDamage;

	public int SkillNukeCooldownReduce;
	public int SkillAutoSpawnCooldownReduce;
	public int SkillCriticalCooldownReduce;
	public int SkillExtraAutoCooldownReduce;
	public int SkillExtraPlayerCooldownReduce;
	public int SkillGoldCooldownReduce;

	public int SkillAutoSpawnDurationIncrease;
	public int SkillCriticalDurationIncrease;
	public int SkillExtraAutoDurationIncrease;
	public int SkillExtraPlayerDurationIncrease;
	public int SkillGoldAmountIncrease;

	public int AllCreatureArtifactDamageIncrease;
	public int AllKrillArtifactDamageIncrease;
	public int AllCrabArtifactDamageIncrease;
    public int AllLobsterArtifactDamageIncrease;

	public int AllPlayerCreatureArtifactDamageIncrease;
	public int AllAutoCreatureArtifactDamageIncrease;

	public int BossMonsterGoldDroppedIncrease;
	public int NormalMonsterGoldDroppedIncrease;
	public int AllGoldReceivedIncrease;

	public int GoldenMonsterChanceIncrease;
	public int GoldenMonsterGoldDroppedIncrease;

	public int DoubleFairyChanceIncrease;
	public int FairyIntervalReduce;

	public int RelicsDroppedIncrease;

	public int ProgressDistanceReduced;

    public int UpgradeCostReduce;
    public int PrestigeStartProgress;

    public int BossHealthReduce;
    public int BossTimerSpeedReduce;
    public int BossTimeIncrease;

    /// <summary>
    /// These are int sums too, not flags: two distinct applied stats of this type give 2.
    /// </summary>
    public int BubbleShieldOn;
    public int AutoBubbleShieldOn;

    public int AllAutoCreatureCriticalExtraDamage;
    public int SpawnedPlayerCreatureSpeedIncrease;


    /// <summary>
    /// Every Stat currently applied. Membership is what lets AddStat skip a repeat and RemoveStat
    /// skip a stat that was never added. After PrestigeReset it holds only badge and crystal stats.
    /// </summary>
    List<Stat> statList = new List<Stat>();

	#region Stat Modifiers

	/// <summary>
	/// Applies a stat once. If AllCreatureDamageIncrease is 10, adding a stat of that type with
	/// amount 25 makes it 35 and appends the stat. Calling AddStat again with the same stat returns
	/// early, and the total stays 35.
	/// </summary>
	public virtual void AddStat(Stat stat)
	{
		// Contains compares with Stat's own equality, so what counts as a repeat depends on how
		// Stat defines it.
		if (statList.Contains(stat))
			return;

		bool success = true;

		// A type with no case in UpdateStat changes no field and returns false. The stat is then
		// not recorded and no event fires.
		success = UpdateStat(stat.type, stat.amount);

		if (success)
		{
			// The stat is recorded only after its total has changed, which keeps statList and the
			// fields in step for a later RemoveStat.
			statList.Add(stat);
			if (OnStatsChanged != null)
				OnStatsChanged();
		}
		
    }

    /// <summary>
    /// Reverses AddStat by applying the negated amount. Continuing the example, removing the amount
    /// 25 stat takes AllCreatureDamageIncrease from 35 back to 10 and drops the stat from the list.
    /// </summary>
    public virtual void RemoveStat(Stat stat)
    {
		if (!statList.Contains(stat))
			return;

		bool success = true;

		// Passing the negated amount lets the one switch in UpdateStat handle both adding and
		// removing.
		success = UpdateStat(stat.type, -stat.amount);

		if (success)
        {
            statList.Remove(stat);
            if (OnStatsChanged != null)
                OnStatsChanged();
        }
    }

	/// <summary>
	/// Adds amount, positive or negative, to the single field named by type, and reports whether
	/// the type had a case. It returns true even when amount is 0. Int addition is unchecked by
	/// default in C#, so a sum past int.MaxValue wraps around.
	/// </summary>
	protected virtual bool UpdateStat(Stat.Type type, int amount)
	{
		bool returnValue = true;
		switch(type)
		{
			// Every case below follows one pattern: read the field, add amount, write it back,
			// then break. A new field needs its own case here, or its stats never apply.
			case Stat.Type.AllCreatureDamageIncrease:
				AllCreatureDamageIncrease = AllCreatureDamageIncrease + amount;
				break;

			case Stat.Type.AllCreatureCriticalChanceIncrease:
				AllCreatureCriticalChanceIncrease = AllCreatureCriticalChanceIncrease + amount;
				break;

			case Stat.Type.AllCreatureCriticalDamageIncrease:
				AllCreatureCriticalDamageIncrease = AllCreatureCriticalDamageIncrease + amount;
				break;

			case Stat.Type.AllCreatureDodgeChanceIncrease:
				AllCreatureDodgeChanceIncrease = AllCreatureDodgeChanceIncrease + amount;
				break;

			case Stat.Type.AllCreatureSpeedIncrease:
				AllCreatureSpeedIncrease = AllCreatureSpeedIncrease + amount;
				break;

			case Stat.Type.AllCreatureDamageVsBoss:
				AllCreatureDamageVsBoss = AllCreatureDamageVsBoss + amount;
				break;

			case Stat.Type.AllCreatureBadgesBonusDamageIncrease:
				AllCreatureBadgesBonusDamageIncrease = AllCreatureBadgesBonusDamageIncrease + amount;
				break;

			case Stat.Type.AllCreatureCrystalFullSetDamageMultiplierIncrease:
				AllCreatureCrystalFullSetDamageMultiplierIncrease = AllCreatureCrystalFullSetDamageMultiplierIncrease + amount;
				break;

				// Double by default, no need to add subtract stat multipliers.
				// Damage and CriticalDamage (Maybe more) are already doubleable.
			case Stat.Type.AllKrillDamageIncrease:
				AllKrillDamageIncrease = AllKrillDamageIncrease + amount; ;
				break;

			case Stat.Type.AllKrillCriticalChanceIncrease:
				AllKrillCriticalChanceIncrease = AllKrillCriticalChanceIncrease + amount;
                break;

			case Stat.Type.AllKrillCriticalDamageIncrease:
				AllKrillCriticalDamageIncrease = AllKrillCriticalDamageIncrease + amount;
                break;

			case Stat.Type.AllKrillDodgeChanceIncrease:
				AllKrillDodgeChanceIncrease = AllKrillDodgeChanceIncrease + amount;
				break;

			case Stat.Type.AllKrillSpeedIncrease:
				AllKrillSpeedIncrease = AllKrillSpeedIncrease + amount;
                break;

			case Stat.Type.AllKrillSpecialDamageBySpeed:
				AllKrillSpecialDamageBySpeed = AllKrillSpecialDamageBySpeed + amount;
				break;

			case Stat.Type.AllKrillSpecialCriticalDamageByQueen:
				AllKrillSpecialCriticalDamageByQueen = AllKrillSpecialCriticalDamageByQueen + amount;
				break;

			case Stat.Type.AllKrillEvolutionBonusDamageIncrease:
				AllKrillEvolutionBonusDamageIncrease = AllKrillEvolutionBonusDamageIncrease + amount;
				break;

			case Stat.Type.AllKrillCrystalBonusDamageIncrease:
				AllKrillCrystalBonusDamageIncrease = AllKrillCrystalBonusDamageIncrease + amount;
				break;

			case Stat.Type.AllKrillCrystalSetDamageMultiplierIncrease:
				AllKrillCrystalSetDamageMultiplierIncrease = AllKrillCrystalSetDamageMultiplierIncrease + amount;
				break;

			// CRAB
			// Double by default, no need to add subtract stat multipliers.
			// Damage and CriticalDamage (Maybe more) are already doubleable.
			case Stat.Type.AllCrabDamageIncrease:
				AllCrabDamageIncrease = AllCrabDamageIncrease + amount;
				break;

			case Stat.Type.AllCrabCriticalChanceIncrease:
				AllCrabCriticalChanceIncrease = AllCrabCriticalChanceIncrease + amount;
				break;

			case Stat.Type.AllCrabCriticalDamageIncrease:
				AllCrabCriticalDamageIncrease = AllCrabCriticalDamageIncrease + amount;
				break;

			case Stat.Type.AllCrabDodgeChanceIncrease:
				AllCrabDodgeChanceIncrease = AllCrabDodgeChanceIncrease + amount;
				break;

			case Stat.Type.AllCrabSpeedIncrease:
				AllCrabSpeedIncrease = AllCrabSpeedIncrease + amount;
				break;

			case Stat.Type.AllCrabSpecialSelfDestruct:
				AllCrabSpecialSelfDestruct = AllCrabSpecialSelfDestruct + amount;
				break;

			// Here the case name and the field name are not the same: the AllCrabSpecialGoldDrop
			// type updates AllCrabSpecialGoldDropOnDeath.
			case Stat.Type.AllCrabSpecialGoldDrop:
				AllCrabSpecialGoldDropOnDeath = AllCrabSpecialGoldDropOnDeath + amount;
				break;

			case Stat.Type.AllCrabEvolutionBonusDamageIncrease:
				AllCrabEvolutionBonusDamageIncrease = AllCrabEvolutionBonusDamageIncrease + amount;
				break;

			case Stat.Type.AllCrabCrystalBonusDamageIncrease:
				AllCrabCrystalBonusDamageIncrease = AllCrabCrystalBonusDamageIncrease + amount;
				break;

			case Stat.Type.AllCrabCrystalSetDamageMultiplierIncrease:
				AllCrabCrystalSetDamageMultiplierIncrease = AllCrabCrystalSetDamageMultiplierIncrease + amount;
				break;

			// LOBSTER
			// Double by default, no need to add subtract stat multipliers.
			// Damage and CriticalDamage (Maybe more) are already doubleable.
			case Stat.Type.AllLobsterDamageIncrease:
				AllLobsterDamageIncrease = AllLobsterDamageIncrease + amount;
                break;

			case Stat.Type.AllLobsterCriticalChanceIncrease:
				AllLobsterCriticalChanceIncrease = AllLobsterCriticalChanceIncrease + amount;
                break;

			case Stat.Type.AllLobsterCriticalDamageIncrease:
				AllLobsterCriticalDamageIncrease = AllLobsterCriticalDamageIncrease + amount;
                break;

			case Stat.Type.AllLobsterDodgeChanceIncrease:
				AllLobsterDodgeChanceIncrease = AllLobsterDodgeChanceIncrease + amount;
                break;

			case Stat.Type.AllLobsterSpeedIncrease:
				AllLobsterSpeedIncrease = AllLobsterSpeedIncrease + amount;
                break;

			case Stat.Type.AllLobsterSpecialThornDamage:
				AllLobsterSpecialThornDamage = AllLobsterSpecialThornDamage + amount;
				break;

			case Stat.Type.AllLobsterSpecialBossDamage:
				AllLobsterSpecialBossDamage = AllLobsterSpecialBossDamage + amount;
				break;

			case Stat.Type.AllLobsterEvolutionBonusDamageIncrease:
				AllLobsterEvolutionBonusDamageIncrease = AllLobsterEvolutionBonusDamageIncrease + amount;
				break;

			case Stat.Type.AllLobsterCrystalBonusDamageIncrease:
				AllLobsterCrystalBonusDamageIncrease = AllLobsterCrystalBonusDamageIncrease + amount;
				break;

			case Stat.Type.AllLobsterCrystalSetDamageMultiplierIncrease:
				AllLobsterCrystalSetDamageMultiplierIncrease = AllLobsterCrystalSetDamageMultiplierIncrease + amount;
				break;

			// From here on, the cases cover monster, gold, skill, artifact and boss totals. All of
			// them are zeroed by PrestigeReset.
			case Stat.Type.GoldDropped:
				GoldDropped = GoldDropped + amount;
				break;

			case Stat.Type.MonsterGoldBoost:
				MonsterGoldBoost = MonsterGoldBoost + amount;
				break;

			case Stat.Type.ExtraPlayerCreature:
				ExtraPlayerCreature = ExtraPlayerCreature + amount;
				break;

			case Stat.Type.ExtraAutoCreature:
				ExtraAutoCreature = ExtraAutoCreature + amount;
				break;

				// Double by default, no need to add subtract stat multipliers.
				// Damage and CriticalDamage (Maybe more) are already doubleable.
			case Stat.Type.AllAutoCreatureDamageIncrease:
				AllAutoCreatureDamageIncrease = AllAutoCreatureDamageIncrease + amount;
				break;

			case Stat.Type.AllAutoCreatureDamageVsBoss:
				AllAutoCreatureDamageVsBoss = AllAutoCreatureDamageVsBoss + amount;
				break;

			case Stat.Type.ConstantDamageToMonster:
				ConstantDamageToMonster = ConstantDamageToMonster + amount;
				break;

			case Stat.Type.AllAutoCreatureSkillDamageIncrease:
				AllAutoCreatureSkillDamageIncrease = AllAutoCreatureSkillDamageIncrease + amount;
				break;

			case Stat.Type.AllCreatureSkillDamageIncrease:
				AllCreatureSkillDamageIncrease = AllCreatureSkillDamageIncrease + amount;
				break;

			case Stat.Type.AllCreatureSkillSpeedIncrease:
				AllCreatureSkillSpeedIncrease = AllCreatureSkillSpeedIncrease + amount;
				break;

			case Stat.Type.AllAutoCreatureSpawnSpeedIncrease:
				AllAutoCreatureSpawnSpeedIncrease = AllAutoCreatureSpawnSpeedIncrease + amount;
				break;

			case Stat.Type.AllPlayerCreatureSkillDamageIncrease:
				AllPlayerCreatureSkillDamageIncrease = AllPlayerCreatureSkillDamageIncrease + amount;
				break;

			case Stat.Type.AllPlayerCreatureBonusFromAutoDamage:
				AllPlayerCreatureBonusFromAutoDamage = AllPlayerCreatureBonusFromAutoDamage + amount;
				break;

			case Stat.Type.SkillNukeCooldownReduce:
				SkillNukeCooldownReduce = SkillNukeCooldownReduce + amount;
				break;

			case Stat.Type.SkillAutoSpawnCooldownReduce:
				SkillAutoSpawnCooldownReduce = SkillAutoSpawnCooldownReduce + amount;
				break;

			case Stat.Type.SkillCriticalCooldownReduce:
				SkillCriticalCooldownReduce = SkillCriticalCooldownReduce + amount;
				break;

			case Stat.Type.SkillExtraAutoCooldownReduce:
				SkillExtraAutoCooldownReduce = SkillExtraAutoCooldownReduce + amount;
				break;

			case Stat.Type.SkillExtraPlayerCooldownReduce:
				SkillExtraPlayerCooldownReduce = SkillExtraPlayerCooldownReduce + amount;
				break;

			case Stat.Type.SkillGoldCooldownReduce:
				SkillGoldCooldownReduce = SkillGoldCooldownReduce + amount;
				break;

			case Stat.Type.SkillAutoSpawnDurationIncrease:
				SkillAutoSpawnDurationIncrease = SkillAutoSpawnDurationIncrease + amount;
				break;

			case Stat.Type.SkillCriticalDurationIncrease:
				SkillCriticalDurationIncrease = SkillCriticalDurationIncrease + amount;
				break;

			case Stat.Type.SkillExtraAutoDurationIncrease:
				SkillExtraAutoDurationIncrease = SkillExtraAutoDurationIncrease + amount;
				break;

			case Stat.Type.SkillExtraPlayerDurationIncrease:
				SkillExtraPlayerDurationIncrease = SkillExtraPlayerDurationIncrease + amount;
				break;

			case Stat.Type.SkillGoldAmountIncrease:
				SkillGoldAmountIncrease = SkillGoldAmountIncrease + amount;
				break;

			case Stat.Type.AllCreatureArtifactDamageIncrease:
				AllCreatureArtifactDamageIncrease = AllCreatureArtifactDamageIncrease + amount;
				break;

			case Stat.Type.AllKrillArtifactDamageIncrease:
				AllKrillArtifactDamageIncrease = AllKrillArtifactDamageIncrease + amount;
				break;

			case Stat.Type.AllCrabArtifactDamageIncrease:
				AllCrabArtifactDamageIncrease = AllCrabArtifactDamageIncrease + amount;
				break;

			case Stat.Type.AllLobsterArtifactDamageIncrease:
				AllLobsterArtifactDamageIncrease = AllLobsterArtifactDamageIncrease + amount;
				break;

			case Stat.Type.AllPlayerCreatureArtifactDamageIncrease:
				AllPlayerCreatureArtifactDamageIncrease = AllPlayerCreatureArtifactDamageIncrease + amount;
				break;

			case Stat.Type.AllAutoCreatureArtifactDamageIncrease:
				AllAutoCreatureArtifactDamageIncrease = AllAutoCreatureArtifactDamageIncrease + amount;
				break;

			case Stat.Type.BossMonsterGoldDroppedIncrease:
				BossMonsterGoldDroppedIncrease = BossMonsterGoldDroppedIncrease + amount;
				break;

			case Stat.Type.NormalMonsterGoldDroppedIncrease:
				NormalMonsterGoldDroppedIncrease = NormalMonsterGoldDroppedIncrease + amount;
				break;

			case Stat.Type.AllGoldReceivedIncrease:
				AllGoldReceivedIncrease = AllGoldReceivedIncrease + amount;
				break;

			case Stat.Type.GoldenMonsterChanceIncrease:
				GoldenMonsterChanceIncrease = GoldenMonsterChanceIncrease + amount;
				break;

			case Stat.Type.GoldenMonsterGoldDroppedIncrease:
				GoldenMonsterGoldDroppedIncrease = GoldenMonsterGoldDroppedIncrease + amount;
				break;

			case Stat.Type.DoubleFairyChanceIncrease:
				DoubleFairyChanceIncrease = DoubleFairyChanceIncrease + amount;
				break;

			case Stat.Type.FairyIntervalReduce:
				FairyIntervalReduce = FairyIntervalReduce + amount;
				break;

			case Stat.Type.RelicsDroppedIncrease:
				RelicsDroppedIncrease = RelicsDroppedIncrease + amount;
				break;

			case Stat.Type.ProgressDistanceReduced:
				ProgressDistanceReduced = ProgressDistanceReduced + amount;
				break;

			case Stat.Type.UpgradeCostReduce:
				UpgradeCostReduce = UpgradeCostReduce + amount;
				break;

			case Stat.Type.PrestigeStartProgress:
				PrestigeStartProgress = PrestigeStartProgress + amount;
				break;
            case Stat.Type.BossHealthReduce:
				BossHealthReduce = BossHealthReduce + amount;
				break;
            case Stat.Type.BossTimerSpeedReduce:
				BossTimerSpeedReduce = BossTimerSpeedReduce + amount;
                break;
            case Stat.Type.BossTimeIncrease:
				BossTimeIncrease = BossTimeIncrease + amount;
                break;
            case Stat.Type.BubbleShieldOn:
				BubbleShieldOn = BubbleShieldOn + amount;
                break;
            case Stat.Type.AutoBubbleShieldOn:
				AutoBubbleShieldOn = AutoBubbleShieldOn + amount;
                break;
            case Stat.Type.AllAutoCreatureCriticalExtraDamage:
				AllAutoCreatureCriticalExtraDamage = AllAutoCreatureCriticalExtraDamage + amount;
                break;
            case Stat.Type.SpawnedPlayerCreatureSpeedIncrease:
				SpawnedPlayerCreatureSpeedIncrease = SpawnedPlayerCreatureSpeedIncrease + amount;
                break;


            // Any Stat.Type without a case ends up here. This false result is how AddStat and
            // RemoveStat know to skip the list update and the event.
            default:
				returnValue = false;
				break;
		}

		return returnValue;
	}

	/// <summary>
	/// Resets the totals that don't carry over to 0 and drops their stats from statList, so
	/// re-applying any of them takes a fresh AddStat. Unlike AddStat and RemoveStat, this raises no
	/// OnStatsChanged.
	/// </summary>
	public void PrestigeReset()
	{
		// The badge and crystal totals outlast a prestige, so their stats stay tracked
		statList.RemoveAll(stat => stat.type != Stat.Type.AllCreatureBadgesBonusDamageIncrease
			&& stat.type != Stat.Type.AllCreatureCrystalFullSetDamageMultiplierIncrease
			&& stat.type != Stat.Type.AllKrillCrystalBonusDamageIncrease && stat.type != Stat.Type.AllKrillCrystalSetDamageMultiplierIncrease
			&& stat.type != Stat.Type.AllCrabCrystalBonusDamageIncrease && stat.type != Stat.Type.AllCrabCrystalSetDamageMultiplierIncrease
			&& stat.type != Stat.Type.AllLobsterCrystalBonusDamageIncrease && stat.type != Stat.Type.AllLobsterCrystalSetDamageMultiplierIncrease);

		// The zeroing below skips the eight fields whose types are kept in statList: badges,
		// crystal full set, and the crystal bonus and set multiplier for each of krill, crab and
		// lobster. The list and the totals therefore still agree after the reset. For example,
		// with a badge stat of 30 and a krill damage stat of 15 applied, afterwards the badge
		// total is still 30 and its stat is still listed, while AllKrillDamageIncrease is 0 and
		// its stat is gone.
		AllCreatureDamageIncrease = 0;
		AllCreatureCriticalChanceIncrease = 0;
		AllCreatureCriticalDamageIncrease = 0;
		AllCreatureDodgeChanceIncrease = 0;
		AllCreatureSpeedIncrease = 0;
		AllCreatureDamageVsBoss = 0;
		AllKrillDamageIncrease = 0;
		AllKrillCriticalChanceIncrease = 0;
		AllKrillCriticalDamageIncrease = 0;
		AllKrillDodgeChanceIncrease = 0;
		AllKrillSpeedIncrease = 0;
		AllKrillSpecialDamageBySpeed = 0;
		AllKrillSpecialCriticalDamageByQueen = 0;
		// This is the last krill field cleared. The two krill crystal totals keep their values.
		AllKrillEvolutionBonusDamageIncrease = 0;
		AllCrabDamageIncrease = 0;
		AllCrabCriticalChanceIncrease = 0;
		AllCrabCriticalDamageIncrease = 0;
		AllCrabDodgeChanceIncrease = 0;
		AllCrabSpeedIncrease = 0;
		AllCrabSpecialSelfDestruct = 0;
		AllCrabSpecialGoldDropOnDeath = 0;
		// This is the last crab field cleared. The two crab crystal totals keep their values.
		AllCrabEvolutionBonusDamageIncrease = 0;
		AllLobsterDamageIncrease = 0;
		AllLobsterCriticalChanceIncrease = 0;
		AllLobsterCriticalDamageIncrease = 0;
		AllLobsterDodgeChanceIncrease = 0;
		AllLobsterSpeedIncrease = 0;
		AllLobsterSpecialThornDamage = 0;
		AllLobsterSpecialBossDamage = 0;
		// This is the last lobster field cleared. The two lobster crystal totals keep their
		// values.
		AllLobsterEvolutionBonusDamageIncrease = 0;
		// None of the totals from here to the end carry over a prestige, so each one is set back
		// to 0.
		GoldDropped = 0;
		MonsterGoldBoost = 0;
		ExtraPlayerCreature = 0;
		ExtraAutoCreature = 0;
		ConstantDamageToMonster = 0;
		AllAutoCreatureDamageIncrease = 0;
		AllAutoCreatureDamageVsBoss = 0;
		AllAutoCreatureSpawnSpeedIncrease = 0;
		AllCreatureSkillDamageIncrease = 0;
		AllPlayerCreatureSkillDamageIncrease = 0;
		AllAutoCreatureSkillDamageIncrease = 0;
		AllCreatureSkillSpeedIncrease = 0;
		AllPlayerCreatureBonusFromAutoDamage = 0;
		SkillNukeCooldownReduce = 0;
		SkillAutoSpawnCooldownReduce = 0;
		SkillCriticalCooldownReduce = 0;
		SkillExtraAutoCooldownReduce = 0;
		SkillExtraPlayerCooldownReduce = 0;
		SkillGoldCooldownReduce = 0;
		SkillAutoSpawnDurationIncrease = 0;
		SkillCriticalDurationIncrease = 0;
		SkillExtraAutoDurationIncrease = 0;
		SkillExtraPlayerDurationIncrease = 0;
		SkillGoldAmountIncrease = 0;
		AllCreatureArtifactDamageIncrease = 0;
		AllKrillArtifactDamageIncrease = 0;
		AllCrabArtifactDamageIncrease = 0;
		AllLobsterArtifactDamageIncrease = 0;
		AllPlayerCreatureArtifactDamageIncrease = 0;
		AllAutoCreatureArtifactDamageIncrease = 0;
		BossMonsterGoldDroppedIncrease = 0;
		NormalMonsterGoldDroppedIncrease = 0;
		AllGoldReceivedIncrease = 0;
		GoldenMonsterChanceIncrease = 0;
		GoldenMonsterGoldDroppedIncrease = 0;
		DoubleFairyChanceIncrease = 0;
		FairyIntervalReduce = 0;
		RelicsDroppedIncrease = 0;
		ProgressDistanceReduced = 0;
		UpgradeCostReduce = 0;
		PrestigeStartProgress = 0;
		BossHealthReduce = 0;
		BossTimerSpeedReduce = 0;
		BossTimeIncrease = 0;
		BubbleShieldOn = 0;
		AutoBubbleShieldOn = 0;
		AllAutoCreatureCriticalExtraDamage = 0;
		// This is the last field zeroed. A field added to the class needs a line here, unless it
		// should carry over like the crystal totals, in which case its type belongs in the
		// RemoveAll filter above instead.
		SpawnedPlayerCreatureSpeedIncrease = 0;
	}

	#endregion
}
