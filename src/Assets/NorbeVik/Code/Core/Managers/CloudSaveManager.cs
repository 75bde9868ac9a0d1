/*
 * Connects the game's local save string to a Parse user account: it signs players in (anonymously
 * through a cloud function, or via Facebook, Google Play or Game Center), links more providers to
 * a user who is already signed in, and keeps the user's "gameData" field in step with the local
 * save. Public entry points first check reachability and login state. Most of them report a
 * CloudResult straight away when those checks fail; otherwise they start a coroutine that polls a
 * Parse Task once per frame until it completes. Provider logins wait for FBAgent or GameAgent,
 * guarded by a TimeoutHelper timeout, and keep the caller's delegate in loginCallback or
 * linkCallback until the flow ends in CompareSaveData, which decides whether the server save or
 * the local save wins. IsSyncInProgress is the shared flag that blocks overlapping uploads; it is
 * set before an upload or comparison begins and cleared at the end of an upload or when a
 * comparison finds nothing to send.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Parse;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Singleton component. Every coroutine here runs through StartCoroutine on this instance, so the
/// object must stay active for the polling loops below to advance.
/// </summary>
public class CloudSaveManager : MonoSingleton<CloudSaveManager>
{
    /// <summary>
    /// Result passed to every callback. Numbering starts at 1, so the enum's default value 0 is not
    /// one of the named results.
    /// </summary>
    public enum CloudResult
    {
        SUCCESS = 1,
        FAILED,
        REQUIRE_RESTART,
        ACCOUNT_ALREADY_LINKED,
        NO_INTERNET
    }

    /// <summary>
    /// Field names on the Parse user that record which external account is tied to it. The
    /// Is...Linked properties treat a missing or empty value as not linked.
    /// </summary>
    private const string FACEBOOKID_KEY = "facebookId";
    private const string GOOGLEPLAYID_KEY = "googlePlayId";
    private const string GAMECENTERID_KEY = "gameCenterId";
    /// <summary>
    /// Delay handed to TimeoutHelper.SetTimeout for each provider sign-in. When it fires, the
    /// matching ...TimeoutCallback reports the sign-in as failed.
    /// </summary>
    private const float CONNECTION_TIMEOUT = 30f;

    /// <summary>
    /// Caller's delegate for the login flow in progress. It is kept in a field because the
    /// provider's answer arrives later through FBAgent or GameAgent callbacks. Each flow clears it
    /// after reporting, so one caller hears one result. A new login with a non-null callback
    /// overwrites it.
    /// </summary>
    private Action<CloudResult> loginCallback;
    /// <summary>
    /// Same role as loginCallback for the Link... flows. Login and link use separate fields, so one
    /// kind of flow does not overwrite the other's pending caller.
    /// </summary>
    private Action<CloudResult> linkCallback;

    private bool isCloudSaveEnabled;

    /// <summary>
    /// Empty string when nobody is signed in, otherwise the Parse username. UploadToCloudInternal
    /// compares its username argument against this value.
    /// </summary>
    public string Username
    {
        get
        {
            if (!IsUserLoggedIn)
            {
                return string.Empty;
            }
            return ParseUser.CurrentUser.Username;
        }
    }

    /// <summary>
    /// Parse object id of the signed-in user, or an empty string when signed out.
    /// </summary>
    public string UserId
    {
        get
        {
            if (!IsUserLoggedIn)
            {
                return string.Empty;
            }
            return ParseUser.CurrentUser.ObjectId;
        }
    }

    /// <summary>
    /// Signed in means Parse holds a current user. Most entry points branch on this before doing
    /// anything else.
    /// </summary>
    public bool IsUserLoggedIn
    {
        get
        {
            return ParseUser.CurrentUser != null;
        }
    }

    /// <summary>
    /// True only when Parse reports a Facebook link on the user and the facebookId field also holds
    /// a non-empty value. Either one alone gives false.
    /// </summary>
    public bool IsUserFacebookLinked
    {
        get
        {
            if (IsUserLoggedIn)
            {
                if (!ParseFacebookUtils.IsLinked(ParseUser.CurrentUser))
                {
                    return false;
                }
                string facebookId;
                if (!ParseUser.CurrentUser.TryGetValue<string>(FACEBOOKID_KEY, out facebookId))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(facebookId))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Unlike the Facebook check, this relies only on the googlePlayId field: absent, null or empty
    /// all mean not linked.
    /// </summary>
    public bool IsUserGooglePlayLinked
    {
        get
        {
            if (IsUserLoggedIn)
            {
                string googlePlayId;
                if (!ParseUser.CurrentUser.TryGetValue<string>(GOOGLEPLAYID_KEY, out googlePlayId))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(googlePlayId))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Same rule as the Google Play check, applied to the gameCenterId field.
    /// </summary>
    public bool IsUserGameCenterLinked
    {
        get
        {
            if (IsUserLoggedIn)
            {
                string gameCenterId;
                if (!ParseUser.CurrentUser.TryGetValue<string>(GAMECENTERID_KEY, out gameCenterId))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(gameCenterId))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Only asks the device whether any network is available. Parse tasks can still fault after
    /// this check passes, which is why every coroutine checks IsFaulted.
    /// </summary>
    public bool IsConnectionReachable
    {
        get
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    /// <summary>
    /// Guard against overlapping cloud writes. UploadToCloud refuses to start while it is true, and
    /// UploadToCloudInternal clears it when its save task ends. Login flows set it before
    /// CompareSaveData, so UploadToCloud cannot start during the comparison.
    /// </summary>
    public bool IsSyncInProgress { get; private set; }

    /// <summary>
    /// Off after init. While false, UploadToCloud and GetUserGifts return without doing anything;
    /// CheckCloudData, logout and the login flows never read it.
    /// </summary>
    public bool IsCloudSaveEnabled
    {
        get
        {
            return isCloudSaveEnabled;
        }
        set
        {
            isCloudSaveEnabled = value;
        }
    }

    /// <summary>
    /// Singleton setup hook. It runs the base setup first, then starts with cloud save disabled.
    /// </summary>
    protected override void init()
    {
        base.init();
        IsCloudSaveEnabled = false;
    }

    #region Save Game

    private void GameSavedHandler()
    {
        if (!IsConnectionReachable)
        {
            return;
        }

        if (!IsUserLoggedIn)
        {
            return;
        }

        if (!IsCloudSaveEnabled)
        {
            return;
        }

        if (IsSyncInProgress)
        {
            return;
        }

        IsSyncInProgress = true;
    }

    /// <summary>
    /// Entry point for uploading the local save. Each guard returns silently, with no result
    /// reported. The flag is set here, before the coroutine starts, so a second call in the same
    /// frame is rejected.
    /// </summary>
    public void UploadToCloud(string username, string saveDataString, string playerName)
    {
        if (!IsConnectionReachable)
        {
            return;
        }

        if (!IsUserLoggedIn)
        {
            return;
        }

        if (!IsCloudSaveEnabled)
        {
            return;
        }

        if (IsSyncInProgress)
        {
            return;
        }

        if (string.IsNullOrEmpty(saveDataString))
        {
            return;
        }

        IsSyncInProgress = true;

        StartCoroutine(UploadToCloudInternal(username, saveDataString, playerName));
    }

    /// <summary>
    /// Writes gameData and playerName onto the current user and saves it, polling the task once per
    /// frame. The username check stops the save from being written to a different account's record;
    /// callers pass a CloudSaveId or CloudId taken from the player data. A faulted save is only
    /// logged, and the flag is cleared on every path.
    /// </summary>
    private IEnumerator UploadToCloudInternal(string username, string gameData, string playerName)
    {
        if (username != ParseUser.CurrentUser.Username)
        {
            IsSyncInProgress = false;
            Debug.LogWarning("UploadToCloud Failed! Username is different!");
            yield break;
        }

        // Repeats the empty check because LogoutInternal and CompareSaveData start this coroutine
        // directly, skipping UploadToCloud's guards.
        if (string.IsNullOrEmpty(gameData))
        {
            IsSyncInProgress = false;
            yield break;
        }

        // The fields are set on the cached user object; nothing reaches the server until SaveAsync
        // below.
        ParseUser.CurrentUser["gameData"] = gameData;
        ParseUser.CurrentUser["playerName"] = playerName;

        var task = ParseUser.CurrentUser.SaveAsync();

        if (task != null)
        {
            // Polling IsCompleted once per frame lets the coroutine read the outcome on Unity's
            // main thread instead of through a continuation. The same pattern recurs in every
            // coroutine in this class.
            while (!task.IsCompleted)
            {
                yield return null;
            }

            if (task.IsFaulted || task.IsCanceled)
            {
                // Logs only the first inner exception; the upload is not retried.
                Debug.Log("UploadToCloudInternal Exception : " + task.Exception.InnerExceptions[0].Message);
            }
        }

        IsSyncInProgress = false;
    }

    /// <summary>
    /// Public way to run the server-versus-local comparison for a given save. Unlike UploadToCloud
    /// it does not read IsCloudSaveEnabled or IsSyncInProgress, and it reports NO_INTERNET or
    /// FAILED before any work starts.
    /// </summary>
    public void CheckCloudData(string currentSaveDataString, Action<CloudResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(CloudResult.NO_INTERNET);
            }
            return;
        }

        if (!IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        StartCoroutine(CompareSaveData(currentSaveDataString, callback));
    }
    #endregion

    #region Logout
    /// <summary>
    /// Signs out after first pushing the latest local save to the server. The callback defaults to
    /// null, so callers may ignore the outcome.
    /// </summary>
    public void Logout(Action<CloudResult> callback = null)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(CloudResult.NO_INTERNET);
            }

            return;
        }

        if (!IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }

            return;
        }

        StartCoroutine(LogoutInternal(callback));
    }

    /// <summary>
    /// Order matters: the save string is produced and uploaded before LogOutAsync, because
    /// UploadToCloudInternal reads ParseUser.CurrentUser, which the logout clears. The upload is
    /// awaited with yield return StartCoroutine, but its outcome does not stop the logout. Only the
    /// logout task decides SUCCESS or FAILED.
    /// </summary>
    private IEnumerator LogoutInternal(Action<CloudResult> callback)
    {
        string saveGameString = SaveGameSystem.Instance.SaveGame();
        IsSyncInProgress = true;

        // Only the player name is taken from the parsed save, to fill playerName on the user
        // record.
        PlayerSystemSaveData playerSaveData = GetPlayerSaveData(saveGameString);

        yield return StartCoroutine(UploadToCloudInternal(PlayerSystem.Instance.CloudSaveId, saveGameString, playerSaveData.Name));

        // The logout task is polled like the others, and a null task is reported as FAILED.
        Task logoutTask = ParseUser.LogOutAsync();

        if (logoutTask != null)
        {
            while (!logoutTask.IsCompleted)
            {
                yield return null;
            }

            if (logoutTask.IsFaulted || logoutTask.IsCanceled)
            {
                if (callback != null)
                {
                    callback(CloudResult.FAILED);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(CloudResult.SUCCESS);
                }
            }
        }
        else
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
        }
    }
    #endregion

    #region Login

    #region Anonymous
    /// <summary>
    /// Creates a new server account for a player who is not yet signed in. If someone is already
    /// signed in, the call is refused with FAILED.
    /// </summary>
    public void SignInAsAnonymous(Action<CloudResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(CloudResult.NO_INTERNET);
            }
            return;
        }

        if (IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        StartCoroutine(SignInAsAnonymousInternal(callback));
    }

    /// <summary>
    /// Calls the registerAnonymousWithSession cloud function with a fresh GUID and parses its reply
    /// as a JSON object of string values. It then passes the returned sessionToken to
    /// LoginWithSessionTokenInternal, which reports the final result. The polling loop sits outside
    /// the try block because C# does not allow yield return inside a try that has a catch clause;
    /// yield break inside it is allowed.
    /// </summary>
    private IEnumerator SignInAsAnonymousInternal(Action<CloudResult> callback)
    {
        var requestParams = new Dictionary<string, object>();
        requestParams.Add("guid", System.Guid.NewGuid().ToString());

        var task = ParseCloud.CallFunctionAsync<string>("registerAnonymousWithSession", requestParams);
        while (!task.IsCompleted)
            yield return null;
        try
        {
            if (task.IsFaulted || task.IsCanceled)
            {
                if (callback != null)
                {
                    callback(CloudResult.FAILED);
                    callback = null;
                }
                yield break;
            }

            Dictionary<string, string> resultDictionary = null;
            string result = task.Result;
            // The reply arrives as a JSON string, so it is parsed here. Malformed JSON or a reply
            // without sessionToken throws and ends in the catch as FAILED.
            resultDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

            // A reply carrying an "error" key is a refusal from the server. Its message is logged
            // and the caller gets FAILED.
            if (!resultDictionary.ContainsKey("error"))
            {
                LoginWithSessionTokenInternal(resultDictionary["sessionToken"], callback);
            }
            else
            {
                Debug.LogWarningFormat("Cloud Code registerAnonymousWithSession failed with error : {0}", resultDictionary["error"]);
                if (callback != null)
                {
                    callback(CloudResult.FAILED);
                    callback = null;
                }
            }
        }
        catch (Exception)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
                callback = null;
            }
        }
    }

    /// <summary>
    /// Thin wrapper that lets the anonymous flow chain into the session-token coroutine. The
    /// callback travels along as a parameter, not through loginCallback.
    /// </summary>
    private void LoginWithSessionTokenInternal(string sessionToken, Action<CloudResult> callback)
    {
        StartCoroutine(LoginWithSessionTokenInternalCoroutine(sessionToken, callback));
    }

    /// <summary>
    /// Makes the given session token the current Parse user. BecomeAsync is called inside the try
    /// so that a synchronous throw becomes FAILED. The wait happens afterwards, outside the try,
    /// because of the same yield rule. SUCCESS is reported without running CompareSaveData, so an
    /// anonymous sign-in leaves the local save untouched.
    /// </summary>
    private IEnumerator LoginWithSessionTokenInternalCoroutine(string sessionToken, Action<CloudResult> callback)
    {
        Task<ParseUser> task = null;
        try
        {
            task = ParseUser.BecomeAsync(sessionToken);
        }
        catch (Exception)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
                callback = null;
            }
            yield break;
        }

        if (task != null)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }

            if (task.IsFaulted || task.IsCanceled)
            {
                if (callback != null)
                {
                    callback(CloudResult.FAILED);
                    callback = null;
                }
                yield break;
            }

            if (callback != null)
            {
                callback(CloudResult.SUCCESS);
                callback = null;
            }
        }
        else
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
                callback = null;
            }
        }
    }

    #endregion

    #region Facebook
    /// <summary>
    /// Signs in through Facebook. If FBAgent is not logged in yet, FBAgent's answer is routed to
    /// FacebookLoginCallback and a timeout named "FacebookLoginTimeout" is started; whichever
    /// arrives first continues the flow. If Facebook is already logged in, the Parse login starts
    /// at once.
    /// </summary>
    public void LoginWithFacebook(Action<CloudResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(CloudResult.NO_INTERNET);
            }
            return;
        }

        if (IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        // Kept in the field because the result is delivered later by FacebookLoginCallback or
        // LoginWithFacebookInternal, not by this call.
        if (callback != null)
        {
            loginCallback = callback;
        }

        if (!MonoSingleton<FBAgent>.Instance.isFBLogin)
        {
            MonoSingleton<FBAgent>.Instance.LoginCallback = FacebookLoginCallback;
            MonoSingleton<FBAgent>.Instance.LoginFB();

            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("FacebookLoginTimeout", CONNECTION_TIMEOUT, FacebookLoginTimeoutCallback);
        }
        else
        {
            StartCoroutine(LoginWithFacebookInternal());
        }
    }

    /// <summary>
    /// Timeout path: handled exactly like a refused Facebook login.
    /// </summary>
    private void FacebookLoginTimeoutCallback()
    {
        FacebookLoginCallback(false);
    }

    /// <summary>
    /// Shared end point for the Facebook answer and the timeout. Before deciding, it detaches from
    /// FBAgent's LoginCallback and cancels the timeout set in LoginWithFacebook.
    /// </summary>
    private void FacebookLoginCallback(bool isLogin)
    {
        MonoSingleton<FBAgent>.Instance.LoginCallback = null;
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("FacebookLoginTimeout");
        if (isLogin)
        {
            StartCoroutine(LoginWithFacebookInternal());
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
        }
    }

    /// <summary>
    /// Signs into Parse with FBAgent's user id, access token and expiry. A user record without
    /// facebookId is handled as new: its username becomes the player's CloudSaveId, the Facebook id
    /// is stored, a random GUID is set as the password, and the record is saved before going on.
    /// The local save is then produced, and CompareSaveData decides which copy wins and reports to
    /// the caller.
    /// </summary>
    private IEnumerator LoginWithFacebookInternal()
    {
        Task<ParseUser> task = ParseFacebookUtils.LogInAsync(MonoSingleton<FBAgent>.Instance.UserId, MonoSingleton<FBAgent>.Instance.AccessTokenString, MonoSingleton<FBAgent>.Instance.TokenExpiryDate);
        if (task != null)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }

            if (task.IsFaulted || task.IsCanceled)
            {
                Debug.Log("LoginWithFacebookInternal LogInAsync Exception : " + task.Exception.InnerExceptions[0].Message);
                if (loginCallback != null)
                {
                    loginCallback(CloudResult.FAILED);
                    loginCallback = null;
                }
            }
            else
            {
                string facebookId;
                if (!ParseUser.CurrentUser.TryGetValue<string>(FACEBOOKID_KEY, out facebookId))
                {
                    PlayerSystem.Instance.CloudSaveId = ParseUser.CurrentUser.Username;
                    ParseUser.CurrentUser[FACEBOOKID_KEY] = MonoSingleton<FBAgent>.Instance.UserId;

                    string password = System.Guid.NewGuid().ToString();
                    ParseUser.CurrentUser["password"] = password;

                    Task saveTask = ParseUser.CurrentUser.SaveAsync();
                    while (!saveTask.IsCompleted)
                    {
                        yield return null;
                    }

                    if (saveTask.IsFaulted || saveTask.IsCanceled)
                    {
                        Debug.Log("LoginWithFacebookInternal SaveAsync Exception : " + saveTask.Exception.InnerExceptions[0].Message);
                        if (loginCallback != null)
                        {
                            loginCallback(CloudResult.FAILED);
                            loginCallback = null;
                        }
                        yield break;
                    }
                }

                // Set before the comparison so UploadToCloud stays blocked until CompareSaveData
                // either uploads or finds nothing to do.
                IsSyncInProgress = true;
                string saveDataString = SaveGameSystem.Instance.SaveGame();
                // The delegate's value is passed into the coroutine, so clearing the field just
                // below does not stop CompareSaveData from reporting. It only frees loginCallback
                // for the next login.
                StartCoroutine(CompareSaveData(saveDataString, loginCallback));

                if (loginCallback != null)
                {
                    loginCallback = null;
                }
            }
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
        }
    }

    #endregion

    #region Link Facebook
    /// <summary>
    /// Attaches Facebook to the user who is already signed in. It is refused with FAILED when
    /// nobody is signed in or when Facebook already counts as linked. Otherwise it follows the same
    /// FBAgent-or-timeout path as LoginWithFacebook, using linkCallback and its own timeout name.
    /// </summary>
    public void LinkWithFacebook(Action<CloudResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(CloudResult.NO_INTERNET);
            }
            return;
        }

        if (!IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        if (IsUserFacebookLinked)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        if (callback != null)
        {
            linkCallback = callback;
        }

        if (!MonoSingleton<FBAgent>.Instance.isFBLogin)
        {
            MonoSingleton<FBAgent>.Instance.LoginCallback = FacebookLoginForLinkCallback;
            MonoSingleton<FBAgent>.Instance.LoginFB();

            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("FacebookLoginForLinkTimeout", CONNECTION_TIMEOUT, FacebookLoginForLinkTimeoutCallback);
        }
        else
        {
            StartCoroutine(LinkWithFacebookInternal());
        }
    }

    private void FacebookLoginForLinkTimeoutCallback()
    {
        FacebookLoginForLinkCallback(false);
    }

    /// <summary>
    /// Mirror of FacebookLoginCallback for linking: it detaches from FBAgent, cancels
    /// "FacebookLoginForLinkTimeout", then either links or reports FAILED.
    /// </summary>
    private void FacebookLoginForLinkCallback(bool isLogin)
    {
        MonoSingleton<FBAgent>.Instance.LoginCallback = null;
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("FacebookLoginForLinkTimeout");
        if (isLogin)
        {
            StartCoroutine(LinkWithFacebookInternal());
        }
        else
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
                return;
            }
        }
    }

    /// <summary>
    /// Calls Parse's Facebook link for the current user. A ParseException with code
    /// AccountAlreadyLinked is reported as ACCOUNT_ALREADY_LINKED, so the caller can tell a
    /// Facebook account already held by another user apart from other failures. After a successful
    /// link, facebookId is written and saved if absent, because IsUserFacebookLinked requires that
    /// field too.
    /// </summary>
    private IEnumerator LinkWithFacebookInternal()
    {
        Task task = ParseFacebookUtils.LinkAsync(ParseUser.CurrentUser, MonoSingleton<FBAgent>.Instance.UserId, MonoSingleton<FBAgent>.Instance.AccessTokenString, MonoSingleton<FBAgent>.Instance.TokenExpiryDate);
        if (task != null)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }

            if (task.IsFaulted || task.IsCanceled)
            {
                Debug.Log("LinkWithFacebookInternal Exception : " + task.Exception.InnerExceptions[0].Message);
                // Only the first inner exception is inspected; if it is not a ParseException, the
                // result is FAILED.
                var parseException = task.Exception.InnerExceptions[0] as ParseException;
                if (parseException != null && parseException.Code == ParseException.ErrorCode.AccountAlreadyLinked)
                {
                    if (linkCallback != null)
                    {
                        linkCallback(CloudResult.ACCOUNT_ALREADY_LINKED);
                        linkCallback = null;
                        yield break;
                    }
                }
                else
                {
                    if (linkCallback != null)
                    {
                        linkCallback(CloudResult.FAILED);
                        linkCallback = null;
                        yield break;
                    }
                }
            }
            else
            {
                string facebookId;
                if (!ParseUser.CurrentUser.TryGetValue<string>(FACEBOOKID_KEY, out facebookId))
                {
                    ParseUser.CurrentUser[FACEBOOKID_KEY] = MonoSingleton<FBAgent>.Instance.UserId;
                    Task saveTask = ParseUser.CurrentUser.SaveAsync();
                    while (!saveTask.IsCompleted)
                    {
                        yield return null;
                    }

                    if (saveTask.IsFaulted || saveTask.IsCanceled)
                    {
                        Debug.Log("LinkWithFacebookInternal SaveAsync Exception : " + saveTask.Exception.InnerExceptions[0].Message);
                        if (linkCallback != null)
                        {
                            linkCallback(CloudResult.FAILED);
                            linkCallback = null;
                            yield break;
                        }
                    }
                }

                if (linkCallback != null)
                {
                    linkCallback(CloudResult.SUCCESS);
                    linkCallback = null;
                    yield break;
                }
            }
        }
        else
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
                yield break;
            }
        }
    }

    #endregion

    #region Google Play
    /// <summary>
    /// Signs in through Google Play via GameAgent. Unlike the Facebook path, it subscribes with +=
    /// to GameAgent's m_loginCallback and starts "GooglePlayGamesLoginTimeout". If GameAgent
    /// already reports authenticated, the server login starts at once.
    /// </summary>
    public void LoginWithGooglePlayGames(Action<CloudResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(CloudResult.NO_INTERNET);
            }
            return;
        }

        if (IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        if (callback != null)
        {
            loginCallback = callback;
        }

        // getIsAuthenticated decides whether GameAgent must connect first. connect(true) starts
        // that sign-in, and its answer arrives through m_loginCallback.
        if (!GameAgent.Instance.getIsAuthenticated())
        {
            GameAgent.Instance.m_loginCallback += GooglePlayGamesLoginCallback;
            GameAgent.Instance.connect(true);

            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("GooglePlayGamesLoginTimeout", CONNECTION_TIMEOUT, GooglePlayGamesLoginTimeoutCallback);
        }
        else
        {
            StartCoroutine(LoginWithGooglePlayGamesInternal());
        }
    }

    private void GooglePlayGamesLoginTimeoutCallback()
    {
        GooglePlayGamesLoginCallback(false);
    }

    /// <summary>
    /// Unsubscribes with -= before anything else, so a later GameAgent login event no longer calls
    /// this method. It then cancels the timeout and either continues or reports FAILED.
    /// </summary>
    private void GooglePlayGamesLoginCallback(bool isLogin)
    {
        GameAgent.Instance.m_loginCallback -= GooglePlayGamesLoginCallback;
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("GooglePlayGamesLoginTimeout");
        if (isLogin)
        {
            StartCoroutine(LoginWithGooglePlayGamesInternal());
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
        }
    }

    /// <summary>
    /// Two steps. The loginGooglePlay cloud function receives the device's Google Play account id
    /// and returns credentials under the keys "x" and "y". Those are then used as username and
    /// password for ParseUser.LogInAsync. On success, the username becomes the player's CloudSaveId
    /// and the save comparison runs as in the Facebook flow.
    /// </summary>
    private IEnumerator LoginWithGooglePlayGamesInternal()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GOOGLEPLAYID_KEY] = GameAgent.Instance.getAccountId();

        Task<Dictionary<string, object>> tskGetLogin = null;
        tskGetLogin = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("loginGooglePlay", parameters);
        while (!tskGetLogin.IsCompleted)
        {
            yield return null;
        }

        if (tskGetLogin.IsFaulted || tskGetLogin.IsCanceled)
        {
            Debug.Log(tskGetLogin.Exception.InnerExceptions[0].Message);
            if (null != loginCallback)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            yield break;
        }
        else
        {
            // The dictionary indexer throws KeyNotFoundException if the reply lacks either key.
            string username = tskGetLogin.Result["x"].ToString();
            string password = tskGetLogin.Result["y"].ToString();
            Task<ParseUser> tskLogin = ParseUser.LogInAsync(username, password);
            while (!tskLogin.IsCompleted)
            {
                yield return null;
            }

            if (tskLogin.IsFaulted || tskLogin.IsCanceled)
            {
                Debug.Log(tskLogin.Exception.InnerExceptions[0].Message);
                if (null != loginCallback)
                {
                    loginCallback(CloudResult.FAILED);
                    loginCallback = null;
                }
                yield break;
            }
            else
            {
                PlayerSystem.Instance.CloudSaveId = ParseUser.CurrentUser.Username;
                IsSyncInProgress = true;
                string saveDataString = SaveGameSystem.Instance.SaveGame();
                // As in the Facebook flow, the coroutine keeps its own copy of the delegate, so
                // clearing loginCallback next does not silence the result.
                StartCoroutine(CompareSaveData(saveDataString, loginCallback));

                if (loginCallback != null)
                {
                    loginCallback = null;
                }
                yield break;
            }
        }
    }
    #endregion

    #region Link Google Play
    /// <summary>
    /// Attaches Google Play to the signed-in user. It is refused with FAILED when signed out or
    /// when googlePlayId already holds a value. Authentication goes through GameAgent, guarded by
    /// the "GooglePlayGamesLinkTimeout" timeout.
    /// </summary>
    public void LinkWithGooglePlayGames(Action<CloudResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(CloudResult.NO_INTERNET);
            }
            return;
        }

        if (!IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        if (IsUserGooglePlayLinked)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        if (callback != null)
        {
            linkCallback = callback;
        }

        if (!GameAgent.Instance.getIsAuthenticated())
        {
            GameAgent.Instance.m_loginCallback += GooglePlayGamesLinkCallback;
            GameAgent.Instance.connect(true);

            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("GooglePlayGamesLinkTimeout", CONNECTION_TIMEOUT, GooglePlayGamesLinkTimeoutCallback);
        }
        else
        {
            StartCoroutine(LinkWithGooglePlayGamesInternal());
        }
    }

    private void GooglePlayGamesLinkTimeoutCallback()
    {
        GooglePlayGamesLinkCallback(false);
    }

    /// <summary>
    /// Detaches from GameAgent's event and cancels the link timeout, then either links or reports
    /// FAILED.
    /// </summary>
    private void GooglePlayGamesLinkCallback(bool isLogin)
    {
        GameAgent.Instance.m_loginCallback -= GooglePlayGamesLinkCallback;
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("GooglePlayGamesLinkTimeout");
        if (isLogin)
        {
            StartCoroutine(LinkWithGooglePlayGamesInternal());
        }
        else
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
                return;
            }
        }
    }

    /// <summary>
    /// Links by a user field rather than by a Parse provider. If the user has no googlePlayId, it
    /// counts users whose googlePlayId equals GameAgent's account id: any match gives
    /// ACCOUNT_ALREADY_LINKED, and zero means the id is written and saved. If the field exists,
    /// success requires it to equal the current account id, and a different id gives FAILED. For
    /// example, a stored id equal to GameAgent's reports SUCCESS without contacting the server.
    /// </summary>
    private IEnumerator LinkWithGooglePlayGamesInternal()
    {
        string googlePlayId;
        if (!ParseUser.CurrentUser.TryGetValue<string>(GOOGLEPLAYID_KEY, out googlePlayId))
        {
            var checkExistTask = ParseUser.Query.WhereEqualTo(GOOGLEPLAYID_KEY, GameAgent.Instance.getAccountId()).CountAsync();
            if (checkExistTask != null)
            {
                while (!checkExistTask.IsCompleted)
                {
                    yield return null;
                }

                if (checkExistTask.IsFaulted || checkExistTask.IsCanceled)
                {
                    Debug.Log("LinkWithGooglePlayGamesInternal CheckExists Exception : " + checkExistTask.Exception.InnerExceptions[0].Message);
                    linkCallback(CloudResult.FAILED);
                    linkCallback = null;
                    yield break;
                }
                else
                {
                    if (checkExistTask.Result > 0)
                    {
                        linkCallback(CloudResult.ACCOUNT_ALREADY_LINKED);
                        linkCallback = null;
                        yield break;
                    }
                    else
                    {
                        ParseUser.CurrentUser[GOOGLEPLAYID_KEY] = GameAgent.Instance.getAccountId();
                        Task task = ParseUser.CurrentUser.SaveAsync();
                        if (task != null)
                        {
                            while (!task.IsCompleted)
                            {
                                yield return null;
                            }

                            if (task.IsCanceled || task.IsFaulted)
                            {
                                Debug.Log("LinkWithGooglePlayGamesInternal SaveAsync Exception : " + task.Exception.InnerExceptions[0].Message);
                                if (linkCallback != null)
                                {
                                    linkCallback(CloudResult.FAILED);
                                    linkCallback = null;
                                    yield break;
                                }
                            }
                        }
                        else
                        {
                            if (linkCallback != null)
                            {
                                linkCallback(CloudResult.FAILED);
                                linkCallback = null;
                                yield break;
                            }
                        }
                    }
                }
            }
            else
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
                yield break;
            }
        }
        else
        {
            // An id already on the record but belonging to another Google Play account is left in
            // place, not overwritten.
            if (googlePlayId != GameAgent.Instance.getAccountId())
            {
                if (linkCallback != null)
                {
                    linkCallback(CloudResult.FAILED);
                    linkCallback = null;
                    yield break;
                }
            }
        }

        // Reached after a fresh save or a matching stored id.
        if (linkCallback != null)
        {
            linkCallback(CloudResult.SUCCESS);
            linkCallback = null;
            yield break;
        }
    }

    #endregion

    #region Game Center

    /// <summary>
    /// Game Center sign-in with the same shape as LoginWithGooglePlayGames. It is also driven by
    /// GameAgent, but uses its own timeout name and the loginGameCenter cloud function.
    /// </summary>
    public void LoginWithGameCenter(Action<CloudResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(CloudResult.NO_INTERNET);
            }
            return;
        }

        if (IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        if (callback != null)
        {
            loginCallback = callback;
        }

        if (!GameAgent.Instance.getIsAuthenticated())
        {
            GameAgent.Instance.m_loginCallback += GameCenterLoginCallback;
            GameAgent.Instance.connect(true);

            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("GameCenterLoginTimeout", CONNECTION_TIMEOUT, GameCenterLoginTimeoutCallback);
        }
        else
        {
            StartCoroutine(LoginWithGameCenterInternal());
        }
    }

    private void GameCenterLoginTimeoutCallback()
    {
        GameCenterLoginCallback(false);
    }

    /// <summary>
    /// Detaches from GameAgent's event and cancels "GameCenterLoginTimeout" before continuing or
    /// reporting FAILED.
    /// </summary>
    private void GameCenterLoginCallback(bool isLogin)
    {
        GameAgent.Instance.m_loginCallback -= GameCenterLoginCallback;
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("GameCenterLoginTimeout");
        if (isLogin)
        {
            StartCoroutine(LoginWithGameCenterInternal());
        }
        else
        {
            if (loginCallback != null)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
        }
    }

    /// <summary>
    /// Same two-step login as Google Play. loginGameCenter maps the gameCenterId to credentials
    /// under "x" and "y", LogInAsync signs in with them, CloudSaveId takes the username, and
    /// CompareSaveData reports the result.
    /// </summary>
    private IEnumerator LoginWithGameCenterInternal()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GAMECENTERID_KEY] = GameAgent.Instance.getAccountId();

        Task<Dictionary<string, object>> tskGetLogin = null;
        tskGetLogin = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("loginGameCenter", parameters);
        while (!tskGetLogin.IsCompleted)
        {
            yield return null;
        }

        if (tskGetLogin.IsFaulted || tskGetLogin.IsCanceled)
        {
            Debug.Log(tskGetLogin.Exception.InnerExceptions[0].Message);
            if (null != loginCallback)
            {
                loginCallback(CloudResult.FAILED);
                loginCallback = null;
            }
            yield break;
        }
        else
        {
            string username = tskGetLogin.Result["x"].ToString();
            string password = tskGetLogin.Result["y"].ToString();
            Task<ParseUser> tskLogin = ParseUser.LogInAsync(username, password);
            while (!tskLogin.IsCompleted)
            {
                yield return null;
            }

            if (tskLogin.IsFaulted || tskLogin.IsCanceled)
            {
                Debug.Log(tskLogin.Exception.InnerExceptions[0].Message);
                if (null != loginCallback)
                {
                    loginCallback(CloudResult.FAILED);
                    loginCallback = null;
                }
                yield break;
            }
            else
            {
                PlayerSystem.Instance.CloudSaveId = ParseUser.CurrentUser.Username;
                IsSyncInProgress = true;
                string saveDataString = SaveGameSystem.Instance.SaveGame();
                StartCoroutine(CompareSaveData(saveDataString, loginCallback));

                if (loginCallback != null)
                {
                    loginCallback = null;
                }
                yield break;
            }
        }
    }
    #endregion

    #region Link Game Center
    /// <summary>
    /// Game Center counterpart of LinkWithGooglePlayGames, keyed on gameCenterId and the
    /// "GameCenterLinkTimeout" timeout.
    /// </summary>
    public void LinkWithGameCenter(Action<CloudResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(CloudResult.NO_INTERNET);
            }
            return;
        }

        if (!IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        if (IsUserGameCenterLinked)
        {
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            return;
        }

        if (callback != null)
        {
            linkCallback = callback;
        }

        if (!GameAgent.Instance.getIsAuthenticated())
        {
            GameAgent.Instance.m_loginCallback += GameCenterLinkCallback;
            GameAgent.Instance.connect(true);

            MonoSingleton<TimeoutHelper>.Instance.SetTimeout("GameCenterLinkTimeout", CONNECTION_TIMEOUT, GameCenterLinkTimeoutCallback);
        }
        else
        {
            StartCoroutine(LinkWithGameCenterInternal());
        }
    }

    private void GameCenterLinkTimeoutCallback()
    {
        GameCenterLinkCallback(false);
    }

    /// <summary>
    /// Detaches from GameAgent's event and cancels "GameCenterLinkTimeout" before linking or
    /// reporting FAILED.
    /// </summary>
    private void GameCenterLinkCallback(bool isLogin)
    {
        GameAgent.Instance.m_loginCallback -= GameCenterLinkCallback;
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("GameCenterLinkTimeout");
        if (isLogin)
        {
            StartCoroutine(LinkWithGameCenterInternal());
        }
        else
        {
            if (linkCallback != null)
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
                return;
            }
        }
    }

    /// <summary>
    /// Same rules as LinkWithGooglePlayGamesInternal, applied to gameCenterId. When the field is
    /// absent, it counts users holding the id; otherwise it requires the stored id to match
    /// GameAgent's account id.
    /// </summary>
    private IEnumerator LinkWithGameCenterInternal()
    {
        string gameCenterId;
        if (!ParseUser.CurrentUser.TryGetValue<string>(GAMECENTERID_KEY, out gameCenterId))
        {
            var checkExistTask = ParseUser.Query.WhereEqualTo(GAMECENTERID_KEY, GameAgent.Instance.getAccountId()).CountAsync();
            if (checkExistTask != null)
            {
                while (!checkExistTask.IsCompleted)
                {
                    yield return null;
                }

                if (checkExistTask.IsFaulted || checkExistTask.IsCanceled)
                {
                    Debug.Log("LinkWithGameCenterInternal CheckExists Exception : " + checkExistTask.Exception.InnerExceptions[0].Message);
                    linkCallback(CloudResult.FAILED);
                    linkCallback = null;
                    yield break;
                }
                else
                {
                    if (checkExistTask.Result > 0)
                    {
                        linkCallback(CloudResult.ACCOUNT_ALREADY_LINKED);
                        linkCallback = null;
                        yield break;
                    }
                    else
                    {
                        ParseUser.CurrentUser[GAMECENTERID_KEY] = GameAgent.Instance.getAccountId();
                        Task task = ParseUser.CurrentUser.SaveAsync();
                        if (task != null)
                        {
                            while (!task.IsCompleted)
                            {
                                yield return null;
                            }

                            if (task.IsCanceled || task.IsFaulted)
                            {
                                Debug.Log("LinkWithGameCenterInternal SaveAsync Exception : " + task.Exception.InnerExceptions[0].Message);
                                if (linkCallback != null)
                                {
                                    linkCallback(CloudResult.FAILED);
                                    linkCallback = null;
                                    yield break;
                                }
                            }
                        }
                        else
                        {
                            if (linkCallback != null)
                            {
                                linkCallback(CloudResult.FAILED);
                                linkCallback = null;
                                yield break;
                            }
                        }
                    }
                }
            }
            else
            {
                linkCallback(CloudResult.FAILED);
                linkCallback = null;
                yield break;
            }
        }
        else
        {
            if (gameCenterId != GameAgent.Instance.getAccountId())
            {
                if (linkCallback != null)
                {
                    linkCallback(CloudResult.FAILED);
                    linkCallback = null;
                    yield break;
                }
            }
        }

        if (linkCallback != null)
        {
            linkCallback(CloudResult.SUCCESS);
            linkCallback = null;
            yield break;
        }
    }
    #endregion

    /// <summary>
    /// Fetches the current user's latest server copy and chooses between the server save and the
    /// local save. If the local save's CloudId differs from the server username, the local data is
    /// not tied to this account, so the server save replaces it and REQUIRE_RESTART is reported.
    /// Otherwise, an empty server save triggers an upload. A non-empty one is compared by Prestige,
    /// then Progress, then Timestamp, with each tie passing to the next.
    /// </summary>
    private IEnumerator CompareSaveData(string currentSaveDataString, Action<CloudResult> callback = null)
    {
        var task = ParseUser.CurrentUser.FetchAsync();
        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            IsSyncInProgress = false;
            if (callback != null)
            {
                callback(CloudResult.FAILED);
            }
            yield break;
        }

        ParseUser user = task.Result;

        string serverSaveDataString;
        // The return value is ignored. If gameData is missing, serverSaveDataString stays null and
        // is handled as empty below.
        user.TryGetValue<string>("gameData", out serverSaveDataString);

        PlayerSystemSaveData currentPlayerSaveData = GetPlayerSaveData(currentSaveDataString);

        if (currentPlayerSaveData.CloudId != user.Username)
        {
            // The server copy replaces the local one and the caller is told REQUIRE_RESTART. With
            // no callback, execution falls through to the final block, which does nothing when
            // callback is null.
            ParseUser.CurrentUser["gameData"] = serverSaveDataString;
            SaveGameSystem.Instance.SetSaveData(serverSaveDataString);

            if (callback != null)
            {
                callback(CloudResult.REQUIRE_RESTART);
                yield break;
            }
        }
        else
        {
            if (string.IsNullOrEmpty(serverSaveDataString))
            {
                // Nothing is stored on the server yet, so the local save is uploaded. The upload
                // is started, not awaited, and it clears IsSyncInProgress when it ends.
                StartCoroutine(UploadToCloudInternal(currentPlayerSaveData.CloudId, currentSaveDataString, currentPlayerSaveData.Name));
            }
            else
            {
                PlayerSystemSaveData serverPlayerSaveData = GetPlayerSaveData(serverSaveDataString);

                bool needDownloadFromServer = false;
                // Worked example: server Prestige 2 against local Prestige 1 downloads. Equal
                // Prestige with server Progress 40 against local 35 also downloads. When both
                // Prestige and Progress are equal, only a strictly newer server Timestamp
                // downloads. A higher local Prestige never downloads, whatever the server Progress
                // is.
                if (serverPlayerSaveData.Prestige > currentPlayerSaveData.Prestige)
                {
                    needDownloadFromServer = true;
                }
                else if (serverPlayerSaveData.Prestige == currentPlayerSaveData.Prestige)
                {
                    if (serverPlayerSaveData.Progress > currentPlayerSaveData.Progress)
                    {
                        needDownloadFromServer = true;
                    }
                    else if (serverPlayerSaveData.Progress == currentPlayerSaveData.Progress)
                    {
                        if (serverPlayerSaveData.Timestamp.CompareTo(currentPlayerSaveData.Timestamp) > 0)
                        {
                            needDownloadFromServer = true;
                        }
                    }
                }

                if (needDownloadFromServer)
                {
                    ParseUser.CurrentUser["gameData"] = serverSaveDataString;
                    SaveGameSystem.Instance.SetSaveData(serverSaveDataString);

                    if (callback != null)
                    {
                        callback(CloudResult.REQUIRE_RESTART);
                        yield break;
                    }
                }
                else
                {
                    // Reached when the server copy does not win. An older server Timestamp means
                    // the local save is uploaded. An equal or newer one leaves both copies as they
                    // are and just clears the flag.
                    if (serverPlayerSaveData.Timestamp.CompareTo(currentPlayerSaveData.Timestamp) < 0)
                    {
                        StartCoroutine(UploadToCloudInternal(currentPlayerSaveData.CloudId, currentSaveDataString, currentPlayerSaveData.Name));
                    }
                    else
                    {
                        IsSyncInProgress = false;
                    }
                }
            }
        }

        // Reached after starting an upload, after a no-op, or after REQUIRE_RESTART with no
        // callback. SUCCESS here means the comparison finished, not that any upload has completed.
        if (callback != null)
        {
            callback(CloudResult.SUCCESS);
        }
    }

    /// <summary>
    /// The save string is a JSON object whose values are strings, and its "Player" entry is itself
    /// JSON for PlayerSystemSaveData. Empty or null input returns a fresh default instance, so
    /// comparisons still have an object to read. A save without a "Player" entry throws.
    /// </summary>
    private PlayerSystemSaveData GetPlayerSaveData(string saveDataString)
    {
        if (string.IsNullOrEmpty(saveDataString))
        {
            return new PlayerSystemSaveData();
        }

        Dictionary<string, string> saveDataDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(saveDataString);
        return JsonConvert.DeserializeObject<PlayerSystemSaveData>(saveDataDict["Player"]);
    }

    /// <summary>
    /// Fetches one pending gift for the signed-in user. It needs cloud save enabled and returns
    /// silently if any guard fails.
    /// </summary>
    public void GetUserGifts(Action<string, int> callback)
    {
        if (!IsConnectionReachable)
        {
            return;
        }

        if (!IsUserLoggedIn)
        {
            return;
        }

        if (!IsCloudSaveEnabled)
        {
            return;
        }

        StartCoroutine(GetUserGiftsInternal(callback));
    }

    /// <summary>
    /// Queries the UserGifts class for the first row whose user is the current user and whose
    /// claimed flag is false. The row is marked claimed and saved before the callback fires, so a
    /// gift reaches the game only after the claim is stored; if that save fails, nothing is
    /// delivered. At most one gift is delivered per call, and messageType defaults to 1 when the
    /// row has none.
    /// </summary>
    private IEnumerator GetUserGiftsInternal(Action<string, int> callback)
    {
        var query = ParseObject.GetQuery("UserGifts").WhereEqualTo("user", ParseUser.CurrentUser)
            .WhereEqualTo("claimed", false);

        var task = query.FirstOrDefaultAsync();
        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.LogWarningFormat("GetUserGiftsInternal Get Error {0}", task.Exception.InnerExceptions[0].Message);
            yield break;
        }
        else
        {
            if (task.Result != null)
            {
                string giftData = task.Result.Get<string>("giftData");
                int messageType;
                task.Result["claimed"] = true;
                if (!task.Result.TryGetValue<int>("messageType", out messageType))
                {
                    messageType = 1;
                }

                var saveTask = task.Result.SaveAsync();
                while (!saveTask.IsCompleted)
                {
                    yield return null;
                }

                if (saveTask.IsFaulted || saveTask.IsCanceled)
                {
                    Debug.LogWarningFormat("GetUserGiftsInternal Delete Error {0}", saveTask.Exception.InnerExceptions[0].Message);
                    yield break;
                }

                callback(giftData, messageType);
            }
        }
    }
    #endregion
}
