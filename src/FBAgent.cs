/*
 * Wraps the Facebook Unity SDK for login, permission checks and fetching the friend list, and
 * reports results through public delegate fields. LoginFB initializes the SDK first when needed,
 * and InitCallback then activates the app and logs in with read permissions unless a session
 * already exists. The login and friends delegates are cleared after firing, so callers set them
 * again before each request. The pause delegate stays set and fires whenever the SDK hides or
 * shows the game, optionally freezing Time.timeScale.
 */
using UnityEngine;

using Facebook.Unity;

using System;
using System.Collections.Generic;

public class FBAgent : MonoSingleton<FBAgent> {

  public Action<bool> LoginCallback;
  public Action<bool> PauseCallback;
  public Action<bool, Dictionary<string, FBUser>> FriendsCallback;

  /// <summary>
  /// Time scale saved when SDK UI covers the game and restored when the game is shown again; it
  /// starts at 1 so a show with no earlier hide restores normal speed.
  /// </summary>
  protected float _timeScaleNow = 1f;

  //=================================PROPERTY_METHODS==========================================
  public string UserId {
    get {
      return AccessToken.CurrentAccessToken.UserId;
    }
  }

  public string AccessTokenString {
    get {
      return AccessToken.CurrentAccessToken.TokenString;
    }
  }

  public DateTime TokenExpiryDate {
    get {
      return AccessToken.CurrentAccessToken.ExpirationTime;
    }
  }

  //=================================PUBLIC_METHODS==========================================
  public bool isFBLogin {
    get {
      return FB.IsInitialized && FB.IsLoggedIn;
    }
  }

  public void LoginFB() {
    if (!FB.IsInitialized) {
      FB.Init (InitCallback, OnHideUnity);
    } else {
      FB.ActivateApp ();
      internalLoginFB (false);
    }
  }

  /// <summary>
  /// Returns false without touching the token when the SDK is not initialized or not logged in;
  /// otherwise it does a case-sensitive match against the granted permission names.
  /// </summary>
  public bool checkPermissionGranted (string _permissionName) {
    if (!isFBLogin) {
      return false;
    }

    List<string> _permissions = new List<string>();
    _permissions.AddRange (AccessToken.CurrentAccessToken.Permissions);

    return _permissions.Contains (_permissionName);
  }

  public void getFriends() {
    // Without the friends permission the callback gets (false, null) at once and no request is
    // sent.
    if (!checkPermissionGranted ("user_friends")) {
      CallFriendsCallback (false, null);
      return;
    }

    FB.API ("me/friends", HttpMethod.GET, OnFriendListReturn);
  }

  /// <summary>
  /// Logins to facebook with read permissions.
  /// Will display user prompt facebook to user asking for his permissions for sharing information with you.
  /// It will only display prompt if they are new permissions. Existing permissions will be automatically granted.
  /// </summary>
  public void loginWithReadPermissions() {
    FB.LogInWithReadPermissions (FBSettings.AppReadPermissions, OnLoginCallback);
  }

  /// <summary>
  /// Logins to facebook with write permissions.
  /// </summary>
  public void loginWithWritePermissions() {
    FB.LogInWithPublishPermissions (FBSettings.AppWritePermissions, OnLoginCallback);
  }

  //=================================PROTECTED_METHODS=========================================
  protected void internalLoginFB(bool _force = false) {
    if (!FB.IsLoggedIn || _force) {
      FB.LogInWithReadPermissions (FBSettings.AppReadPermissions, OnLoginCallback);
    } else {
      CallLoginCallback (true);
    }
  }

  /// <summary>
  /// LoginCallback is cleared after one call so each request answers its caller once; a later
  /// result with no new callback set is dropped.
  /// </summary>
  protected void CallLoginCallback(bool _returnResult) {
    if (LoginCallback != null) {
      LoginCallback (_returnResult);
      LoginCallback = null;
    }
  }

  protected void CallPauseCallback(bool _returnResult) {
    if (PauseCallback != null) {
      PauseCallback (_returnResult);
    }
  }

  protected void CallFriendsCallback(bool _success, Dictionary<string, FBUser> _returnResult) {
    if (FriendsCallback != null) {
      FriendsCallback (_success, _returnResult);
      FriendsCallback = null;
    }
  }

  //=================================PRIVATE_METHODS==========================================
  private void InitCallback() {
    if (FB.IsInitialized) {
      FB.ActivateApp();
      internalLoginFB(false);
    } else {
      Debug.Log ("Failed to Initialize the Facebook SDK");
      CallLoginCallback (false);
    }
  }

  /// <summary>
  /// isGameShown false means SDK UI covers the game; the current scale, e.g. 0.5, is saved before
  /// zeroing so that same value comes back on show.
  /// </summary>
  private void OnHideUnity(bool isGameShown) {
    if (!isGameShown) {
      if (FBSettings.SetTimeScalePauseZero) {
        _timeScaleNow = Time.timeScale;
        Time.timeScale = 0;
      }

      CallPauseCallback (true);
    } else {
      if (FBSettings.SetTimeScalePauseZero) {
        Time.timeScale = _timeScaleNow;
      }

      CallPauseCallback (false);
    }
  }

  /// <summary>
  /// The outcome is read from FB.IsLoggedIn rather than from _result, so any result that leaves a
  /// session active reports true.
  /// </summary>
  private void OnLoginCallback(ILoginResult _result) {
    if (FB.IsLoggedIn) {
      CallLoginCallback (true);
    } else {
      CallLoginCallback (false);
    }
  }

  /// <summary>
  /// An error or a cancel both give (false, null); otherwise each entry of "data" becomes an FBUser
  /// keyed by its id, and Dictionary.Add throws on a repeated id.
  /// </summary>
  private void OnFriendListReturn(IResult _result) {
    if (!string.IsNullOrEmpty (_result.Error)) {
      CallFriendsCallback (false, null);
    } else if (_result.Cancelled) {
      CallFriendsCallback (false, null);
    } else {
      var results = _result.ResultDictionary["data"] as List<object>;

      var resultDict = new Dictionary<string, FBUser>();
      foreach (Dictionary<string, object> entry in results) {
        var userid = entry["id"].ToString();
        var username = entry["name"].ToString();

        resultDict.Add (userid, new FBUser(userid, username));
      }

      CallFriendsCallback (true, resultDict);
    }
  }
}
