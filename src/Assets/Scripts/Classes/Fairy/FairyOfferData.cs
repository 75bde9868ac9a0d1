/*
 * Holds the settings for one fairy offer: weight, shop item identifiers, pop-up type and icon. Its
 * localized title and description format come from the Fairy sheet.
 */
using UnityEngine;

public class FairyOfferData : ScriptableObject
{
    /// <summary>
    /// Shares the sheet with FairyBonusData, but keys use the "fairyoffer_" prefix, so the two sets
    /// of entries stay apart.
    /// </summary>
    const string LOCALIZATION_SHEET_NAME = "Fairy";
    
    public OfferFairy.Offer offer;
    public int weight;
    public string shortKey;
    public string analyticsName;
    public string shopItemIdentifier;
    public string relatedShopItemIdentifier;
    public PopUpManager.PopUpType popUpType;
    public tk2dSpriteData iconSprite;
    
    public string OfferTitle 
    {
        get
        {
            var key = string.Format("fairyoffer_{0}_{1}", shortKey, "title");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
    
    public string OfferDescriptionFormat
    {
        get
        {
            var key = string.Format("fairyoffer_{0}_{1}", shortKey, "description");
            return Language.Get(key, LOCALIZATION_SHEET_NAME);
        }
    }
}
