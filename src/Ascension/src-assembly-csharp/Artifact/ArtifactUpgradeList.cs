/*
 * Builds a scrollable list with one ArtifactUpgradeListItem per owned artifact set, in the order
 * given by ArtifactManager's OrderedOwnedArtifactSetsList. Init fills the list once and subscribes
 * to ownership changes, and UpdateList then keeps the rows in sync by removing sets no longer
 * owned and inserting new ones at their position in the owned list. allListItems mirrors the rows
 * in the layout container, whose first two entries are the scroller bounds, so indices into the
 * container are offset by two. PrestigeReset clears every layout and builds the list again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ArtifactUpgradeList : MonoBehaviour {

	public Camera uiCamera;
	public ArtifactUpgradeListItem listItemTemplate;
	public tk2dUIScrollableArea scrollableArea;
	public tk2dUILayoutContainerSizer layoutContainerSizer;
	public GameObject infoMessageObject;
	bool isInit = false;
	/// <summary>
	/// Holds the rows without the two bound entries; UpdateList compares against it to find what to
	/// add or remove.
	/// </summary>
	List<ArtifactUpgradeListItem> allListItems = new List<ArtifactUpgradeListItem>();

	public void Init () {
		if (isInit) return;
		
		InitListItems();

		// The scroll range is taken from the sizer's inner height after the rows are added.
		scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize ().y;

		gameObject.SetActive (true); // call OnEnable and Start to initialize things
		gameObject.SetActive (false); // go back off

		// Made once because of the isInit guard; OnDestroy removes it.
		MonoSingleton<ArtifactManager>.Instance.OnArtifactOwnedQuantityChanged += UpdateList;

		isInit = true;
	}

	void OnDestroy () {
		// Unsubscribes only while ArtifactManager's instance is ready.
		if (MonoSingleton<ArtifactManager>.isInstanceReady) {
			MonoSingleton<ArtifactManager>.Instance.OnArtifactOwnedQuantityChanged -= UpdateList;
		}
	}

	public void Refresh () {
		layoutContainerSizer.Refresh ();
	}

	void InitListItems () {
		// 2 is counted for the bounds
		if (scrollableArea.ContentLayoutContainer.ItemCount>2)
			return; // we already initialized this
		
		// Rows are appended in the manager's order, so the initial list matches the owned order.
		for (int i=0; i<MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Count; i++) {
			AddItemtoList (MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList [i]);
		}

		if (MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Count>0) {
			infoMessageObject.SetActive (false);
		} else {
			infoMessageObject.SetActive (true);
		}
		Refresh ();
	}

	/// <summary>
	/// Example: rows [A,B,C] with owned [A,C,D] removes B, then inserts D at owned index 2, which
	/// is container position 4.
	/// </summary>
	public void UpdateList () {
		// remove items that are no longer owned
		int i=0;
		// The index advances only when a row is kept, because removing a row shifts the next one
		// into position i.
		while (i<allListItems.Count) {
			if (!MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Contains(allListItems[i].AssignedArtifactSet)) {
				RemoveItemFromList(allListItems[i]);
			} else {
				i++;
			}
		}
		
		// add owned items that are not listed yet
		for (int j=0; j<MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Count; j++) {
			bool found = false;
			for (int k=0; k<allListItems.Count; k++) {
				if (allListItems[k].AssignedArtifactSet==MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList[j]) {
					found = true;
					break;
				}
			}
			if (!found) {
				AddItemtoList (MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList[j], j);
			}
		}

		if (MonoSingleton<ArtifactManager>.Instance.OrderedOwnedArtifactSetsList.Count>0) {
			infoMessageObject.SetActive (false);
		} else {
			infoMessageObject.SetActive (true);
		}
		Refresh ();
	}

	void AddItemtoList (ArtifactSet artifactSet, int index = -1) {
		ArtifactUpgradeListItem listItem = Instantiate<ArtifactUpgradeListItem> (listItemTemplate);
		if (index>=0) {
			scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(listItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), index+2); // +2 to skip the scroller bounds
		} else {
			scrollableArea.ContentLayoutContainer.AddLayout (listItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem());
		}
		allListItems.Add (listItem);
		listItem.transform.SetLocalPositionZ (0);
		listItem.parentList = this;
		// assign data from object
		listItem.AssignArtifactSet (artifactSet);
		listItem.gameObject.SetActive (true);
	}

	void RemoveItemFromList (ArtifactUpgradeListItem listItem) {
		listItem.gameObject.SetActive (false);
		// The layout is taken out of the container before the object is destroyed, so the
		// container does not keep a destroyed layout.
		scrollableArea.ContentLayoutContainer.RemoveLayout (listItem.uiLayout);
		allListItems.Remove (listItem);
		Destroy (listItem.gameObject);
	}

	/// <summary>
	/// Finds the row whose set is the artifact's parent set, scrolls to it, and returns that row's
	/// ArtifactItem for the artifact; it scrolls even if no item matches, and returns null when
	/// nothing is found.
	/// </summary>
	public ArtifactItem ScrollToArtifact (Artifact artifact) {
		for (int i=0; i<layoutContainerSizer.layoutItems.Count; i++) {
			if (layoutContainerSizer.layoutItems[i].gameObj.GetComponent<ArtifactUpgradeListItem>() != null && layoutContainerSizer.layoutItems[i].gameObj.GetComponent<ArtifactUpgradeListItem>().AssignedArtifactSet == artifact.parentSet) {
				scrollableArea.ScrollTo (layoutContainerSizer.layoutItems[i].gameObj.transform);
				ArtifactUpgradeListItem listItem = layoutContainerSizer.layoutItems[i].gameObj.GetComponent<ArtifactUpgradeListItem>();
				for (int j=0; j<listItem.ArtifactItems.Length; j++) {
					if (listItem.ArtifactItems[j].AssignedArtifact == artifact) {
						return listItem.ArtifactItems[j];
					}
				}
			}
		}
		return null;
	}

	void ResetList () {
		// Always removes entry 0 until the container is empty, including the bound entries.
		while (scrollableArea.ContentLayoutContainer.layoutItems.Count>0) {
			tk2dUILayout item = scrollableArea.ContentLayoutContainer.layoutItems[0].layout;
			scrollableArea.ContentLayoutContainer.RemoveLayout (item);
			Destroy (item.gameObject);
		}
		allListItems.Clear ();
	}

	public void PrestigeReset () {
		ResetList ();
		InitListItems ();
	}
}
