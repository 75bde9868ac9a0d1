/*
 * Immediate-mode GUI test screen that drives GameAgent through sign-in, account queries,
 * leaderboards, achievements, one cloud save slot and sign-out. Start calls createInstanceIfNeed
 * and setupClient, then seeds the score and save fields with random numbers. OnGUI redraws every
 * button each frame, and each action clears m_message before calling the agent. Results come back
 * through delegates hooked in OnEnable and unhooked in OnDisable, and their handlers write
 * m_message so the next frame shows it.
 */
using System;
using UnityEngine;

public class gameservicedemoscript : MonoBehaviour {

  private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
  private const string ACHIEVEMENT01_ID = "YOUR_ACHIEVEMENT01_ID";
  private const string ACHIEVEMENT02_ID = "YOUR_ACHIEVEMENT02_ID";
  private const string SAVEFILE = "0";
  
  protected string m_score;
  protected string m_saveData;
  protected string m_message;

  private void Start() {
    m_message = string.Empty;
    GameAgent.createInstanceIfNeed ();
    GameAgent.Instance.setupClient (true, true, true, 1, true);

    // Random.Range with int arguments excludes the maximum, so seeds run 0 to 9998 and fit the
    // 9-character score field and 10-character save field.
    m_score = UnityEngine.Random.Range(0, 9999).ToString();
    m_saveData = UnityEngine.Random.Range(0, 9999).ToString();
  }

  private void OnGUI () {
    // The area spans the whole screen, and the flexible spaces before and after the controls
    // center the column vertically.
    GUILayout.BeginArea (new Rect (0f, 0f, Screen.width, Screen.height));
    GUILayout.FlexibleSpace ();

    // m_message holds the latest query answer or callback result; an empty string hides the label.
    if (!string.IsNullOrEmpty (m_message)) {
      GUILayout.Label (m_message);
    }

    if (GUILayout.Button("signIn", GUILayout.Height(30))) {
      m_message = string.Empty;
      GameAgent.Instance.connect(true);
    }

    GUILayout.BeginHorizontal ();
    if (GUILayout.Button("isSameAccount", GUILayout.Height(30))) {
      // A bool concatenated into the string prints as True or False.
      m_message = "is Same Account: " + GameAgent.Instance.isSameAccount();
    }

    if (GUILayout.Button("Account Name", GUILayout.Height(30))) {
      m_message = "Account Name: " + GameAgent.Instance.getAccountName();
    }
    
    if (GUILayout.Button("User ID", GUILayout.Height(30))) {
      m_message = "User ID: " + GameAgent.Instance.getAccountId();
    }
    GUILayout.EndHorizontal ();

    GUILayout.BeginHorizontal ();
    if (GUILayout.Button("showDefaultLeaderboard", GUILayout.Height(30))) {
      m_message = string.Empty;
      GameAgent.Instance.showDefaultLeaderBoardUI();
    }

    if (GUILayout.Button("showTest01Leaderboard", GUILayout.Height(30))) {
      m_message = string.Empty;
      GameAgent.Instance.showLeaderBoardUI(LEADERBOARD_ID);
    }
    GUILayout.EndHorizontal ();

    if (GUILayout.Button("showAchievementBoard", GUILayout.Height(30))) {
      m_message = string.Empty;
      GameAgent.Instance.showAchievementUI();
    }

    GUILayout.BeginHorizontal ();
    // The field caps input at 9 characters, so any digits typed stay far inside the range of long.
    m_score = GUILayout.TextField(m_score, 9, GUILayout.Height(30));
    if (GUILayout.Button("Submit Score", GUILayout.Height(30))) {
      m_message = string.Empty;

      long lScore;
      // Text such as "12a" fails TryParse, so nothing is submitted and no message appears.
      if (long.TryParse(m_score, out lScore)) {
        GameAgent.Instance.submitScore(LEADERBOARD_ID, lScore);
      }
    }
    GUILayout.EndHorizontal ();

    GUILayout.BeginHorizontal ();
    if (GUILayout.Button("unlock Achievement1", GUILayout.Height(30))) {
      m_message = string.Empty;
      GameAgent.Instance.submitAchievement(ACHIEVEMENT01_ID);
    }

    if(GUILayout.Button("increment Achivement2", GUILayout.Height(30))) {
      m_message = string.Empty;
      // The increment 5f is passed unchanged; the result arrives through
      // onAchievementSubmissionCallback.
      GameAgent.Instance.submitIncrementAchievement(ACHIEVEMENT02_ID, 5f);
    }
    GUILayout.EndHorizontal ();

    if(GUILayout.Button("reset Achivement", GUILayout.Height(30))) {
      m_message = string.Empty;
      GameAgent.Instance.resetAchievement();
    }

    GUILayout.BeginHorizontal ();
    // Save text is capped at 10 characters and sent to slot 0 as a raw string; Get Slot0 Data
    // reads the same slot, and its reply arrives through onCloudDataReturn.
    m_saveData = GUILayout.TextField(m_saveData, 10, GUILayout.Height(30));
    if (GUILayout.Button("Set Slot0 Data", GUILayout.Height(30))) {
      m_message = string.Empty;
      GameAgent.Instance.saveCloudData(0, m_saveData);
    }
    GUILayout.EndHorizontal ();

    if (GUILayout.Button("Get Slot0 Data", GUILayout.Height(30))) {
      m_message = string.Empty;
      GameAgent.Instance.loadCloudData(0);
    }

    if (GUILayout.Button("Sign Out", GUILayout.Height(30))) {
      m_message = string.Empty;
      GameAgent.Instance.logout();
    }

    if (GUILayout.Button("Quit", GUILayout.Height(30))) {
      Application.Quit();
    }

    GUILayout.FlexibleSpace ();
    GUILayout.EndArea ();
  }

  /// <summary>
  /// Pairing += here with -= in OnDisable stops the agent from calling handlers on a disabled
  /// script and avoids a second subscription when it is enabled again.
  /// </summary>
  private void OnEnable() {
    GameAgent.Instance.m_loginCallback += LoginProgress;
    GameAgent.Instance.m_scoreCallback += onScoreSubmissionCallback;
    GameAgent.Instance.m_achievementCallback += onAchievementSubmissionCallback;
    GameAgent.Instance.m_onCloudReturn += onCloudDataReturn;
  }

  private void OnDisable() {
    GameAgent.Instance.m_loginCallback -= LoginProgress;
    GameAgent.Instance.m_scoreCallback -= onScoreSubmissionCallback;
    GameAgent.Instance.m_achievementCallback -= onAchievementSubmissionCallback;
    GameAgent.Instance.m_onCloudReturn -= onCloudDataReturn;
  }

  private void LoginProgress(bool _done) {
    m_message = "Login : " + _done;
    Debug.Log (m_message);
  }

  private void onScoreSubmissionCallback(bool _result, string _id, long _score) {
    m_message = "Submmiting Score: " + _score + " to Leaderboard Id: " + _id + " is " + _result;
    Debug.Log (m_message);
  }

  private void onAchievementSubmissionCallback(bool _result, string _id) {
    m_message = "Submitting Achievement to Id: " + _id + " is " + _result;
    Debug.Log (m_message);
  }

  /// <summary>
  /// Data is appended only on success; for example (true, 0, "42") shows "Get Data from Cloud for
  /// Id: 0, status : True, data: 42".
  /// </summary>
  private void onCloudDataReturn(bool _result, int _slotId, string _data) {
    m_message = "Get Data from Cloud for Id: " + _slotId + ", status : " + _result;

    if (_result) {
      m_message += ", data: " + _data;
    }

    Debug.Log (m_message);
  }
}
