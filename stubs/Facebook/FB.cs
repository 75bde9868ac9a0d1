// Stand-in for the Facebook SDK for Unity: FB, answering for a local test account on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
  public delegate void InitDelegate();
  public delegate void HideUnityDelegate(bool isUnityShown);
  public delegate void FacebookDelegate<T>(T result) where T : IResult;

  public enum HttpMethod {
    GET,
    POST,
    DELETE
  }

  public static class FB {
    public const string TestUserId = "100000000000001";
    public const string TestUserName = "Crab Tester";
    public const string TestTokenString = "EAAtestCrabTokenForLocalTestAccount";

    // Sign-in state belongs to one device folder (tests use a fresh one each).
    static string stateFolder;
    static bool initialized;

    public static bool IsInitialized {
      get {
        CheckFolder();
        return initialized;
      }
    }

    public static bool IsLoggedIn {
      get { return AccessToken.CurrentAccessToken != null; }
    }

    static void CheckFolder() {
      string folder = Application.persistentDataPath;
      if (stateFolder != folder) {
        stateFolder = folder;
        initialized = false;
        AccessToken.CurrentAccessToken = null;
      }
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null) {
      CheckFolder();
      FacebookDispatcher.Later(() => {
        initialized = true;
        if (onInitComplete != null) {
          onInitComplete();
        }
      });
    }

    public static void ActivateApp() {
      RequireInit();
    }

    public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
      LogIn(permissions, callback);
    }

    public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
      LogIn(permissions, callback);
    }

    public static void LogOut() {
      RequireInit();
      AccessToken.CurrentAccessToken = null;
    }

    /// <summary>
    /// Only a GET of me, the test user id or me/friends gets data here, and formData is ignored;
    /// the SDK sends every request to the Graph API.
    /// </summary>
    public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) {
      RequireInit();
      FacebookDispatcher.Later(() => {
        var result = Graph(query, method);
        if (callback != null) {
          callback(result);
        }
      });
    }

    /// <summary>
    /// Logging in here always succeeds at once as the fixed test account, with no dialog and no
    /// cancelling, unlike the SDK, which asks the player.
    /// </summary>
    static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
      RequireInit();
      var granted = new List<string> { "public_profile" };
      if (permissions != null) {
        foreach (string permission in permissions) {
          if (!granted.Contains(permission)) {
            granted.Add(permission);
          }
        }
      }
      FacebookDispatcher.Later(() => {
        var token = new AccessToken(TestTokenString, TestUserId, DateTime.UtcNow.AddDays(60), granted);
        AccessToken.CurrentAccessToken = token;
        var result = new FacebookResult(new Dictionary<string, object> { { "user_id", TestUserId }, { "access_token", TestTokenString } }) { AccessToken = token };
        if (callback != null) {
          callback(result);
        }
      });
    }

    static FacebookResult Graph(string query, HttpMethod method) {
      if (AccessToken.CurrentAccessToken == null) {
        return new FacebookResult(null) { Error = "An active access token must be used to query information about the current user." };
      }
      string path = query.Split('?')[0].Trim('/');
      if (method == HttpMethod.GET && (path == "me" || path == TestUserId)) {
        return new FacebookResult(new Dictionary<string, object> { { "id", TestUserId }, { "name", TestUserName } });
      }
      if (method == HttpMethod.GET && path == "me/friends") {
        return new FacebookResult(new Dictionary<string, object> { { "data", new List<object>() } });
      }
      return new FacebookResult(null) { Error = "Unsupported request: " + method + " " + query };
    }

    static void RequireInit() {
      if (!IsInitialized) {
        throw new InvalidOperationException("Facebook object is not yet loaded.  Did you call FB.Init()?");
      }
    }
  }
}
