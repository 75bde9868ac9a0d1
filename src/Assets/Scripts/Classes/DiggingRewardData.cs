/*
 * Describes one weighted digging reward: its type plus a minimum and maximum amount. The enum
 * values are explicit and start at 1.
 */
using UnityEngine;

public class DiggingRewardData : ScriptableObject
{
    public int id;
    public RewardType rewardType;
    public int minAmount;
    public int maxAmount;
    public int weight;

    public enum RewardType
    {
        GoldByMonster   = 1,
        Gem             = 2,
        Relic           = 3,
        Crystal         = 4,
    }
}
