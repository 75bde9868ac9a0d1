/*
 * Static balance formulas for monster health and gold, offline gold, relics, creature combat
 * stats, gold upgrade costs and artifact costs. Each call reads tuning values from FormulaSettings
 * and bonus percentages from GlobalStatSystem at that moment, so nothing is cached and results
 * follow any stat change. Player creatures and queens take separate paths, chosen by the slot's
 * creature type, and family bonuses reach player creatures only. Percent bonuses are summed as
 * integers and then applied as one 1 + bonus/100 factor.
 */
using System;
using UnityEngine;

public static class FormulaCalculations
{
    // Balance values FormulaSettings has no field for
    private const double QUEEN_SKILL_COST_MULTIPLIER = 5d;
    private const int QUEEN_LEVELS_PER_RELIC = 10;
    private const int PROGRESS_PER_RELIC = 10;
    private const float ARTIFACT_BUY_COST_BASE = 1.35f;
    private const int ARTIFACT_SELL_COST_BASE = 10;
    private const int ARTIFACT_SELL_COST_PER_ARTIFACT = 5;
    private const int ARTIFACT_SELL_COST_PER_LEVEL = 1;
    private const float RESET_COOLDOWN_SECONDS_PER_GEM = 60f;
    private const int MAX_UPGRADE_COST_REDUCE = 90;

    private static FormulaSettings Settings { get { return FormulaSettings.Instance; } }

    private static GlobalStatSystem Stats { get { return MonoSingleton<GlobalStatSystem>.Instance; } }

    #region Progress and monsters

    public static int GetLevelFromProgress(int progress)
    {
        // Progress maps one-to-one to level, floored at 1, so progress 0 still gives level 1.
        return Mathf.Max(1, progress);
    }

    public static double CalculateMonsterHealth(int level, Monster.Type type)
    {
        FormulaSettings.MonsterHealthVariables vars = Settings.monsterHealthVars;

        if (type == Monster.Type.DailyBoss)
        {
            // Daily bosses count as dailyDungeonLevelBuff levels higher for health only; gold uses
            // the unbuffed level.
            level += vars.dailyDungeonLevelBuff;
        }

        // Past curveLvl the health grows by z instead of y
        int curveLevel = vars.curveLvl > 0 ? vars.curveLvl : int.MaxValue;
        // A curveLvl of zero or less means no curve. Example: x=10, y=2, z=1.5, curveLvl=3, level
        // 5 gives 10 * 2^2 * 1.5^2 = 90.
        double health = vars.x * Math.Pow(vars.y, Mathf.Min(level, curveLevel) - 1) * Math.Pow(vars.z, Mathf.Max(0, level - curveLevel));

        if (IsBoss(type))
        {
            // Boss, mini boss and daily boss all get bossMultiplier, cut by BossHealthReduce
            // percent capped at 90; a reduce of 25 gives a factor of 0.75.
            health *= vars.bossMultiplier * (1d - Mathf.Clamp(Stats.BossHealthReduce, 0, 90) / 100d);
        }

        // Rounded and at least 1, so no monster is given zero health.
        return Math.Max(1d, Math.Round(health));
    }

    public static double CalculateMonsterGold(int level, Monster.Type type)
    {
        FormulaSettings.MonsterGoldVariables vars = Settings.monsterGoldVars;
        GlobalStatSystem stats = Stats;

        double gold = vars.x * Math.Pow(vars.y, level - 1);
        // The percents add before use; for a boss, 20 + 10 + 0 + 50 = 80 multiplies gold by 1.8.
        int bonus = stats.GoldDropped + stats.AllGoldReceivedIncrease + stats.MonsterGoldBoost;

        if (IsBoss(type))
        {
            gold *= vars.bossMultiplier;
            bonus += stats.BossMonsterGoldDroppedIncrease;
        }
        else if (type == Monster.Type.Golden)
        {
            gold *= vars.goldenMultiplier;
            bonus += stats.GoldenMonsterGoldDroppedIncrease;
        }
        else
        {
            bonus += stats.NormalMonsterGoldDroppedIncrease;
        }

        // Rounded up and at least 1: a computed 3.2 gives 4.
        return Math.Max(1d, Math.Ceiling(gold * (1d + bonus / 100d)));
    }

