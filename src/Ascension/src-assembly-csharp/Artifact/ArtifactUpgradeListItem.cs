/*
 * Shows one artifact set as a row in an upgrade list. AssignArtifactSet creates one ArtifactItem
 * per artifact in a layout container, fills in the name, bonus stat and family sprites, and
 * subscribes to the set's update event and to the manager's owned-quantity event. Either event
 * reruns UpdateStatInfo, which refreshes the items, reorders them and switches the completion
 * indicator. Every display update ends in ResizeLayout, which fits the row to its content.
 * AssignArtifactSet must run before UpdateStatInfo or OnDestroy, because both use the assigned
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArtifactUpgradeListItem : MonoBehaviour {

	public tk2dUILayout uiLayout;
	public ArtifactUpgradeList parentList;
	public tk2dBaseSprite backgroundSprite;
	public tk2dBaseSprite backgroundRightSprite;
	public tk2dBaseSprite setIndicatorOffSprite;
	public tk2dBaseSprite setIndicatorOnSprite;
	public tk2dBaseSprite bonusStatOverlayShadow;
	public tk2dTextMesh nameText;
	public tk2dTextMesh bonusStatText;
	public ArtifactItem artifactItemPrefab;
	public Transform artifactItemContainer;
	public tk2dUILayoutContainerSizer artifactItemLayoutContainer;
	private ArtifactSet assignedArtifactSet;
	private ArtifactItem[] artifactItems;
	private List<ArtifactItem> displayedArtifactItems = new List<ArtifactItem>();
	/// <summary>
	/// Links each created item to the fixed-size layout item that was added for it.
	/// </summary>
	private Dictionary<ArtifactItem, tk2dUILayoutItem> artifactLayoutItem = new Dictionary<ArtifactItem, tk2dUILayoutItem>();

	public ArtifactItem[] ArtifactItems {
		get {
			return artifactItems;
		}
	}

	public ArtifactSet AssignedArtifactSet {
		get {
			return assignedArtifactSet;
		}
	}

	public void AssignArtifactSet (ArtifactSet artifactSet) {
		assignedArtifactSet = artifactSet;
		// empty container
		artifactItemContainer.ClearChildren ();
		// Index i here matches artifactSet.artifacts[i], which lets UpdateStatInfo look up items
		// by the set's ordered indices.
		artifactItems = new ArtifactItem[artifactSet.artifacts.Length];
		for (int i=0; i<artifactItems.Length; i++) {
			ArtifactItem artifactItemUI = Instantiate<ArtifactItem> (artifactItemPrefab);
			tk2dUILayoutItem layoutItem = tk2dUILayoutItem.FixedSizeLayoutItem();
			artifactItemLayoutContainer.AddLayout (artifactItemUI.uiLayout, layoutItem);
			artifactLayoutItem.Add (artifactItemUI, layoutItem);
			artifactItemUI.transform.SetLocalPositionZ (0);
			artifactItemUI.AssignArtifact (artifactSet.artifacts[i]);
			artifactItemUI.gameObject.SetActive (true);
			artifactItems[i] = artifactItemUI;
		}

		UpdateDisplayInfo ();
		UpdateStatInfo ();

		// OnDestroy removes this same handler from both sources. The manager subscription is made
		// only when its singleton is ready.
		artifactSet.OnUpdated += ArtifactUpdatedHandler;
		if (MonoSingleton<ArtifactManager>.isInstanceReady) {
			MonoSingleton<ArtifactManager>.Instance.OnArtifactOwnedQuantityChanged += ArtifactUpdatedHandler;
		}
	}

	void OnDestroy () {
		// Unsubscribes so that later set or quantity changes no longer reach this component once
		// it is destroyed.
		assignedArtifactSet.OnUpdated -= ArtifactUpdatedHandler;
		if (MonoSingleton<ArtifactManager>.isInstanceReady) {
			MonoSingleton<ArtifactManager>.Instance.OnArtifactOwnedQuantityChanged -= ArtifactUpdatedHandler;
		}
	}

	void ArtifactUpdatedHandler () {
		UpdateStatInfo ();
	}

	public void UpdateDisplayInfo () {
		if (assignedArtifactSet!=null) {
			UpdateNameText (assignedArtifactSet.Name);
			UpdateBonusStatText (assignedArtifactSet.SetStatBonus);
			// Each background and indicator sprite is chosen by the set's family.
			backgroundSprite.SetSprite (MonoSingleton<SpriteSettingManager>.Instance.GetArtifactSetBackgroundSprite (assignedArtifactSet.data.family));
			backgroundRightSprite.SetSprite (MonoSingleton<SpriteSettingManager>.Instance.GetArtifactSetRightBackgroundSprite (assignedArtifactSet.data.family));
			setIndicatorOffSprite.SetSprite (MonoSingleton<SpriteSettingManager>.Instance.GetArtifactSetIndicatorOffSprite (assignedArtifactSet.data.family));
		}
		ResizeLayout ();
	}

	public void UpdateStatInfo () {
		for (int i=0; i<artifactItems.Length; i++) {
			artifactItems[i].UpdateDisplay ();
		}
		// Each pass moves the item named at position i of the ordered list to layout index i. For
		// example, [2,0,1] puts item 2 first, then item 0, then item 1.
		for (int i=0; i<assignedArtifactSet.orderedArtifactIndexList.Count; i++) {
			tk2dUILayout artifactItemLayout = artifactItems[assignedArtifactSet.orderedArtifactIndexList[i]].uiLayout;
			artifactItemLayoutContainer.RemoveLayout (artifactItemLayout);
			artifactItemLayoutContainer.AddLayoutAtIndex (artifactItemLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), i);
		}
		// A complete set shows the on indicator, hides the shadow and draws the bonus text fully
		// opaque. Otherwise the text is dimmed to half alpha.
		if (assignedArtifactSet.IsSetComplete) {
			setIndicatorOnSprite.gameObject.SetActive (true);
			bonusStatOverlayShadow.gameObject.SetActive (false);
			bonusStatText.SetAlpha (1f);
		} else {
			setIndicatorOnSprite.gameObject.SetActive (false);
			bonusStatOverlayShadow.gameObject.SetActive (true);
			bonusStatText.SetAlpha (0.5f);
		}
		ResizeLayout ();
	}

	public void UpdateNameText (string name) {
		nameText.SetText (name);
	}

	public void UpdateBonusStatText (Stat stat) {
		bonusStatText.SetText (stat.GetShortDescription (true));
	}

	public void ResizeLayout () {
		artifactItemLayoutContainer.Refresh ();
		// The bottom bound is the container's top minus its inner height. For example, a top of 0
		// and an inner height of 120 give a bottom of -120.
		uiLayout.SetBoundsBottom (artifactItemLayoutContainer.GetBoundsTop()-artifactItemLayoutContainer.GetInnerSize().y);
		
		// The parent list refreshes after this row's bounds have changed.
		parentList.Refresh ();
	}
}
