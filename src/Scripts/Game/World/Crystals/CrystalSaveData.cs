/// <summary>
/// Saved state of one crystal: a count and a new flag.
/// </summary>
public class CrystalSaveData
{
	public int Count;
	public bool New;
}
