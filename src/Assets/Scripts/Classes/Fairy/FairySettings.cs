/*
 * Holds the fairy bonus and offer tables plus spawn and reward tuning values as a ScriptableObject
 * asset. The bonus getters and GetOffers each turn a data array into two index-aligned arrays,
 * item and weight, for callers to pick from by weight. GetBonusData and GetOfferData look entries
 * up by key through dictionaries that are built on their first call and reused afterward.
 */
using System.Collections.Generic;
using UnityEngine;

public class FairySettings : ScriptableObject
{
    public FairyBonusData[] basicBonuses;

    //  The list of bonus for normal fairy
    public FairyBonusData[] normalBonuses;

    //  The list of bonus for premium fairy
    public FairyBonusData[] premiumBonuses;

    public float minInterval;
    public float maxInterval;
    public int premiumChance;
    public int smallGoldMultiplier;
    public int largeGoldMultiplier;
    public int smallGemAmount;
    public int largeGemAmount;

    public void GetBasicBonuses(out Fairy.Bonus[] bonuses, out int[] weight)
    {
        GetBonuses(basicBonuses, out bonuses, out weight);
    }

    public void GetNormalBonuses(out Fairy.Bonus[] bonuses, out int[] weight)
    {
        GetBonuses(normalBonuses, out bonuses, out weight);
    }

    public void GetPremiumBonuses(out Fairy.Bonus[] bonuses, out int[] weight)
    {
        GetBonuses(premiumBonuses, out bonuses, out weight);
    }

    /// <summary>
    /// Entry i of bonuses and weight both come from bonusDataList[i], so a list of three gives two
    /// length-3 arrays whose indices match. An empty list gives two empty arrays.
    /// </summary>
    void GetBonuses(FairyBonusData[] bonusDataList, out Fairy.Bonus[] bonuses, out int[] weight)
    {
        bonuses = new Fairy.Bonus[bonusDataList.Length];
        weight = new int[bonusDataList.Length];

        for (int i = 0; i < bonusDataList.Length; i++)
        {
            bonuses[i] = bonusDataList[i].bonus;
            weight[i] = bonusDataList[i].weight;
        }
    }

    Dictionary<Fairy.Bonus, FairyBonusData> allBonusDataDictionary;

    public FairyBonusData GetBonusData(Fairy.Bonus bonus)
    {
        CheckAllBonusDataDictionary();
        // Throws KeyNotFoundException when the bonus appears in neither the normal nor the premium
        // list.
        return allBonusDataDictionary[bonus];
    }

    void CheckAllBonusDataDictionary()
    {
        // The dictionary is built once and cached. If a bonus appears in both lists, the premium
        // entry overwrites the normal one because it is assigned last.
        if(allBonusDataDictionary == null)
        {
            allBonusDataDictionary = new Dictionary<Fairy.Bonus, FairyBonusData>();
            foreach(FairyBonusData data in normalBonuses)
            {
                allBonusDataDictionary[data.bonus] = data;
            }

            foreach(FairyBonusData data in premiumBonuses)
            {
                allBonusDataDictionary[data.bonus] = data;
            }
        }
    }

    // For Offer Fairy
    public FairyOfferData[] offers;
    public int offerFairyBaseChance;
    public float offerFairyCooldown;
    public float offerFairyMaxUnseenTime;
    public int offerFairyUnlockProgressRequirement;

    public void GetOffers(out OfferFairy.Offer[] offers, out int[] weight)
    {
        offers = new OfferFairy.Offer[this.offers.Length];
        weight = new int[this.offers.Length];
        // This uses the same index pairing as GetBonuses. The parameter shadows the field, so
        // this.offers names the serialized array.
        for(int i = 0; i < this.offers.Length; i++)
        {
            offers[i] = this.offers[i].offer;
            weight[i] = this.offers[i].weight;
        }
    }

    Dictionary<OfferFairy.Offer, FairyOfferData> allOfferDataDictionary;

    public FairyOfferData GetOfferData(OfferFairy.Offer offer)
    {
        CheckAllOfferDataDictionary();
        return allOfferDataDictionary[offer];
    }

    void CheckAllOfferDataDictionary()
    {
        if(allOfferDataDictionary == null)
        {
            allOfferDataDictionary = new Dictionary<OfferFairy.Offer, FairyOfferData>();
            for(int i = 0 ; i < offers.Length; i++)
            {
                // A repeated offer key keeps the last entry in the array.
                allOfferDataDictionary[offers[i].offer] = offers[i];
            }
        }
    }
}
