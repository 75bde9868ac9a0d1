/*
 * Runs a timed skill that, while active, adds one extra player creature and a level-scaled skill
 * damage increase through the global stat system, plus one talent effect: a bubble shield stat, a
 * spawn speed stat, or a handler on the player-creature spawn event that spawns a bonus creature
 * on every third spawn. Deactivate undoes each of these by the talent recorded at activation, and
 * PrestigeReset detaches the spawn handler. IncreasedDuration adds no stat and only lengthens the
 * duration.
 */
using System.Linq;
using UnityEngine;

public class ExtraPlayerCreaturePowerUp : PowerUp
{
    const int EXTRA_CRAB_AMOUNT = 1;

    public enum Talent
    {
        None,
        ThirdTapExtraCrab,
        IncreasedDuration,
        Shield,
        SpeedBoost
    }

    public Talent selectedTalent;
    public int damageIncreaseBase;
    public int damageIncreasePerLevel;
    public float talentIncreasedDurationMultiplier;
    public int talentSpeedMultiplier;
    
    /// <summary>
    /// Talent captured at activation; Deactivate, PrestigeReset and the spawn handler all read
    /// this, not selectedTalent.
    /// </summary>
    Talent currentInstanceTalent;
    
    Stat extraPlayerCreatureBuff;
    Stat increasedDamageBuff;
    /// <summary>
    /// Spawns counted since the handler was attached or since the last bonus spawn.
    /// </summary>
    int spawnCount;
    Stat talentBubbleShieldBuff;
    Stat talentSpeedBuff;
    
    protected override bool Init()
    {
        if (base.Init())
        {
            extraPlayerCreatureBuff = new Stat();
            extraPlayerCreatureBuff.type = Stat.Type.ExtraPlayerCreature;
            // Always one extra creature, whatever the level.
            extraPlayerCreatureBuff.amount = EXTRA_CRAB_AMOUNT;
            
            increasedDamageBuff = new Stat();
            increasedDamageBuff.type = Stat.Type.AllPlayerCreatureSkillDamageIncrease;

            talentBubbleShieldBuff = new Stat();
            talentBubbleShieldBuff.type = Stat.Type.BubbleShieldOn;
            talentBubbleShieldBuff.amount = 1;
            
            // The multiplier is passed as the stat amount unchanged, with no scaling by 100.
            talentSpeedBuff = new Stat(Stat.Type.SpawnedPlayerCreatureSpeedIncrease, talentSpeedMultiplier);
            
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
        
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(extraPlayerCreatureBuff);

        // Unlike the displayed value, this is the raw increase: base 20 and step 5 at level 3 give
        // 30.
        increasedDamageBuff.amount = GetDamageIncrease();
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(increasedDamageBuff);

        if (currentInstanceTalent == Talent.Shield)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentBubbleShieldBuff);
        }
        else if (currentInstanceTalent == Talent.ThirdTapExtraCrab)
        {
            // Attached once per activation; each += needs a matching -= in Deactivate or
            // PrestigeReset, or the handler would run more than once per spawn.
            MonoSingleton<CreatureSpawnManager>.Instance.OnPlayerCreatureSpawn += PlayerCreatureSpawnHandler;
            spawnCount = 0;
        }
        else if (currentInstanceTalent == Talent.SpeedBoost)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentSpeedBuff);
        }
        
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.GENETIC_SPLIT_ACTIVATE);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        
        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(extraPlayerCreatureBuff);
        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(increasedDamageBuff);
        
        if (currentInstanceTalent == Talent.Shield)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentBubbleShieldBuff);
        }else if (currentInstanceTalent == Talent.ThirdTapExtraCrab)
        {
            MonoSingleton<CreatureSpawnManager>.Instance.OnPlayerCreatureSpawn -= PlayerCreatureSpawnHandler;
        }
        else if (currentInstanceTalent == Talent.SpeedBoost)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentSpeedBuff);
        }
    }

    public override float CalculateActualDuration()
    {
        // Calculate raw duration 
        float rawDuration = base.CalculateActualDuration();
        
        // If talent selected, add that to duration
        if (selectedTalent == Talent.IncreasedDuration)
        {
            // IncreasedDuration multiplies with the global bonus: 30 s, multiplier 0.5 and global
            // 10 give 30 * 1.5 * 1.1 = 49.5 s.
            return rawDuration * (1 + talentIncreasedDurationMultiplier) * (1 + MonoSingleton<GlobalStatSystem>.Instance.SkillExtraPlayerDurationIncrease / 100f);
        }
        
        // Add global duration increase
        return rawDuration*(1 + MonoSingleton<GlobalStatSystem>.Instance.SkillExtraPlayerDurationIncrease / 100f);
    }
    
    /// <summary>
    /// Global percentage cut: 50 s with SkillExtraPlayerCooldownReduce 20 gives 40 s.
    /// </summary>
    public override float CalculateActualCooldown()
    {
        // Calculate raw cooldown 
        float rawCooldown = base.CalculateActualCooldown();
        
        // Apply global cooldown reduction
        return rawCooldown*(1 - MonoSingleton<GlobalStatSystem>.Instance.SkillExtraPlayerCooldownReduce / 100f);
    }

    /// <summary>
    /// Level 1 or lower yields only the base; each further level adds the step.
    /// </summary>
    public int GetDamageIncrease()
    {
        return damageIncreaseBase + Mathf.Max(0, level-1) * damageIncreasePerLevel;
    }
    
    public override string GetDescriptionDynamicValueString()
    {
        // Shown as 100 plus the increase, so an increase of 30 displays as "130".
        return (GetDamageIncrease()+100).ToString();
    }
    
    public override string GetNextLevelDifferenceValueString()
    {
        return damageIncreasePerLevel.ToString();
    }
    
    protected override void SetTalent(int talent)
    {
        selectedTalent = (Talent)talent;
        
        base.SetTalent(talent);
    }
    protected override int GetTalent()
    {
        return (int)selectedTalent;
    }
    
    public override string GetTalentAnalyticsName()
    {
        switch(selectedTalent)
        {
            case Talent.ThirdTapExtraCrab:
                return "GeneticSplit:ImprovedFission";
            case Talent.IncreasedDuration:
                return "GeneticSplit:ProlongingGene";
            case Talent.Shield:
                return "GeneticSplit:BubbleShield";
            case Talent.SpeedBoost:
                return "GeneticSplit:KineticAcceleration";
        }
        
        return base.GetTalentAnalyticsName();
    }

    void PlayerCreatureSpawnHandler(Creature creature)
    {
        if (currentInstanceTalent == Talent.ThirdTapExtraCrab)
        {
            spawnCount++;
            // The third spawn triggers the bonus: spawns one and two only count, and the third
            // spawns a creature from the same slot 20 units to the left of the triggering one,
            // then resets the counter.
            if (spawnCount >= 3)
            {
                // Spawn extra crab
                MonoSingleton<CreatureSpawnManager>.Instance.SpawnPlayerCreature(creature.Transform.position + Vector3.left * 20, creature.OriginCreatureSlot, false);
                spawnCount = 0;
            }
        }
    }

    public override void PrestigeReset()
    {
        // Detaches the spawn handler only when the recorded talent is the one that attached it.
        if (currentInstanceTalent == Talent.ThirdTapExtraCrab)
        {
            MonoSingleton<CreatureSpawnManager>.Instance.OnPlayerCreatureSpawn -= PlayerCreatureSpawnHandler;
        }
        
        base.PrestigeReset();
    }
}
