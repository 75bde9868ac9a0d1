public enum AchievementProgressType
{
    // progress is the tracked statistic itself
    Total,
    // progress counts from the statistic's value when the previous level was claimed
    SinceLastClaim
}
