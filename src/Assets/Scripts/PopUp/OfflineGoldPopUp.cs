/*
 * Offers the gold earned while the game was closed, which can be raised by the gold boost's super
 * state and by watching a video ad. PrepareBeforeShowPopUp computes the boost extra, animates the
 * total and resets the buttons. A successful ad callback computes the ad extra and swaps the
 * collect buttons for the ad-reward button. Each collect handler adds its extras into
 * UncollectedOfflineGold before asking GameManager to collect. The boost extra is set only on
 * show, so every later handler depends on that step having run.
 */
using DG.Tweening;
using UnityEngine;
using GameAnalyticsSDK;

public class OfflineGoldPopUp : PopUp
{
    public SpriteButton watchAdButton;
    public SpriteButton collectButton;
    public IconText goldText;

    public SpriteButton collectAdRewardButton;

    public GameObject goldBoostIconObject;

    /// <summary>
    /// Set only by a successful ad callback and paid out only by CollectAdRewardButtonClickHandler.
    /// </summary>
    private double adRewardExtraGold;
    /// <summary>
    /// Recomputed on every show and zero when the boost is not super active. Both collect handlers
    /// add it.
    /// </summary>
    private double clawOfMidasExtraGold;

    //***********
    // Functions
    //***********

    public override void Init()
    {
        base.Init();

        watchAdButton.OnClick += WatchAdButtonClickHandler;
        collectButton.OnClick += CollectButtonClickHandler;
        collectAdRewardButton.OnClick += CollectAdRewardButtonClickHandler;
    }

    protected void WatchAdButtonClickHandler()
    {
        // Recorded on every tap, before the network check.
        GameAnalytics.NewDesignEvent("Ads:QueenGold:Watched");

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // No internet, return
            closeButton.IsEnabled = true;
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
            return;
        }

        // Collecting is blocked while the ad plays.
        watchAdButton.IsEnabled = false;
        collectButton.IsEnabled = false;

        if (AdManager.Instance.CheckVideoAdsAvailable("offlinegold"))
        {
            AdManager.Instance.ShowVideoAds("offlinegold", ShowVideoAdCallback);
        }
        else
        {
            // Only collect is enabled again, so the player can still take the unboosted gold.
            collectButton.IsEnabled = true;
            UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title"), Language.Get("ui_text_noads_desc"), SpriteSettingManager.Instance.internetRequiredSprite);
        }
    }

    private void ShowVideoAdCallback(AdManager.VideoAdResult result)
    {
        if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT)
        {
            // The ad bonus multiplies the boosted total. For example, with base 1000, boost extra
            // 500 and a multiplier of 2, the result is round(1500 × 2) = 3000.
            double newRewardExtraGold = System.Math.Round((PlayerSystem.Instance.UncollectedOfflineGold + clawOfMidasExtraGold) * FormulaSettings.Instance.monsterGoldVars.offlineGoldBonusMultiplier);

            // The count-up starts from base plus boost extra, the value where the show tween ends.
            double displayedOfflineGold = PlayerSystem.Instance.UncollectedOfflineGold + clawOfMidasExtraGold;

            goldText.SetText(NumberUtils.ToGameDisplayString(displayedOfflineGold), true);

            adRewardExtraGold = newRewardExtraGold;

            collectButton.gameObject.SetActive(false);
            watchAdButton.gameObject.SetActive(false);
            collectAdRewardButton.gameObject.SetActive(true);
            // The reward button stays disabled until the one-second count-up below finishes and
            // its callback enables it.
            collectAdRewardButton.IsEnabled = false;

            DOTween.Sequence()
                .Append(DOTween.To(() => { return displayedOfflineGold; }, x => { displayedOfflineGold = x; goldText.SetText(NumberUtils.ToGameDisplayString(displayedOfflineGold), true); }, displayedOfflineGold + newRewardExtraGold, 1))
                .AppendCallback(() =>
                {
                    collectAdRewardButton.IsEnabled = true;
                });
        }
        else if (result == AdManager.VideoAdResult.NO_INTERNET)
        {
            collectButton.IsEnabled = true;
            UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title"), Language.Get("ui_text_noads_desc"), SpriteSettingManager.Instance.internetRequiredSprite);
        }
        else // error
        {
            collectButton.IsEnabled = true;
            UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_genericerror_title"), Language.Get("ui_text_genericerror_desc"), SpriteSettingManager.Instance.internetRequiredSprite);
        }
    }

    protected void CollectButtonClickHandler()
    {
        collectButton.IsEnabled = false;

        // Added before CollectOfflineGold so that the collection pays the boost extra as well.
        PlayerSystem.Instance.UncollectedOfflineGold += clawOfMidasExtraGold;

        GameManager.Instance.CollectOfflineGold();
        HidePopUp();
    }

    protected void CollectAdRewardButtonClickHandler()
    {
        collectAdRewardButton.IsEnabled = false;

        // In the example above, 3000 + 500 is added to the base of 1000, and 4500 is collected.
        PlayerSystem.Instance.UncollectedOfflineGold += adRewardExtraGold + clawOfMidasExtraGold;

        GameManager.Instance.CollectOfflineGold();
        HidePopUp();
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        // The text starts at the base amount. When the boost is super active, the tween below
        // counts it up.
        goldText.SetText(NumberUtils.ToGameDisplayString(PlayerSystem.Instance.UncollectedOfflineGold), true);

        if (PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp.IsSuperActive)
        {
            // For example, a base of 1000 with a multiplier of 0.5 gives a boost extra of 500.
            clawOfMidasExtraGold = System.Math.Round(PlayerSystem.Instance.UncollectedOfflineGold * FormulaSettings.Instance.monsterGoldVars.monsterGoldBoostMultiplier);

            double displayedOfflineGold = PlayerSystem.Instance.UncollectedOfflineGold;

            DOTween.Sequence()
                .Append(DOTween.To(() => { return displayedOfflineGold; }, x => { displayedOfflineGold = x; goldText.SetText(NumberUtils.ToGameDisplayString(displayedOfflineGold), true); }, displayedOfflineGold + clawOfMidasExtraGold, 1));

            goldBoostIconObject.SetActiveWithCheck(true);
        }
        else
        {
            clawOfMidasExtraGold = 0;

            goldBoostIconObject.SetActiveWithCheck(false);
        }

        // This restores the first-stage buttons, because an earlier ad flow may have left only the
        // reward button visible.
        collectButton.gameObject.SetActive(true);
        watchAdButton.gameObject.SetActive(true);
        collectAdRewardButton.gameObject.SetActive(false);
        
        GameAnalytics.NewDesignEvent("Ads:QueenGold:Shown");
    }

    public override void EnableButtons()
    {
        base.EnableButtons();
        // Only watch ad and collect are toggled here, and the ad-reward button keeps its own
        // enabled state.
        watchAdButton.IsEnabled = true;
        collectButton.IsEnabled = true;
    }

    public override void DisableButtons()
    {
        base.DisableButtons();
        watchAdButton.IsEnabled = false;
        collectButton.IsEnabled = false;
    }
}
