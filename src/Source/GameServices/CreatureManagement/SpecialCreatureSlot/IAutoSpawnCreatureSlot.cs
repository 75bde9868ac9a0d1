/// <summary>
/// Read-only view of a slot's auto-spawn interval and whether auto-spawn is enabled.
/// </summary>
public interface IAutoSpawnCreatureSlot
{
    float AutoSpawnInterval { get; }

    bool IsAutoSpawnEnabled { get; }
}
