/*
 * Groups the numeric tuning for game formulas into serializable structs stored in one asset. There
 * is one struct per area: player and auto creature damage and cost, monster health and gold,
 * unlock thresholds, tournaments and rewards. Access works as in CreatureSettings: Instance lazily
 * loads Settings/FormulaSettings from Resources, and OnEnable registers the first enabled instance
 * and warns about any later one. The class holds constants only and computes nothing.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class FormulaSettings : ScriptableObject {

    /// <summary>
    /// These are value types, so reading a field copies its numbers; editing that copy does not
    /// change the asset.
    /// </summary>
    [System.Serializable]
    public struct PlayerCreatureDamageVariables
    {
        public double x;
        public double a;
        public double b;
        public float multiplier;
    }

    [System.Serializable]
    public struct PlayerCreatureCostVariables
    {
        public double x;
        public double y;
        public double a;
    }

    [System.Serializable]
    public struct AutoCreatureDamageVariables
    {
        public double powerBaseX;
        public double powerBaseY;
        public double powerBaseZ;
        public double multiplierX;
        public double multiplierY;
        public double multiplierZ;
        public float evolveMultiplier;
        public float evolveConstant;
    }

    [System.Serializable]
    public struct AutoCreatureCostVariables
    {
        public double x;
        public float evolveCostMultiplier;
        public float evolveUpgradeMultiplier;
    }

    [System.Serializable]
    public struct MonsterHealthVariables
    {
        public double x;
        public double y;
        public double z;
        public double bossMultiplier;
        public int dailyDungeonLevelBuff;
        public int curveLvl;
    }

    [System.Serializable]
    public struct MonsterGoldVariables
    {
        public double x;
        public double y;
        public double bossMultiplier;
        public double goldenMultiplier;
        public float offlineGoldMultiplier;
        public float offlineGoldHoursLimit;
        /// <summary>
        /// Arrays inside the struct are reference types, so copies of the struct still share them,
        /// unlike its number fields.
        /// </summary>
        public int[] offlineGoldLimitProgress;
        public float[] offlineGoldMaxMultiplier;
        public float[] offlineGoldModifiers;
        public float offlineGoldBonusMultiplier;
        public float monsterGoldBoostMultiplier;
        public int monsterGoldBoostUnlockProgressRequirement;
        public int prestigeMultiplier;
    }

    [System.Serializable]
    public struct GameVariables
    {
        public int prestigeLevelRequirement;
        public int dailyDungeonProgressRequirement;
        public int massiveGoldPowerUpProgressRequirement;
        public int fairyBasicUnlockProgressRequirement;
        public int fairyAdvancedUnlockProgressRequirement;
        public int goldenMonsterUnlockProgressRequirement;
    }

    [System.Serializable]
    public struct TournamentVariables
    {
        public int defaultMaxPlayersPerRoom;
        /// <summary>
        /// Holds the prize tiers; each entry carries a rank bound plus gem, crystal and skill point
        /// amounts.
        /// </summary>
        public TournamentPrizeSettings[] prizes;
    }

    [System.Serializable]
    public struct RewardVariables
    {
        public RewardItem followReward;
        public RewardItem rateReward;
        /// <summary>
        /// References digging reward assets, each with its own type, weight and amount range.
        /// </summary>
        public DiggingRewardData[] diggingRewards;
    }

    // PLAYER CREATURE VARIABLES
    [FormerlySerializedAs("playerCreatureDamage")]
    public FormulaSettings.PlayerCreatureDamageVariables[] playerCreatureDamageVars;
    /// <summary>
    /// Unlike the single structs below, player creature damage and cost are arrays of variable
    /// sets.
    /// </summary>
    public FormulaSettings.PlayerCreatureCostVariables[] playerCreatureCostVars;

    // AUTO CREATURE VARIABLES
    public FormulaSettings.AutoCreatureDamageVariables autoCreatureDamageVars;
    /// <summary>
    /// All auto creatures share this one damage set and one cost set.
    /// </summary>
    public FormulaSettings.AutoCreatureCostVariables autoCreatureCostVars;

    // MONSTER VARIABLES
    public FormulaSettings.MonsterHealthVariables monsterHealthVars;
    public FormulaSettings.MonsterGoldVariables monsterGoldVars;

    //GAME SETTINGS
    public FormulaSettings.GameVariables gameVars;

    //TOURNAMENT
    public FormulaSettings.TournamentVariables tournamentVars;
    
    //REWARDS
    public FormulaSettings.RewardVariables rewardVars;
    
    #region SINGLETON
    public static FormulaSettings Instance
    {
        get
        {
            // A failed load leaves instance null, so each later call retries.
            if (instance == null) instance = LoadFromResources();
            return instance;
        }
    }

    static FormulaSettings instance;

    static FormulaSettings LoadFromResources()
    {
        return Resources.Load("Settings/FormulaSettings") as FormulaSettings;
    }

    public void OnEnable()
    {
        // A later enabled instance is ignored apart from the warning.
        if (instance == null) instance = this;
        else Debug.LogWarning("Already has an instance!");
    }
    #endregion
}
