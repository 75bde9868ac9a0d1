/// <summary>
/// Save container for the BasicDatas strings and a single BoostData string.
/// </summary>
public class PowerUpManagerSaveData
{
    public string[] BasicDatas;
    public string BoostData;
}