    public static double CalculateOfflineGold(int progress, double totalAutoDps, double offlineSeconds)
    {
        FormulaSettings.MonsterGoldVariables vars = Settings.monsterGoldVars;

        if (vars.offlineGoldHoursLimit > 0f)
        {
            // A positive offlineGoldHoursLimit caps the time; 8 hours allows at most 28800
            // seconds, and zero or less means no cap.
            offlineSeconds = Math.Min(offlineSeconds, vars.offlineGoldHoursLimit * 3600d);
        }

        int level = GetLevelFromProgress(progress);
        double monsterGold = CalculateMonsterGold(level, Monster.Type.Normal);
        // Estimated kills of normal monsters at the current level: the given DPS times seconds,
        // divided by one monster's health.
        double kills = totalAutoDps * offlineSeconds / CalculateMonsterHealth(level, Monster.Type.Normal);

        // The last progress step reached picks the modifier and the cap
        int step = -1;
        // Picks the highest index whose threshold is met; with {0, 100, 500} and progress 250 the
        // step is 1. Progress below every entry leaves -1, so ValueAt falls back to modifier 1 and
        // no cap.
        if (vars.offlineGoldLimitProgress != null)
        {
            for (int i = 0; i < vars.offlineGoldLimitProgress.Length; i++)
            {
                if (progress >= vars.offlineGoldLimitProgress[i])
                {
                    step = i;
                }
            }
        }

        double gold = kills * monsterGold * vars.offlineGoldMultiplier * ValueAt(vars.offlineGoldModifiers, step, 1f);

        float maxMultiplier = ValueAt(vars.offlineGoldMaxMultiplier, step, 0f);
        // The cap equals the gold of maxMultiplier normal kills; zero means uncapped.
        if (maxMultiplier > 0f)
        {
            gold = Math.Min(gold, monsterGold * maxMultiplier);
        }

        // Floored to whole gold and never negative.
        return Math.Floor(Math.Max(0d, gold));
    }

    #endregion

    #region Relics

    public static int CalculateRelicsForTotalQueenLevels(int totalQueenLevels)
    {
        // Integer division: 25 total queen levels give 2 relics, and negative input counts as 0.
        return Mathf.Max(0, totalQueenLevels) / QUEEN_LEVELS_PER_RELIC;
    }

    public static int CalculateRelicsForProgress(int progress)
    {
        return Mathf.Max(0, progress) / PROGRESS_PER_RELIC;
    }

    public static int CalculateRelicsForMutationBonus(int relics)
    {
        // RelicsDroppedIncrease percent of the given relics, rounded down: 15 relics at 10 gives
        // 1.
        return Mathf.FloorToInt(relics * Stats.RelicsDroppedIncrease / 100f);
    }

    public static int CalculateTotalRelicsAmount(int totalQueenLevels, int progress)
    {
        int relics = CalculateRelicsForTotalQueenLevels(totalQueenLevels) + CalculateRelicsForProgress(progress);
        // The bonus is taken on the combined base. Example: 35 queen levels (3) plus progress 47
        // (4) is 7, and 50% more adds 3 for 10.
        return relics + CalculateRelicsForMutationBonus(relics);
    }

    #endregion

    #region Creature stats

    public static double CalculateCreatureDamage(CreatureSlot slot, int level, bool includeSkillBonus)
    {
        // Level zero or below returns 0 before either formula runs.
        if (level <= 0)
        {
            return 0d;
        }

        return IsPlayerCreature(slot)
            ? CalculatePlayerCreatureDamage(slot, level, includeSkillBonus)
            : CalculateAutoCreatureDamage(slot, level, includeSkillBonus);
    }

    public static double CalculatePlayerCreatureDamageDifference(CreatureSlot slot, int fromLevel, int toLevel)
    {
        // Both sides include the skill bonus, so this is the gain from fromLevel to toLevel; queen
        // slots also work because CalculateCreatureDamage picks the formula.
        return CalculateCreatureDamage(slot, toLevel, true) - CalculateCreatureDamage(slot, fromLevel, true);
    }

