// Stand-in for the studio's GameAgent plugin (Google Play Games / Game Center wrapper): signs in a local test account on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAgent : MonoBehaviour
{
    public const string TestAccountId = "local-test-player";
    public const string TestAccountName = "Local Test Player";

    private static GameAgent instance;

    public Action<bool> m_loginCallback;
    public Action<bool, string, long> m_scoreCallback;
    public Action<bool, string> m_achievementCallback;
    public Action<bool, int, string> m_onCloudReturn;

    private bool isAuthenticated;
    private readonly Dictionary<int, string> cloudSlots = new Dictionary<int, string>();

    public static GameAgent Instance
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
            GameObject go = new GameObject("GameAgent");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<GameAgent>();
        }
    }

    public void setupClient(bool isResetLocalData, bool registerByUsernameAndPassword, bool isSmartphone, int languageId, bool testFastLogin)
    {
        if (isResetLocalData)
        {
            isAuthenticated = false;
            cloudSlots.Clear();
        }
    }

    public void connect(bool reset)
    {
        StartCoroutine(SignIn());
    }

    private IEnumerator SignIn()
    {
        yield return null;
        isAuthenticated = true;
        Debug.Log("[GameAgent] signed in as " + TestAccountName + " (" + TestAccountId + ")");
        if (m_loginCallback != null)
        {
            m_loginCallback(true);
        }
    }

    public void logout()
    {
        isAuthenticated = false;
        Debug.Log("[GameAgent] signed out");
    }

    public bool getIsAuthenticated()
    {
        return isAuthenticated;
    }

    public string getAccountId()
    {
        return isAuthenticated ? TestAccountId : string.Empty;
    }

    public string getAccountName()
    {
        return isAuthenticated ? TestAccountName : string.Empty;
    }

    public bool isSameAccount()
    {
        return isAuthenticated;
    }

    public void showAchievementUI()
    {
        Debug.Log("[GameAgent] achievements UI shown");
    }

    public void showDefaultLeaderBoardUI()
    {
        Debug.Log("[GameAgent] leaderboards UI shown");
    }

    public void showLeaderBoardUI(string leaderboardId)
    {
        Debug.Log("[GameAgent] leaderboard UI shown: " + leaderboardId);
    }

    public void submitScore(string leaderboardId, long score)
    {
        Debug.Log("[GameAgent] score " + score + " submitted to " + leaderboardId);
        if (m_scoreCallback != null)
        {
            m_scoreCallback(isAuthenticated, leaderboardId, score);
        }
    }

    public void submitAchievement(string achievementId)
    {
        Debug.Log("[GameAgent] achievement unlocked: " + achievementId);
        if (m_achievementCallback != null)
        {
            m_achievementCallback(isAuthenticated, achievementId);
        }
    }

    public void submitIncrementAchievement(string achievementId, float steps)
    {
        Debug.Log("[GameAgent] achievement " + achievementId + " incremented by " + steps);
        if (m_achievementCallback != null)
        {
            m_achievementCallback(isAuthenticated, achievementId);
        }
    }

    public void resetAchievement()
    {
        Debug.Log("[GameAgent] achievements reset");
    }

    public void saveCloudData(int slot, string data)
    {
        cloudSlots[slot] = data;
        Debug.Log("[GameAgent] cloud slot " + slot + " saved");
    }

    public void loadCloudData(int slot)
    {
        string data;
        bool found = cloudSlots.TryGetValue(slot, out data);
        if (m_onCloudReturn != null)
        {
            m_onCloudReturn(found, slot, data);
        }
    }
}
