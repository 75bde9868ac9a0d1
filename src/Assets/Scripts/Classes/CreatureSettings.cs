/*
 * Holds the creature roster and shared creature tuning as a lazily loaded singleton asset.
 * Instance returns the cached copy and loads Settings/CreatureSettings from Resources on first
 * use. OnEnable registers whichever instance Unity enables first, so the field may already be set
 * before any Instance call. The serializable slot classes below share base stats through
 * CreatureSlotBaseSetting, and the player, auto and special variants add their own fields.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CreatureSettings : ScriptableObject
{
    public PlayerCreatureSlotBaseSetting[] PlayerCreatures;
    public AutoCreatureSlotBaseSetting[] AutoCreatures;

    public int playerCreatureBonusRelicLevel;
    public int autoCreatureEvolveLevel;
    public int autoCreatureDiggingLevel;
    public float autoCreatureDiggingTime;

    public EvmevanCrabBaseSetting evmevanCrabSetting;

    public static CreatureSettings Instance
    {
        get
        {
            if (instance == null) 
            {
                // If the asset is missing or of another type, the as cast leaves instance null, so
                // the next call tries to load it again.
                instance = CreatureSettings.LoadFromResources();
            }
            return instance;
        }
    }

    private static CreatureSettings instance;

    private static CreatureSettings LoadFromResources()
    {
        return Resources.Load("Settings/CreatureSettings") as CreatureSettings;
    }

    public void OnEnable()
    {
        // A second enabled instance does not replace the first; it only logs a warning.
        if (instance == null) instance = this;
        else Debug.LogWarning("Already has an instance!");
    }
}

[System.Serializable]
public class CreatureSlotBaseSetting
{
    /// <summary>
    /// FormerlySerializedAs keeps values stored under the older capitalized field names when assets
    /// are loaded.
    /// </summary>
    [FormerlySerializedAs("Id")]
    public int id;
    public Creature.Family family;
    public double baseCost;
    [FormerlySerializedAs("CreatureData")]
    public CreatureData creatureData;
    [FormerlySerializedAs("BaseDamage")]
    public double baseDamage;
    [FormerlySerializedAs("BaseSpeed")]
    public float baseSpeed;
    [FormerlySerializedAs("BaseDodge")]
    public int baseDodge;
    [FormerlySerializedAs("BaseCriticalChance")]
    public int baseCriticalChance;
    [FormerlySerializedAs("BaseCriticalDamage")]
    public int baseCriticalDamage;    
    public float alternateDamageMultiplier = 1;
}

[System.Serializable]
public class AutoCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
    public float spawnInterval;

    public CreatureSkill[] skills;
}

[System.Serializable]
public class PlayerCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
    public string descriptionKey;
    [FormerlySerializedAs("Evolutions")]
    public EvolutionSettings evolutions;
    public int spawnWeight;
    public int unlockProgressRequirement;
}

[System.Serializable]
public class SpecialCreatureSlotBaseSetting : CreatureSlotBaseSetting
{
    public float baseSpawnInterval;
}

[System.Serializable]
public class EvmevanCrabBaseSetting : SpecialCreatureSlotBaseSetting
{
    public float spawnIntervalReduction;
    public int damageMultiplier;
}

[System.Serializable]
public class CreatureData
{
    [FormerlySerializedAs("Name")]
    public string name;
    public string shortKey;
    [FormerlySerializedAs("Creature")]
    public GameObject creature;
    [FormerlySerializedAs("UpgradeThumbnail")]
    public tk2dSpriteData upgradeThumbnail;
}

[System.Serializable]
public class CreatureSkill
{
    public string shortKey;
    public int levelRequirement;
    public tk2dSpriteData activeSprite;
    public Stat statBonus;

    public string Name
    {
        get
        {
            // Unlike the other localized names, the shortKey is used as the key unchanged, in the
            // AutoCreatures sheet.
            return Language.Get(shortKey, "AutoCreatures");
        }
    }
}
