/*
 * A catalogue entry for one shop product, filled from JSON by ShopManager. It provides the price
 * text and a localized name and description. The description fills its localized text with a value
 * chosen by item type: a power-up's dynamic value, a relic count, or the quantity. OnUpdated is
 * raised through NotifyUpdated after a purchase or a restore changes the item.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

[Serializable]
public class ShopItem
{
    public const string LOCALIZATION_SHEET_NAME = "Shop";

    public enum CurrencyType
    {
        Gem,
        Gold,
        RealMoney
    }

    public enum ItemType
    {
        Gems,
        GemCrystalBundle,
        Crystals,
        MassiveGold,
        RefreshSkills,
        InstantKill,
        AutoTap,
        UltimateGoldBoost,
        AllPowers,
        PrestigeNoReset,
        Charge,
        EvmevanCrabBundle
    }

    public string productId;
    public string shortKey;
    public ItemType itemType;
    public CurrencyType currency;
    public double price;
    public int quantity;
    public bool isIAP;
    public string spriteName;
    public string analyticsItemType;
    public string analyticsItemId;

    /// <summary>
    /// Not read from JSON; ShopManager sets it after loading for items whose availability depends
    /// on game state, and null means always available.
    /// </summary>
    [JsonIgnore]
    public Func<bool> enabledDelegate;

    public event Action OnUpdated;

    public double Price
    {
        get { return price; }
    }

    public string SpecialPriceText { get; set; }

    public string CurrencyCode
    {
        get { return currency == CurrencyType.RealMoney ? "USD" : string.Empty; }
    }

    /// <summary>
    /// Real-money prices use a dollar sign and two decimals in invariant culture, e.g. 4.99 gives
    /// $4.99; gem and gold prices use the game's display format.
    /// </summary>
    public string FormattedPrice
    {
        get
        {
            if (currency == CurrencyType.RealMoney)
            {
                return "$" + Price.ToString("0.00", CultureInfo.InvariantCulture);
            }
            return Price.ToGameDisplayString();
        }
    }

    public string Name
    {
        get
        {
            // The key shopitem_<shortKey>_name is looked up in the Shop sheet.
            var key = string.Format("shopitem_{0}_{1}", shortKey, "name");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get
        {
            var key = string.Format("shopitem_{0}_{1}", shortKey, "desc");
            // Any {0} in the localized text receives the value from GetDescriptionValue.
            return string.Format(Language.Get(key, LOCALIZATION_SHEET_NAME), GetDescriptionValue());
        }
    }

    public void NotifyUpdated()
    {
        if (OnUpdated != null)
        {
            OnUpdated();
        }
    }

    private string GetDescriptionValue()
    {
        PowerUp powerUp = null;
        // Power-up items describe themselves through their power-up, and PrestigeNoReset shows the
        // relic total computed from creature levels and progress. Every other type, or a power-up
        // reference that is null, falls back to the quantity.
        switch (itemType)
        {
            case ItemType.MassiveGold:
                powerUp = PowerUpManager.Instance.massiveGoldSpecialPowerUp;
                break;
            case ItemType.RefreshSkills:
                powerUp = PowerUpManager.Instance.refreshSkillSpecialPowerUp;
                break;
            case ItemType.InstantKill:
                powerUp = PowerUpManager.Instance.instantKillSpecialPowerUp;
                break;
            case ItemType.AutoTap:
                powerUp = PowerUpManager.Instance.autoTapSpecialPowerUp;
                break;
            case ItemType.UltimateGoldBoost:
                powerUp = PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp;
                break;
            case ItemType.PrestigeNoReset:
                return FormulaCalculations.CalculateTotalRelicsAmount(AutoCreatureSystem.Instance.GetTotalLevels(), PlayerSystem.Instance.Progress).ToString();
        }

        if (powerUp != null)
        {
            return powerUp.GetDescriptionDynamicValueString();
        }
        // Uses thousands separators in invariant culture, e.g. 1500 gives 1,500.
        return quantity.ToString("N0", CultureInfo.InvariantCulture);
    }
}