    public static float GetStatAllPlayerCreatureBonusFromAutoDamage()
    {
        return Stats.AllPlayerCreatureBonusFromAutoDamage;
    }

    public static int CalculateCriticalChance(CreatureSlot slot)
    {
        GlobalStatSystem stats = Stats;
        int chance = slot.BaseCriticalChance + slot.CriticalChanceIncrease + stats.AllCreatureCriticalChanceIncrease
            + FamilyStat(slot, stats.AllKrillCriticalChanceIncrease, stats.AllCrabCriticalChanceIncrease, stats.AllLobsterCriticalChanceIncrease);

        // Kept as a 0–100 percent chance.
        return Mathf.Clamp(chance, 0, 100);
    }

    public static int CalculateCriticalDamage(CreatureSlot slot)
    {
        GlobalStatSystem stats = Stats;
        int damage = slot.BaseCriticalDamage + slot.CriticalDamageIncrease + stats.AllCreatureCriticalDamageIncrease
            + FamilyStat(slot, stats.AllKrillCriticalDamageIncrease, stats.AllCrabCriticalDamageIncrease, stats.AllLobsterCriticalDamageIncrease);

        // Critical damage is only floored at 0; it has no upper limit.
        return Mathf.Max(0, damage);
    }

    public static double CalculateCriticalExtraDamage(CreatureSlot slot)
    {
        int extraDamage = Stats.AllAutoCreatureCriticalExtraDamage;
        // Based on the total DPS of all auto creatures, not on this slot: 2000 DPS at 15 gives
        // 300.
        return extraDamage == 0 ? 0d : AutoCreatureSystem.Instance.TotalAutoCreatureDPS * extraDamage / 100d;
    }

    public static int CalculateDodge(CreatureSlot slot)
    {
        GlobalStatSystem stats = Stats;
        int dodge = slot.BaseDodge + slot.DodgeChanceIncrease + stats.AllCreatureDodgeChanceIncrease
            + FamilyStat(slot, stats.AllKrillDodgeChanceIncrease, stats.AllCrabDodgeChanceIncrease, stats.AllLobsterDodgeChanceIncrease);

        return Mathf.Clamp(dodge, 0, 100);
    }

    public static int CalculateDamageVsBoss(CreatureSlot slot)
    {
        GlobalStatSystem stats = Stats;
        // The lobster boss bonus reaches player lobsters only, through FamilyStat; queens get
        // AllAutoCreatureDamageVsBoss instead.
        int bonus = slot.DamageVsBoss + stats.AllCreatureDamageVsBoss + FamilyStat(slot, 0, 0, stats.AllLobsterSpecialBossDamage);

        if (!IsPlayerCreature(slot))
        {
            bonus += stats.AllAutoCreatureDamageVsBoss;
        }

        return Mathf.Max(0, bonus);
    }

    public static float CalculateSpeed(CreatureSlot slot)
    {
        GlobalStatSystem stats = Stats;
        int bonus = slot.SpeedIncrease + slot.SkillSpeedIncrease + stats.AllCreatureSpeedIncrease + stats.AllCreatureSkillSpeedIncrease
            + FamilyStat(slot, stats.AllKrillSpeedIncrease, stats.AllCrabSpeedIncrease, stats.AllLobsterSpeedIncrease);

        // BaseSpeed 2 with a bonus of 50 gives 3; a bonus of -150 clamps the factor to 0, so speed
        // becomes 0.
        return slot.BaseSpeed * Mathf.Max(0f, 1f + bonus / 100f);
    }

    public static float CalculateSpawnInterval(AutoCreatureSlot slot)
    {
        // Precondition: the slot's BaseSetting must be an AutoCreatureSlotBaseSetting, or this
        // cast throws InvalidCastException.
        float interval = ((AutoCreatureSlotBaseSetting)slot.BaseSetting).spawnInterval;
        // An increase of 100 halves the interval. The divisor is floored at 0.1, so a large
        // negative increase makes the interval at most ten times longer.
        return interval / Mathf.Max(0.1f, 1f + Stats.AllAutoCreatureSpawnSpeedIncrease / 100f);
    }

