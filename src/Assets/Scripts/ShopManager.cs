/*
 * Loads the shop catalogue from a JSON resource into item objects, then attaches availability
 * rules to some of them. A purchase first checks availability, then pays in gems or gold at once
 * or goes through the billing store for real money. A successful payment grants the item through a
 * switch on its type and notifies the caller, listeners and the item itself. Restoring purchases
 * re-applies only the crab unlock. Load must run before FindItem or a purchase can find anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ShopManager : MonoSingleton<ShopManager>
{
    private const string SHOP_ITEMS_PATH = "Settings/ShopItems";

    /// <summary>
    /// Shop-tab items followed by offers; FindItem searches this list.
    /// </summary>
    private List<ShopItem> allItems = new List<ShopItem>();

    public event Action<ShopItem> OnShopItemPurchased;
    public event Action OnPurchasesRestored;

    // Items shown in the shop tab (Items[0] is the golden ray the tutorial gives away)
    public List<ShopItem> Items { get; private set; } = new List<ShopItem>();

    /// <summary>
    /// The Gems-type entries of Items, rebuilt on each Load.
    /// </summary>
    public List<GemShopItem> GemItems { get; private set; } = new List<GemShopItem>();

    // The catalogue: "items" are listed in the shop tab, "offers" are only reached by product id (fairy and Evmevan crab offers).
    public void Load()
    {
        TextAsset data = Resources.Load<TextAsset>(SHOP_ITEMS_PATH);
        if (data == null)
        {
            // Returns with the previously loaded lists left in place.
            Debug.LogError("ShopManager: no shop data at " + SHOP_ITEMS_PATH);
            return;
        }

        JObject catalogue = JObject.Parse(data.text);
        Items = ReadItems(catalogue["items"]);
        GemItems = Items.OfType<GemShopItem>().ToList();
        allItems = Items.Concat(ReadItems(catalogue["offers"])).ToList();

        foreach (ShopItem item in allItems)
        {
            switch (item.itemType)
            {
                case ShopItem.ItemType.Charge:
                case ShopItem.ItemType.PrestigeNoReset:
                    // Charge and PrestigeNoReset are offered only in the Normal game mode.
                    item.enabledDelegate = () => GameManager.Instance.CurrentGameMode == GameManager.GameMode.Normal;
                    break;
                case ShopItem.ItemType.EvmevanCrabBundle:
                    // The crab bundle is available only while its slot is still locked, so it
                    // cannot be bought twice. Types without a rule keep a null delegate and are
                    // always available.
                    item.enabledDelegate = () => GetEvmevanCrabSlot().IsLocked;
                    break;
            }
        }
    }

    public ShopItem FindItem(string productId)
    {
        // Returns the first item with that product id, or null.
        return allItems.Find(item => item.productId == productId);
    }

    // Gem and gold items are paid and granted at once; real-money items go through the store and are granted once it answers paid.
    public void RequestItemPurchase(ShopItem item, Action<string[]> onSuccess)
    {
        // A null item or an unavailable one returns without calling onSuccess.
        if (item == null)
        {
            return;
        }
        if (item.enabledDelegate != null && !item.enabledDelegate())
        {
            Debug.Log("ShopManager: " + item.productId + " is not available now");
            return;
        }

        switch (item.currency)
        {
            case ShopItem.CurrencyType.RealMoney:
                // Asynchronous: the grant and the save happen in the store's callback, and a
                // failed payment only logs.
                BillingStore.Purchase(item.productId, (paid, error) =>
                {
                    if (!paid)
                    {
                        Debug.Log("ShopManager: purchase of " + item.productId + " failed: " + error);
                        return;
                    }
                    string receipt = JsonConvert.SerializeObject(new { productId = item.productId, orderId = Guid.NewGuid().ToString() });
                    // The success callback receives two strings: a JSON object with the product id
                    // and a new random order id, followed by an empty string.
                    CompletePurchase(item, new[] { receipt, string.Empty }, onSuccess);
                    // Saved right after the grant, so the granted item is persisted without
                    // waiting for another save.
                    GameManager.Instance.SaveGame();
                });
                break;

            case ShopItem.CurrencyType.Gem:
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even one
                // (2.5 becomes 2).
                int gemCost = Convert.ToInt32(item.Price);
                if ((int)PlayerSystem.Instance.Gems < gemCost)
                {
                    Debug.Log("ShopManager: not enough gems for " + item.productId);
                    return;
                }
                // Both the real and the displayed gem counts drop before the grant.
                PlayerSystem.Instance.AddGems(-gemCost);
                PlayerSystem.Instance.AddDisplayedGems(-gemCost);
                CompletePurchase(item, null, onSuccess);
                break;

            case ShopItem.CurrencyType.Gold:
                // Gold is compared and deducted as a double, without rounding.
                if ((double)PlayerSystem.Instance.Gold < item.Price)
                {
                    Debug.Log("ShopManager: not enough gold for " + item.productId);
                    return;
                }
                PlayerSystem.Instance.AddGold(-item.Price);
                PlayerSystem.Instance.AddDisplayedGold(-item.Price);
                CompletePurchase(item, null, onSuccess);
                break;
        }
    }

    // Gives back what the store says the account owns; only the Evmevan crab unlock is not consumed.
    public void RestorePurchases(Action onDone)
    {
        // Restored ids that are unknown or belong to consumable items are ignored. The slot check
        // keeps a second restore from unlocking the slot again.
        BillingStore.Restore(productIds =>
        {
            foreach (string productId in productIds)
            {
                ShopItem item = FindItem(productId);
                if (item != null && item.itemType == ShopItem.ItemType.EvmevanCrabBundle && GetEvmevanCrabSlot().IsLocked)
                {
                    GetEvmevanCrabSlot().Unlock();
                    item.NotifyUpdated();
                }
            }

            // Both notifications fire even when nothing was restored.
            if (OnPurchasesRestored != null)
            {
                OnPurchasesRestored();
            }
            if (onDone != null)
            {
                onDone();
            }
        });
    }

    /// <summary>
    /// A missing section gives an empty list. Each entry is deserialized into the subclass its
    /// itemType calls for, so fields such as quantity2 and bundledItemQuantity are read.
    /// </summary>
    private List<ShopItem> ReadItems(JToken entries)
    {
        List<ShopItem> items = new List<ShopItem>();
        if (entries == null)
        {
            return items;
        }

        foreach (JToken entry in entries)
        {
            ShopItem.ItemType itemType = entry["itemType"].ToObject<ShopItem.ItemType>();
            Type type = typeof(ShopItem);
            if (itemType == ShopItem.ItemType.Gems)
            {
                type = typeof(GemShopItem);
            }
            else if (itemType == ShopItem.ItemType.GemCrystalBundle)
            {
                type = typeof(GemCrystalBundleShopItem);
            }
            else if (itemType == ShopItem.ItemType.EvmevanCrabBundle)
            {
                type = typeof(BundleShopItem);
            }
            items.Add((ShopItem)entry.ToObject(type));
        }
        return items;
    }

    private void CompletePurchase(ShopItem item, string[] receiptValidationData, Action<string[]> onSuccess)
    {
        // Granting first lets the onSuccess, OnShopItemPurchased and OnUpdated listeners see the
        // new state.
        GrantItem(item);

        if (onSuccess != null)
        {
            onSuccess(receiptValidationData);
        }
        if (OnShopItemPurchased != null)
        {
            OnShopItemPurchased(item);
        }
        item.NotifyUpdated();
    }

    // Gems go to the balance at once; the displayed count follows the gem effects the callers play.
    // Bought perks use the purchased (stackable, cooldown-free) activation; the bought Claw of Midas is the 'super' one.
    private void GrantItem(ShopItem item)
    {
        switch (item.itemType)
        {
            case ShopItem.ItemType.Gems:
                PlayerSystem.Instance.AddGems(item.quantity);
                break;
            case ShopItem.ItemType.GemCrystalBundle:
                PlayerSystem.Instance.AddGems(item.quantity);
                // Crystals are added only when the entry was read as GemCrystalBundleShopItem.
                GemCrystalBundleShopItem gemCrystalBundle = item as GemCrystalBundleShopItem;
                if (gemCrystalBundle != null)
                {
                    AcquireCrystals(gemCrystalBundle.quantity2);
                }
                break;
            case ShopItem.ItemType.Crystals:
                AcquireCrystals(item.quantity);
                break;
            case ShopItem.ItemType.MassiveGold:
                PowerUpManager.Instance.massiveGoldSpecialPowerUp.StackableActivate();
                break;
            case ShopItem.ItemType.RefreshSkills:
                PowerUpManager.Instance.refreshSkillSpecialPowerUp.StackableActivate();
                break;
            case ShopItem.ItemType.InstantKill:
                PowerUpManager.Instance.instantKillSpecialPowerUp.StackableActivate();
                break;
            case ShopItem.ItemType.AutoTap:
                PowerUpManager.Instance.autoTapSpecialPowerUp.StackableActivate();
                break;
            case ShopItem.ItemType.UltimateGoldBoost:
                // ActivateSpecial also ends without a cooldown and also extends a running
                // activation, but it starts a fresh run in the special state.
                PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp.ActivateSpecial();
                break;
            case ShopItem.ItemType.AllPowers:
                PowerUpManager.Instance.StackableActivateAllPowerUps();
                break;
            case ShopItem.ItemType.PrestigeNoReset:
                GameManager.Instance.Prestige(false);
                break;
            case ShopItem.ItemType.Charge:
                GameManager.Instance.Charge();
                break;
            case ShopItem.ItemType.EvmevanCrabBundle:
                BundleShopItem bundle = item as BundleShopItem;
                // The second entry of bundledItemQuantity is the gem amount; a shorter or null
                // array grants no gems.
                if (bundle != null && bundle.bundledItemQuantity != null && bundle.bundledItemQuantity.Length > 1)
                {
                    PlayerSystem.Instance.AddGems(bundle.bundledItemQuantity[1]);
                }
                // The slot is unlocked only once, so a repeat grant gives just the gems.
                if (GetEvmevanCrabSlot().IsLocked)
                {
                    GetEvmevanCrabSlot().Unlock();
                }
                break;
        }
    }

    private void AcquireCrystals(int count)
    {
        // Each crystal is drawn separately; a count of 0 or less acquires none.
        for (int i = 0; i < count; i++)
        {
            CrystalManager.Instance.AcquireCrystal(CrystalManager.Instance.GetRandomNewCrystal());
        }
    }

    private SpecialCreatureSlot GetEvmevanCrabSlot()
    {
        return SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab);
    }
}
