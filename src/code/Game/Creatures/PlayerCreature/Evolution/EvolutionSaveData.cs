/// <summary>
/// One evolution's saved count and whether it is flagged new.
/// </summary>
public class EvolutionSaveData
{
    public int Count;
    public bool New;
}
