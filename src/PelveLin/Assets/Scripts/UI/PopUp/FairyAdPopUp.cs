/*
 * Popup advertising a fairy bonus, set with SetFairyBonus before showing, that can switch from its
 * yes/no buttons to a single collect button carrying a callback.
 */
using UnityEngine;

public class FairyAdPopUp : OptionPopUp {
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dBaseSprite iconSprite;

	public SpriteButton collectRewardButton;

	 private Fairy.Bonus currentFairyBonus;
	 private System.Action onCollectCallback;

	public void SetFairyBonus(Fairy.Bonus bonus) {
		currentFairyBonus = bonus;
	}

	public override void Init() {
		base.Init();

		collectRewardButton.OnClick += CollectRewardButtonClickHandler;
	}

	/// <summary>
	/// The callback is cleared after running, so repeated taps collect only once until
	/// ShowCollectButton supplies a new one.
	/// </summary>
	void CollectRewardButtonClickHandler() {
		if (onCollectCallback != null) {
			onCollectCallback();
			onCollectCallback = null;
		}
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();

		titleText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyBonusAdTitle(currentFairyBonus));
		descriptionText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyBonusAdDescription(currentFairyBonus));

		// Each open starts in yes/no mode, and ShowCollectButton has to be called afterwards to
		// offer collection.
		HideCollectButton();
	}

	public void ShowCollectButton(System.Action callback) {
		onCollectCallback = callback;

		collectRewardButton.gameObject.SetActive(true);

		yesButton.gameObject.SetActive(false);
		noButton.gameObject.SetActive(false);
	}

	public void HideCollectButton() {
		collectRewardButton.gameObject.SetActive(false);

		yesButton.gameObject.SetActive(true);
		noButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Extends the base enable and disable so the collect button follows the same state as the
	/// other buttons.
	/// </summary>
	public override void EnableButtons() {
		base.EnableButtons();

		collectRewardButton.IsEnabled = true;
	}

	public override void DisableButtons() {
		base.DisableButtons();

		collectRewardButton.IsEnabled = false;
	}
}
