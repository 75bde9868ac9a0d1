/// <summary>
/// Five boolean save flags, one per named reward source.
/// </summary>
public class RewardManagerSaveData
{
    public bool Facebook;
    public bool Twitter;
    public bool Instagram;
    public bool Youtube;
    public bool Rate;
}