    private static double CalculatePlayerCreatureDamage(CreatureSlot slot, int level, bool includeSkillBonus)
    {
        FormulaSettings.PlayerCreatureDamageVariables vars = PlayerCreatureDamageVars(slot);
        GlobalStatSystem stats = Stats;

        // Example: BaseDamage 5, multiplier 1, x=2, a=3, b=1.1, level 3 gives 5 * (6 + 3) * 1.1^2
        // = 54.45 before any bonus.
        double damage = slot.BaseDamage * vars.multiplier * (vars.x * level + vars.a) * Math.Pow(vars.b, level - 1);
        if (slot.UseAlternateDamageFormula)
        {
            damage *= slot.BaseSetting.alternateDamageMultiplier;
        }

        int bonus = slot.DamageIncrease + stats.AllCreatureDamageIncrease + stats.AllCreatureArtifactDamageIncrease
            + stats.AllPlayerCreatureArtifactDamageIncrease + stats.AllCreatureBadgesBonusDamageIncrease
            + FamilyStat(slot, stats.AllKrillDamageIncrease, stats.AllCrabDamageIncrease, stats.AllLobsterDamageIncrease)
            + FamilyStat(slot, stats.AllKrillArtifactDamageIncrease, stats.AllCrabArtifactDamageIncrease, stats.AllLobsterArtifactDamageIncrease)
            + FamilyStat(slot, stats.AllKrillEvolutionBonusDamageIncrease, stats.AllCrabEvolutionBonusDamageIncrease, stats.AllLobsterEvolutionBonusDamageIncrease)
            + FamilyStat(slot, stats.AllKrillCrystalBonusDamageIncrease, stats.AllCrabCrystalBonusDamageIncrease, stats.AllLobsterCrystalBonusDamageIncrease);
        int setMultiplier = FamilyStat(slot, stats.AllKrillCrystalSetDamageMultiplierIncrease, stats.AllCrabCrystalSetDamageMultiplierIncrease, stats.AllLobsterCrystalSetDamageMultiplierIncrease);

        // The set values are whole multipliers, and any below 1 count as 1, so a missing set
        // leaves damage unchanged instead of zeroing it.
        damage *= (1d + bonus / 100d) * Math.Max(setMultiplier, 1) * Math.Max(stats.AllCreatureCrystalFullSetDamageMultiplierIncrease, 1);

        // Evolutions turn a share of the queens' DPS into crab damage
        if (stats.AllPlayerCreatureBonusFromAutoDamage != 0)
        {
            // This is added after the percent bonuses, so they do not scale it, but the skill
            // bonus below still does.
            damage += AutoCreatureSystem.Instance.TotalAutoCreatureDPS * stats.AllPlayerCreatureBonusFromAutoDamage / 100d;
        }

        if (includeSkillBonus)
        {
            damage *= 1d + (slot.SkillDamageIncrease + stats.AllCreatureSkillDamageIncrease + stats.AllPlayerCreatureSkillDamageIncrease) / 100d;
        }

        // Player damage is rounded to a whole number; queen damage below is returned unrounded.
        return Math.Round(damage);
    }

    // Damage per second of a queen
    private static double CalculateAutoCreatureDamage(CreatureSlot slot, int level, bool includeSkillBonus)
    {
        FormulaSettings.AutoCreatureDamageVariables vars = Settings.autoCreatureDamageVars;
        GlobalStatSystem stats = Stats;

        // Three exponential curves are summed, then scaled by BaseDamage and by the level itself.
        double growth = vars.multiplierX * Math.Pow(vars.powerBaseX, level - 1)
            + vars.multiplierY * Math.Pow(vars.powerBaseY, level - 1)
            + vars.multiplierZ * Math.Pow(vars.powerBaseZ, level - 1);
        double damage = slot.BaseDamage * level * growth;

        if (IsEvolved(slot))
        {
            // Evolution applies a multiplier and then a flat constant to the damage computed so
            // far.
            damage = damage * vars.evolveMultiplier + vars.evolveConstant;
        }

        if (slot.UseAlternateDamageFormula)
        {
            damage *= slot.BaseSetting.alternateDamageMultiplier;
        }

        int bonus = slot.DamageIncrease + stats.AllCreatureDamageIncrease + stats.AllAutoCreatureDamageIncrease
            + stats.AllCreatureArtifactDamageIncrease + stats.AllAutoCreatureArtifactDamageIncrease;
        // Unlike player creatures, queens get no family, badge or crystal-set bonuses; only the
        // full-set multiplier applies.
        damage *= (1d + bonus / 100d) * Math.Max(stats.AllCreatureCrystalFullSetDamageMultiplierIncrease, 1);

        if (includeSkillBonus)
        {
            damage *= 1d + (slot.SkillDamageIncrease + stats.AllCreatureSkillDamageIncrease + stats.AllAutoCreatureSkillDamageIncrease) / 100d;
        }

        return damage;
    }

