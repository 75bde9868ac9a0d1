/*
 * Shows each creature family's evolution progress and damage bonus across tabbed pages of
 * evolution items, with a detail panel for one clicked item. Init wires the tab buttons, the three
 * item groups and the scrollable areas to handlers. It also nests each item's alert icon under its
 * group icon, and each group icon under the menu's evolution button icon. PrepareBeforeShowPopUp
 * rebuilds the text and resets scrolling each time before the popup opens, and HidePopUp clears
 * the items' new-evolution marks. Item clicks open the detail panel, while scrolling, tapping the
 * panel or switching tabs go through HideEvolutionDataInfo, which shares
 * isShowingEvolutionDataInfo with the click handler.
 */
using UnityEngine;

public class EvolutionPopUp : PopUp {
	public MenuTabButton[] tabButtons;

	public Transform[] tabs;

	public tk2dTextMesh[] familyCountText;
	public tk2dTextMesh[] familyBonusDamageText;

	public SpriteButton facebookShareButton;

	public EvolutionPopUpItem[] items;


	public AlertIcon amethystAlertIcon;
	public AlertIcon emeraldAlertIcon;
	public AlertIcon garnetAlertIcon;

	public EvolutionPopUpItem[] amethystItems;
	public EvolutionPopUpItem[] emeraldItems;
	public EvolutionPopUpItem[] garnetItems;

	// Evolution Data Info
	public GameObject evolutionDataInfoObject;
	public tk2dUIItem evolutionDataInfoUiItem;
	public tk2dBaseSprite evolutionDataInfoSprite;
	public tk2dTextMesh evolutionDataInfoNameText;
	public tk2dTextMesh[] evolutionDataInfoStatsText;

	public tk2dUIScrollableArea[] scrollableAreas;

	/// <summary>
	/// Set when an item click opens the detail panel. The next non-forced hide request only clears
	/// it instead of hiding, so the panel stays up through one scroll or tap event after opening.
	/// </summary>
	private bool isShowingEvolutionDataInfo = false;

	public override void Init() {
		base.Init();

		for (int i=0; i<tabButtons.Length; ++i) {
			tabButtons[i].OnClickUIItem += TabButtonClickHandler;
		}
		facebookShareButton.OnClick += FacebookShareClickHandler;

		// The cast expects the popup manager to return a MenuPopUp for MENU. The three group icons
		// become children of its evolution button icon.
		MenuPopUp menuPopUp = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
		menuPopUp.evolutionButtonAlertIcon.AddChild(amethystAlertIcon);
		menuPopUp.evolutionButtonAlertIcon.AddChild(emeraldAlertIcon);
		menuPopUp.evolutionButtonAlertIcon.AddChild(garnetAlertIcon);

		for (int i=0; i<amethystItems.Length; ++i) {
			amethystItems[i].Init();
			amethystAlertIcon.AddChild(amethystItems[i].alertIcon);
			amethystItems[i].OnEvolutionItemClicked += EvolutionItemClickedHandler;	
		}

		for (int i=0; i<emeraldItems.Length; ++i) {
			emeraldItems[i].Init();
			emeraldAlertIcon.AddChild(emeraldItems[i].alertIcon);
			emeraldItems[i].OnEvolutionItemClicked += EvolutionItemClickedHandler;	
		}

		for (int i=0; i<garnetItems.Length; ++i) {
			garnetItems[i].Init();
			garnetAlertIcon.AddChild(garnetItems[i].alertIcon);
			garnetItems[i].OnEvolutionItemClicked += EvolutionItemClickedHandler;	
		}

		// Briefly activating the popup with every tab active lets components under tabs that start
		// inactive get their first activation, and the popup is still hidden afterwards.
		gameObject.SetActive(true);
			for (int i=0; i<tabs.Length; ++i) {
				tabs[i].gameObject.SetActive(true);
			}
		gameObject.SetActive(false);

		// Going through the click handler for tab 0 leaves only tab 0 visible, with its button
		// disabled.
		TabButtonClickHandler(tabButtons[0].GetUIItem());


		evolutionDataInfoUiItem.OnClick += EvolutionDataInfoUiItemClickHandler; 

	
		for (int i=0; i<scrollableAreas.Length; ++i) {
			scrollableAreas[i].OnScroll += ScrollableAreaScrolledHandler;
		}

	}

	public override void HidePopUp() {
		base.HidePopUp();

		// Runs after the base hide, so every item in all three groups loses its new-evolution mark
		// once the popup closes.
		for (int i=0; i<amethystItems.Length; ++i) {
			amethystItems[i].ClearNewEvolution();
		}
		for (int i=0; i<emeraldItems.Length; ++i) {
			emeraldItems[i].ClearNewEvolution();
		}
		for (int i=0; i<garnetItems.Length; ++i) {
			garnetItems[i].ClearNewEvolution();
		}
	}

	void ScrollableAreaScrolledHandler(tk2dUIScrollableArea scrollableArea) {
		HideEvolutionDataInfo(false);
	}

