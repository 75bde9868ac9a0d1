/*
 * A timed power-up that spawns shadow creatures at random points of an area while active, at a
 * rate that scales with level, and buffs the player's shadow creature slots. ActivateInternal
 * snapshots the chosen talent, resets the spawn clock and interval, and adds a damage buff to
 * every shadow slot plus a talent-specific pair of buffs to one slot. Deactivate removes those
 * same Stat instances, using the snapshot. Update spawns creatures whenever activeDuration passes
 * the next scheduled spawn time. Duration and cooldown are scaled by global percentages.
 */
using UnityEngine;

public class AutoSpawnPowerUp : PowerUp
{
    public enum Talent
    {
        None,
        SpeedAndCritical,
        SelfDestruct,
        DodgeAndThorn
    }

    public Talent selectedTalent;
    public int spawnsPerSecondBase;
    public int spawnsPerSecondIncreasePerLevel;
    public int damageIncreaseBase;
    public int damageIncreasePerLevel;
    public Area spawnArea;

    /// <summary>
    /// Snapshot of selectedTalent taken at activation, so Deactivate removes exactly the buffs that
    /// were added even if SetTalent changes selectedTalent meanwhile.
    /// </summary>
    Talent currentInstanceTalent;

    /// <summary>
    /// Time of the next scheduled spawn, compared with activeDuration; resetting it to 0 makes the
    /// first creature spawn on the first active Update.
    /// </summary>
    float previousSpawnTime;
    float spawnInterval;

    Stat damageBuff;
    Stat talentDodgeBuff;
    Stat talentCriticalBuff;
    Stat talent2CriticalRateBuff;
    Stat talent2CriticalDamageBuff;
    Stat talent3DamageBuff;
    Stat talent3BossDamageBuff;

