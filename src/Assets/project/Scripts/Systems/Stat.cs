/*
 * Describes one bonus as a Type plus an integer amount and builds its display text. Localization
 * keys come from the lowercased enum name, e.g. GoldDropped reads "stat_golddropped_short" and
 * "stat_golddropped_desc". Amounts print with a sign and, except for the plain-unit types, a
 * percent mark. The colored variants wrap the amount in tk2d color codes and switch back to white
 * after it.
 */
using System;
using UnityEngine;

[Serializable]
public class Stat
{
	/// <summary>
	/// Unity serializes this enum field by its integer value, so inserting or reordering members
	/// shifts what existing serialized data refers to; renaming a member changes its localization
	/// key.
	/// </summary>
	public enum Type
	{
		// Single creature slot
		CreatureDamageIncrease,
		CreatureCriticalChanceIncrease,
		CreatureCriticalDamageIncrease,
		CreatureDodgeChanceIncrease,
		CreatureSpeedIncrease,
		CreatureDamageVsBoss,
		CreatureSkillDamageIncrease,
		CreatureSkillSpeedIncrease,
		CreatureSelfDestruct,
		CreatureThorn,

		// All creatures
		AllCreatureDamageIncrease,
		AllCreatureCriticalChanceIncrease,
		AllCreatureCriticalDamageIncrease,
		AllCreatureDodgeChanceIncrease,
		AllCreatureSpeedIncrease,
		AllCreatureDamageVsBoss,
		AllCreatureBadgesBonusDamageIncrease,
		AllCreatureCrystalFullSetDamageMultiplierIncrease,

		// Krill
		AllKrillDamageIncrease,
		AllKrillCriticalChanceIncrease,
		AllKrillCriticalDamageIncrease,
		AllKrillDodgeChanceIncrease,
		AllKrillSpeedIncrease,
		AllKrillSpecialDamageBySpeed,
		AllKrillSpecialCriticalDamageByQueen,
		AllKrillEvolutionBonusDamageIncrease,
		AllKrillCrystalBonusDamageIncrease,
		AllKrillCrystalSetDamageMultiplierIncrease,

		// Crab
		AllCrabDamageIncrease,
		AllCrabCriticalChanceIncrease,
		AllCrabCriticalDamageIncrease,
		AllCrabDodgeChanceIncrease,
		AllCrabSpeedIncrease,
		AllCrabSpecialSelfDestruct,
		AllCrabSpecialGoldDrop,
		AllCrabEvolutionBonusDamageIncrease,
		AllCrabCrystalBonusDamageIncrease,
		AllCrabCrystalSetDamageMultiplierIncrease,

		// Lobster
		AllLobsterDamageIncrease,
		AllLobsterCriticalChanceIncrease,
		AllLobsterCriticalDamageIncrease,
		AllLobsterDodgeChanceIncrease,
		AllLobsterSpeedIncrease,
		AllLobsterSpecialThornDamage,
		AllLobsterSpecialBossDamage,
		AllLobsterEvolutionBonusDamageIncrease,
		AllLobsterCrystalBonusDamageIncrease,
		AllLobsterCrystalSetDamageMultiplierIncrease,

		// Monster and gold
		GoldDropped,
		MonsterGoldBoost,
		ExtraPlayerCreature,
		ExtraAutoCreature,
		ConstantDamageToMonster,

		// Auto creatures and skills
		AllAutoCreatureDamageIncrease,
		AllAutoCreatureDamageVsBoss,
		AllAutoCreatureSpawnSpeedIncrease,
		AllCreatureSkillDamageIncrease,
		AllPlayerCreatureSkillDamageIncrease,
		AllAutoCreatureSkillDamageIncrease,
		AllCreatureSkillSpeedIncrease,
		AllPlayerCreatureBonusFromAutoDamage,

		SkillNukeCooldownReduce,
		SkillAutoSpawnCooldownReduce,
		SkillCriticalCooldownReduce,
		SkillExtraAutoCooldownReduce,
		SkillExtraPlayerCooldownReduce,
		SkillGoldCooldownReduce,
		SkillAutoSpawnDurationIncrease,
		SkillCriticalDurationIncrease,
		SkillExtraAutoDurationIncrease,
		SkillExtraPlayerDurationIncrease,
		SkillGoldAmountIncrease,

		// Artifacts
		AllCreatureArtifactDamageIncrease,
		AllKrillArtifactDamageIncrease,
		AllCrabArtifactDamageIncrease,
		AllLobsterArtifactDamageIncrease,
		AllPlayerCreatureArtifactDamageIncrease,
		AllAutoCreatureArtifactDamageIncrease,

		BossMonsterGoldDroppedIncrease,
		NormalMonsterGoldDroppedIncrease,
		AllGoldReceivedIncrease,
		GoldenMonsterChanceIncrease,
		GoldenMonsterGoldDroppedIncrease,
		DoubleFairyChanceIncrease,
		FairyIntervalReduce,
		RelicsDroppedIncrease,
		ProgressDistanceReduced,
		UpgradeCostReduce,
		PrestigeStartProgress,

		BossHealthReduce,
		BossTimerSpeedReduce,
		BossTimeIncrease,
		BubbleShieldOn,
		AutoBubbleShieldOn,
		AllAutoCreatureCriticalExtraDamage,
		SpawnedPlayerCreatureSpeedIncrease
	}

	public Type type;
	/// <summary>
	/// Percent points unless the type is one of the plain-unit types below.
	/// </summary>
	public int amount;

	/// <summary>
	/// Leaves type at its first member, CreatureDamageIncrease, and amount at 0.
	/// </summary>
	public Stat()
	{
	}

	public Stat(Type type, int amount)
	{
		this.type = type;
		this.amount = amount;
	}

	// Stats counted in units rather than percent
	bool IsPlainAmount
	{
		get
		{
			// These types show a bare count; every other type gets a percent sign.
			switch (type)
			{
				case Type.ExtraPlayerCreature:
				case Type.ExtraAutoCreature:
				case Type.ProgressDistanceReduced:
				case Type.PrestigeStartProgress:
				case Type.BossTimeIncrease:
				case Type.BubbleShieldOn:
				case Type.AutoBubbleShieldOn:
					return true;
				default:
					return false;
			}
		}
	}

	string Key
	{
		// Lowercasing the whole name gives keys like "stat_upgradecostreduce".
		get { return "stat_" + type.ToString().ToLowerInvariant(); }
	}

	public string GetTypeShortString()
	{
		return Language.Get(Key + "_short");
	}

	public string GetAmountString()
	{
		string sign = amount < 0 ? "-" : "+";
		// Zero prints as "+0"; e.g. UpgradeCostReduce with -5 gives "-5%", ExtraPlayerCreature
		// with 2 gives "+2".
		return sign + Mathf.Abs(amount) + (IsPlainAmount ? string.Empty : "%");
	}

	public string GetDescription(bool colored = false)
	{
		// The localized description must hold a format placeholder, which receives the possibly
		// colored amount.
		return string.Format(Language.Get(Key + "_desc"), ColoredAmount(colored));
	}

	public string GetShortDescription(bool colored)
	{
		return GetTypeShortString() + " " + ColoredAmount(colored);
	}

	string ColoredAmount(bool colored)
	{
		if (!colored)
			return GetAmountString();

		// Text after the amount turns white, whatever color came before.
		return MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode() + GetAmountString() + Color.white.ToTk2dTextColorCode();
	}
}