    #endregion

    #region Upgrade costs (gold)

    public static double CalculateCreatureUpgradeCost(CreatureSlot slot, int level)
    {
        return IsPlayerCreature(slot) ? CalculatePlayerCreatureUpgradeCost(slot, level) : CalculateAutoCreatureUpgradeCost(slot, level);
    }

    public static double CalculatePlayerCreatureUpgradeCost(CreatureSlot slot, int level)
    {
        FormulaSettings.PlayerCreatureCostVariables vars = PlayerCreatureCostVars(slot);
        // Example: baseCost 10, x=1, y=1.07, a=2, level 1 gives 10 * 1.07^0 + 2 = 12.
        double cost = slot.BaseSetting.baseCost * vars.x * Math.Pow(vars.y, Mathf.Max(0, level - 1)) + vars.a * level;

        return ApplyUpgradeCostReduce(cost);
    }

    public static double CalculateAutoCreatureUpgradeCost(CreatureSlot slot, int level)
    {
        FormulaSettings.AutoCreatureCostVariables vars = Settings.autoCreatureCostVars;
        // The exponent is the level itself, so level 0 costs exactly baseCost before the
        // reduction.
        double cost = slot.BaseSetting.baseCost * Math.Pow(vars.x, level);

        if (IsEvolved(slot))
        {
            cost *= vars.evolveUpgradeMultiplier;
        }

        return ApplyUpgradeCostReduce(cost);
    }

    public static double CalculateAutoCreatureSkillCost(AutoCreatureSlot slot, int levelRequirement)
    {
        // The upgrade cost at the required level, already reduced, times five and rounded up.
        return Math.Ceiling(CalculateAutoCreatureUpgradeCost(slot, levelRequirement) * QUEEN_SKILL_COST_MULTIPLIER);
    }

    public static double CalculateAutoCreatureEvolutionCost(AutoCreatureSlot slot, int evolveLevel)
    {
        FormulaSettings.AutoCreatureCostVariables vars = Settings.autoCreatureCostVars;
        // The same curve as upgrades, taken at evolveLevel and scaled by evolveCostMultiplier.
        double cost = slot.BaseSetting.baseCost * Math.Pow(vars.x, evolveLevel) * vars.evolveCostMultiplier;

        return ApplyUpgradeCostReduce(cost);
    }

    public static double CalculatePowerUpUpgradeCost(PowerUp powerUp, int level)
    {
        PowerUpData data = powerUp.powerUpData;
        // Level 1 costs baseCost, and each further level multiplies the cost by costMultiplier.
        return ApplyUpgradeCostReduce(data.baseCost * Math.Pow(data.costMultiplier, Mathf.Max(0, level - 1)));
    }

    private static double ApplyUpgradeCostReduce(double cost)
    {
        // UpgradeCostReduce is capped at 90, so at least a tenth of the cost remains. Example:
        // 1234 at 20 gives 987.2, rounded up to 988, and never below 1.
        int reduce = Mathf.Clamp(Stats.UpgradeCostReduce, 0, MAX_UPGRADE_COST_REDUCE);
        return Math.Max(1d, Math.Ceiling(cost * (1d - reduce / 100d)));
    }

    #endregion

    #region Artifacts (relics and gems)

