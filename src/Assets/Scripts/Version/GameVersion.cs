/*
 * Exposes the version string set in the inspector, either raw or prefixed with "Version : " for
 * display.
 */
using UnityEngine;

public class GameVersion : MonoSingleton<GameVersion>
{
    public string versionNumber;

    public string GetVersionNumber()
    {
        return this.versionNumber;
    }

    public string GetVersionString()
    {
        return string.Format("Version : {0}", this.versionNumber);
    }
}
