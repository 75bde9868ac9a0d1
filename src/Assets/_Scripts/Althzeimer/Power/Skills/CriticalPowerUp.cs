/*
 * Runs a timed smoke-screen skill that, while active, raises global critical chance and applies at
 * most one talent stat through the global stat system, each with a matching smoke effect. Init
 * builds the four Stat objects once. ActivateInternal records the talent in use, refreshes the
 * critical amount from the current level and adds the stats. Deactivate removes the same Stat
 * instances by switching on the recorded talent, so a later change to selectedTalent does not
 * change what gets removed. Duration and cooldown are scaled by global percentage stats.
 */
using UnityEngine;

public class CriticalPowerUp : PowerUp
{
    public enum Talent
    {
        None,
        ConstantDamageToMonster,
        SlowAttackCooldown,
        CriticalDamage
    }
    
    public Talent selectedTalent;
    public int criticalRateBase;
    public int criticalRateIncreasePerLevel;
    public float talentConstantDamagePerSecond;
    public float talentSlowAttackCooldownSpeed;
    public float talentCriticalDamageIncreaseAmount;

    /// <summary>
    /// Talent captured at activation; Deactivate and StopEffect switch on this instead of
    /// selectedTalent so they undo what was actually applied.
    /// </summary>
    Talent currentInstanceTalent;
    
    Stat criticalRateBuff;
    Stat talentConstantDamageBuff;
    Stat talentSlowAttackCooldownBuff;
    Stat talentCriticalDamageBuff;

    protected override bool Init()
    {
        if (base.Init())
        {
            criticalRateBuff = new Stat();
            criticalRateBuff.type = Stat.Type.AllCreatureCriticalChanceIncrease;
            criticalRateBuff.amount = GetCriticalRateAmount();

            talentConstantDamageBuff = new Stat();
            talentConstantDamageBuff.type = Stat.Type.ConstantDamageToMonster;
            // Stat amounts are whole numbers, so the fractional setting is stored as a rounded
            // percentage: 0.25 becomes 25.
            talentConstantDamageBuff.amount = Mathf.RoundToInt(talentConstantDamagePerSecond * 100);
            
            talentSlowAttackCooldownBuff = new Stat();
            talentSlowAttackCooldownBuff.type = Stat.Type.BossTimerSpeedReduce;
            // The setting is a speed factor, so the stored reduction is its complement: 0.8 gives
            // (1 - 0.8) * 100 = 20.
            talentSlowAttackCooldownBuff.amount = Mathf.RoundToInt( (1f -talentSlowAttackCooldownSpeed) * 100);
            
            talentCriticalDamageBuff = new Stat();
            talentCriticalDamageBuff.type = Stat.Type.AllCreatureCriticalDamageIncrease;
            talentCriticalDamageBuff.amount = Mathf.RoundToInt( talentCriticalDamageIncreaseAmount * 100);
            
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        currentInstanceTalent = selectedTalent;
        
        // Refreshed on every activation because the level can change after Init; this same
        // instance is what Deactivate passes to RemoveStat.
        criticalRateBuff.amount = GetCriticalRateAmount();
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(criticalRateBuff);

        // None, or any value outside the three listed talents, takes the default branch: no talent
        // stat and the basic smoke effect.
        switch (currentInstanceTalent)
        {
            case Talent.ConstantDamageToMonster:
                MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentConstantDamageBuff);
                MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.SmokeScreen_Poison);
                break;
            case Talent.SlowAttackCooldown:
                MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentSlowAttackCooldownBuff);
                MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.SmokeScreen_Slow);
                break;
            case Talent.CriticalDamage:
                MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentCriticalDamageBuff);
                MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.SmokeScreen_CriticalDamage);
                break;
            default:
                MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.SmokeScreen_Basic);
                break;
        }
        
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SMOKESCREEN_START);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(criticalRateBuff);
        
        switch (currentInstanceTalent)
        {
            case Talent.ConstantDamageToMonster:
                MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentConstantDamageBuff);
                MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Poison);
                break;
            case Talent.SlowAttackCooldown:
                MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentSlowAttackCooldownBuff);
                MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Slow);
                break;
            case Talent.CriticalDamage:
                MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentCriticalDamageBuff);
                MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_CriticalDamage);
                break;
            default:
                MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Basic);
                break;
        }
        
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SMOKESCREEN_START);
    }

    /// <summary>
    /// Raises the base duration by a global percentage: 10 s with SkillCriticalDurationIncrease 50
    /// gives 10 * 1.5 = 15 s.
    /// </summary>
    public override float CalculateActualDuration()
    {
        // Calculate raw duration 
        float rawDuration = base.CalculateActualDuration();
        
        // Add global duration increase
        return rawDuration*(1 + MonoSingleton<GlobalStatSystem>.Instance.SkillCriticalDurationIncrease / 100f);
    }
    
    /// <summary>
    /// Shortens the base cooldown by a global percentage: 60 s with SkillCriticalCooldownReduce 25
    /// gives 45 s, and 100 gives zero.
    /// </summary>
    public override float CalculateActualCooldown()
    {
        // Calculate raw cooldown 
        float rawCooldown = base.CalculateActualCooldown();
        
        // Apply global cooldown reduction
        return rawCooldown*(1 - MonoSingleton<GlobalStatSystem>.Instance.SkillCriticalCooldownReduce / 100f);
    }

    /// <summary>
    /// Level 1 or lower yields only the base: base 5 and step 2 at level 4 give 5 + 3 * 2 = 11.
    /// </summary>
    public int GetCriticalRateAmount()
    {
        return criticalRateBase + Mathf.Max(0, level - 1) * criticalRateIncreasePerLevel;
    }

    public override string GetDescriptionDynamicValueString()
    {
        return GetCriticalRateAmount().ToString();
    }

    /// <summary>
    /// Every level above 1 adds the same step, so the step itself is the difference to the next
    /// level.
    /// </summary>
    public override string GetNextLevelDifferenceValueString()
    {
        return criticalRateIncreasePerLevel.ToString();
    }

    /// <summary>
    /// The cast does not check range, so an unknown int behaves like None in every switch here.
    /// </summary>
    protected override void SetTalent(int talent)
    {
        selectedTalent = (Talent)talent;
        
        base.SetTalent(talent);
    }
    protected override int GetTalent()
    {
        return (int)selectedTalent;
    }

    /// <summary>
    /// Labels exist only for the three talents; None falls through to the base name.
    /// </summary>
    public override string GetTalentAnalyticsName()
    {
        switch(selectedTalent)
        {
            case Talent.ConstantDamageToMonster:
                return "Smokescreen:PoisonCloud";
            case Talent.SlowAttackCooldown:
                return "Smokescreen:AmmoniaCloud";
            case Talent.CriticalDamage:
                return "Smokescreen:DenseCloud";
        }
        
        return base.GetTalentAnalyticsName();
    }

    /// <summary>
    /// Stops only the visual effect of the recorded talent; no stats are removed here.
    /// </summary>
    void StopEffect()
    {
        switch (currentInstanceTalent)
        {
            case Talent.ConstantDamageToMonster:
                MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Poison);
                break;
            case Talent.SlowAttackCooldown:
                MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Slow);
                break;
            case Talent.CriticalDamage:
                MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_CriticalDamage);
                break;
            default:
                MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.SmokeScreen_Basic);
                break;
        }
    }

    /// <summary>
    /// A running smoke effect is stopped before the base reset; this method itself removes no
    /// stats.
    /// </summary>
    public override void PrestigeReset()
    {
        if(IsActive)
        {
            StopEffect();
        }
        
        base.PrestigeReset();
    }
}
