/// <summary>
/// Adds one boolean, Lock, to what CreatureSlotSaveData already stores.
/// </summary>
public class SpecialCreatureSlotSaveData : CreatureSlotSaveData
{
    public bool Lock;
}
