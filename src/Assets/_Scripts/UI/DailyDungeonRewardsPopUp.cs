 /*
  * Runs the reward screen after a daily dungeon success, for a gem or crystal reward held in
  * PlayerSystem. PrepareBeforeShowPopUp loads the reward into currentReward and lays out the
  * matching frame. ShowPopUp then plays a victory tween before revealing that frame, and the
  * player either collects directly or watches a rewarded ad. A successful ad doubles gems or adds
  * a second crystal, then swaps both buttons for a single ad-collect button. CollectReward grants
  * gems at once, or sends crystals as particles toward the settings menu icon and grants them when
  * the particles arrive.
  */
 using UnityEngine;
using DG.Tweening;
using GameAnalyticsSDK;

public class DailyDungeonRewardsPopUp : PopUp
{
	public SpriteButton collectRewardButton;
	public SpriteButton watchAdButton;
	
	public GameObject gemRewardFrame;
	public tk2dTextMesh gemRewardAmountText;
	
	public GameObject crystalRewardFrame;
	public tk2dTextMesh crystalRewardAmountText;
	public tk2dBaseSprite crystalRewardSprite1;
	public tk2dBaseSprite crystalRewardSprite2;
	
	public Transform mainFrameTransform;
	
	public Transform victoryTransform;
	public ParticleSystem starsParticleEffect;

    public SpriteButton collectAdRewardButton;

    public CrystalParticle[] crystalParticles;

	/// <summary>
	/// Taken from PlayerSystem.UncollectedDailyDungeonReward during preparation and set to null
	/// after a collect, so later clicks and late ad callbacks do nothing; it refers to the same
	/// object as the stored reward, so doubling it here also changes what is later granted.
	/// </summary>
	private DailyDungeonManager.Reward currentReward;
	
	public override void Init()
	{
		base.Init();
		collectRewardButton.OnClick += CollectButtonClickHandler;
		watchAdButton.OnClick += WatchAdButtonClickHandler;
        // Shares the plain collect handler, because by the time this button appears the ad bonus
        // has already been applied to currentReward.
        collectAdRewardButton.OnClick += CollectButtonClickHandler;
	}
	
	public override void ShowPopUp()
	{
		base.ShowPopUp();
		
		victoryTransform.localScale = Vector3.zero;
		victoryTransform.gameObject.SetActive(true);
		
		mainFrameTransform.localScale = Vector3.zero;
		mainFrameTransform.gameObject.SetActive(true);
		
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.DAILY_DUNGEON_SUCCESS);

