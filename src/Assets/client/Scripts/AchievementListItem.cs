/*
 * Shows one achievement row: its name, stars for the levels reached, a description of the next
 * target, a progress bar, and a claim button that pays the reward once progress reaches 100%. Init
 * hooks up the claim button and adds this row's alert icon as a child of the menu popup's
 * achievement-button alert icon, so that menu icon lights while any row can be claimed. A claim
 * raises the level and then redraws both the display info and the progress. The achievement's
 * target-reached event also redraws the progress.
 */
using UnityEngine;

public class AchievementListItem : MonoBehaviour {

	public tk2dUILayout uiLayout;
	public tk2dTextMesh nameText;
	public tk2dTextMesh descriptionText;
	public ToggleSprite[] starSprites;
	public tk2dUIProgressBar progressBar;
	public tk2dTextMesh progressBarText;
	public SpriteButton claimButton;
	public tk2dTextMesh rewardText;
	public GameObject incompleteGroup;
	public GameObject completedGroup;
	public AlertIcon alertIcon;

	private Achievement currentAchievement;
	private bool isInit = false;

	private void Awake() {
		Init();
	}

	public void Init() {
		if (isInit == true) {
			return;
		}

		claimButton.OnClick += ClaimButtonClickHandler;

		MenuPopUp menuPopUp = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
		menuPopUp.achievementButtonAlertIcon.AddChild(alertIcon);

		isInit = true;
	}

	private void ClaimButtonClickHandler() {
		Init();
		// A payout happens only when progress is at least 1; below that, UpdateProgress also
		// disables the button.
		if (currentAchievement != null && currentAchievement.ProgressPercentage >= 1f) {
			PlayerSystem.Instance.AddGems(currentAchievement.NextReward);
			ClaimAchievementGemEffect gemEffect = MonoSingleton<EffectsManager>.Instance.achievementCollectGemEffect.GetComponent<ClaimAchievementGemEffect>();
			gemEffect.gemAmount = currentAchievement.NextReward;
			gemEffect.gemCount = 10;
			// The gem effect starts at a fixed world-space offset from the claim button.
			Vector3 position = claimButton.transform.position + new Vector3(177, -37, -50);
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Achievement_CollectGem, position, parent: transform);
			// The star effect plays on the star at index CurrentLevel, the one about to be lit. At
			// level 2, stars 0 and 1 are already lit and star 2 gets the effect before
			// IncreaseLevel.
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Achievement_CollectStar, starSprites[currentAchievement.CurrentLevel].transform.position, parent: starSprites[currentAchievement.CurrentLevel].transform);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_ACHIEVEMENT);
			AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", currentAchievement.NextReward, "Achievements", currentAchievement.ShortKey);
			// The level is raised only after the reward, the effects and analytics have read
			// NextReward and CurrentLevel for the level being claimed.
			currentAchievement.IncreaseLevel();
			UpdateDisplayInfo();
			UpdateProgress();
		}
	}

	public void AssignAchievement(Achievement achievement) {
		Init();
		currentAchievement = achievement;
		// This subscription lets the row redraw as soon as its target is reached, without waiting
		// for a list-wide refresh.
		currentAchievement.OnTargetReached += AchievementTargetReachedHandler;
		UpdateDisplayInfo();
		UpdateProgress();
	}

	private void AchievementTargetReachedHandler(Achievement achievement) {
		Init();
		UpdateProgress();
	}

	public void UpdateDisplayInfo() {
		if (currentAchievement != null) {
			UpdateNameText(currentAchievement.Name);
			UpdateStars(currentAchievement.CurrentLevel);
			// Past the last level, the description uses PreviousTarget and the completed group
			// replaces the reward and progress.
			if (currentAchievement.HasNextLevel) {
				UpdateDescriptionText(string.Format(currentAchievement.DescriptionFormat, currentAchievement.NextTarget.ToGameDisplayString()));
				UpdateRewardText(currentAchievement.NextReward);
				incompleteGroup.SetActive(true);
				completedGroup.SetActive(false);
			} else {
				UpdateDescriptionText(string.Format(currentAchievement.DescriptionFormat, currentAchievement.PreviousTarget.ToGameDisplayString()));
				incompleteGroup.SetActive(false);
				completedGroup.SetActive(true);
			}
		}
	}

	public void UpdateProgress() {
		Init();
		if (currentAchievement != null) {
			var progressPercentage = currentAchievement.ProgressPercentage;
			// Below 1, the bar shows current / next. At or above 1, the bar is full, the text
			// becomes the claim label and the alert icon turns on.
			if (progressPercentage < 1f) {
				claimButton.IsEnabled = false;
				UpdateProgressBar(currentAchievement.ProgressPercentage);
				UpdateProgressBarText(string.Format("{0} / {1}", currentAchievement.CurrentProgress.ToGameDisplayString(), currentAchievement.NextTarget.ToGameDisplayString()));
				alertIcon.SetActive(false);
			} else {
				claimButton.IsEnabled = true;
				UpdateProgressBar(1);
				UpdateProgressBarText(Language.Get("ui_popup_achievements_claim"));
				alertIcon.SetActive(true);
			}
		}
	}

	public void UpdateNameText(string name) {
		nameText.SetText(name);
	}

	public void UpdateDescriptionText(string description) {
		descriptionText.SetText(description);
	}

	public void UpdateStars(int level) {
		for (int i = 0; i < starSprites.Length; i++) {
			// The level counts lit stars from the left: level 0 lights none, and level 3 lights
			// stars 0 to 2.
			if (level > i) {
				starSprites[i].IsEnabled = true;
			}
			else {
				starSprites[i].IsEnabled = false;
			}
		}
	}

	public void UpdateProgressBar(float value) {
		progressBar.Value = value;
	}

	public void UpdateProgressBarText(string progressText) {
		progressBarText.SetText(progressText);
	}

	public void UpdateRewardText(int reward) {
		rewardText.SetText(reward.ToString());
	}
}
