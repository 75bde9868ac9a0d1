/// <summary>
/// Turns save state into a string and loads it back, given a version number.
/// </summary>
public interface ISaveGameDataHandler
{
    string GetSaveGameData();

    void LoadSaveGameData(int versionNumber, string dataString);
}