        // Timeline: the banner grows for 0.5 s, a 0.2 s pause, stars play for 1.5 s, the banner
        // shrinks in 0.2 s and the main frame grows in 0.2 s, so the reward appears about 2.6 s
        // after showing.
        DG.Tweening.DOTween.Sequence()
            .Append(victoryTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack))
            .AppendInterval(0.2f)
            .AppendCallback(() =>
        {
            starsParticleEffect.Play();
        })
            .AppendInterval(1.5f)
            .AppendCallback(() =>
        {
            starsParticleEffect.Stop();
        })
            .Append(victoryTransform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InOutCubic))
            .Append(mainFrameTransform.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutCubic));
	}
	
	protected override void OverlayClickHandler()
	{
		base.OverlayClickHandler();
	}
	
	private void CollectButtonClickHandler()
	{
		CollectReward();
	}
	
	/// <summary>
	/// Gems are granted at once and the stored reward cleared; crystals are granted only when the
	/// first crystal particle reaches the settings menu icon, after which the tutorial is
	/// triggered.
	/// </summary>
	private void CollectReward()
	{
		if (currentReward == null) return;
		if (currentReward.type == DailyDungeonManager.RewardType.Gem)
		{
			MonoSingleton<DailyDungeonManager>.Instance.GiveReward(currentReward);
			PlayerSystem.Instance.UncollectedDailyDungeonReward = null;
			MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(currentReward.amount, 10, null, -40f);
			HidePopUp();
		}
		else
		{
			crystalParticles[0].transform.position = crystalRewardSprite1.transform.position;
			crystalParticles[0].crystalSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(currentReward.crystalData[0]));
			crystalParticles[0].explosionParticle.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButtonIconSprite.transform);
			crystalParticles[0].explosionParticle.SetExplosion(Vector3.left, 200);
			crystalParticles[0].explosionParticle.OnTargetReached += ((ExplosionParticle particle) => {
				HidePopUp();
				// Reads the reward from PlayerSystem because currentReward is already null when
				// the particle arrives; clearing it afterwards makes any later arrival skip the
				// grant.
				if (PlayerSystem.Instance.UncollectedDailyDungeonReward != null)
				{
					MonoSingleton<DailyDungeonManager>.Instance.GiveReward(PlayerSystem.Instance.UncollectedDailyDungeonReward);
					PlayerSystem.Instance.UncollectedDailyDungeonReward = null;
					MonoSingleton<GameManager>.Instance.TriggerTutorial();
				}
				particle.gameObject.SetActive(false);
			});
			crystalParticles[0].gameObject.SetActive(true);
			crystalRewardSprite1.gameObject.SetActive(false);
			
			// A second crystal exists after the ad bonus sets amount to 2 and adds crystalData[1];
			// it flies alongside the first.
			if (currentReward.amount > 1)
			{
				crystalParticles[1].transform.position = crystalRewardSprite2.transform.position;
				crystalParticles[1].crystalSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(currentReward.crystalData[1]));
				crystalParticles[1].explosionParticle.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButtonIconSprite.transform);
				crystalParticles[1].explosionParticle.SetExplosion(Vector3.left, 200);
				crystalParticles[1].gameObject.SetActive(true);
				crystalRewardSprite2.gameObject.SetActive(false);
			}
			
			mainFrameTransform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InOutCubic);
		}
		
		currentReward = null;
	}
	
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// The stored reward must be non-null here, because its type is read right after.
		currentReward = PlayerSystem.Instance.UncollectedDailyDungeonReward;
		
		if (currentReward.type == DailyDungeonManager.RewardType.Gem) {
			gemRewardFrame.SetActive(true);
		}
		
		crystalRewardSprite1.gameObject.SetActive(true);
		crystalRewardSprite2.gameObject.SetActive(true);
		
		switch (currentReward.type)
		{
		case DailyDungeonManager.RewardType.Gem:
			gemRewardFrame.SetActive(true);
			crystalRewardFrame.SetActive(false);
			gemRewardAmountText.SetText(currentReward.amount.ToString());
			break;
		case DailyDungeonManager.RewardType.Crystal:
			gemRewardFrame.SetActive(false);
			crystalRewardFrame.SetActive(true);
			crystalRewardAmountText.SetText(currentReward.amount.ToString());
			var crystal0 = currentReward.crystalData[0];
			crystalRewardSprite1.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystal0));
			// A single crystal is centred at x 0; the ad bonus later moves it to -50 and places
			// the second at 50.
			crystalRewardSprite1.transform.SetLocalPositionX(0);
			crystalRewardSprite2.gameObject.SetActive(false);
			break;
		}
		
		mainFrameTransform.gameObject.SetActive(false);
		victoryTransform.gameObject.SetActive(false);
		
		// Restores the two-button layout, since an earlier ad may have left only the ad-collect
		// button visible.
		collectRewardButton.gameObject.SetActive(true);
		watchAdButton.gameObject.SetActive(true);
		collectAdRewardButton.gameObject.SetActive(false);
		
		this.watchAdButton.IsEnabled = true;
		this.collectRewardButton.IsEnabled = true;

		GameAnalytics.NewDesignEvent("Ads:DungeonReward:Shown");
	}
	
	protected void WatchAdButtonClickHandler()
	{
        GameAnalytics.NewDesignEvent("Ads:DungeonReward:Watched");
        
		// When offline, only the internet-required popup is shown and the reward is left
		// untouched.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			closeButton.IsEnabled = true;
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
			return;
		}
		
		// Both buttons stay disabled while the ad runs; the failure paths re-enable only the
		// collect button.
		this.watchAdButton.IsEnabled = false;
		this.collectRewardButton.IsEnabled = false;
		
		// Check if the ad is available
		if (MonoSingleton<AdManager>.Instance.CheckVideoAdsAvailable("dungeon"))
		{
			MonoSingleton<AdManager>.Instance.ShowVideoAds("dungeon", ShowVideoAdCallback);
		}
		else
		{
			this.collectRewardButton.IsEnabled = true;
			MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(
				Language.Get("ui_text_noads_title"),
				Language.Get("ui_text_noads_desc"),
				MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
		}
	}
	
	private void ShowVideoAdCallback(AdManager.VideoAdResult result)
	{
		// TIMEOUT is treated like SUCCESS and grants the bonus.
		if (result == AdManager.VideoAdResult.SUCCESS || result == AdManager.VideoAdResult.TIMEOUT) {
			// Disable buttons
            if (this.currentReward == null) return;
			this.collectRewardButton.gameObject.SetActive(false);
			this.watchAdButton.gameObject.SetActive(false);
            
			this.collectAdRewardButton.gameObject.SetActive(true);
			this.collectAdRewardButton.IsEnabled = false;
			
			if (currentReward.type == DailyDungeonManager.RewardType.Gem)
			{
				int gemAmount = currentReward.amount;
				gemRewardAmountText.SetText(gemAmount.ToString());
				// Example: 50 gems becomes 100, and the tween counts the text from 50 to 100 over
				// 1 s before enabling the ad-collect button, so a collect always sees the final
				// amount.
				currentReward.amount = currentReward.amount * 2;
				DOTween.Sequence()
					.Append(DOTween.To(()=>gemAmount, x=>{gemAmount = x; gemRewardAmountText.SetText(gemAmount.ToString());}, currentReward.amount, 1f))
					.AppendCallback(()=>{
						this.collectAdRewardButton.IsEnabled = true;
				});
			}
			else if (currentReward.type == DailyDungeonManager.RewardType.Crystal)
			{
				// amount is set to 2 rather than doubled; crystalData[1] is read right after
				// AddSecondCrystal, and CollectReward uses amount > 1 to launch the second
				// particle.
				currentReward.amount = 2;
				currentReward.AddSecondCrystal();
				crystalRewardAmountText.SetText(currentReward.amount.ToString());
				crystalRewardSprite2.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(currentReward.crystalData[1]));
				crystalRewardSprite2.transform.SetLocalPositionX(50);
				// Slides the first crystal from 0 to -50 over 0.5 s, reveals the second at 0.3 s,
				// then enables the ad-collect button.
				DOTween.Sequence()
					.Append(crystalRewardSprite1.transform.DOLocalMoveX(-50, 0.5f).SetEase(Ease.InOutSine))
					.InsertCallback(0.3f, () => {
						crystalRewardSprite2.gameObject.SetActive(true);
				})
					.AppendCallback(()=>{
						this.collectAdRewardButton.IsEnabled = true;
				});
			}
		} else if (result == AdManager.VideoAdResult.NOT_AVAILABLE) {
			this.collectRewardButton.IsEnabled = true;
			MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(
				Language.Get("ui_text_noads_title"),
				Language.Get("ui_text_noads_desc"),
				MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
		}
		else
        {

			// Any other result shows a generic error, and as with NOT_AVAILABLE the reward keeps
			// its original amount.
			this.collectRewardButton.IsEnabled = true;
			MonoSingleton<UIManager>.Instance.DisplayGeneralMessagePopUp(
				Language.Get("ui_text_genericerror_title"),
                Language.Get("ui_text_genericerror_desc"),
                MonoSingleton<SpriteSettingManager>.Instance.internetRequiredSprite);
		}
	}
	
	public override void EnableButtons()
	{
		base.EnableButtons();
		
		// The ad button is re-enabled only when a dungeon ad is available, while collect is always
		// re-enabled.
		if (MonoSingleton<AdManager>.Instance.CheckVideoAdsAvailable("dungeon"))
		{
			watchAdButton.IsEnabled = true;
		}
		
		this.collectRewardButton.IsEnabled = true;
	}
	
	public override void DisableButtons ()
	{
		base.DisableButtons();
		
		this.watchAdButton.IsEnabled = false;
		this.collectRewardButton.IsEnabled = false;
	}
}
