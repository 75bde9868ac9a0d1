/*
 * Lists auto creature slots and reveals them one at a time as the player can afford them. Init
 * adds every slot up to the last unlocked one plus the next slot, then appends more while the
 * previous slot's base upgrade cost is within the displayed gold. Gold updates and game data loads
 * repeat that check, and PrestigeReset clears all rows and rebuilds from slot 0.
 */
using UnityEngine;

public class AutoCreatureUpgradeList : MonoBehaviour {

	public Camera uiCamera;
	public AutoCreatureUpgradeListItem listItemTemplate;
	public tk2dUIScrollableArea scrollableArea;
	public tk2dUILayoutContainerSizer layoutContainerSizer;
	bool isInit = false;

	public void Init () {
		
		if (isInit) return;
		
		// Scans back from the end for the last unlocked slot, ending at -1 if all are locked.
		// Example: 5 slots with 0 and 1 unlocked gives 1, so slots 0 to 2 are added.
		int lastSlotWithCreature = AutoCreatureSystem.Instance.CreatureSlots.Length-1;
		for (; lastSlotWithCreature>=0; lastSlotWithCreature--) {
			if (!AutoCreatureSystem.Instance.CreatureSlots[lastSlotWithCreature].IsLocked) break;
		}
		
		for (int i=0; i<=lastSlotWithCreature+1; i++) {
			// Skips the extra slot when the last unlocked slot is the final one.
			if (AutoCreatureSystem.Instance.CreatureSlots.HasIndex (i)) {
				AddItemToList (AutoCreatureSystem.Instance.CreatureSlots[i]);
			}
		}

		CheckItemsVisibilityRequirement ();
		Refresh ();
		
		PlayerSystem.Instance.OnDisplayedGoldUpdated += PlayerGoldUpdatedHandler;
		AutoCreatureSystem.Instance.OnGameDataLoaded += GameDataLoadedHandler;

		isInit = true;
	}

	void OnDestroy () {
		PlayerSystem.Instance.OnDisplayedGoldUpdated -= PlayerGoldUpdatedHandler;
		AutoCreatureSystem.Instance.OnGameDataLoaded -= GameDataLoadedHandler;
	}

	void OnEnable () {
		Refresh ();
	}

	public void Refresh () {
		layoutContainerSizer.Refresh ();
		ToggleItemsByVisibility ();
	}

	void AddItemToList (CreatureSlot slot) {
		AutoCreatureUpgradeListItem listItem = Instantiate<AutoCreatureUpgradeListItem> (listItemTemplate);
		// Inserting at ItemCount appends the row at the end.
		scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(listItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), scrollableArea.ContentLayoutContainer.ItemCount);
		listItem.transform.SetLocalPositionZ (0);
		listItem.parentList = this;

		// assign data from object
		listItem.AssignCreatureSlot ((AutoCreatureSlot)slot);
		listItem.gameObject.SetActive (true);
		Refresh ();
	}

	void PlayerGoldUpdatedHandler () {
		CheckItemsVisibilityRequirement ();
	}
	
	void CheckItemsVisibilityRequirement () {
		// The container's item count is used as the number of slots already shown. Example: 3
		// shown, slot 2 costs 100 and 150 gold is displayed, so slot 3 is added and slot 3's own
		// cost is checked next.
		for (int i=scrollableArea.ContentLayoutContainer.ItemCount; i<AutoCreatureSystem.Instance.CreatureSlots.Length; i++) {
			// Only add this item once the previous one is affordable
			if (i==0||FormulaCalculations.CalculateAutoCreatureUpgradeCost (AutoCreatureSystem.Instance.CreatureSlots[i-1], 0) <= PlayerSystem.Instance.DisplayedGold) {
				AddItemToList (AutoCreatureSystem.Instance.CreatureSlots[i]);
			} else {
				break;
			}
		}
	}

	void ResetList () {
		while (scrollableArea.ContentLayoutContainer.layoutItems.Count>0) {
			tk2dUILayout item = scrollableArea.ContentLayoutContainer.layoutItems[0].layout;
			scrollableArea.ContentLayoutContainer.RemoveLayout (item);
			Destroy (item.gameObject);
		}
	}

	/// <summary>
	/// After ResetList the count is 0, so slot 0 is always added again and the rest follow by
	/// affordability.
	/// </summary>
	public void PrestigeReset () {
		ResetList ();
		MonoSingleton<UIManager>.Instance.queenTabAlertIcon.PrestigeReset (true);
		CheckItemsVisibilityRequirement ();
	}

	private void ScrollableAreaScrolled (tk2dUIScrollableArea scrollableArea) {
	}

	private void ToggleItemsByVisibility () {
	}

	void GameDataLoadedHandler () {
		// Loads before Init are ignored, since Init builds the list itself.
		if (!isInit) return;
		
		CheckItemsVisibilityRequirement ();
	}

}
