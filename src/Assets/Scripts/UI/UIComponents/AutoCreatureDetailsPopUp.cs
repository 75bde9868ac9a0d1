/*
 * Shows a queen creature slot's portrait, stats and skills, and runs its digging panel.
 * SetCreatureSlot must come first. PrepareBeforeShowPopUp then fills the text, builds one row per
 * skill plus a final evolution row from a prefab, and calls UpdateDigInfo. UpdateDigInfo shows the
 * group for the slot's digging state and, while a dig is in progress, hooks UpdateDigRemainingTime
 * to the one-second poll, which refreshes the timer and hands back to UpdateDigInfo once the dig
 * ends. The start and collect handlers need synced server time and change the slot's dig state,
 * and HidePopUp detaches the timer.
 */
using System;
using UnityEngine;

public class AutoCreatureDetailsPopUp : PopUp
{
	/// <summary>
	/// Vertical spacing between rows: row i sits at y = -150 * i.
	/// </summary>
	private const float SKILL_ITEM_GAP = 150f;

	public tk2dTextMesh nameText;

	public tk2dTextMesh descriptionText;

	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh familyText;

	public tk2dTextMesh levelText;

	public tk2dTextMesh damageText;

	public tk2dTextMesh critRateText;

	public tk2dTextMesh critDamageText;

	public tk2dTextMesh dodgeText;

	public tk2dTextMesh speedText;

	public GameObject skillItemPrefab;

	public Transform skillItemContainer;

	public GameObject normalIconFrame;

	public GameObject evolvedIconFrame;

	public GameObject digAvailableGroup;

	public GameObject digCompleteGroup;

	public GameObject digProgressGroup;

	public GameObject digDisabledGroup;

	public SpriteButton digStartButton;

	public SpriteButton digCollectButton;

	public tk2dTextMesh digRemainingTimeText;

	public QueenDigEffect queenDigEffect;

	/// <summary>
	/// PrepareBeforeShowPopUp reads this slot without a null check, so it must be set before the
	/// popup opens.
	/// </summary>
	private AutoCreatureSlot currentCreatureSlot;

