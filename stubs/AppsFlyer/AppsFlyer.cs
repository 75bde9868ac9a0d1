// Stand-in for the AppsFlyer Unity plugin (legacy static API): prints each call on one line instead of tracking.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Print("setAppsFlyerKey " + key);
    }

    public static void setAppID(string appId)
    {
        Print("setAppID " + appId);
    }

    public static void createValidateInAppListener(string callbackObject, string onSuccess, string onFailure)
    {
        Print("createValidateInAppListener " + callbackObject + " " + onSuccess + " " + onFailure);
    }

    public static void loadConversionData(string callbackObject, string onSuccess, string onFailure)
    {
        Print("loadConversionData " + callbackObject + " " + onSuccess + " " + onFailure);
    }

    public static void trackAppLaunch()
    {
        Print("trackAppLaunch");
    }

    private static void Print(string line)
    {
        Debug.Log("[AppsFlyer] " + line);
    }
}
