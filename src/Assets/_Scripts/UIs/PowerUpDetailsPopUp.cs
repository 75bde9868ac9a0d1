/*
 * Shows a power-up's stats and three talent choices, and lets the player pick and learn a talent,
 * or pay 50 gems to reset a learned one. Init builds the talent items from a prefab and hooks up
 * the clicks, and SetPowerUp must supply currentPowerUp before the pop-up is shown. Two selection
 * states work together. selectedTalentItem is the pending choice in the UI, and
 * currentPowerUp.SelectedTalentIndex is the learned talent, with -1 meaning none.
 * UpdateSelectedTalentsDisplay derives every item's state and the action bar from both after each
 * change.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;

public class PowerUpDetailsPopUp : PopUp
{
	/// <summary>
	/// Item i is placed at local Y -165 * i, so the three items sit at 0, -165 and -330.
	/// </summary>
	private const float TALENT_ITEM_GAP = 165f;

	private const int TALENT_ITEM_COUNT = 3;

	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh nameText;

	public tk2dTextMesh descriptionText;

	public tk2dTextMesh levelText;

	public tk2dTextMesh cooldownText;

	public tk2dTextMesh durationText;

	public tk2dTextMesh actionBarLabel;

	public GameObject talentItemPrefab;

	public Transform talentItemContainer;

	public ConfirmBuyButton resetTalentButton;

	public ToggleSpriteButton applyTalentButton;

	private PowerUp currentPowerUp;

	private PowerUpDetailsPopUpTalentItem[] talentItems;

	private PowerUpDetailsPopUpTalentItem selectedTalentItem;

	public override void Init()
	{
		base.Init();
		// Existing children are removed first, so the container holds only the items built here.
		talentItemContainer.ClearChildren();
		talentItems = new PowerUpDetailsPopUpTalentItem[TALENT_ITEM_COUNT];
		for (int i = 0; i < TALENT_ITEM_COUNT; i++)
		{
			GameObject talentItemObject = UnityEngine.Object.Instantiate(talentItemPrefab);
			talentItemObject.transform.SetParent(talentItemContainer);
			talentItemObject.transform.localPosition = new Vector3(0f, (float)i * -TALENT_ITEM_GAP, 0f);
			PowerUpDetailsPopUpTalentItem talentItem = talentItemObject.GetComponent<PowerUpDetailsPopUpTalentItem>();
			// The handler is subscribed on the tk2dUIItem, so it receives that item and looks up
			// the talent component from it.
			talentItem.GetComponent<tk2dUIItem>().OnClickUIItem += TalentItemClickHandler;
			talentItems[i] = talentItem;
		}
		resetTalentButton.OnClickUIItem += ResetTalentButtonClickHandler;
		applyTalentButton.OnClickUIItem += ApplyTalentButtonClickHandler;
	}

	private void ApplyTalentButtonClickHandler(tk2dUIItem uiItem)
	{
		if (selectedTalentItem != null)
		{
			// An item's array position equals its talent index, because PrepareBeforeShowPopUp
			// fills item i from Talents[i]. IndexOf returns -1 for an item that is not in the
			// array.
			int talentIndex = Array.IndexOf(talentItems, selectedTalentItem);
			if (talentIndex >= 0)
			{
				// LearnTalent returns the talent name, which is used to tag the analytics event.
				string talentName = currentPowerUp.LearnTalent(talentIndex);
				GameAnalytics.NewDesignEvent($"Abilities:TalentLearned:{talentName}");
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.TALENT_LEARNED);
				UpdateSelectedTalentsDisplay();
			}
		}
	}

	private void TalentItemClickHandler(tk2dUIItem uiItem)
	{
		// Taps are ignored until the level requirement is met. Once a talent is learned, a tap
		// still records a pending choice, but the display ignores it while SelectedTalentIndex is
		// not -1.
		if (currentPowerUp.IsTalentRequirementMet)
		{
			selectedTalentItem = uiItem.GetComponent<PowerUpDetailsPopUpTalentItem>();
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.TALENT_SELECT);
			UpdateSelectedTalentsDisplay();
		}
	}

	private void ResetTalentButtonClickHandler(tk2dUIItem uiItem)
	{
		// Both the displayed and the actual gem counts must reach 50, and 50 is taken from both.
		// Otherwise the not-enough-gems pop-up asks for 50.
		if (PlayerSystem.Instance.DisplayedGems >= 50 && PlayerSystem.Instance.Gems >= 50.0)
		{
			PlayerSystem.Instance.AddGems(-50);
			PlayerSystem.Instance.AddDisplayedGems(-50);
			string talentName = currentPowerUp.ResetTalent();
			GameAnalytics.NewDesignEvent($"Abilities:TalentReset:{talentName}");
			AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", 50f, "ResetTalent", talentName);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.TALENT_RESET);
			// Rerunning the whole preparation refreshes the texts after the reset and clears any
			// pending choice.
			PrepareBeforeShowPopUp();
		}
		else
		{
			MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(50);
		}
	}

	public void SetPowerUp(PowerUp powerUp)
	{
		currentPowerUp = powerUp;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		tk2dSpriteDataExtension.SetSprite(iconSprite, currentPowerUp.IconSprite);
		Tk2dExtensions.SetText(nameText, currentPowerUp.Name);
		Tk2dExtensions.SetText(descriptionText, currentPowerUp.GetFormattedShortDescription());
		Tk2dExtensions.SetText(levelText, string.Format(Language.Get("ui_textformat_level_colored"), currentPowerUp.level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		Tk2dExtensions.SetText(cooldownText, string.Format(Language.Get("ui_textformat_cooldown"), currentPowerUp.ActualCooldown.ToString()));
		Tk2dExtensions.SetText(durationText, string.Format(Language.Get("ui_textformat_duration"), currentPowerUp.ActualDuration.ToString()));
		// The pending choice is cleared and then set to the learned talent's item, if any, so a
		// choice left from an earlier showing does not carry over.
		selectedTalentItem = null;
		for (int i = 0; i < currentPowerUp.Talents.Length; i++)
		{
			// Talents beyond the three items are skipped. Items beyond the talent count are not
			// touched here.
			if (talentItems.Length > i)
			{
				PowerUpDetailsPopUpTalentItem talentItem = talentItems[i];
				talentItem.UpdateNameText(currentPowerUp.Talents[i].Name);
				talentItem.UpdateDescriptionText(currentPowerUp.Talents[i].Description);
				talentItem.UpdateIconSprite(currentPowerUp.Talents[i].iconSprite);
				if (currentPowerUp.SelectedTalentIndex == i)
				{
					selectedTalentItem = talentItem;
				}
			}
		}
		UpdateSelectedTalentsDisplay();
	}

	protected void UpdateSelectedTalentsDisplay()
	{
		for (int i = 0; i < currentPowerUp.Talents.Length; i++)
		{
			if (talentItems.Length > i)
			{
				PowerUpDetailsPopUpTalentItem talentItem = talentItems[i];
				// There are three cases. With a learned talent, only its item is active and
				// selected. If the requirement is unmet, every item is inactive. Otherwise every
				// item is active and only the pending choice is highlighted.
				if (currentPowerUp.SelectedTalentIndex != -1)
				{
					if (currentPowerUp.SelectedTalentIndex == i)
					{
						talentItem.SetActive(active: true);
						talentItem.SetSelected(selected: true);
					}
					else
					{
						talentItem.SetActive(active: false);
						talentItem.SetSelected(selected: false);
					}
				}
				else if (!currentPowerUp.IsTalentRequirementMet)
				{
					talentItem.SetActive(active: false);
					talentItem.SetSelected(selected: false);
				}
				else
				{
					talentItem.SetActive(active: true);
					if (selectedTalentItem == talentItem)
					{
						talentItem.SetSelected(selected: true);
					}
					else
					{
						talentItem.SetSelected(selected: false);
					}
				}
			}
		}
		// With a talent learned, the action bar shows the enabled reset button and a "Reset"
		// label, and returns before the apply logic runs.
		if (currentPowerUp.SelectedTalentIndex != -1)
		{
			resetTalentButton.gameObject.SetActive(value: true);
			applyTalentButton.gameObject.SetActive(value: false);
			resetTalentButton.ButtonMode = ThreeModeSprite.Mode.Enabled;
			Tk2dExtensions.SetText(actionBarLabel, "Reset");
			return;
		}
		resetTalentButton.gameObject.SetActive(value: false);
		applyTalentButton.gameObject.SetActive(value: true);
		// The apply button is enabled only when the requirement is met and a pending item exists.
		if (!currentPowerUp.IsTalentRequirementMet)
		{
			applyTalentButton.IsEnabled = false;
			Tk2dExtensions.SetText(actionBarLabel, string.Format(Language.Get("ui_popup_powerup_textformat_talentrequirement"), currentPowerUp.TalentLevelRequirement));
		}
		else
		{
			Tk2dExtensions.SetText(actionBarLabel, Language.Get("ui_popup_powerup_text_choosetalent"));
			if (selectedTalentItem != null)
			{
				applyTalentButton.IsEnabled = true;
			}
			else
			{
				applyTalentButton.IsEnabled = false;
			}
		}
	}
}
