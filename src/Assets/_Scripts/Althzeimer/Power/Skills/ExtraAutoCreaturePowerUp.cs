/*
 * Runs a timed skill that, while active, adds a level-scaled critical extra damage stat for auto
 * creatures, plus a spawn-speed or versus-boss stat depending on the talent, and attaches a pooled
 * "QueenFrenzy" effect to each active creature whose slot type is AutoCreature. Deactivate removes
 * the stats by the talent recorded at activation and removes the effect key from every active
 * creature. The IncreasedDuration talent adds no stat and only lengthens the duration.
 */
using UnityEngine;

public class ExtraAutoCreaturePowerUp : PowerUp
{
    const int EXTRA_CRAB_AMOUNT = 1;

    public enum Talent
    {
        None,
        IncreasedQueenSpawnSpeed,
        IncreasedDuration,
        IncreasedQueenVsBoss
    }
    public Talent selectedTalent;
    public int damageIncreaseBase;
    public int damageIncreasePerLevel;
    public float talentIncreasedSpawnSpeedMultiplier;
    public float talentIncreasedDurationMultiplier;
    public float talentIncreasedVsBossMultiplier;

    /// <summary>
    /// Talent captured at activation so Deactivate removes exactly the talent stat that was added.
    /// </summary>
    Talent currentInstanceTalent;
    
    Stat extraAutoCreatureBuff;
    Stat increasedQueenDamageBuff;
    Stat talentIncreasedQueenSpawnSpeedBuff;
    Stat talentIncreasedQueenVsBossBuff;

    protected override bool Init()
    {
        if (base.Init())
        {
            // Its amount is left unset here and filled from the level on each activation.
            increasedQueenDamageBuff = new Stat();
            increasedQueenDamageBuff.type = Stat.Type.AllAutoCreatureCriticalExtraDamage;
            
            talentIncreasedQueenSpawnSpeedBuff = new Stat();
            talentIncreasedQueenSpawnSpeedBuff.type = Stat.Type.AllAutoCreatureSpawnSpeedIncrease;
            // Fractional multipliers become rounded percentages: 0.3 gives 30.
            talentIncreasedQueenSpawnSpeedBuff.amount = Mathf.RoundToInt(talentIncreasedSpawnSpeedMultiplier * 100);

            talentIncreasedQueenVsBossBuff = new Stat();
            talentIncreasedQueenVsBossBuff.type = Stat.Type.AllAutoCreatureDamageVsBoss;
            talentIncreasedQueenVsBossBuff.amount = Mathf.RoundToInt(talentIncreasedVsBossMultiplier * 100);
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
        
        // The damage increase is scaled by 100: base 2 and step 1 at level 3 give 4, stored as
        // 400.
        increasedQueenDamageBuff.amount = GetDamageIncrease()*100;
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(increasedQueenDamageBuff);

        if (currentInstanceTalent == Talent.IncreasedQueenSpawnSpeed)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentIncreasedQueenSpawnSpeedBuff);
        }
        else if (currentInstanceTalent == Talent.IncreasedQueenVsBoss)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentIncreasedQueenVsBossBuff);
        }
        
        // Only creatures active at this moment get the effect; ones spawned later during the skill
        // are not touched here.
        foreach (var creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
        {
            if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType
                    .AutoCreature)
            {
                // A fresh pooled object is attached to the creature before being made active.
                var prefab = MonoSingleton<ObjectPoolManager>.Instance.GetPool("QueenFrenzy").RequestObject();
                creature.AttachEffect("QueenFrenzy", prefab.GetComponent<AttachedEffect>(), true);
                prefab.SetActive(true);
            }
        }
        
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.QUEEN_FRENZY_ACTIVATE);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(increasedQueenDamageBuff);

        if (currentInstanceTalent == Talent.IncreasedQueenSpawnSpeed)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentIncreasedQueenSpawnSpeedBuff);
        }
        else if (currentInstanceTalent == Talent.IncreasedQueenVsBoss)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentIncreasedQueenVsBossBuff);
        }
        
        // Removes by key from every active creature, including those of other types that never
        // received it.
        foreach (var creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
        {
            creature.RemoveEffect("QueenFrenzy");
        }
    }

    /// <summary>
    /// IncreasedDuration stacks with the global bonus by multiplication: 20 s, multiplier 0.5 and
    /// global 20 give 20 * 1.5 * 1.2 = 36 s. This checks selectedTalent, not the recorded talent.
    /// </summary>
    public override float CalculateActualDuration()
    {
        // Calculate raw duration 
        float rawDuration = base.CalculateActualDuration();
        
        // If talent selected, add that to duration
        if (selectedTalent == Talent.IncreasedDuration)
        {
            return rawDuration * (1 + talentIncreasedDurationMultiplier) * (1 + MonoSingleton<GlobalStatSystem>.Instance.SkillExtraAutoDurationIncrease / 100f);
        }
        
        // Add global duration increase
        return rawDuration*(1 + MonoSingleton<GlobalStatSystem>.Instance.SkillExtraAutoDurationIncrease / 100f);
    }
    
    /// <summary>
    /// Global percentage cut: 40 s with SkillExtraAutoCooldownReduce 10 gives 36 s.
    /// </summary>
    public override float CalculateActualCooldown()
    {
        // Calculate raw cooldown 
        float rawCooldown = base.CalculateActualCooldown();
        
        // Apply global cooldown reduction
        return rawCooldown*(1 - MonoSingleton<GlobalStatSystem>.Instance.SkillExtraAutoCooldownReduce / 100f);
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
        return GetDamageIncrease().ToString();
    }
    
    public override string GetNextLevelDifferenceValueString()
    {
        return damageIncreasePerLevel.ToString();
    }
    
    /// <summary>
    /// The talent index is cast without a range check; unknown values match no talent branch.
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
    /// None maps to the base label.
    /// </summary>
    public override string GetTalentAnalyticsName()
    {
        switch(selectedTalent)
        {
            case Talent.IncreasedQueenSpawnSpeed:
                return "QueenFrenzy:EmpoweredGenes";
            case Talent.IncreasedDuration:
                return "QueenFrenzy:RelentlessAssault";
            case Talent.IncreasedQueenVsBoss:
                return "QueenFrenzy:AlphaHunter";
        }
        
        return base.GetTalentAnalyticsName();
    }
}
