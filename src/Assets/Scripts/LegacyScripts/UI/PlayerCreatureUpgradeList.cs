/*
 * Builds the scrolling list of creature upgrade rows, with one row per PlayerCreatureSystem slot
 * appended to layoutContainerSizer. A special row for the EvmevanCrab slot goes into
 * mainLayoutContainerSizer, either right away or once that slot unlocks. Init must run before the
 * other methods, because it fills the items array that PlayCreatureUpgradeEffects walks.
 * PrestigeReset destroys and rebuilds only the rows in layoutContainerSizer, so the special row in
 * the main container survives it.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerCreatureUpgradeList : MonoBehaviour
{
    public Camera uiCamera;
    public PlayerCreatureUpgradeListItem listItemTemplate;
    public tk2dUIScrollableArea scrollableArea;
    public tk2dUILayoutContainerSizer layoutContainerSizer;

    public SpecialCreatureUpgradeListItem specialCreatureListItemTemplate;
    public tk2dUILayoutContainerSizer mainLayoutContainerSizer;
    public tk2dUILayout allItemsUpgradeLayout;
    public tk2dUILayout prestigeLayout;

    private PlayerCreatureUpgradeListItem[] items;

    public void Init()
    {
        InitListItems();

        // An unlocked slot gets its row now. A locked one gets a handler, and
        // AddEvmevanCrabListItem removes that handler again, so the row is added only once.
        if (!SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked)
        {
            AddEvmevanCrabListItem();
        }
        else
        {
            SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).OnUnlocked += EvmevanCrabSlotUnlocked;
        }

        Refresh();

        // Force the popup to wake then sleep so all the child objects get to call their Awake().
        // This is to initialize the list items so we dont need to spread cost of item initialization 
        // across multiple frames when opening the popup.
        gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    public void Refresh()
    {
        layoutContainerSizer.Refresh();
    }

    private void InitListItems()
    {
        items = new PlayerCreatureUpgradeListItem[PlayerCreatureSystem.Instance.CreatureSlots.Length];

        for (int i = 0; i < PlayerCreatureSystem.Instance.CreatureSlots.Length; ++i)
        {
            // Instantiate a new upgrade item
            PlayerCreatureUpgradeListItem newItem = Instantiate(listItemTemplate);
            // Inserting at ItemCount appends the row, so rows keep the order of CreatureSlots.
            layoutContainerSizer.AddLayoutAtIndex(newItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), layoutContainerSizer.ItemCount);
            newItem.transform.SetLocalPositionZ(0);
            newItem.parentList = this;

            // The cast requires every slot here to be a PlayerCreatureSlot; any other type throws
            // InvalidCastException.
            newItem.AssignCreatureSlot((PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[i]);

            newItem.gameObject.SetActive(true);

            items[i] = newItem;
        }
    }

    private void EvmevanCrabSlotUnlocked(CreatureSlot slot)
    {
        AddEvmevanCrabListItem();
    }

    private void ResetList()
    {
        // Entry 0 is removed again and again until the list is empty, so shrinking the list never
        // skips an entry.
        while (layoutContainerSizer.layoutItems.Count > 0)
        {
            tk2dUILayout uiLayout = layoutContainerSizer.layoutItems[0].layout;

            layoutContainerSizer.RemoveLayout(uiLayout);
            Destroy(uiLayout.gameObject);
        }
    }

    public void PrestigeReset()
    {
        ResetList();

        // Rebuilding replaces items with a new array sized to the current slot count.
        InitListItems();

        // Zero scrolls the rebuilt list back to its start.
        scrollableArea.Value = 0f;
    }

    public void PlayCreatureUpgradeEffects()
    {
        for (int i = 0; i < items.Length; ++i)
        {
            items[i].PlayUpgradeEffect();
        }
    }

    public void AddEvmevanCrabListItem()
    {
        SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).OnUnlocked -= EvmevanCrabSlotUnlocked;

        // Instantiate a new upgrade item
        SpecialCreatureUpgradeListItem newItem = Instantiate(specialCreatureListItemTemplate);
        // Index 1 places the special row directly after the first layout in the main container.
        mainLayoutContainerSizer.AddLayoutAtIndex(newItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), 1);
        newItem.transform.SetLocalPositionZ(0);

        newItem.AssignCreatureSlot(SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab));

        newItem.gameObject.SetActive(true);

        mainLayoutContainerSizer.Refresh();

        // The content length is recomputed from the main container's inner height so that
        // scrolling reaches the added row.
        scrollableArea.ContentLength = mainLayoutContainerSizer.GetInnerSize().y;
    }
}
