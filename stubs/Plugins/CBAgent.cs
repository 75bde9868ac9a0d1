// Stand-in for the studio's CBAgent plugin (Chartboost wrapper): interstitials and More Apps print a line.
using UnityEngine;

public class CBAgent
{
    private static CBAgent instance;

    public static CBAgent Instance
    {
        get
        {
            createInstanceIfNeed();
            return instance;
        }
    }

    public static void createInstanceIfNeed()
    {
        if (instance == null)
        {
            instance = new CBAgent();
        }
    }

    public void cacheInitials()
    {
        Debug.Log("[Chartboost] interstitials cached");
    }

    public void playMoreApps()
    {
        Debug.Log("[Chartboost] More Apps shown and closed");
    }
}
