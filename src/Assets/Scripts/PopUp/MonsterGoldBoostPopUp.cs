/*
 * Shows the state of the monster gold boost power-up and lets the player watch a video ad to
 * switch it on. Init caches the power-up and wires the buttons. PrepareBeforeShowPopUp calls
 * UpdateDisplay to choose between the active and inactive groups, and while the boost runs Update
 * redraws the countdown every frame. Tapping watch ad checks the network and whether an ad is
 * available, then disables the buttons. The ad callback records the watch, activates the boost and
 * calls UpdateDisplay, which enables the close button again.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class MonsterGoldBoostPopUp : PopUp
{

	public SpriteButton watchAdButton;
	public SpriteButton okButton;
    public tk2dTextMesh timeText;
    public GameObject activeGroup;
    public GameObject inactiveGroup;

    private PowerUp powerUp;

    //***********
    // Functions
    //***********

    public override void Init()
    {
        base.Init();

        // Cached once here, so Update and UpdateDisplay assume Init has run before the pop-up is
        // shown.
        powerUp = PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp;

        closeButton.OnClick += CloseButtonClickHandler;

		watchAdButton.OnClick += WatchAdButtonClickHandler;
        okButton.OnClick += CloseButtonClickHandler;
    }

    void Update()
    {
        if (powerUp.IsActive)
        {
            // The time text is refreshed only while the boost is active, from the remaining
            // seconds converted to a minutes string.
            timeText.SetText(DateTimeEx.SecondsToMinutesString(powerUp.DurationRemaining), false);
        }
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        // update displays
        UpdateDisplay();
    }

    protected void UpdateDisplay()
    {
        if (powerUp.IsActive)
        {
            // show active, disable watch ad
            activeGroup.SetActive(true);
            inactiveGroup.SetActive(false);
            // The ad cannot be watched again while the boost is already running.
            watchAdButton.IsEnabled = false;
        }
        else
        {
            // show inactive, enable watch ad
            activeGroup.SetActive(false);
            inactiveGroup.SetActive(true);
            watchAdButton.IsEnabled = true;
        }

        // Set in both branches so that a close button disabled by WatchAdButtonClickHandler comes
        // back once the display updates after the ad.
        closeButton.IsEnabled = true;
    }

    protected void WatchAdButtonClickHandler()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // No internet, return
            closeButton.IsEnabled = true;
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
            return;
        }

        // Both buttons are disabled while the ad plays, so the player cannot close the pop-up or
        // start a second ad before the callback arrives.
        closeButton.IsEnabled = false;
        watchAdButton.IsEnabled = false;

        if (AdManager.Instance.CheckVideoAdsAvailable("goldboost"))
        {
            AdManager.Instance.ShowVideoAds("goldboost", ShowVideoAdCallback);
        }
        else
        {
            // Only the close button is enabled again here, so the watch ad button stays off until
            // UpdateDisplay runs on the next show.
            closeButton.IsEnabled = true;
            UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title"), Language.Get("ui_text_noads_desc"), SpriteSettingManager.Instance.internetRequiredSprite);
        }
    }

    private void ShowVideoAdCallback(AdManager.VideoAdResult result)
    {
        // A timeout is treated like success, so the reward is still granted.
        if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT)
        {
            // record ad watched
            PlayerSystem.Instance.RecordGoldBoostAdWatched();

	        // The watch is recorded before this check, so it counts even when the boost cannot
	        // activate.
	        if (PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp.CanActivate())
			{
				PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp.Activate();

				UpdateDisplay();
			}
		}
        else if (result == AdManager.VideoAdResult.NO_INTERNET)
        {
            // The watch ad button stays disabled in this branch and in the error branch.
            closeButton.IsEnabled = true;
            UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_noads_title"), Language.Get("ui_text_noads_desc"), SpriteSettingManager.Instance.internetRequiredSprite);
        }
        else // error
        {
            closeButton.IsEnabled = true;
            UIManager.Instance.DisplayGeneralMessagePopUp(Language.Get("ui_text_genericerror_title"), Language.Get("ui_text_genericerror_desc"), SpriteSettingManager.Instance.internetRequiredSprite);
        }
    }
}