	void TabButtonClickHandler(tk2dUIItem uiItem) {
		MenuTabButton menuTabButton = uiItem.GetComponent<MenuTabButton>();

		// tabButtons and tabs are matched by index, so the clicked button's position picks the
		// page, and both arrays must line up.
		int tabIndex = System.Array.IndexOf(tabButtons, menuTabButton);
		
		for (int i=0; i<tabButtons.Length; ++i) {
			tabButtons[i].IsEnabled = true;
		}

		for (int i=0; i<tabs.Length; ++i) {
			tabs[i].gameObject.SetActive(false);
		}
		// All buttons are re-enabled first, so only the current tab's button ends up ignoring
		// clicks.
		menuTabButton.IsEnabled = false;
		tabs[tabIndex].gameObject.SetActive(true);

		// Forced, so the detail panel closes even if it was opened a moment ago.
		HideEvolutionDataInfo(true);
	}


	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();

		// There is one row per familyCountText entry, so familyBonusDamageText and CreatureSlots
		// need at least as many entries.
		int totalSlotCount = familyCountText.Length;
		PlayerCreatureSlot slot;
		int slotEvolutionCount;
		int slotTotalEvolutionCount;
		int nextCount;
		string damageString;
		string nextCountString;
		for (int i=0; i<totalSlotCount; ++i) {
			slot = (PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[i];
			slotEvolutionCount = MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(i);
			slotTotalEvolutionCount = MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(i);
			// nextCount is derived from the current count. It is used below only while the family
			// is incomplete, paired with the stat amount at that count.
			nextCount = MonoSingleton<EvolutionManager>.Instance.GetNextCount(slotEvolutionCount);
			familyCountText[i].SetText(string.Format(
				Language.Get("ui_popup_evolution_textformat_count", "Game"),
				slot.CreatureFamilyName,
				slotEvolutionCount,
				slotTotalEvolutionCount,
				Tk2dExtensions.ToTk2dTextColorCode(MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor),
				Tk2dExtensions.ToTk2dTextColorCode(Color.white)
			));

			damageString = string.Format(
				Language.Get("ui_popup_evolution_textformat_damagebonus", "Game"),
				MonoSingleton<EvolutionManager>.Instance.GetStatAmount(slotEvolutionCount),
				Tk2dExtensions.ToTk2dTextColorCode(MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2),
				Tk2dExtensions.ToTk2dTextColorCode(Color.white)
			);

			// For example, 3 of 5 evolved shows the current bonus plus the next count and its
			// bonus, while 5 of 5 uses the completed text instead.
			if (slotEvolutionCount < slotTotalEvolutionCount) {
				nextCountString = string.Format(
					Language.Get("ui_popup_evolution_textformat_damagebonus_incompleted", "Game"),
					nextCount,
					MonoSingleton<EvolutionManager>.Instance.GetStatAmount(nextCount),
					Tk2dExtensions.ToTk2dTextColorCode(MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor),
					Tk2dExtensions.ToTk2dTextColorCode(MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2),
					Tk2dExtensions.ToTk2dTextColorCode(Color.white)
				);
			} else {
				nextCountString = Language.Get("ui_popup_evolution_text_damagebonus_completed", "Game");
			}

			familyBonusDamageText[i].SetText(string.Format(
				Language.Get("ui_popup_evolution_textformat_count_line2", "Game"),
				damageString,
				nextCountString
			));
		}

		// On every open, scroll positions go back to the start and the detail panel is hidden,
		// without touching isShowingEvolutionDataInfo.
		for (int i=0; i<scrollableAreas.Length; ++i) {
			scrollableAreas[i].Value = 0;
		}

		evolutionDataInfoObject.SetActiveWithCheck(false);
	}

	void FacebookShareClickHandler() {
	}

	void EvolutionDataInfoUiItemClickHandler() {
		HideEvolutionDataInfo(false);
	}

	void EvolutionItemClickedHandler(EvolutionData evolutionData) {
		// Clicks are ignored while the panel is open, so another item cannot replace the shown one
		// until it is hidden.
		if (!evolutionDataInfoObject.activeSelf) {
			ShowEvolutionDataInfo(evolutionData);
			isShowingEvolutionDataInfo = true;
		}
	}

	void ShowEvolutionDataInfo(EvolutionData evolutionData) {
		evolutionDataInfoSprite.SetSprite(evolutionData.creatureData.upgradeThumbnail);
		evolutionDataInfoNameText.SetText(evolutionData.CreatureName);

		// Rows beyond statBonus are hidden. With three rows and two bonuses, rows 0 and 1 show a
		// stat and row 2 is hidden.
		for (int i=0; i<evolutionDataInfoStatsText.Length; ++i) {
			if (evolutionData.statBonus.Length > i) {
				evolutionDataInfoStatsText[i].gameObject.SetActive(true);
				
				// The colour code sits between type and amount, so only the amount is highlighted.
				evolutionDataInfoStatsText[i].SetText(
					string.Format(
						"{0} {1}{2}",
						evolutionData.statBonus[i].GetTypeShortString(),
						Tk2dExtensions.ToTk2dTextColorCode(MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor),
						evolutionData.statBonus[i].GetAmountString()
					)				
				);

			} else {
				evolutionDataInfoStatsText[i].gameObject.SetActive(false);
			}
		}

		evolutionDataInfoObject.SetActiveWithCheck(true);
	}

	void HideEvolutionDataInfo(bool force) {
		// Trace: an item click opens the panel and sets the flag, a scroll then only clears the
		// flag, and a tap on the panel hides it. A forced call hides at once and leaves the flag
		// as it is.
		if(force || !isShowingEvolutionDataInfo) {
			if (evolutionDataInfoObject.activeSelf) {
				evolutionDataInfoObject.SetActiveWithCheck(false);
			}
		} else {
			isShowingEvolutionDataInfo = false;
		}
	}
}
