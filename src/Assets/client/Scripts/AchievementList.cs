/*
 * Builds one achievement row per entry in the AchievementsManager list: it instantiates the
 * template, appends the row to the scrollable area's content layout and binds it to its
 * achievement. Init returns early after its first run and is called from Start or from
 * UpdateAllItemsProgress, whichever comes first, so ItemList exists before progress is refreshed.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementList : MonoBehaviour {

	public AchievementListItem listItemTemplate;
	public tk2dUIScrollableArea scrollableArea;
	public tk2dUILayoutContainerSizer layoutContainerSizer;

	public List<AchievementListItem> ItemList {get;set;}

	private bool isInit = false;

	private void Start() {
		Init();
	}

	public void Init() {
		if (isInit == true) {
			return;
		}
		InitListItems();
		isInit = true;
	}

	private void InitListItems() {
		ItemList = new List<AchievementListItem>();
		for (int i = 0; i < MonoSingleton<AchievementsManager>.Instance.AchievementList.Count; i++) {
			AchievementListItem achievementListItem = Instantiate(listItemTemplate) as AchievementListItem;
			// Passing the current ItemCount as the index appends each row after the previous one,
			// so rows keep achievement-list order.
			scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(
				achievementListItem.uiLayout,
				tk2dUILayoutItem.FixedSizeLayoutItem(),
				scrollableArea.ContentLayoutContainer.ItemCount);
			achievementListItem.transform.SetLocalPositionZ(0f);
			achievementListItem.AssignAchievement(MonoSingleton<AchievementsManager>.Instance.AchievementList[i]);
			achievementListItem.gameObject.SetActive(true);
			ItemList.Add(achievementListItem);
		}
	}

	public void UpdateAllItemsProgress() {
		Init();
		for (int i = 0; i < ItemList.Count; i++) {
			ItemList[i].UpdateProgress();
		}
	}

	public void Refresh() {
		layoutContainerSizer.Refresh();
	}
}
