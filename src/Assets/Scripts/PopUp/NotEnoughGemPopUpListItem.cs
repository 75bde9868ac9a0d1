/*
 * One row of the not-enough-gem pop-up. It shows a shop item's name, description, thumbnail and
 * formatted price, and starts a purchase when its buy button is clicked. AssignShopItem subscribes
 * the row to the item's OnUpdated event, so later item changes redraw it. The purchase callback
 * plays the gem effect for gem items, reports IAP items to analytics and hides the pop-up.
 */
using UnityEngine;

public class NotEnoughGemPopUpListItem : MonoBehaviour
{

    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh quantityText;
    public tk2dBaseSprite thumbnailSprite;
    public BuyButton buyButton;

    private ShopItem currentShopItem;

    //***********
    // Functions
    //***********

    private void Awake()
    {
        // Subscribed once in Awake, so the handler always acts on whatever item is current at
        // click time.
        buyButton.OnClickUIItem += BuyButtonClickHandler;
    }

    private void BuyButtonClickHandler(tk2dUIItem uiItem)
    {
        // The callback reads currentShopItem when it runs, after the purchase completes, not when
        // the click happened.
        ShopManager.Instance.RequestItemPurchase(currentShopItem, (string[] receiptValidationData) =>
        {
            if (currentShopItem.itemType == ShopItem.ItemType.Gems)
            {
                // Mathf.Lerp clamps its t to 0–1, so the effect count runs from 10 to 50. For
                // example, 6000 gems gives t 0.5 and a count of 30, and 12000 or more gives 50.
                UIManager.Instance.ShowReceiveGemEffect(currentShopItem.quantity, Mathf.FloorToInt(Mathf.Lerp(10f, 50f, currentShopItem.quantity / 12000f)));
                AudioManager.Instance.PlaySoundEffect(Audio.BUY_GEM);
            }

            // Send IAP info to analytics
            if (currentShopItem.isIAP)
            {
                AnalyticsManager.SendBusinessEvent(currentShopItem, receiptValidationData, "NotEnoughPearlPopUp", "Pearls");
            }
            
            // close pop up
            PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.NOT_ENOUGH_GEM);
        });
    }

    public void AssignShopItem(ShopItem shopItem)
    {
        currentShopItem = shopItem;
        // Subscribing to this item's OnUpdated means price or text updates redraw the row without
        // another AssignShopItem call.
        currentShopItem.OnUpdated += ShopItemUpdatedHandler;
        UpdateDisplayInfo();
    }

    private void ShopItemUpdatedHandler()
    {
        UpdateDisplayInfo();
    }

    public void UpdateDisplayInfo()
    {
        if (currentShopItem != null)
        {
            // Item Name goes into descriptionText and Description into quantityText; nameText
            // holds the row label set separately through UpdateNameText.
            UpdateDescriptionText(currentShopItem.Name);
            UpdateQuantityText(currentShopItem.Description);
            UpdateBuyButton(currentShopItem);
            UpdateThumbnailSprite(currentShopItem.spriteName);
        }
    }

    public void UpdateNameText(string name)
    {
        nameText.SetText(name, true);
    }

    public void UpdateDescriptionText(string description)
    {
        descriptionText.SetText(description, true);
    }

    public void UpdateQuantityText(string quantity)
    {
        quantityText.SetText(quantity, true);
    }

    public void UpdateThumbnailSprite(tk2dSpriteData spriteData)
    {
        thumbnailSprite.SetSprite(spriteData);
    }

    public void UpdateThumbnailSprite(string spriteName)
    {
        thumbnailSprite.SetSprite(spriteName);
    }

    public void UpdateBuyButton(ShopItem shopItem)
    {
        buyButton.UpdateCostText(shopItem.FormattedPrice);
    }
}
