/*
 * Keeps the player's currencies, progress, prestige state, daily dungeon state and timed-offer
 * dates in one lazily created singleton. The constructor registers it with the save system, and it
 * converts to and from a JSON PlayerSystemSaveData. Gold, gems and relics are held in obscured
 * types and re-keyed every fifth add. Separate displayed values let the UI lag behind the real
 * ones until a Sync call copies them over. Several checks compare stored dates against the server
 * UTC time from TimeManager, and the 1900 UTC date is used as a "never set" marker.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;
using Newtonsoft.Json;
using UnityEngine;

#region Begin class PlayerSystem

public class PlayerSystem : ISaveGameDataHandler
{
    #region Constants

    public const int PRESTIGE_LEVEL = 800;

    #endregion


    #region Static references

    private static PlayerSystem instance;

    #endregion


    #region Properties

    public string Name { get; set; }

    public bool IsCheater { get; set; }

    public ObscuredDouble Gold { get; private set; }

    public ObscuredInt Gems { get; private set; }

    public ObscuredInt Relics { get; private set; }

    public int Progress { get; private set; }

    public int PrestigeCount { get; private set; }

    public DateTime LastLoginDate { get; private set; }

    public double UncollectedOfflineGold { get; set; }

    public DateTime LastDailyDungeonDate { get; set; }

    public int DailyDungeonConsecutiveDays { get; private set; }

    public DateTime LastPrestigeDate { get; private set; }

    public int SavedAreaSettingIndex { get; set; }

    public GameManager.GameMode SavedGameMode { get; set; }

    /// <summary>
    /// Compared by local calendar date in RecordGoldBoostAdWatched to reset the daily watch count.
    /// </summary>
    public DateTime GoldBoostAdPreviousWatchTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public int GoldBoostAdWatchCount;

    /// <summary>
    /// Counts adds since the last re-key of Gold; AddGold resets it at 5. The gem and relic
    /// counters below work the same way.
    /// </summary>
    private int goldSetCount;

    private int gemSetCount;

    private int relicSetCount;

    public DailyDungeonManager.Reward UncollectedDailyDungeonReward { get; set; }

    public int DailyDungeonBossLevel { get; private set; }

    public DateTime DailyDungeonBossLevelGeneratedDate { get; private set; }

    public double DisplayedGold { get; private set; }

    public int DisplayedGems { get; private set; }

    public int DisplayedRelics { get; private set; }

    public bool IsOfflineGoldChecked { get; set; }

    public int QueenDiggingRewardCollected { get; private set; }

    public DateTime QueenDiggingRewardCollectedDate { get; private set; }

    public DateTime LastEvmevanCrabOfferDate { get; private set; }

    /// <summary>
    /// Seconds left until 72 hours after the last offer date, by server time. Once that moment has
    /// passed, the value is negative.
    /// </summary>
    public float EvmevanCrabOfferRemainingTime 
    {
        get
        {
            return Convert.ToSingle(Instance.LastEvmevanCrabOfferDate.AddHours(72).Subtract(TimeManager.Instance.ServerUtcTime).TotalSeconds);
        }
    }

    /// <summary>
    /// True once the 72-hour window after the last offer date has ended. With the default 1970 date
    /// it starts out true.
    /// </summary>
    public bool EvmevanCrabOfferDateRequiresSetting
    {
        get
        {
            return Instance.LastEvmevanCrabOfferDate.AddHours(72).CompareTo(TimeManager.Instance.ServerUtcTime) < 0;
        }
    }

    /// <summary>
    /// Next id to be saved in cloud.
    /// Assumption: id value is only set once. Any method that sets this must not overwrite it.
    /// </summary>
    public string CloudSaveId
    {
        get { return cloudSaveId; }
        // The first non-empty value is kept. Later non-empty assignments only log a warning, and
        // LoadSaveGameData writes the backing field directly, around this check.
        set
        {
            if (String.IsNullOrEmpty(cloudSaveId))
            {
                cloudSaveId = value;
            }
            else
            {
                Debug.LogWarning("Trying to overwrite cloud save id!");
            }
        }
    }
    private string cloudSaveId = String.Empty;

    public bool IsDailyDungeonAvailable
    {
        get
        {
            // Both dates are shifted by the local UTC offset, so the comparison is by local
            // calendar day. For example, with +2 hours, a clear at 23:00 UTC counts as the next
            // local day.
            TimeSpan timeZoneOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);

            // Requires an earlier local date than today, plus either a prestige or progress above
            // the configured requirement.
            return LastDailyDungeonDate.Add(timeZoneOffset).Date.CompareTo(TimeManager.Instance.ServerUtcTime.Add(timeZoneOffset).Date) < 0 && (PrestigeCount > 0 || Progress > FormulaSettings.Instance.gameVars.dailyDungeonProgressRequirement);
        }
    }

    public bool IsEvmevanCrabOfferAvailable
    {
        get
        {
            // Without a network connection the offer is never reported as available.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            bool isNotUnlocked = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked;
            // The offer needs the special creature to still be locked and either a prestige or
            // progress above 350.
            if (isNotUnlocked && (PrestigeCount > 0 || Progress > 350))
            {
                // True within 72 hours after the last offer date, or more than 24 days after it,
                // and false in between. For example, an offer on day 0 is shown until hour 72,
                // hidden until day 24, then available again.
                if (Instance.LastEvmevanCrabOfferDate.AddHours(72).CompareTo(TimeManager.Instance.ServerUtcTime) >= 0 ||
                   Instance.LastEvmevanCrabOfferDate.AddDays(24).CompareTo(TimeManager.Instance.ServerUtcTime) < 0)
                {
                    return true;
                }
            }

            return false;
        }
    }

    #endregion


    #region Events

    public event Action OnGoldUpdated;

    public event Action OnGemUpdated;

    public event Action OnRelicsUpdated;

    public event Action OnDisplayedGoldUpdated;

    public event Action OnDisplayedGemsUpdated;

    public event Action OnDisplayedRelicsUpdated;

    public event Action OnProgressUpdated;

    #endregion


    #region Singleton

    /// <summary>
    /// Creates the instance on first access; construction also registers it with the save system.
    /// </summary>
    public static PlayerSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerSystem();
            }

            return instance;
        }
    }

    #endregion


    #region Methods

    /// <summary>
    /// Sets fresh-player defaults. The 1900 UTC dates mark the daily dungeon as never cleared and
    /// the boss level as never generated, and the 1970 offer date lets the first offer show
    /// immediately.
    /// </summary>
    public PlayerSystem()
    {
        Name = string.Empty;
        IsCheater = false;

        Progress = 1;
        Gold = 0; // Start without gold

        LastLoginDate = DateTime.UtcNow;
        UncollectedOfflineGold = 0;

        LastDailyDungeonDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        DailyDungeonBossLevel = 0;
        DailyDungeonBossLevelGeneratedDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        LastPrestigeDate = DateTime.UtcNow;

        SavedAreaSettingIndex = 0;
        SavedGameMode = GameManager.GameMode.Normal;

        LastEvmevanCrabOfferDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        QueenDiggingRewardCollectedDate = DateTime.Now;

        // Registered under "Player" on every construction, including after DestroyInstance clears
        // the singleton.
        SaveGameSystem.Instance.RegisterSaveGameData("Player", this);
    }

    public static void DestroyInstance()
    {
        instance = null;
    }

    public void AddGold(double amount)
    {
        // Use function to minimize obscured type calls
        double gold = Gold;
        // The result is rounded to a whole number. Negative amounts subtract, and the result is
        // not clamped at zero.
        Gold = Math.Round(gold + amount);

        // Every fifth add changes the obscured value's key and resets the counter.
        goldSetCount++;
        if (goldSetCount >= 5)
        {
            Gold.RandomizeCryptoKey();
            goldSetCount = 0;
        }

        if (OnGoldUpdated != null)
            OnGoldUpdated();
    }

    /// <summary>
    /// Replaces gold outright without advancing the re-key counter.
    /// </summary>
    public void SetGold(double amount)
    {
        Gold = Math.Round(amount);

        if (OnGoldUpdated != null)
            OnGoldUpdated();
    }

    /// <summary>
    /// Changes only the UI value; Gold stays as it is until SyncDisplayedGold copies it over.
    /// </summary>
    public void AddDisplayedGold(double amount)
    {
        DisplayedGold = Math.Round(this.DisplayedGold + amount);

        if (OnDisplayedGoldUpdated != null)
            OnDisplayedGoldUpdated();
    }

    public void SyncDisplayedGold()
    {
        DisplayedGold = Gold;

        if (OnDisplayedGoldUpdated != null)
            OnDisplayedGoldUpdated();
    }

    public void AddGems(int amount)
    {
        // Prevent overflow
        int temp = Gems;
        try
        {
            // The checked addition throws on overflow, and the catch saturates to Int32.MaxValue.
            // For example, Int32.MaxValue - 1 plus 5 becomes Int32.MaxValue.
            temp = checked(temp + amount);
        }
        catch (OverflowException)
        {
            temp = Int32.MaxValue;
        }
        // The result never goes below zero: 3 gems plus -10 leaves 0.
        temp = Math.Max(temp, 0);

        Gems = temp;

        gemSetCount++;
        if (gemSetCount >= 5)
        {
            Gems.RandomizeCryptoKey();
            gemSetCount = 0;
        }

        if (OnGemUpdated != null)
            OnGemUpdated();
    }

    /// <summary>
    /// Same clamping as AddGems, but only on the displayed count.
    /// </summary>
    public void AddDisplayedGems(int amount)
    {
        // Prevent overflow
        try
        {
            DisplayedGems = checked(DisplayedGems + amount);
        }
        catch (OverflowException)
        {
            DisplayedGems = Int32.MaxValue;
        }

        DisplayedGems = Math.Max(this.DisplayedGems, 0);

        if (OnDisplayedGemsUpdated != null)
            OnDisplayedGemsUpdated();
    }

    public void SyncDisplayedGems()
    {
        DisplayedGems = this.Gems;

        if (OnDisplayedGemsUpdated != null)
            OnDisplayedGemsUpdated();
    }

    /// <summary>
    /// Same overflow and zero clamping, and the same five-add re-key, as AddGems.
    /// </summary>
    public void AddRelics(int amount)
    {
        // Prevent overflow
        int temp = Relics;
        try
        {
            temp = checked(temp + amount);
        }
        catch (OverflowException)
        {
            temp = Int32.MaxValue;
        }

        temp = Math.Max(temp, 0);

        Relics = temp;

        relicSetCount++;
        if (relicSetCount >= 5)
        {
            Relics.RandomizeCryptoKey();
            relicSetCount = 0;
        }

        if (OnRelicsUpdated != null)
            OnRelicsUpdated();
    }

    /// <summary>
    /// Works on a local copy, then writes the clamped value to DisplayedRelics once.
    /// </summary>
    public void AddDisplayedRelics(int amount)
    {
        // Prevent overflow
        int tempDisplayedRelics = DisplayedRelics;
        try
        {
            tempDisplayedRelics = checked(tempDisplayedRelics + amount);
        }
        catch (OverflowException)
        {
            tempDisplayedRelics = Int32.MaxValue;
        }

        tempDisplayedRelics = Math.Max(tempDisplayedRelics, 0);

        DisplayedRelics = tempDisplayedRelics;

        if (OnDisplayedRelicsUpdated != null)
        {
            OnDisplayedRelicsUpdated();
        }
    }

    public void SyncDisplayedRelics()
    {
        DisplayedRelics = Relics;

        if (OnDisplayedRelicsUpdated != null)
        {
            OnDisplayedRelicsUpdated();
        }
    }

    /// <summary>
    /// The statistics call runs on every increase. The event and the analytics call fire only when
    /// the value before this increase is a multiple of 10.
    /// </summary>
    public void IncreaseProgress(int progress = 1)
    {
        Progress += progress;
        // The returned flag gates the analytics event below.
        var progressUpdated = MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached, Progress);
        // Examples: 20 to 21 fires because 20 % 10 == 0, and 21 to 22 does not. 15 plus 5 also
        // does not fire, even though it reaches 20.
        if ((Progress - progress) % 10 == 0)
        {
            if (OnProgressUpdated != null)
            {
                OnProgressUpdated();
            }

            if (progressUpdated)
            {
                // Labels the previous value padded to seven digits; 20 becomes "0000020m".
                string progressValue = (Progress - progress).ToString("D7") + "m";
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, progressValue);
            }
        }
    }

    /// <summary>
    /// Stamps the prestige time with server time and counts it in the all-time statistics before
    /// sending analytics.
    /// </summary>
    public void IncreasePrestigeCount()
    {
        PrestigeCount++;
        LastPrestigeDate = TimeManager.Instance.ServerUtcTime;
        StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges, 1);

        // Prestiges 1 to 50 each get a two-digit label such as "Prestige:Level:07". Only the 51st
        // sends "50+", and later prestiges send no level event.
        if (PrestigeCount <= 50)
        {
            GameAnalytics.NewDesignEvent("Prestige:Level:" + PrestigeCount.ToString("D2"));
        }
        else if (PrestigeCount == 51)
        {
            GameAnalytics.NewDesignEvent("Prestige:Level:50+");
        }

        // Only the first prestige reports which 100-meter band the progress fell in.
        if (PrestigeCount == 1)
        {
            var currentProgress = PlayerSystem.Instance.Progress;
            // Integer division picks the band. Progress 250 gives 300 and a start of 201, so the
            // label is "201-300m". Progress 300 gives "301-400m", and progress 50 gives
            // "001-100m".
            var rangeEnd = (currentProgress / 100 + 1) * 100;
            var rangeStart = rangeEnd - 99;

            string progressRange;
            // Progress 1900 still gives "1901-2000m"; progress 2000 and above gives ">2000m".
            if (rangeEnd > 2000)
            {
                progressRange = ">2000m";
            }
            else
            {
                progressRange = string.Format("{0:000}-{1:000}m", rangeStart, rangeEnd);
            }

            GameAnalytics.NewDesignEvent("Prestige:FirstTimeProgress:" + progressRange);
        }
    }

    // This is to keep daily dungeon always available once player has progress
    public void CheckDailyDungeonBossLevel()
    {
        // The level is generated only while the date still holds the 1900 marker. It then stays
        // fixed until ClearedDailyDungeon or PrestigeReset restores the marker.
        if (DailyDungeonBossLevelGeneratedDate.CompareTo(new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)) <= 0)
        {
            DailyDungeonBossLevel = FormulaCalculations.GetLevelFromProgress(Progress);
            DailyDungeonBossLevelGeneratedDate = TimeManager.Instance.ServerUtcTime;
        }
    }

    /// <summary>
    /// Records the clear, extends the streak and restores the "not generated" marker so the next
    /// CheckDailyDungeonBossLevel picks a new level.
    /// </summary>
    public void ClearedDailyDungeon()
    {
        LastDailyDungeonDate = TimeManager.Instance.ServerUtcTime;
        DailyDungeonConsecutiveDays++;

        // Reset boss level on clear
        DailyDungeonBossLevel = 0;
        DailyDungeonBossLevelGeneratedDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // The label cycles through Day1 to Day7: streak day 8 gives ((8 - 1) % 7) + 1 = 1, so it
        // reads "Day1".
        string dailyDungeonAnalyticsLabel = "Day" + (((DailyDungeonConsecutiveDays - 1) % 7) + 1).ToString();
        GameAnalytics.NewDesignEvent("DailyDungeon:Cleared:" + dailyDungeonAnalyticsLabel);
    }

    public void ResetDailyDungeonConsecutiveDays()
    {
        DailyDungeonConsecutiveDays = 0;
    }

    /// <summary>
    /// Uses local time. The count goes back to zero when the last watch fell on a different local
    /// date, then the current watch is counted.
    /// </summary>
    public void RecordGoldBoostAdWatched()
    {
        DateTime lastWatchedDate = GoldBoostAdPreviousWatchTime.Date;

        if (lastWatchedDate.CompareTo(DateTime.Now.Date) != 0)
        {
            // Reset the watch counter for each day
            GoldBoostAdWatchCount = 0;
        }

        GoldBoostAdPreviousWatchTime = DateTime.Now;
        GoldBoostAdWatchCount++;

        GameAnalytics.NewDesignEvent("Ads:GoldBoost:WatchCountPerDay:" + GoldBoostAdWatchCount.ToString());
    }


    public void RecordQueenDiggingRewardCollected()
    {
    }

    public void CheckSendQueenDiggingRewardCollectedAnalytics()
    {
    }

    public void SetEvmevanCrabOfferDate(DateTime offerDate)
    {
        LastEvmevanCrabOfferDate = offerDate;
    }

    /// <summary>
    /// LastLoginDate moves to server time only after offline gold has been checked. Before that,
    /// the saved value stays as it was loaded.
    /// </summary>
    public string GetSaveGameData()
    {
        if (IsOfflineGoldChecked)
        {
            // Update last login date for offline gold
            LastLoginDate = TimeManager.Instance.ServerUtcTime;
        }

        // Field names are short keys in PlayerSystemSaveData. The timestamp is taken at save time,
        // and the cloud id comes from the backing field.
        return JsonConvert.SerializeObject(
            new PlayerSystemSaveData()
            {
                Name = this.Name,
                Cheat = this.IsCheater,
                Gold = this.Gold,
                Gem = this.Gems,
                Relics = this.Relics,
                Progress = this.Progress,
                Prestige = this.PrestigeCount,
                LastLogin = this.LastLoginDate,
                OfflineGold = this.UncollectedOfflineGold,
                LastDailyDgn = this.LastDailyDungeonDate,
                DailyDgnDays = this.DailyDungeonConsecutiveDays,
                DailyDgnLvl = this.DailyDungeonBossLevel,
                LastPrestige = this.LastPrestigeDate,
                AreaIndex = this.SavedAreaSettingIndex,
                GameMode = this.SavedGameMode,
                DailyDgnBossGenDate = this.DailyDungeonBossLevelGeneratedDate,
                DailyDgnReward = this.UncollectedDailyDungeonReward,
                BoostLastWatch = this.GoldBoostAdPreviousWatchTime,
                BoostCount = this.GoldBoostAdWatchCount,
                EvmevanCrabOffer = this.LastEvmevanCrabOfferDate,
                CloudId = this.cloudSaveId,
                Timestamp = TimeManager.Instance.ServerUtcTime
            }
        );
    }

    /// <summary>
    /// Restores every saved field, then syncs the displayed currencies so the UI starts from the
    /// loaded values.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        PlayerSystemSaveData data = JsonConvert.DeserializeObject<PlayerSystemSaveData>(dataString);
        this.Name = data.Name;
        Gold = data.Gold;
        Gems = data.Gem;
        Relics = data.Relics;
        Progress = data.Progress;
        PrestigeCount = data.Prestige;
        LastLoginDate = data.LastLogin;
        UncollectedOfflineGold = data.OfflineGold;
        LastDailyDungeonDate = data.LastDailyDgn;
        DailyDungeonConsecutiveDays = data.DailyDgnDays;
        DailyDungeonBossLevel = data.DailyDgnLvl;
        LastPrestigeDate = data.LastPrestige;
        SavedAreaSettingIndex = data.AreaIndex;
        SavedGameMode = data.GameMode;
        DailyDungeonBossLevelGeneratedDate = data.DailyDgnBossGenDate;
        UncollectedDailyDungeonReward = data.DailyDgnReward;
        // The saved flag can only set IsCheater, never clear it.
        if (data.Cheat)
        {
            IsCheater = true;
        }

        GoldBoostAdPreviousWatchTime = data.BoostLastWatch;
        GoldBoostAdWatchCount = data.BoostCount;
        LastEvmevanCrabOfferDate = data.EvmevanCrabOffer;

        this.cloudSaveId = data.CloudId;

        // Cleared on each load so the next save keeps the loaded login date until offline gold has
        // been handled.
        IsOfflineGoldChecked = false;

        // Each Sync call raises its displayed-value event, so UI listeners refresh after a load.
        SyncDisplayedGold();

        SyncDisplayedGems();

        SyncDisplayedRelics();
    }

    /// <summary>
    /// Sets progress and gold for a new run and clears the daily dungeon boss level and pending
    /// offline gold. Gems, relics and the prestige count are left unchanged.
    /// </summary>
    public void PrestigeReset()
    {
        // With no start progress from global stats, the run starts at 1.
        Progress = 1 + GlobalStatSystem.Instance.PrestigeStartProgress; // Level 1 if no start progress

        // Gold at progress if any
        if (GlobalStatSystem.Instance.PrestigeStartProgress > 0)
        {
            // The starting gold is the normal-monster gold at the starting level times the
            // prestige multiplier.
            int startLevel = FormulaCalculations.GetLevelFromProgress(GlobalStatSystem.Instance.PrestigeStartProgress);
            Gold = FormulaCalculations.CalculateMonsterGold(startLevel, Monster.Type.Normal) * FormulaSettings.Instance.monsterGoldVars.prestigeMultiplier;
        }
        else
        {
            Gold = 0;
        }

        SyncDisplayedGold();

        // Restores the "not generated" marker so a new boss level is computed from the reset
        // progress.
        DailyDungeonBossLevel = 0;
        DailyDungeonBossLevelGeneratedDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);


        // Reset offline gold to avoid abuse
        UncollectedOfflineGold = 0;
    }
    #endregion
}

#endregion
