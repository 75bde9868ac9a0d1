/*
 * Grants in-game rewards, runs the weighted digging-reward draw, and keeps the one-time
 * social-follow and rating flags. GiveReward turns a RewardItem into a real grant through
 * PlayerSystem or CrystalManager and returns a RewardData record of what was given.
 * GetRandomDiggingReward draws ids from a shuffled bag built by GenerateDiggingRewardDropSet, and
 * that bag is saved to PlayerPrefs under its own key. The follow and rating flags go through the
 * separate JSON that the save system asks for. init must run first, because every method reads
 * rewardVars and the id lookup that it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class RewardItem
{
    public enum RewardType
    {
        GoldByMonster,
        Gem,
        Relic,
        Crystal
    }
    public RewardType type;
    public int amount;
}

public class RewardData
{
    public RewardItem.RewardType type;
    public int amount;
}

public class GoldRewardData : RewardData
{
    public double goldAmount;
}

public class CrystalRewardData : RewardData
{
    public CrystalData[] crystalDataList;
}

public class RewardManager : MonoSingleton<RewardManager>, ISaveGameDataHandler
{
    const string DROPSET_SAVEKEY = "DIG_DROP";
    const int DROPSET_VERSION = 1;

    public bool IsFollowFacebookRewarded { get; private set; }
    public bool IsFollowTwitterRewarded { get; private set; }
    public bool IsFollowYoutubeRewarded { get; private set; }
    public bool IsFollowInstagramRewarded { get; private set; }

    public bool ShouldAskForRating { get { return MonoSingleton<TutorialManager>.Instance.HasGiftedMassiveGold && HasAskedForRating == false; } }

    bool _hasAskedForRating;
    public bool HasAskedForRating
    {
        get
        {
            // Reads PlayerPrefs only while the cached value is false. Once it is true it stays
            // cached, while a stored 0 is read again on every get.
            if(_hasAskedForRating == false && PlayerPrefs.HasKey("RATE_US_POPUP"))
            {
                _hasAskedForRating = PlayerPrefs.GetInt("RATE_US_POPUP", 0) == 1;
            }
            return _hasAskedForRating;
        }
        set { _hasAskedForRating = value; }
    }


    FormulaSettings.RewardVariables rewardVars;
    Dictionary<int, DiggingRewardData> diggingRewardDataList = new Dictionary<int, DiggingRewardData>();
    List<int> diggingRewardDropSet = new List<int>();

    /// <summary>
    /// Fills the id lookup from config, so Add throws if two digging rewards share an id.
    /// Registration with the save system comes last, so the lookup and rewardVars are ready before
    /// any load reaches this object.
    /// </summary>
    override protected void init()
    {
        base.init();

        rewardVars = FormulaSettings.Instance.rewardVars;

        for (int i = 0; i < rewardVars.diggingRewards.Length; i++)
        {
            diggingRewardDataList.Add(rewardVars.diggingRewards[i].id, rewardVars.diggingRewards[i]);
        }
        SaveGameSystem.Instance.RegisterSaveGameData("Reward", this);
    }

    public RewardItem RateAppReward { get { return rewardVars.rateReward; } }

    public RewardItem FollowReward { get { return rewardVars.followReward; } }

    /// <summary>
    /// The result's runtime type depends on the case: GoldRewardData carries the computed gold and
    /// CrystalRewardData carries the crystals granted. A type that matches no case leaves the
    /// result null.
    /// </summary>
    public RewardData GiveReward(RewardItem rewardItem)
    {
        RewardData rewardReceived = null;

        switch (rewardItem.type)
        {
            case RewardItem.RewardType.GoldByMonster:
                int level = FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress);
                double goldAmount = FormulaCalculations.CalculateMonsterGold(level, Monster.Type.Normal);
                // amount is a percentage of one normal monster's gold at the player's level. For
                // example, 250 gold with amount 40 gives 250 / 100 * 40 = 100.
                goldAmount = goldAmount / 100 * rewardItem.amount;
                // Math.Round uses round-half-to-even, so 2.5 becomes 2. The floor of 1 means a
                // tiny result such as 0.36 still pays 1 gold.
                goldAmount = System.Math.Max(System.Math.Round(goldAmount), 1);
                PlayerSystem.Instance.AddGold(goldAmount);

                rewardReceived = new GoldRewardData();
                rewardReceived.type = rewardItem.type;
                rewardReceived.amount = rewardItem.amount;
                (rewardReceived as GoldRewardData).goldAmount = goldAmount;

                break;

            case RewardItem.RewardType.Gem:

                PlayerSystem.Instance.AddGems(rewardItem.amount);

                rewardReceived = new RewardData();
                rewardReceived.type = rewardItem.type;
                rewardReceived.amount = rewardItem.amount;
                break;

            case RewardItem.RewardType.Relic:
                PlayerSystem.Instance.AddRelics(rewardItem.amount);
                rewardReceived = new RewardData();
                rewardReceived.type = rewardItem.type;
                rewardReceived.amount = rewardItem.amount;
                break;

            case RewardItem.RewardType.Crystal:
                // amount is a crystal count: each one is a fresh random crystal that is acquired
                // before the next is drawn. An amount of 0 grants nothing and returns an empty
                // array.
                var crystalDataList = new CrystalData[rewardItem.amount];

                for (int i = 0; i < crystalDataList.Length; i++)
                {
                    crystalDataList[i] = MonoSingleton<CrystalManager>.Instance.GetRandomNewCrystal();
                    MonoSingleton<CrystalManager>.Instance.AcquireCrystal(crystalDataList[i]);
                }

                rewardReceived = new CrystalRewardData();
                rewardReceived.type = rewardItem.type;
                rewardReceived.amount = rewardItem.amount;
                (rewardReceived as CrystalRewardData).crystalDataList = crystalDataList;

                break;
        }
        return rewardReceived;
    }

    public bool GiveFacebookReward()
    {
        // The flag is set only after the grant, so the reward pays once per save. Later calls
        // return false and grant nothing. The three sibling methods follow the same pattern.
        if (IsFollowFacebookRewarded == false)
        {
            GiveReward(rewardVars.followReward);
            //Analytics
            //Follow facebook
            AnalyticsManager.SendResourceEvent(
                AnalyticsManager.ResourceFlowType.Source,
                  "Pearl",
                  rewardVars.followReward.amount,
                  "PlayerReward",
                  "FollowFacebook");

            IsFollowFacebookRewarded = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool GiveTwitterReward()
    {
        if (IsFollowTwitterRewarded == false)
        {
            GiveReward(rewardVars.followReward);

            //Analytics
            //Follow Twitter
            AnalyticsManager.SendResourceEvent(
                AnalyticsManager.ResourceFlowType.Source,
                  "Pearl",
                  rewardVars.followReward.amount,
                  "PlayerReward",
                  "FollowTwitter");

            IsFollowTwitterRewarded = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool GiveInstagramReward()
    {
        if (IsFollowInstagramRewarded == false)
        {
            GiveReward(rewardVars.followReward);

            //Analytics
            //Follow Instagram
            AnalyticsManager.SendResourceEvent(
                AnalyticsManager.ResourceFlowType.Source,
                  "Pearl",
                  rewardVars.followReward.amount,
                  "PlayerReward",
                  "FollowInstagram");

            IsFollowInstagramRewarded = true;
            return true;
        }
        else
        {
            return false;
        }
    }


    public bool GiveYoutubeReward()
    {
        if (IsFollowYoutubeRewarded == false)
        {
            GiveReward(rewardVars.followReward);

            //Analytics
            //Follow Youtube
            AnalyticsManager.SendResourceEvent(
                AnalyticsManager.ResourceFlowType.Source,
                  "Pearl",
                  rewardVars.followReward.amount,
                  "PlayerReward",
                  "FollowYoutube");

            IsFollowYoutubeRewarded = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Unlike the follow rewards, nothing here records that the reward was given, so each call
    /// grants it again.
    /// </summary>
    public void GiveRateAppReward()
    {
        GiveReward(rewardVars.rateReward);
        //Analytics
        //Rate app
        AnalyticsManager.SendResourceEvent(
            AnalyticsManager.ResourceFlowType.Source,
              "Pearl",
              rewardVars.rateReward.amount,
              "PlayerReward",
              "RateApp");
    }

    /// <summary>
    /// Generate a new drop set for digging rewards. including every event's reward too.
    /// </summary>
    public void GenerateDiggingRewardDropSet()
    {
        var configDiggingRewardDataList = FormulaSettings.Instance.rewardVars.diggingRewards;

        diggingRewardDropSet.Clear();

        //Generate the drop list with all drop available including event and alltime drop.
        for (int i = 0; i < configDiggingRewardDataList.Length; i++)
        {
            // Each id is added weight times, so the draw odds match the weights. With A weight 3
            // and B weight 1, every four draws before a rebuild give A three times and B once. A
            // weight of 0 or less adds nothing, and at least one positive weight is needed because
            // the draw reads index 0.
            for (int j = 0; j < configDiggingRewardDataList[i].weight; j++)
            {
                diggingRewardDropSet.Add(configDiggingRewardDataList[i].id);
            }
        }

        // The ordered list is replaced by the shuffled result, so draws from the front come out in
        // random order.
        diggingRewardDropSet = diggingRewardDropSet.Shuffle<int>();
    }

    public RewardItem GetRandomDiggingReward()
    {
        RewardItem rewardItem = new RewardItem();

        //Always give the crystal on the first discovery
        if (MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedQueenDiggingRewardCollected) < 1)
        {
            rewardItem.type = RewardItem.RewardType.Crystal;
            rewardItem.amount = 1;

            return rewardItem;
        }


        // The bag refills only when empty, so every entry is used up before the weights are
        // applied again.
        if (diggingRewardDropSet.Count == 0)
        {
            GenerateDiggingRewardDropSet();
        }
        
        var index = 0; //first item by default
        var rewardId = diggingRewardDropSet[index];
        // Removing the drawn entry is what makes this a draw without replacement.
        diggingRewardDropSet.RemoveAt(index);

        // The id must still exist in the config loaded at init. A saved bag holding a removed id
        // would throw KeyNotFoundException here.
        var config = diggingRewardDataList[rewardId];

        // Maps between the two enums case by case. An unmatched value leaves the type at its
        // default, GoldByMonster.
        switch (config.rewardType)
        {
            case DiggingRewardData.RewardType.GoldByMonster: rewardItem.type = RewardItem.RewardType.GoldByMonster; break;
            case DiggingRewardData.RewardType.Gem: rewardItem.type = RewardItem.RewardType.Gem; break;
            case DiggingRewardData.RewardType.Relic: rewardItem.type = RewardItem.RewardType.Relic; break;
            case DiggingRewardData.RewardType.Crystal: rewardItem.type = RewardItem.RewardType.Crystal; break;
        }

        // Random.Range with int arguments excludes the maximum, hence the +1. For example, min 2
        // and max 5 yield 2 to 5 inclusive.
        rewardItem.amount = UnityEngine.Random.Range(config.minAmount, config.maxAmount + 1);

        return rewardItem;
    }

    private void SaveGameSystemGameSavedHandler()
    {
        SaveDiggingRewardDropSet();
    }

    private void SaveGameSystemGameLoadedHandler()
    {
        LoadDiggingRewardDropSet();
    }

    /// <summary>
    /// Stores two levels of JSON: the list is serialized to a string inside the dictionary, which
    /// is serialized again, giving for example {"VERSION":"1","DROP":"[3,1,2]"}. PlayerPrefs.Save
    /// writes it to disk at once.
    /// </summary>
    private void SaveDiggingRewardDropSet()
    {
        Dictionary<string, string> dropSetData = new Dictionary<string, string>();

        dropSetData.Add("VERSION", DROPSET_VERSION.ToString());
        dropSetData.Add("DROP", JsonConvert.SerializeObject(diggingRewardDropSet));

        PlayerPrefs.SetString(DROPSET_SAVEKEY, JsonConvert.SerializeObject(dropSetData));
        PlayerPrefs.Save();
    }

    private void LoadDiggingRewardDropSet()
    {
        if (PlayerPrefs.HasKey(DROPSET_SAVEKEY))
        {
            var saveDataString = PlayerPrefs.GetString(DROPSET_SAVEKEY);
            var saveData = JsonConvert.DeserializeObject<Dictionary<string, string>>(saveDataString);

            // If the version differs, the in-memory bag is kept unchanged. If the key is missing,
            // nothing loads. Either way, the next draw rebuilds the bag once it is empty.
            if (Convert.ToInt32(saveData["VERSION"]) == DROPSET_VERSION)
            {
                diggingRewardDropSet = JsonConvert.DeserializeObject<List<int>>(saveData["DROP"]);
            }
        }
    }

    public string GetSaveGameData()
    {
        RewardManagerSaveData saveData = new RewardManagerSaveData();

        saveData.Facebook = IsFollowFacebookRewarded;
        saveData.Twitter = IsFollowTwitterRewarded;
        saveData.Instagram = IsFollowInstagramRewarded;
        saveData.Youtube = IsFollowYoutubeRewarded;
        // Read through the getter, so a rating already recorded in PlayerPrefs is carried into the
        // save.
        saveData.Rate = HasAskedForRating;

        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        RewardManagerSaveData saveData = JsonConvert.DeserializeObject<RewardManagerSaveData>(dataString);

        IsFollowFacebookRewarded = saveData.Facebook;
        IsFollowTwitterRewarded = saveData.Twitter;
        IsFollowInstagramRewarded = saveData.Instagram;
        IsFollowYoutubeRewarded = saveData.Youtube;
        // Goes through the setter, which only fills the cached field. A false value here can still
        // become true on the next read if the PlayerPrefs key holds 1.
        HasAskedForRating = saveData.Rate;
    }
}
