/// <summary>
/// Save-data shape for a creature system: an array of serialized slot strings.
/// </summary>
public class CreatureSystemSaveData
{
	public string[] Slots;
}
