/*
 * Saved evolutions keyed by string, each with a count and a new flag.
 */
using System.Collections.Generic;

public class EvolutionManagerSaveData
{
    public Dictionary<string, EvolutionSaveData> Evolutions;
}
