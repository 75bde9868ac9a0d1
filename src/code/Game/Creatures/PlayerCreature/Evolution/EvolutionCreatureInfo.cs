/*
 * Holds one creature's evolution progress (its slot, how often it was unlocked, and whether it is
 * new) and builds its localized name from its short key.
 */
using System;

public class EvolutionCreatureInfo
{
    public CreatureData creatureData;
    public int slotIndex;
    public int evolutionCount;
    public bool isNewEvolution;

    public String CreatureName
    {
        get
        {
            string langKey = String.Format("{0}_{1}", creatureData.shortKey, "name");
            return Language.Get(langKey, "PlayerCreatures");
        }
    }
}
