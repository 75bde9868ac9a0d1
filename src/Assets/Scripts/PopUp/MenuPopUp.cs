/*
 * Main menu pop-up that mostly forwards button presses to PopUpManager or UIManager to open other
 * pop-ups or platform screens. Init makes the achievement and crystal alert icons children of the
 * settings button's alert icon. The free pearl text stays visible while any of the four follow
 * rewards is unclaimed. Showing the menu resets the interstitial chance, and each BringToFront
 * tries to show an interstitial ad.
 */
using UnityEngine;

public class MenuPopUp : PopUp
{
    [Header("Buttons")]
    public tk2dUIItem crystalsButton;

    [Header("Others")]
    public AlertIcon achievementButtonAlertIcon;
    public AlertIcon evolutionButtonAlertIcon;
    public AlertIcon crystalButtonAlertIcon;
    public GameObject freePearlTextObject;

    //***********
    // Functions
    //***********
    public override void Init()
    {
        base.Init();

        // Only these two icons are linked to the settings button icon; evolutionButtonAlertIcon is
        // not.
        UIManager.Instance.settingsButtonAlertIcon.AddChild(achievementButtonAlertIcon);
        UIManager.Instance.settingsButtonAlertIcon.AddChild(crystalButtonAlertIcon);
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        // only shows when player has not followed
        freePearlTextObject.SetActiveWithCheck(!
            (RewardManager.Instance.IsFollowFacebookRewarded &&
            RewardManager.Instance.IsFollowInstagramRewarded &&
            RewardManager.Instance.IsFollowTwitterRewarded &&
            RewardManager.Instance.IsFollowYoutubeRewarded));
    }

    public override void ShowPopUp()
    {
        base.ShowPopUp();

        // reset this so event fires at least once when going to the menu from the game
        AdManager.Instance.ResetInterstitialChance();
    }

    public override void BringToFront()
    {
        base.BringToFront();

        // Called after base.BringToFront, so every return to the menu gets one interstitial
        // attempt.
        AdManager.Instance.ShowInterstitialWithChance();

        // only shows when player has not followed
        freePearlTextObject.SetActiveWithCheck(!
            (RewardManager.Instance.IsFollowFacebookRewarded &&
            RewardManager.Instance.IsFollowInstagramRewarded &&
            RewardManager.Instance.IsFollowTwitterRewarded &&
            RewardManager.Instance.IsFollowYoutubeRewarded));
    }

    /// <summary>
    /// The Show and Open methods below each make a single forwarding call and keep no state of
    /// their own.
    /// </summary>
    public void ShowSettingsPopUp()
    {
	    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.SETTINGS);
    }

    public void ShowAchievementsPopUp()
    {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ACHIEVEMENTS);
    }

    public void ShowEvolutionPopUp()
    {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.EVOLUTIONS);
    }

    public void ShowCrystalsPopUp()
    {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.CRYSTAL);
    }

    public void ShowStatisticsPopUp()
    {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.STATISTICS);
    }

    public void ShowCreditsPopUp()
    {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.CREDITS);
    }

    public void ShowHelpPopUp()
    {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.HELP);
    }

    public void ShowFollowUsPopUp()
    {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.FOLLOW_US);
    }

    public void ShowGameServiceAchievementUI()
    {
        UIManager.Instance.ShowGameServiceAchievementUI();
    }

    public void ShowMoreGames()
    {
        UIManager.Instance.ShowMoreGames();
    }

    public void OpenRateAppUrl()
    {
        UIManager.Instance.OpenRateAppUrl();
    }
}
