/*
 * Test screen that makes sure the FBAgent singleton exists, then draws full-screen buttons that
 * start a login or a friends request and shows the latest callback result.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBDemo : MonoBehaviour {

  /// <summary>
  /// Holds the last callback outcome; OnGUI draws it only when non-empty, so nothing shows before
  /// the first reply.
  /// </summary>
  protected string msg;

  private void Start() {
    if (!MonoSingleton<FBAgent>.isInstanceReady) {
      MonoSingleton<FBAgent>.createInstance();
    }

    GUI.enabled = true;
  }

  private void OnGUI () {
    GUILayout.BeginArea (new Rect (0f, 0f, Screen.width, Screen.height));
    GUILayout.FlexibleSpace ();

    if (!string.IsNullOrEmpty (msg)) {
      GUILayout.Label (msg);
    }

    if (GUILayout.Button("StartFacebook", GUILayout.Height(30))) {
      // The handler is attached before the request so the reply can reach it; OnLoginCallback
      // detaches itself when called.
      FBAgent.Instance.LoginCallback += OnLoginCallback;
      FBAgent.Instance.LoginFB ();
    }

    if (GUILayout.Button("GetFriends", GUILayout.Height(30))) {
      FBAgent.Instance.FriendsCallback += OnFriendCallback;
      FBAgent.Instance.getFriends ();
    }

    if (GUILayout.Button ("Quit", GUILayout.Height (30))) {
      Application.Quit ();
    }

    GUILayout.FlexibleSpace ();
    GUILayout.EndArea ();
  }

  private void OnLoginCallback(bool _login) {
    FBAgent.Instance.LoginCallback -= OnLoginCallback;
    msg = "OnLoginCallback: " + _login;
    Debug.Log ("isLogin: " + _login);
  }

  private void OnFriendCallback(bool _success, Dictionary<string, FBUser> _result) {
    msg = "OnFriendCallback: " + _success;

    // msg is already set above, so a null result still shows the failure on screen.
    if (_result == null) {
      return;
    }

    foreach (KeyValuePair<string, FBUser> pair in _result) {
      Debug.Log (pair.Key + ": " + pair.Value.m_name);
    }
  }
}