	public void SetCreatureSlot(AutoCreatureSlot slot)
	{
		currentCreatureSlot = slot;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		iconSprite.SetSprite(currentCreatureSlot.CreatureThumbnailSprite);
		nameText.SetText(currentCreatureSlot.CreatureName);
		descriptionText.SetText(currentCreatureSlot.CreatureDescription);
		familyText.SetText(currentCreatureSlot.CreatureFamilyNameColored);
		levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored"), currentCreatureSlot.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		damageText.SetText(string.Format(Language.Get("ui_textformat_dps_colored"), currentCreatureSlot.FinalDPS.ToGameDisplayString(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		// A shared percent format, so a crit chance of 25 shows as 25%.
		string format = "{0}%";
		critRateText.SetText(string.Format(format, currentCreatureSlot.FinalCriticalChance));
		critDamageText.SetText(string.Format(format, currentCreatureSlot.FinalCriticalDamage));
		dodgeText.SetText(string.Format(format, currentCreatureSlot.FinalDodgeChance));
		// Mathf.RoundToInt rounds halves to even, so 12.5 shows 12 and 13.5 shows 14.
		speedText.SetText(Mathf.RoundToInt(currentCreatureSlot.FinalSpeed).ToString());
		// The rows are rebuilt each time the popup is shown, and the container is emptied first so
		// earlier rows do not stack up.
		skillItemContainer.ClearChildren();
		for (int i = 0; i < currentCreatureSlot.CreatureSkills.Length; i++)
		{
			GameObject skillItemObject = UnityEngine.Object.Instantiate(skillItemPrefab);
			skillItemObject.transform.SetParent(skillItemContainer);
			skillItemObject.transform.localPosition = new Vector3(0f, (float)i * -SKILL_ITEM_GAP, 0f);
			AutoCreatureDetailsPopUpSkillItem skillItem = skillItemObject.GetComponent<AutoCreatureDetailsPopUpSkillItem>();
			skillItem.UpdateName(currentCreatureSlot.CreatureSkills[i].Name);
			skillItem.UpdateDescription(currentCreatureSlot.CreatureSkills[i].statBonus.GetDescription(false));
			skillItem.UpdateIcon(currentCreatureSlot.CreatureSkills[i].activeSprite);
			// Evolved creatures show each skill's requirement shifted by EvolveLevel: a
			// requirement of 10 with EvolveLevel 50 shows 60.
			if (!currentCreatureSlot.IsEvolved)
			{
				skillItem.UpdateSkillLevel(currentCreatureSlot.CreatureSkills[i].levelRequirement);
			}
			else
			{
				skillItem.UpdateSkillLevel(currentCreatureSlot.CreatureSkills[i].levelRequirement + currentCreatureSlot.EvolveLevel);
			}
			// CurrentSkillUnlock counts unlocked skills from the top. A value of 2 marks rows 0
			// and 1 active and the rest inactive.
			if (currentCreatureSlot.CurrentSkillUnlock > i)
			{
				skillItem.SetActive(true);
			}
			else
			{
				skillItem.SetActive(false);
			}
		}
		// An extra evolution row is appended after the skills; with three skills it lands at y =
		// -450.
		GameObject evolutionItemObject = UnityEngine.Object.Instantiate(skillItemPrefab);
		evolutionItemObject.transform.SetParent(skillItemContainer);
		evolutionItemObject.transform.localPosition = new Vector3(0f, (float)currentCreatureSlot.CreatureSkills.Length * -SKILL_ITEM_GAP, 0f);
		AutoCreatureDetailsPopUpSkillItem evolutionItem = evolutionItemObject.GetComponent<AutoCreatureDetailsPopUpSkillItem>();
		evolutionItem.UpdateName(Language.Get("ui_text_queenevolution"));
		evolutionItem.UpdateDescription(Language.Get("ui_text_queenevolution_desc"));
		evolutionItem.UpdateIcon(MonoSingleton<SpriteSettingManager>.Instance.uiQueenEvolutionSprite);
		evolutionItem.UpdateSkillLevel(currentCreatureSlot.EvolveLevel);
		// Evolution also swaps the icon frame from its normal version to its evolved one.
		if (currentCreatureSlot.IsEvolved)
		{
			evolutionItem.SetActive(true);
			normalIconFrame.SetActive(false);
			evolvedIconFrame.SetActive(true);
		}
		else
		{
			evolutionItem.SetActive(false);
			normalIconFrame.SetActive(true);
			evolvedIconFrame.SetActive(false);
		}
		UpdateDigInfo();
	}

	private string GetCreatureFamilyText(Creature.Family family)
	{
		switch (family)
		{

			case Creature.Family.Krill:
				return string.Format(Language.Get("ui_textformat_family1_colored"), MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily1Color.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());

			case Creature.Family.Crab:
				return string.Format(Language.Get("ui_textformat_family2_colored"), MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily2Color.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());

			case Creature.Family.Lobster:
				return string.Format(Language.Get("ui_textformat_family3_colored"), MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily3Color.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());

			default:
				return string.Empty;
		}
	}

	private void UpdateDigInfo()
	{
		// The handler is removed first so repeated calls never leave more than one tick handler
		// attached. Only InProgress adds it back, and it updates the timer at once instead of
		// waiting a second.
		MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval -= UpdateDigRemainingTime;
		if (currentCreatureSlot != null)
		{
			// Each state turns on exactly one of the four dig groups and hides the other three.
			switch (currentCreatureSlot.CurrentDiggingState)
			{

				case AutoCreatureSlot.DiggingState.Locked:
					digAvailableGroup.SetActiveWithCheck(false);
					digProgressGroup.SetActiveWithCheck(false);
					digCompleteGroup.SetActiveWithCheck(false);
					digDisabledGroup.SetActiveWithCheck(true);
					break;

				case AutoCreatureSlot.DiggingState.Available:
					digAvailableGroup.SetActiveWithCheck(true);
					digProgressGroup.SetActiveWithCheck(false);
					digCompleteGroup.SetActiveWithCheck(false);
					digDisabledGroup.SetActiveWithCheck(false);
					break;

				case AutoCreatureSlot.DiggingState.InProgress:
					digAvailableGroup.SetActiveWithCheck(false);
					digProgressGroup.SetActiveWithCheck(true);
					digCompleteGroup.SetActiveWithCheck(false);
					digDisabledGroup.SetActiveWithCheck(false);
					MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += UpdateDigRemainingTime;
					UpdateDigRemainingTime();
					break;

				case AutoCreatureSlot.DiggingState.Completed:
					digAvailableGroup.SetActiveWithCheck(false);
					digProgressGroup.SetActiveWithCheck(false);
					digCompleteGroup.SetActiveWithCheck(true);
					digDisabledGroup.SetActiveWithCheck(false);
					break;
			}
		}
	}

