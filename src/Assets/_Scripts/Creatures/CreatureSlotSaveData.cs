/// <summary>
/// Saved form of a creature slot, holding only its level.
/// </summary>
public class CreatureSlotSaveData
{
	public int Lvl;
}
