/// <summary>
/// Saved Lvl and Relics values for one artifact entry.
/// </summary>
public class ArtifactSaveData
{
    public int Lvl;
    public int Relics;
}
