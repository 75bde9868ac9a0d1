/*
 * Wraps one AchievementData asset together with the player's claimed level and a progress base,
 * and reads its statistic live from StatisticsManager. Targets and rewards are indexed by
 * CurrentLevel. SinceLastClaim progress subtracts the statistic's value recorded at the last
 * claim. CheckTargetReached is called repeatedly by its owner and raises OnTargetReached once for
 * each crossing; SetState and IncreaseLevel both re-arm it.
 */
using System;
using UnityEngine;

public class Achievement
{
    private readonly AchievementData data;
    /// <summary>
    /// True once OnTargetReached has fired for the current level; it is cleared when progress drops
    /// below full or the level changes.
    /// </summary>
    private bool isTargetReachedRaised;

    public event Action<Achievement> OnTargetReached;

    public Achievement(AchievementData data)
    {
        this.data = data;
    }

    public string Name
    {
        get { return data.Name; }
    }

    public string DescriptionFormat
    {
        get { return data.DescriptionFormat; }
    }

    public string ShortKey
    {
        get { return data.shortKey; }
    }

    // Number of levels claimed; the index of the next target
    public int CurrentLevel { get; private set; }

    // Statistic value when the previous level was claimed (SinceLastClaim progress)
    public double ProgressBase { get; private set; }

    public bool HasNextLevel
    {
        get { return CurrentLevel < data.targets.Length; }
    }

    public double NextTarget
    {
        // The index is clamped, so after the last level this returns the final target instead of
        // going out of range.
        get { return data.targets[Mathf.Min(CurrentLevel, data.targets.Length - 1)]; }
    }

    public double PreviousTarget
    {
        get { return CurrentLevel > 0 ? data.targets[CurrentLevel - 1] : 0d; }
    }

    public int NextReward
    {
        get { return HasNextLevel ? data.rewards[CurrentLevel] : 0; }
    }

    public double CurrentProgress
    {
        get
        {
            double value = MonoSingleton<StatisticsManager>.Instance.GetStatistic(data.trackingStatistic);
            if (data.achievementProgressType == AchievementProgressType.SinceLastClaim)
            {
                value -= ProgressBase;
            }
            // Floored at zero, e.g. when the statistic is now lower than a saved base, so the
            // fraction never goes negative.
            return Math.Max(value, 0d);
        }
    }

    // 1 when the next level can be claimed; 0 once every level is claimed
    public float ProgressPercentage
    {
        get
        {
            if (!HasNextLevel)
            {
                return 0f;
            }
            // A target of zero or less counts as already reached, which also avoids dividing by
            // zero.
            if (NextTarget <= 0d)
            {
                return 1f;
            }
            return Mathf.Clamp01((float)(CurrentProgress / NextTarget));
        }
    }

    public void SetState(int level, double progressBase)
    {
        // Level equal to targets.Length means all levels are claimed; a saved level above the
        // current data's target count is clamped down to it.
        CurrentLevel = Mathf.Clamp(level, 0, data.targets.Length);
        ProgressBase = progressBase;
        isTargetReachedRaised = false;
    }

    public void IncreaseLevel()
    {
        if (!HasNextLevel)
        {
            return;
        }

        // googlePlayId may be shorter than targets or hold empty entries; only levels with a
        // non-empty id are submitted.
        if (data.googlePlayId != null && CurrentLevel < data.googlePlayId.Length && !string.IsNullOrEmpty(data.googlePlayId[CurrentLevel]))
        {
            GameAgent.Instance.submitAchievement(data.googlePlayId[CurrentLevel]);
        }

        CurrentLevel++;
        // Recording the statistic here makes SinceLastClaim progress restart at zero for the new
        // level.
        ProgressBase = MonoSingleton<StatisticsManager>.Instance.GetStatistic(data.trackingStatistic);
        isTargetReachedRaised = false;
    }

    public void CheckTargetReached()
    {
        if (ProgressPercentage < 1f)
        {
            isTargetReachedRaised = false;
        }
        else if (!isTargetReachedRaised)
        {
            isTargetReachedRaised = true;
            if (OnTargetReached != null)
            {
                OnTargetReached(this);
            }
        }
    }
}
