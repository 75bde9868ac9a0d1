/*
 * Builds the shop's scrollable list from ShopManager's items. Init runs once per instance. It
 * strips the content container down to its first layout entry, then makes one copy of the template
 * for each shop item, links each copy back to this list and gives it its item. It then sizes the
 * scroll area from the sizer's inner height and leaves the object inactive. Refresh only re-runs
 * the sizer, so it changes layout size but never which items are listed.
 */
using UnityEngine;

public class ShopMenuList : MonoBehaviour
{
    public ShopMenuListItem listItemTemplate;
    public tk2dUIScrollableArea scrollableArea;
    public tk2dUILayoutContainerSizer layoutContainerSizer;

    private bool isInit;

    #region Unity lifecycle

    public void Init()
    {
        // A second call does nothing, so items added later to ShopManager are not picked up here.
        if (isInit)
        {
            return;
        }

        InitListItems();

        // This runs after the items are inserted, so the scrollable length is read from the filled
        // container.
        scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;

        // Switching the object on and then off lets components that have not yet run
        // Awake/OnEnable do so, and the list is left hidden.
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
        // Every entry past index 0 is removed and destroyed; the first entry is kept.
        while (scrollableArea.ContentLayoutContainer.layoutItems.Count > 1)
        {
            tk2dUILayout uiLayout = scrollableArea.ContentLayoutContainer.layoutItems[1].layout;
            scrollableArea.ContentLayoutContainer.RemoveLayout(uiLayout);
            Destroy(uiLayout.gameObject);
        }

        for (int i = 0; i < MonoSingleton<ShopManager>.Instance.Items.Count; i++)
        {
            ShopMenuListItem listItem = Instantiate(listItemTemplate);

            // Each item is inserted at index i, ahead of the kept entry, so it ends up last: with
            // 3 shop items the copies take slots 0 to 2 and the kept entry moves to slot 3.
            scrollableArea.ContentLayoutContainer.AddLayoutAtIndex
            (
                listItem.uiLayout,
                tk2dUILayoutItem.FixedSizeLayoutItem(),
                i
            );

            listItem.transform.SetLocalPositionZ(0);
            listItem.parentList = this;
            listItem.AssignShopItem(MonoSingleton<ShopManager>.Instance.Items[i]);
            listItem.gameObject.SetActive(true);
        }
    }
    #endregion Private methods
}
