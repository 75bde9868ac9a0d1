/// <summary>
/// Rating prompt built on OptionPopUp. Each show resets it to the yes and no buttons with collect
/// hidden. Yes marks the rating as asked, grants the reward, opens the rate URL and swaps to the
/// collect button. Collect plays a gem effect sized by the reward amount, then hides. No only marks
/// the rating as asked.
/// </summary>
public class RateAppPopUp : OptionPopUp
{
	public SpriteButton collectButton;

	public override void Init()
	{
		base.Init();
		collectButton.OnClick += CollectButtonClickHandler;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		yesButton.gameObject.SetActive(value: true);
		noButton.gameObject.SetActive(value: true);
		collectButton.gameObject.SetActive(value: false);
	}

	private void CollectButtonClickHandler()
	{
		MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.RateAppReward.amount, 10, null, -40f);
		HidePopUp();
	}

	protected override void YesButtonClickHandler()
	{
		base.YesButtonClickHandler();
		MonoSingleton<RewardManager>.Instance.HasAskedForRating = true;
		MonoSingleton<RewardManager>.Instance.GiveRateAppReward();
		MonoSingleton<UIManager>.Instance.OpenRateAppUrl();
		yesButton.gameObject.SetActive(value: false);
		noButton.gameObject.SetActive(value: false);
		collectButton.gameObject.SetActive(value: true);
	}

	protected override void NoButtonClickHandler()
	{
		base.NoButtonClickHandler();
		MonoSingleton<RewardManager>.Instance.HasAskedForRating = true;
	}
}