    /// <summary>
    /// Builds the Stat objects once so the same instances can later be added and removed;
    /// damageBuff's amount is filled in at each activation because it depends on level.
    /// </summary>
    protected override bool Init()
    {
        if (base.Init())
        {
            damageBuff = new Stat();
            damageBuff.type = Stat.Type.CreatureSkillDamageIncrease;

            talentDodgeBuff = new Stat(Stat.Type.CreatureDodgeChanceIncrease, 20);
            talentCriticalBuff = new Stat(Stat.Type.CreatureCriticalDamageIncrease, 100);
            
            talent2CriticalRateBuff = new Stat(Stat.Type.CreatureCriticalChanceIncrease, 15);
            talent2CriticalDamageBuff = new Stat(Stat.Type.CreatureCriticalDamageIncrease, 50);

            talent3DamageBuff = new Stat(Stat.Type.CreatureDamageIncrease, 25);
            talent3BossDamageBuff = new Stat(Stat.Type.CreatureDamageVsBoss, 25);
            
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void Update()
    {
        base.Update();

        if(IsActive)
        {
            // A loop rather than an if, so a long frame still spawns every creature due: with
            // interval 0.25 and activeDuration reaching 0.6, it spawns at 0, 0.25 and 0.5 and
            // leaves the next spawn at 0.75.
            while(previousSpawnTime < activeDuration)
            {
                SpawnCreature();
                previousSpawnTime += spawnInterval;
            }
        }
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        currentInstanceTalent = selectedTalent;

        previousSpawnTime = 0;
        // For example, 4 spawns per second gives 0.25. A rate of 0 makes the interval Infinity, so
        // only one creature spawns.
        spawnInterval = 1f / GetSpawnsPerSecond();

        damageBuff.amount = GetDamageIncrease();
        
        foreach (CreatureSlot creatureSlot in PlayerCreatureSystem.Instance.ShadowCreatureSlots )
        {
            creatureSlot.AddStat(damageBuff);
        }

        // Each talent buffs one fixed slot (0, 1 or 2), so the slot list must have at least that
        // many entries. None adds no extra buff.
        switch (currentInstanceTalent)
        {
            case Talent.SpeedAndCritical:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[0].AddStat(talentDodgeBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[0].AddStat(talentCriticalBuff);
                break;
            case Talent.SelfDestruct:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[1].AddStat(talent2CriticalRateBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[1].AddStat(talent2CriticalDamageBuff);
                break;
            case Talent.DodgeAndThorn:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[2].AddStat(talent3DamageBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[2].AddStat(talent3BossDamageBuff);
                break;
        }
        
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.SHADOW_SWARM_SPAWN);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // Mirrors ActivateInternal; RemoveStat receives the same Stat instances that were added.
        foreach (CreatureSlot creatureSlot in PlayerCreatureSystem.Instance.ShadowCreatureSlots )
        {
            creatureSlot.RemoveStat(damageBuff);
        }

        switch (currentInstanceTalent)
        {
            case Talent.SpeedAndCritical:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[0].RemoveStat(talentDodgeBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[0].RemoveStat(talentCriticalBuff);
                break;
            case Talent.SelfDestruct:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[1].RemoveStat(talent2CriticalRateBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[1].RemoveStat(talent2CriticalDamageBuff);
                break;
            case Talent.DodgeAndThorn:
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[2].RemoveStat(talent3DamageBuff);
                PlayerCreatureSystem.Instance.ShadowCreatureSlots[2].RemoveStat(talent3BossDamageBuff);
                break;
        }
    }

    public override float CalculateActualDuration()
    {
        // Calculate raw duration 
        float rawDuration = base.CalculateActualDuration();
        
        // Add global duration increase
        return rawDuration*(1 + MonoSingleton<GlobalStatSystem>.Instance.SkillAutoSpawnDurationIncrease / 100f);
    }
    
    public override float CalculateActualCooldown()
    {
        // Calculate raw cooldown 
        float rawCooldown = base.CalculateActualCooldown();
        
        // Apply global cooldown reduction
        return rawCooldown*(1 - MonoSingleton<GlobalStatSystem>.Instance.SkillAutoSpawnCooldownReduce / 100f);
    }

    public int GetSpawnsPerSecond()
    {
        // Level 1, and level 0 via Mathf.Max, give the base value; base 4, per-level increase 2
        // and level 3 give 4 + 2 * 2 = 8.
        return spawnsPerSecondBase + Mathf.Max(0, level - 1) * spawnsPerSecondIncreasePerLevel;
    }

    public int GetDamageIncrease()
    {
        return damageIncreaseBase + Mathf.Max(0, level-1) * damageIncreasePerLevel;
    }

    public override string GetDescriptionDynamicValueString()
    {
        // Shows the damage as a percentage of normal: an increase of 30 displays as "130".
        return (GetDamageIncrease() + 100).ToString();
    }

    public override string GetNextLevelDifferenceValueString()
    {
        return damageIncreasePerLevel.ToString();
    }

    void SpawnCreature()
    {
        MonoSingleton<CreatureSpawnManager>.Instance.SpawnShadowCreature(spawnArea.GetRandomPosition());
    }

    protected override void SetTalent(int talent)
    {
        // The field is set before base.SetTalent runs, so anything the base does with the talent
        // sees the new value.
        selectedTalent = (Talent)talent;
        
        base.SetTalent(talent);
    }
    protected override int GetTalent()
    {
        return (int)selectedTalent;
    }
    
    public override string GetTalentAnalyticsName()
    {
        // Uses selectedTalent, not the activation snapshot; None falls through to the base name.
        switch(selectedTalent)
        {
            case Talent.SpeedAndCritical:
                return "ShadowSwarm:AmethystSwarm";
            case Talent.SelfDestruct:
                return "ShadowSwarm:EmeraldSwarm";
            case Talent.DodgeAndThorn:
                return "ShadowSwarm:GarnetSwarm";
        }
        
        return base.GetTalentAnalyticsName();
    }
}
