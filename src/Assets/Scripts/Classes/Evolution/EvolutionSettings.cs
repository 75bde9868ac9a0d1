/*
 * Models a creature's evolution path as a tree. Each node has a run of tiers, and once those tiers
 * are used up, the choice made at the node's last tier picks which branch continues. The selection
 * list holds one choice index per evolution taken, so its length is the number of evolutions so
 * far. startingIndex marks how many selections earlier nodes have consumed.
 * GetSelectedEvolutionData replays growing prefixes of the list to collect the data for each past
 * choice.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvolutionSettings : ScriptableObject
{
    public EvolutionTierData[] tiers;   // The evolution tiers
    public EvolutionSettings[] branches;

    public EvolutionTierData GetNextTier(List<int> evolutionSelections, int startingIndex = 0)
    {
        // Example: with 2 tiers and 1 selection, the next tier is tiers[1]. With 2 selections this
        // node is used up, so selection[1] picks the branch, which is then searched with
        // startingIndex 2.
        if (evolutionSelections.Count - startingIndex < tiers.Length)
            return tiers[evolutionSelections.Count - startingIndex];

        if (branches.Length > 0)
        {
            int nextSelectionIndex = evolutionSelections[startingIndex + tiers.Length - 1];
            return branches[nextSelectionIndex].GetNextTier(evolutionSelections, startingIndex + tiers.Length);
        }

        // Null means no further tier exists: the reached node's tiers are all taken and it has no
        // branches.
        return null;
    }

    public EvolutionTierData GetCurrentTier(List<int> evolutionSelections, int startingIndex = 0)
    {
        // The current tier is the one the latest selection was made in, one behind GetNextTier's
        // index. An empty list gives index -1 here, which throws, so at least one selection is
        // expected.
        if (evolutionSelections.Count - startingIndex - 1 < tiers.Length)
            return tiers[evolutionSelections.Count - startingIndex - 1];

        if (branches.Length > 0)
        {
            int nextSelectionIndex = evolutionSelections[startingIndex + tiers.Length - 1];
            return branches[nextSelectionIndex].GetCurrentTier(evolutionSelections, startingIndex + tiers.Length);
        }

        return null;
    }

    public EvolutionData GetCurrentEvolutionData(List<int> evolutionSelections, int startingIndex = 0)
    {
        if (evolutionSelections.Count - startingIndex - 1 < tiers.Length)
            return tiers[evolutionSelections.Count - startingIndex - 1].evolutionChoices[evolutionSelections[evolutionSelections.Count - 1]];

        if (branches.Length > 0)
        {
            int nextSelectionIndex = evolutionSelections[startingIndex + tiers.Length - 1];
            return branches[nextSelectionIndex].GetCurrentEvolutionData(evolutionSelections, startingIndex + tiers.Length);
        }

        return null;
    }

    public EvolutionData[] GetSelectedEvolutionData(List<int> evolutionSelections)
    {
        EvolutionData[] dataResult = new EvolutionData[evolutionSelections.Count];
        List<int> tempSelection = new List<int>();

        // Each pass grows the prefix by one, so entry i holds the evolution data chosen by
        // selection i.
        for (int i = 0; i < evolutionSelections.Count; ++i)
        {
            tempSelection.Add(evolutionSelections[i]);
            dataResult[i] = GetCurrentEvolutionData(tempSelection);
        }

        return dataResult;
    }
}

[System.Serializable]
public class EvolutionTierData
{
    public int levelRequirement;
    public EvolutionData[] evolutionChoices;
}

[System.Serializable]
public class EvolutionData
{
    public CreatureData creatureData;
    public Stat[] statBonus;
    public string analyticsName;
    public int dpsToDamageIncrease = 2;

    public string CreatureName
    {
        get
        {
            string key = string.Format("{0}_{1}", creatureData.shortKey, "name");
            return Language.Get(key, "PlayerCreatures");
        }
    }
}