	private void UpdateDigRemainingTime()
	{
		if (currentCreatureSlot != null)
		{
			// Once the dig is no longer running or its time is at or below zero, the panel is
			// rebuilt. That drops this tick handler and shows the new state's group.
			if ((currentCreatureSlot.CurrentDiggingState == AutoCreatureSlot.DiggingState.InProgress) && (currentCreatureSlot.DiggingRemainingTime > 0f))
			{
				if (digRemainingTimeText != null)
				{
					digRemainingTimeText.SetText(currentCreatureSlot.DiggingRemainingTime.SecondsToMinutesString());
				}
			}
			else
			{
				UpdateDigInfo();
			}
		}
	}

	private void DigCollectButtonClickHandler()
	{
		// Both dig actions refuse to run without synced server time and show the internet-required
		// popup instead.
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
		}
		else if (currentCreatureSlot != null)
		{
			// The reward is collected and the panel refreshed before a random digging reward is
			// granted and its effect shown.
			currentCreatureSlot.CollectDigReward();
			UpdateDigInfo();
			RewardItem randomDiggingReward = MonoSingleton<RewardManager>.Instance.GetRandomDiggingReward();
			RewardData rewardData = MonoSingleton<RewardManager>.Instance.GiveReward(randomDiggingReward);
			MonoSingleton<UIManager>.Instance.ShowReceiveRewardEffect(rewardData);
			if (!MonoSingleton<TutorialManager>.Instance.HasFirstCrystal)
			{
				// While HasFirstCrystal is false, the tutorial is queued to run when this popup is
				// next hidden.
				OnPopUpHidden += DelayedTutorial;
			}
			MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedQueenDiggingRewardCollected, 1.0);
			if (rewardData.type == RewardItem.RewardType.Gem)
			{
				// Only gem rewards are logged as a Pearl resource source.
				AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", rewardData.amount, "QueenDigging", "QueenDigging");
			}
			PlayerSystem.Instance.RecordQueenDiggingRewardCollected();
		}
	}

	private void DigStartButtonClickHandler()
	{
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
		{
			MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
		}
		else if (currentCreatureSlot != null)
		{
			MonoSingleton<UIManager>.Instance.HideReceiveRewardEffect(false);
			// UpdateDigInfo then picks up the slot's new state, and for InProgress that starts the
			// countdown.
			currentCreatureSlot.StartDig();
			UpdateDigInfo();
			queenDigEffect.PlayEffect();
		}
	}

	public override void HidePopUp()
	{
		base.HidePopUp();
		queenDigEffect.StopEffect();
		// Removing the tick handler stops the one-second poll from updating the dig panel while
		// the popup is hidden.
		MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval -= UpdateDigRemainingTime;
	}

	protected override void CloseButtonClickHandler()
	{
		base.CloseButtonClickHandler();
		// The close button hides the reward effect with false, while the overlay passes true; both
		// run after the base handler.
		MonoSingleton<UIManager>.Instance.HideReceiveRewardEffect(false);
	}

	protected override void OverlayClickHandler()
	{
		base.OverlayClickHandler();
		MonoSingleton<UIManager>.Instance.HideReceiveRewardEffect(true);
	}

	private void DelayedTutorial(PopUp popUp)
	{
		// The handler unsubscribes itself first, so the tutorial triggers only on the first hide
		// after a collect.
		OnPopUpHidden -= DelayedTutorial;
		MonoSingleton<GameManager>.Instance.TriggerTutorial();
	}
}
