/*
 * Builds the power-up upgrade list from PowerUpManager's power-ups, appending one template copy
 * per power-up to the end of the content container and linking it back to this list. Init runs
 * once, sets the scroll length from the sizer and leaves the object inactive. PrestigeReset
 * destroys every entry and rebuilds from the current power-ups. It does not recompute the scroll
 * length; Refresh re-runs the sizer.
 */
using UnityEngine;

public class PowerUpUpgradeList : MonoBehaviour
{
	public Camera uiCamera;
	public PowerUpUpgradeListItem listItemTemplate;
	public tk2dUIScrollableArea scrollableArea;
	public tk2dUILayoutContainerSizer layoutContainerSizer;

	private bool isInit;

	#region Unity lifecycle

	public void Init()
	{
		if (isInit)
		{
			return;
		}

		InitListItems();

		scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;

		// Turning the object on and then off lets components that have not yet run Awake/OnEnable
		// do so, and the list ends hidden.
		gameObject.SetActive(true);
		gameObject.SetActive(false);
		isInit = true;
	}

	#endregion Unity lifecycle

	#region Public methods
	public void Refresh()
	{
		layoutContainerSizer.Refresh();
	}

	#endregion Public methods

	#region Private methods

	private void InitListItems()
	{
		for (int i = 0; i < MonoSingleton<PowerUpManager>.Instance.powerUps.Length; i++)
		{
			PowerUpUpgradeListItem listItem = Instantiate(listItemTemplate);

			scrollableArea.ContentLayoutContainer.AddLayoutAtIndex
			(
				listItem.uiLayout,
				tk2dUILayoutItem.FixedSizeLayoutItem(),
				scrollableArea.ContentLayoutContainer.ItemCount
			);

			listItem.transform.SetLocalPositionZ(0);
			listItem.parentList = this;
			listItem.AssignPowerUp(MonoSingleton<PowerUpManager>.Instance.powerUps[i]);
            listItem.gameObject.SetActive(true);
        }
    }

	private void ResetList()
	{
		// Unlike the initial build, this empties the container down to zero entries before
		// InitListItems refills it.
		while (scrollableArea.ContentLayoutContainer.layoutItems.Count > 0)
		{
			tk2dUILayout uiLayout = scrollableArea.ContentLayoutContainer.layoutItems[0].layout;
			scrollableArea.ContentLayoutContainer.RemoveLayout(uiLayout);
			Destroy(uiLayout.gameObject);
		}
	}

	public void PrestigeReset()
	{
		ResetList();
		InitListItems();
	}

	#endregion Private methods
}
