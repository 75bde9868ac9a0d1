// Stand-in for the studio's PluginAgent (native Android helper): dialogs print and answer yes; the APK key hash is a debug one.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class PluginAgent
{
    private static PluginAgent instance;

    public static PluginAgent Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PluginAgent();
            }
            return instance;
        }
    }

    // A debug signing key, not the release key AntiCheatHelper expects, so this build counts as not release-signed.
    public string getAPKKeyHash()
    {
        return Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes("CN=Android Debug,O=Android,C=US")));
    }

    public void callDialogBox(string title, string message, string okText, string cancelText, Action<bool> onResult)
    {
        Debug.Log("[Dialog] " + (string.IsNullOrEmpty(title) ? "" : title + ": ") + message + " [" + okText + "] [" + cancelText + "] -> " + okText);
        if (onResult != null)
        {
            onResult(true);
        }
    }
}