    public static int CalculateBuyArtifactCost(int artifactsOwned)
    {
        ArtifactManager manager = MonoSingleton<ArtifactManager>.Instance;
        // When the manager or its sets are unavailable, the formula below is used for any owned
        // count.
        if (manager != null && manager.AllArtifactSets != null && artifactsOwned >= manager.TotalArtifactsCount)
        {
            return 0; // All artifacts owned
        }

        // Owning 2 gives 3 * 1.35^3 ≈ 7.38, floored to 7; owning 0 gives 1.35, floored to 1.
        return Mathf.Max(1, Mathf.FloorToInt((artifactsOwned + 1) * Mathf.Pow(ARTIFACT_BUY_COST_BASE, artifactsOwned + 1)));
    }

    public static int CalculateUpgradeArtifactCost(Artifact artifact)
    {
        // Example: CostFactorX 2, CostFactorY 1.5, Level 3 gives 2 * 4^1.5 = 16.
        return Mathf.Max(1, Mathf.CeilToInt(artifact.CostFactorX * Mathf.Pow(artifact.Level + 1, artifact.CostFactorY)));
    }

    public static int CalculateSellArtifactCost(int artifactsOwned, int artifactLevel)
    {
        // With 4 owned at level 6: 10 + 5*3 + 6 = 31; the first artifact adds no per-artifact
        // charge.
        return ARTIFACT_SELL_COST_BASE + ARTIFACT_SELL_COST_PER_ARTIFACT * Mathf.Max(0, artifactsOwned - 1) + ARTIFACT_SELL_COST_PER_LEVEL * artifactLevel;
    }

    #endregion

    public static float CalculateResetCooldownCost(float accumulatedCooldown)
    {
        // One gem for each started 60 seconds: 61 seconds costs 2, and 0 costs 0.
        return Mathf.Ceil(Mathf.Max(0f, accumulatedCooldown) / RESET_COOLDOWN_SECONDS_PER_GEM);
    }

    #region Helpers

    private static bool IsBoss(Monster.Type type)
    {
        // Golden monsters are not bosses; these three types share the boss health and gold rules.
        return type == Monster.Type.Boss || type == Monster.Type.MiniBoss || type == Monster.Type.DailyBoss;
    }

    private static bool IsPlayerCreature(CreatureSlot slot)
    {
        return slot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature;
    }

    private static bool IsEvolved(CreatureSlot slot)
    {
        AutoCreatureSlot autoCreatureSlot = slot as AutoCreatureSlot;
        // Only AutoCreatureSlot instances can be evolved; player creature slots always return
        // false.
        return autoCreatureSlot != null && autoCreatureSlot.IsEvolved;
    }

    // Family stats only apply to the player's crabs
    private static int FamilyStat(CreatureSlot slot, int krill, int crab, int lobster)
    {
        if (!IsPlayerCreature(slot))
        {
            return 0;
        }

        switch (slot.CreatureFamily)
        {
            case Creature.Family.Krill:
                return krill;
            case Creature.Family.Crab:
                return crab;
            case Creature.Family.Lobster:
                return lobster;
            default:
                return 0;
        }
    }

    // The player creature arrays are indexed by family: Krill, Crab, Lobster
    private static int FamilyIndex(CreatureSlot slot, int length)
    {
        // Family value 2 selects index 1. Values outside the array are clamped to its first or
        // last entry, so a short settings array reuses its last variables.
        return Mathf.Clamp((int)slot.CreatureFamily - 1, 0, length - 1);
    }

    private static FormulaSettings.PlayerCreatureDamageVariables PlayerCreatureDamageVars(CreatureSlot slot)
    {
        FormulaSettings.PlayerCreatureDamageVariables[] vars = Settings.playerCreatureDamageVars;
        return vars[FamilyIndex(slot, vars.Length)];
    }

    private static FormulaSettings.PlayerCreatureCostVariables PlayerCreatureCostVars(CreatureSlot slot)
    {
        FormulaSettings.PlayerCreatureCostVariables[] vars = Settings.playerCreatureCostVars;
        return vars[FamilyIndex(slot, vars.Length)];
    }

    private static float ValueAt(float[] values, int index, float defaultValue)
    {
        // Null, empty or negative index returns the default; an index past the end uses the last
        // entry.
        if (values == null || index < 0 || values.Length == 0)
        {
            return defaultValue;
        }

        return values[Mathf.Min(index, values.Length - 1)];
    }

    #endregion
}
