/*
 * Shows one shop entry and turns buy clicks into purchase requests. AssignShopItem binds a
 * ShopItem and subscribes to its OnUpdated event, so later changes redraw the whole row through
 * UpdateDisplayInfo. While the row is enabled, a repeating invoke calls UpdateStatInfo once a
 * second to refresh the description and price buttons. Both buy buttons share one click handler.
 * It checks the item's enabledDelegate and the player's gem or gold balance, asks ShopManager to
 * buy, and then refreshes the buttons.
 */
using UnityEngine;
using System;

public class ShopMenuListItem : MonoBehaviour
{
    public ShopMenuList parentList;
    public tk2dUILayout uiLayout;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dBaseSprite thumbnailSprite;
    public BuyButton buyWithGemButton;
    public BuyButton buyWithRealMoneyButton;
    /// <summary>
    /// When false, items priced at zero in gems or gold can't be bought, and gem items at zero also
    /// get disabled buttons.
    /// </summary>
    public bool allowFreeItem;

    ShopItem currentShopItem;

    void Awake()
    {
        buyWithGemButton.OnClickUIItem += BuyButtonClickHandler;
        buyWithRealMoneyButton.OnClickUIItem += BuyButtonClickHandler;
    }

    void OnEnable()
    {
        // The method is looked up by its string name, so renaming UpdateStatInfo silently stops
        // the refresh. The first call comes 0.01 seconds after enabling, then one every second
        // until OnDisable cancels it.
        InvokeRepeating("UpdateStatInfo", 0.01f, 1f);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateStatInfo");
    }

    void BuyButtonClickHandler(tk2dUIItem uiItem)
    {
        // Checks run in order: the item's own delegate first, then a balance check for its
        // currency. Items in any other currency pass on the delegate result alone.
        var passed = true;
        if (currentShopItem.enabledDelegate != null)
        {
            passed = currentShopItem.enabledDelegate();
        }

        if (passed)
        {
            if (currentShopItem.currency == ShopItem.CurrencyType.Gem)
            {
                if (currentShopItem.Price == 0d)
                {
                    if (!allowFreeItem) passed = false;
                    else passed = true;
                }
                else if (currentShopItem.Price <= PlayerSystem.Instance.DisplayedGems)
                {
                    passed = true;
                }
                else
                {
                    passed = false;
                    // Only the gem branch shows a prompt; a gold shortfall below just leaves
                    // passed false.
                    UIManager.Instance.ShowNotEnoughGemPopUp(Convert.ToInt32(currentShopItem.Price));
                }
            }
            else if (currentShopItem.currency == ShopItem.CurrencyType.Gold)
            {
                if (currentShopItem.Price == 0d)
                {
                    if (!allowFreeItem) passed = false;
                    else passed = true;
                }
                else if (currentShopItem.Price <= PlayerSystem.Instance.DisplayedGold)
                {
                    passed = true;
                }
                else
                {
                    passed = false;
                }
            }
        }

        if (passed)
        {
            // The callback receives receipt validation data from ShopManager. Gem packs play a gem
            // effect and sound, and IAP items also send an analytics business event.
            ShopManager.Instance.RequestItemPurchase(currentShopItem, (receiptValidationData) =>
            {
                if (currentShopItem.itemType == ShopItem.ItemType.Gems)
                {
                    // The effect count scales with quantity: 6000 gems gives Lerp(10, 50, 0.5) =
                    // 30. Mathf.Lerp clamps its factor, so 12000 or more gives 50 and 0 gives 10.
                    UIManager.Instance.ShowReceiveGemEffect(currentShopItem.quantity, Mathf.FloorToInt(Mathf.Lerp(10f, 50f, currentShopItem.quantity / 12000f)));
                    AudioManager.Instance.PlaySoundEffect(Audio.BUY_GEM);
                }
                if (currentShopItem.isIAP)
                {
                    AnalyticsManager.SendBusinessEvent(currentShopItem, receiptValidationData, "ShopTab", "Pearls");
                }
            });
        }

        // Runs whether or not a purchase was requested, so price texts and enabled states are
        // recomputed after every click.
        UpdateStatInfo();
    }

    public void AssignShopItem(ShopItem shopItem)
    {
        // Unsubscribing from the previous item stops it from redrawing this row after
        // reassignment.
        if (currentShopItem != null)
        {
            currentShopItem.OnUpdated -= ShopItemUpdatedHandler;
        }

        currentShopItem = shopItem;
        currentShopItem.OnUpdated += ShopItemUpdatedHandler;

        UpdateDisplayInfo();
    }

    void ShopItemUpdatedHandler()
    {
        UpdateDisplayInfo();
    }

    public void UpdateDisplayInfo()
    {
        if (currentShopItem != null)
        {
            UpdateNameText(currentShopItem.Name);
            UpdateDescriptionText(currentShopItem.Description);
            UpdateBuyButton(currentShopItem);
            UpdateThumbnailSprite(currentShopItem.spriteName);

            if (currentShopItem.isIAP)
            {
                buyWithGemButton.gameObject.SetActive(false);
                buyWithRealMoneyButton.gameObject.SetActive(true);
            }
            else
            {
                buyWithGemButton.gameObject.SetActive(true);
                buyWithRealMoneyButton.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateStatInfo()
    {
        if (currentShopItem != null)
        {
            UpdateDescriptionText(currentShopItem.Description);
            UpdateBuyButton(currentShopItem);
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
        // Price text falls back in order: the formatted price when positive, then the item's
        // special text, then a plain zero.
        if (shopItem.Price > 0)
        {            
            buyWithGemButton.UpdateCostText(shopItem.FormattedPrice);
            buyWithRealMoneyButton.UpdateCostText(shopItem.FormattedPrice);
        }
        else if (!string.IsNullOrEmpty(shopItem.SpecialPriceText))
        {            
            buyWithGemButton.UpdateZeroCostText(shopItem.SpecialPriceText);
            buyWithRealMoneyButton.UpdateZeroCostText(shopItem.SpecialPriceText);
        }
        else
        {            
            buyWithGemButton.UpdateCostText(0);
            buyWithRealMoneyButton.UpdateCostText(0);
        }
        var enabled = true;
        if (shopItem.enabledDelegate != null)
        {
            enabled = shopItem.enabledDelegate();
        }
        // The free-item rule here applies only to gem-priced items, and a false delegate result is
        // kept as is.
        if (enabled && shopItem.currency == ShopItem.CurrencyType.Gem)
        {
            if (shopItem.Price == 0d && !allowFreeItem)
                enabled = false;
            else
                enabled = true;
        }
        buyWithGemButton.IsEnabled = enabled;
        buyWithRealMoneyButton.IsEnabled = enabled;
    }
}
