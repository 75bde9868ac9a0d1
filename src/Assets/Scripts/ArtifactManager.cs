/*
 * Keeps every artifact defined in settings, which of them the player owns, and the order and price
 * of each purchase. Load builds one Artifact per entry, grouped into sets, and then registers for
 * saving. Buying, selling, upgrading, prestige and save loading all work on these same objects.
 * They then rebuild or adjust the owned and unowned lists, the purchase-order lists and the
 * family-ordered list of owned sets. Ownership changes raise OnArtifactOwnedQuantityChanged and
 * OnArtifactsUpdated so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using Newtonsoft.Json;

public class ArtifactManager : MonoSingleton<ArtifactManager>, ISaveGameDataHandler
{
    public ArtifactSettings settings;

    public event Action OnArtifactOwnedQuantityChanged;
    public event Action OnArtifactsUpdated;

    private List<ArtifactSet> allArtifactSets;
    /// <summary>
    /// Every artifact keyed by its Id; built once and never replaced, so the owned and unowned
    /// lists and the sets all share these same instances.
    /// </summary>
    private Dictionary<int, Artifact> allArtifacts;

    /// <summary>
    /// Together these split allArtifacts: ResetOtherArtifactsList puts artifacts with Level above 0
    /// in the owned list and the rest in the unowned one, and buying or selling moves a single
    /// artifact across.
    /// </summary>
    private List<Artifact> ownedArtifactsList = new List<Artifact>();
    private List<Artifact> unownedArtifactsList = new List<Artifact>();

    /// <summary>
    /// Id of the most recently sold artifact, which the next purchase avoids when another choice
    /// exists; set to 0 once a purchase is made.
    /// </summary>
    private int lastSoldArtifactId;

    /// <summary>
    /// Artifact ids in purchase order, saved and replayed on load to rebuild the set ordering.
    /// </summary>
    private List<int> orderedArtifactIdList = new List<int>();
    private List<ArtifactSet> orderedOwnedArtifactSetsList = new List<ArtifactSet>();
    /// <summary>
    /// Relic price paid for each purchase, in buy order; selling removes and refunds the last
    /// entry, whichever artifact is sold.
    /// </summary>
    private List<int> artifactBuyCost = new List<int>();

    public List<ArtifactSet> AllArtifactSets { get { return allArtifactSets; } }
    public List<ArtifactSet> OrderedOwnedArtifactSetsList { get { return orderedOwnedArtifactSetsList; } }

    public int ArtifactsCount { get { return ownedArtifactsList.Count; } }
    public int TotalArtifactsCount { get { return allArtifacts.Count; } }

    public void Load()
    {
        InitAllArtifactsList();
        // The artifacts must exist first, because LoadSaveGameData looks up each saved id in
        // allArtifacts.
        SaveGameSystem.Instance.RegisterSaveGameData("Artifact", this);
    }

    public Artifact BuyArtifact(int cost)
    {
        // Returns null when every artifact is already owned.
        if (unownedArtifactsList.Count <= 0)
        {
            return null;
        }

        Artifact artifact;
        // Redraws while the pick is the artifact just sold; when only one artifact is unowned,
        // that one is accepted anyway.
        do
        {
            artifact = RandomEx.Choice(unownedArtifactsList);
        } while (artifact.Id == lastSoldArtifactId && unownedArtifactsList.Count > 1);
        lastSoldArtifactId = 0;

        // The level rises with a cost of 0, since the price is recorded in artifactBuyCost
        // instead. The level must change before CheckIsSetComplete so the set sees the new
        // artifact.
        artifact.UpgradeLevel(0);
        artifact.ReapplyStats();
        artifact.parentSet.CheckIsSetComplete();

        unownedArtifactsList.Remove(artifact);
        ownedArtifactsList.Add(artifact);

        orderedArtifactIdList.Add(artifact.Id);
        artifactBuyCost.Add(cost);

        artifact.parentSet.AddArtifactToOrder(artifact);
        AddArtifactSetToOrder(artifact.parentSet);

        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.CurrentArtifactsOwned, ArtifactsCount);
        MonoSingleton<UIManager>.Instance.UpdateBuyArtifactButton();

        OnArtifactOwnedQuantityChanged?.Invoke();
        OnArtifactsUpdated?.Invoke();
        return artifact;
    }

    public int SellArtifact(Artifact artifact)
    {
        // Worked out first, while the artifact is still unsold and the last buy cost is still in
        // the list, since both feed the amount.
        int relicsRegained = CalculateSellArtifactRelicRegained(artifact);

        artifact.Sell();
        unownedArtifactsList.Add(artifact);
        ownedArtifactsList.Remove(artifact);

        orderedArtifactIdList.Remove(artifact.Id);
        artifactBuyCost.RemoveAt(artifactBuyCost.Count - 1);
        // Must run before RemoveArtifactSetFromOrder, which drops the set only once its
        // orderedArtifactIndexList is empty.
        artifact.parentSet.RemoveArtifactFromOrder(artifact);
        RemoveArtifactSetFromOrder(artifact.parentSet);

        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.CurrentArtifactsOwned, ArtifactsCount);

        // Remembered so the next BuyArtifact avoids handing this one straight back.
        lastSoldArtifactId = artifact.Id;

        PlayerSystem.Instance.AddRelics(artifact.Sell());
        artifact.parentSet.CheckIsSetComplete();
        MonoSingleton<UIManager>.Instance.UpdateBuyArtifactButton();

        OnArtifactOwnedQuantityChanged?.Invoke();
        OnArtifactsUpdated?.Invoke();

        GameAnalytics.NewDesignEvent($"Artifacts:Sell:{artifact.data.analyticsName}");

        return relicsRegained;
    }

    public void UpgradeArtifact(Artifact artifact, int cost)
    {
        artifact.UpgradeLevel(cost);
        OnArtifactsUpdated?.Invoke();

        GameAnalytics.NewDesignEvent($"Artifacts:Upgrade:{artifact.data.analyticsName}");
    }

    /// <summary>
    /// Upgrade relics spent on this artifact plus the latest purchase price, e.g. 40 relics of
    /// upgrades and a last buy of 25 give 65. Requires at least one recorded purchase.
    /// </summary>
    public int CalculateSellArtifactRelicRegained(Artifact artifact)
    {
        return artifact.RelicsUsed + artifactBuyCost[artifactBuyCost.Count - 1];
    }    

    private void InitAllArtifactsList()
    {
        // Runs only once; later calls keep the existing objects. A duplicate artifact Id in
        // settings makes Dictionary.Add throw.
        if (allArtifacts == null)
        {
            allArtifactSets = new List<ArtifactSet>();
            allArtifacts = new Dictionary<int, Artifact>();

            foreach (ArtifactSetData artifactSetData in settings.allArtifactSets)
            {
                var artifactSet = new ArtifactSet();
                artifactSet.data = artifactSetData;
                artifactSet.artifacts = new Artifact[artifactSetData.artifacts.Length];

                for (int i = 0; i < artifactSetData.artifacts.Length; i++)
                {
                    var artifact = new Artifact();
                    artifact.data = artifactSetData.artifacts[i];
                    artifact.parentSet = artifactSet;

                    allArtifacts.Add(artifact.Id, artifact);
                    artifactSet.artifacts[i] = artifact;
                }

                allArtifactSets.Add(artifactSet);
            }

            ResetOtherArtifactsList();
        }
    }

    /// <summary>
    /// Rebuilds both lists from each artifact's Level; the two events fire even when allArtifacts
    /// doesn't exist yet.
    /// </summary>
    private void ResetOtherArtifactsList()
    {
        ownedArtifactsList.Clear();
        unownedArtifactsList.Clear();

        if (allArtifacts != null)
        {
            foreach (var artifactEntry in allArtifacts)
            {
                if (artifactEntry.Value.Level > 0)
                {
                    ownedArtifactsList.Add(artifactEntry.Value);
                }
                else
                {
                    unownedArtifactsList.Add(artifactEntry.Value);
                }
            }

            MonoSingleton<UIManager>.Instance.UpdateBuyArtifactButton();
        }

        OnArtifactOwnedQuantityChanged?.Invoke();
        OnArtifactsUpdated?.Invoke();
    }

    /// <summary>
    /// Resets every set and each owned artifact, then rechecks completion and reapplies stats;
    /// which artifacts count as owned stays unchanged.
    /// </summary>
    public void PrestigeReset()
    {
        foreach (ArtifactSet artifactSet in allArtifactSets)
        {
            artifactSet.PrestigeReset();
            artifactSet.CheckIsSetComplete();
        }

        foreach (Artifact artifact in ownedArtifactsList)
        {
            artifact.PrestigeReset();
            artifact.ReapplyStats();
        }
    }

    /// <summary>
    /// Keeps owned sets grouped by family in the order FamilyA, FamilyB, FamilyC, with General
    /// last. A set whose family is already present goes after the last set of that family.
    /// Otherwise FamilyB goes after the last FamilyA, and FamilyC goes after the last FamilyB or
    /// else the last FamilyA; either goes to the front when nothing precedes it. E.g. [A1, G1] plus
    /// a FamilyC set gives [A1, C1, G1]. Sets already listed, and any other family value, are not
    /// inserted.
    /// </summary>
    public void AddArtifactSetToOrder(ArtifactSet artifactSet)
    {
        if (!orderedOwnedArtifactSetsList.Contains(artifactSet))
        {
            for (int i = orderedOwnedArtifactSetsList.Count - 1; i >= 0; i--)
            {
                if (orderedOwnedArtifactSetsList[i].data.family == artifactSet.data.family)
                {
                    orderedOwnedArtifactSetsList.Insert(i + 1, artifactSet);
                    return;
                }
            }
            if (artifactSet.data.family == ArtifactSetData.ArtifactFamily.FamilyA)
            {
                orderedOwnedArtifactSetsList.Insert(0, artifactSet);
            }
            else if (artifactSet.data.family == ArtifactSetData.ArtifactFamily.General)
            {
                orderedOwnedArtifactSetsList.Add(artifactSet);
            }
            else if (artifactSet.data.family == ArtifactSetData.ArtifactFamily.FamilyB)
            {
                for (int i = orderedOwnedArtifactSetsList.Count - 1; i >= 0; i--)
                {
                    if (orderedOwnedArtifactSetsList[i].data.family == ArtifactSetData.ArtifactFamily.FamilyA)
                    {
                        orderedOwnedArtifactSetsList.Insert(i + 1, artifactSet);
                        return;
                    }
                }
                orderedOwnedArtifactSetsList.Insert(0, artifactSet);
            }
            else if (artifactSet.data.family == ArtifactSetData.ArtifactFamily.FamilyC)
            {
                for (int i = orderedOwnedArtifactSetsList.Count - 1; i >= 0; i--)
                {
                    if (orderedOwnedArtifactSetsList[i].data.family == ArtifactSetData.ArtifactFamily.FamilyB)
                    {
                        orderedOwnedArtifactSetsList.Insert(i + 1, artifactSet);
                        return;
                    }
                }
                for (int i = orderedOwnedArtifactSetsList.Count - 1; i >= 0; i--)
                {
                    if (orderedOwnedArtifactSetsList[i].data.family == ArtifactSetData.ArtifactFamily.FamilyA)
                    {
                        orderedOwnedArtifactSetsList.Insert(i + 1, artifactSet);
                        return;
                    }
                }
                orderedOwnedArtifactSetsList.Insert(0, artifactSet);
            }
        }
    }

    public void RemoveArtifactSetFromOrder(ArtifactSet artifactSet)
    {
        // A set stays listed while any of its artifacts is still in its order list.
        if (orderedOwnedArtifactSetsList.Contains(artifactSet) && artifactSet.orderedArtifactIndexList.Count == 0)
        {
            orderedOwnedArtifactSetsList.Remove(artifactSet);
        }
    }

    /// <summary>
    /// Stores the level and relics used for all artifacts, owned or not, together with the
    /// purchase-order and buy-cost lists.
    /// </summary>
    public string GetSaveGameData()
    {
        ArtifactManagerSaveData artifactManagerSaveData = new ArtifactManagerSaveData();
        artifactManagerSaveData.Artifacts = new Dictionary<int, ArtifactSaveData>();
        artifactManagerSaveData.OrderedId = orderedArtifactIdList;
        artifactManagerSaveData.BuyCost = artifactBuyCost;

        foreach (var artifactEntry in allArtifacts)
        {
            ArtifactSaveData artifactSaveData = new ArtifactSaveData();
            artifactSaveData.Lvl = artifactEntry.Value.Level;
            artifactSaveData.Relics = artifactEntry.Value.RelicsUsed;
            artifactManagerSaveData.Artifacts.Add(artifactEntry.Key, artifactSaveData);
        }

        return JsonConvert.SerializeObject(artifactManagerSaveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        try
        {
            ArtifactManagerSaveData artifactManagerSaveData = JsonConvert.DeserializeObject<ArtifactManagerSaveData>(dataString);

            // Migration V1 to V2
            if (versionNumber <= 1)
            {
                artifactManagerSaveData.BuyCost = new List<int>();
                for (int i = 0; i < artifactManagerSaveData.OrderedId.Count; i++)
                {
                    var cost = FormulaCalculations.CalculateBuyArtifactCost(i);
                    artifactManagerSaveData.Artifacts[artifactManagerSaveData.OrderedId[i]].Relics -= cost;
                    artifactManagerSaveData.BuyCost.Add(cost);
                }
                Debug.Log("Migration : Artifacts : V1 to V2");
            }

            orderedArtifactIdList = artifactManagerSaveData.OrderedId;
            artifactBuyCost = artifactManagerSaveData.BuyCost;

            foreach (KeyValuePair<int, ArtifactSaveData> kvp in artifactManagerSaveData.Artifacts)
            {
                allArtifacts[kvp.Key].Level = kvp.Value.Lvl;
                allArtifacts[kvp.Key].RelicsUsed = kvp.Value.Relics;
                allArtifacts[kvp.Key].ReapplyStats();
            }

            // Completion is checked only after all levels are in place, so each set sees its final
            // artifacts.
            foreach (var artifactSet in allArtifactSets)
            {
                artifactSet.CheckIsSetComplete();
            }

            // Replays purchases in order so the set ordering matches what buying produced;
            // AddArtifactSetToOrder skips sets that are already present.
            for (int i = 0; i < orderedArtifactIdList.Count; i++)
            {
                var artifact = allArtifacts[orderedArtifactIdList[i]];
                artifact.parentSet.AddArtifactToOrder(artifact);
                AddArtifactSetToOrder(artifact.parentSet);
            }

            // The owned and unowned lists follow from the restored levels.
            ResetOtherArtifactsList();
        }
        catch (Exception)
        {
            // Bad JSON, null data or an unknown id stops loading here; anything applied before the
            // failure stays as it is.
            Debug.LogWarningFormat("ArtifactManager.LoadSaveGameData : Error when loading game data.");
        }
    }
}
