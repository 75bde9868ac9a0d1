/*
 * Holds saved artifact state: entries keyed by id, an id order, costs.
 */
using System.Collections.Generic;

public class ArtifactManagerSaveData
{
    public Dictionary<int, ArtifactSaveData> Artifacts;
    public List<int> OrderedId;
    public List<int> BuyCost;
}
