/*
 * Turns in-game events into GameAnalytics calls. Load hooks the shop's purchase event. Each paid
 * purchase is then counted in StatisticsManager and logged as a Pearl resource flow, and the first
 * gem-priced one is also tagged with a bucket of the player's progress. The static helpers forward
 * business, resource and design events to GameAnalytics, translating the local ResourceFlowType
 * enum into the SDK's own.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;

public class AnalyticsManager : MonoSingleton<AnalyticsManager>
{
    public void Load()
    {
        // Needs ShopManager's instance to exist already; each further call adds another
        // subscription, so a single purchase would then be handled once per call.
        MonoSingleton<ShopManager>.Instance.OnShopItemPurchased += ShopItemPurchasedHandler;
    }

    private void ShopItemPurchasedHandler(ShopItem shopItem)
    {
        bool sendSinkResource = false;
        bool checkIsFirstPurchase = false;
        // Items priced at zero or less send nothing and touch no statistics.
        if (shopItem.Price > 0.0)
        {
            // Read before the switch below raises the perk counters; if read afterwards, the
            // counter of the item just bought would already be 1 and no purchase would ever count
            // as first.
            checkIsFirstPurchase = CheckIsFirstPurchase();

            switch (shopItem.itemType)
            {
                case ShopItem.ItemType.MassiveGold:
                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenRayBought, 1d);
                    break;
                case ShopItem.ItemType.RefreshSkills:
                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedTemporalFluxBought, 1d);
                    break;
                case ShopItem.ItemType.InstantKill:
                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedKillerCrabBought, 1d);
                    break;
                case ShopItem.ItemType.AutoTap:
                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedTapperCrabBought, 1d);
                    break;
            }

            // Buying gems adds Pearls, so the amount is the item quantity; spending gems on
            // anything else is a sink whose amount is the price itself.
            if (shopItem.itemType == ShopItem.ItemType.Gems)
            {
                // Buy gems
                SendResourceEvent(ResourceFlowType.Source, "Pearl", shopItem.quantity, shopItem.analyticsItemType, shopItem.analyticsItemId);
                sendSinkResource = false;
            }
            else if (shopItem.currency == ShopItem.CurrencyType.Gem)
            {
                // Buy perks
                SendResourceEvent(ResourceFlowType.Sink, "Pearl", Convert.ToSingle(shopItem.Price), shopItem.analyticsItemType, shopItem.analyticsItemId);
                sendSinkResource = true;
            }

            // The first-purchase event goes out only for a gem-priced, non-gem item bought while
            // all four perk counters were still zero.
            if (sendSinkResource && checkIsFirstPurchase)
            {
                int progress = PlayerSystem.Instance.Progress;
                // Rounds progress up to the next hundred, e.g. 250 gives 300 and start 201, so
                // "201-300m"; 0 gives "001-100m", and an exact 100 falls in "101-200m".
                int roundedProgress = (progress / 100 + 1) * 100;
                int startRange = roundedProgress - 99;
                string range;
                // From progress 1000 upward the rounded value passes 1000, so one open-ended
                // bucket is used.
                if (roundedProgress > 1000)
                {
                    range = ">1000m";
                }
                else
                {
                    range = string.Format("{0:000}-{1:000}m", startRange, roundedProgress);
                }

                GameAnalytics.NewDesignEvent($"Perks:FirstPurchase:{range}");
            }
        }
    }

    /// <summary>
    /// True only while none of the four perk purchase statistics is above zero; purchases of other
    /// item types don't change the result.
    /// </summary>
    private bool CheckIsFirstPurchase()
    {
        if (MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenRayBought) > 0.0)
        {
            return false;
        }
        if (MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedTemporalFluxBought) > 0.0)
        {
            return false;
        }
        if (MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedKillerCrabBought) > 0.0)
        {
            return false;
        }
        if (MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedTapperCrabBought) > 0.0)
        {
            return false;
        }
        return true;
    }

    public static void SendBusinessEvent(ShopItem shopItem, string[] receiptValidationData, string cartType, string itemType)
    {
        // Price in whole cents with halves rounded away from zero, e.g. 1.99 becomes 199.
        int cashInCent = Convert.ToInt32(Math.Round(shopItem.Price * 100, MidpointRounding.AwayFromZero));
        // Without receipt data nothing is sent; when present it needs at least two entries, passed
        // as the Google Play receipt and signature.
        if (receiptValidationData == null)
        {
            return;
        }

        GameAnalytics.NewBusinessEventGooglePlay(shopItem.CurrencyCode, cashInCent, itemType, shopItem.shortKey, cartType, receiptValidationData[0], receiptValidationData[1]);
        Debug.Log(receiptValidationData[0]);
        Debug.Log(receiptValidationData[1]);
    }

    public static void SendResourceEvent(ResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
    {
        // Any flow value other than Sink is reported as Source.
        GAResourceFlowType resourceFlowType = GAResourceFlowType.Source;
        switch (flowType)
        {
            case ResourceFlowType.Source:
                resourceFlowType = GAResourceFlowType.Source;
                break;
            case ResourceFlowType.Sink:
                resourceFlowType = GAResourceFlowType.Sink;
                break;
        }

        GameAnalytics.NewResourceEvent(resourceFlowType, currency, amount, itemType, itemId);
    }

    public static void SendProgressionEvent()
    {
    }

    public static void SendDesignEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public static void SendDesignEvent(string eventName, float eventValue)
    {
        GameAnalytics.NewDesignEvent(eventName, eventValue);
    }

    /// <summary>
    /// Mapped one-to-one onto GAResourceFlowType by SendResourceEvent.
    /// </summary>
    public enum ResourceFlowType
    {
        Source,
        Sink
    }
}
