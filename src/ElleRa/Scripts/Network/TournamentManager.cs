/*
 * Talks to a Parse backend so the player can join a tournament room, report progress in it, and
 * read back a ranked list of that room's players. Public entry points first check internet
 * reachability, and login where needed. They then start coroutines that poll a Parse task each
 * frame and report SUCCESS, FAILED or NO_INTERNET through an optional callback. Joining stores the
 * room id returned by the cloud function, then saves progress 1 through the same update path. The
 * cached room-player row, room id, ranking list, player index and join deadline are state shared
 * by these calls, with all times taken from TimeManager's server clock.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;


public class TournamentManager : MonoSingleton<TournamentManager>
{
    /// <summary>
    /// Parse row linking the current user to the room; cached across updates and cleared on join so
    /// the next update looks it up again for the new room.
    /// </summary>
    private ParseObject tournamentRoomPlayer = null;
    /// <summary>
    /// Replaced by the room id returned from a successful join.
    /// </summary>
    private string _tournamentId = "u2uf632PIY";
    private List<TournamentRankingData> rankingDataList = new List<TournamentRankingData>();
    private List<TournamentRankingData> adjacentRankingDataList = new List<TournamentRankingData>();
    /// <summary>
    /// Position of the current user's row in rankingDataList; stays 0 when the user is not among
    /// the results, so the adjacent window then centers on the first row.
    /// </summary>
    private int playerCurrentRankingIndex = 0;
    /// <summary>
    /// MinValue means no open join window; set from the remaining time fetched by
    /// CheckTimeLeftToJoinTournament.
    /// </summary>
    private DateTime tournamentJoinEndTime = DateTime.MinValue;

    public List<TournamentRankingData> RankingsList { get { return rankingDataList;  } }
    public List<TournamentRankingData> AdjacentRankingList { get { return adjacentRankingDataList; } }
    public int PlayerCurrentRankingIndex { get { return playerCurrentRankingIndex;  } }
    /// <summary>
    /// Null until the first successful ranking fetch.
    /// </summary>
    public DateTime? LastRankingUpdateTime { get; private set; }
    public DateTime TournamentJoinEndTime { get { return tournamentJoinEndTime;  } }
    public bool IsTournamentAvailableForJoin
    {
        get
        {
            // Open while the deadline is at or after current server time; with the MinValue
            // default this reports false until a positive time left has been fetched.
            if(tournamentJoinEndTime.CompareTo(TimeManager.Instance.ServerUtcTime) < 0)
            {
                return false;
            }
            return true;
        }
    }


    public bool IsConnectionReachable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
    public bool IsUserLoggedIn { get { return CloudSaveManager.Instance.IsUserLoggedIn;  } }

    protected override void init()
    {
        base.init();

        LastRankingUpdateTime = null;
    }

    public enum ServerResult
    {
        SUCCESS = 1,
        FAILED = 2,
        NO_INTERNET = 3,
    }

    public void CheckTimeLeftToJoinTournament(Action<ServerResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }
            return;
        }

        StartCoroutine(CheckTimeLeftToJoinTournamentCoroutine(callback));
    }

    IEnumerator CheckTimeLeftToJoinTournamentCoroutine(Action<ServerResult> callback)
    {
        // The cloud function returns the seconds left to join, as a float.
        var task = ParseCloud.CallFunctionAsync<float>("getTournamentTime", null);
        // Polls once per frame so the main thread is not blocked while the request is in flight.
        while (!task.IsCompleted)
        {
            yield return null;
        }

        try
        {
            if (task.IsFaulted || task.IsCanceled)
            {
                if(callback != null)
                {
                    callback(ServerResult.FAILED);
                    callback = null;
                }
                Debug.LogWarning(task.IsCanceled ? "Task canceled" : task.Exception.InnerExceptions[0].Message);
                yield break;
            }

            float timeLeft = task.Result;
            // Example: 90.5 seconds left at server time T gives a deadline of T plus 90.5 seconds;
            // zero or a negative value closes the window.
            if (timeLeft > 0)
            {
                tournamentJoinEndTime = TimeManager.Instance.ServerUtcTime.AddSeconds(timeLeft);
                
            }
            else
            {
                tournamentJoinEndTime = DateTime.MinValue;
            }

            if (callback != null)
            {
                callback(ServerResult.SUCCESS);
                callback = null;
            }
        }
        catch (Exception ex)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
        }
    }

    public void JoinTournament(int prestigeLevel, string playerName, Action<ServerResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }
            return;
        }

        // Signs in anonymously first, because the room-player row is keyed to
        // ParseUser.CurrentUser and UpdateTournamentRoomPlayer reports FAILED without a login.
        if (!IsUserLoggedIn)
        {
            CloudSaveManager.Instance.SignInAsAnonymous((result) =>
            {
                if (result == CloudSaveManager.CloudResult.SUCCESS)
                {
                    StartCoroutine(JoinTournamentCoroutine(prestigeLevel, playerName, callback));
                }
                else
                {
                    if (callback != null)
                    {
                        callback(ServerResult.FAILED);
                        callback = null;
                    }
                }
            }
            );
        }
        else
        {
            StartCoroutine(JoinTournamentCoroutine(prestigeLevel, playerName, callback));
        }
    }

    IEnumerator JoinTournamentCoroutine(int prestigeLevel, string playerName, Action<ServerResult> callback)
    {
        var requestParams = new Dictionary<string, object>();
        requestParams.Add("prestigeLevel", prestigeLevel);
        requestParams.Add("playerName", playerName);

        // Try to call function multiple times.
        for(int tryCount = 0; tryCount < 3; tryCount ++)
        {
            // An empty or null room id leads to another call, up to three in all; a faulted or
            // canceled task ends the coroutine at once with FAILED.
            var task = ParseCloud.CallFunctionAsync<string>("joinTournament", requestParams);
            while (!task.IsCompleted)
            {
                yield return null;
            }

            try
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    if(callback != null)
                    {
                        callback(ServerResult.FAILED);
                        callback = null;
                    }
                    Debug.LogWarning(task.IsCanceled ? "Task canceled" : task.Exception.InnerExceptions[0].Message);
                    yield break;
                }

                if (string.IsNullOrEmpty(task.Result))
                {
                    continue;
                }

                // Clearing the cached row makes the update look up or create the row for the newly
                // returned room instead of reusing the old one.
                tournamentRoomPlayer = null;
                _tournamentId = task.Result;

                // Progress 1 records the join; the outcome of this update is what reaches the
                // caller's callback.
                UpdateTournamentRoomPlayer(_tournamentId, 1, callback);

                yield break;
            }
            catch (Exception ex)
            {
                if (callback != null)
                {
                    callback(ServerResult.FAILED);
                    callback = null;
                }
            }
        }

        // Reached after three calls without a room id.
        if (callback != null)
        {
            callback(ServerResult.FAILED);
        }
    }

    public void UpdateTournamentRoomPlayer(string tournamentRoomId, int progress, Action<ServerResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }
            return;
        }

        // Unlike JoinTournament, no anonymous sign-in is tried here.
        if (!IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }
            return;
        }

        StartCoroutine(UpdateTournamentRoomPlayerInternal(tournamentRoomId, progress, callback));
    }

    IEnumerator UpdateTournamentRoomPlayerInternal(string tournamentRoomId, int progress, Action<ServerResult> callback)
    {
        // Waits for the lookup only when no row is cached; if the lookup fails the row stays null
        // and the else branch reports FAILED.
        if(tournamentRoomPlayer == null)
        {
            yield return StartCoroutine(GetTournamentRoomPlayer(tournamentRoomId));
        }

        if(tournamentRoomPlayer != null)
        {
            // Overwrites the stored progress with the given value rather than adding to it.
            tournamentRoomPlayer["progress"] = progress;
            Task task = tournamentRoomPlayer.SaveAsync();
            while(!task.IsCompleted)
            {
                yield return null;
            }

            if(task.IsFaulted || task.IsCanceled)
            {
                if (callback != null)
                {
                    callback(ServerResult.FAILED);
                    callback = null;
                }
                yield break;
            }

            if (callback != null)
            {
                callback(ServerResult.SUCCESS);
                callback = null;
            }
        }
        else
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
        }
    }

    IEnumerator GetTournamentRoomPlayer(string tournamentRoomId)
    {
        // Finds this user's row in the given room, matching the room by a pointer built from its
        // id alone.
        var query = ParseObject.GetQuery("TournamentRoomPlayers")
           .WhereEqualTo("tournamentRoom", ParseObject.CreateWithoutData("TournamentRooms", tournamentRoomId))
           .WhereEqualTo("user", ParseUser.CurrentUser);

        var task = query.FirstOrDefaultAsync();
        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.LogWarningFormat("GetTournamentRoomPlayer Error {0}", task.IsCanceled ? "Task canceled" : task.Exception.InnerExceptions[0].Message);
            yield break;
        }

        if (task.Result != null)
        {
            tournamentRoomPlayer = task.Result;
        }
        else
        {
            // No row yet: builds an unsaved one that the caller's SaveAsync then creates on the
            // server; isGhost false keeps it among the non-ghost players the ranking query
            // returns.
            tournamentRoomPlayer = new ParseObject("TournamentRoomPlayers");
            tournamentRoomPlayer["tournamentRoom"] = ParseObject.CreateWithoutData("TournamentRooms", tournamentRoomId);
            tournamentRoomPlayer["user"] = ParseUser.CurrentUser;
            tournamentRoomPlayer["isGhost"] = false;
        }
    }

    public void RetrieveTournamentRoomPlayersRanking(string tournamentRoomId, Action<ServerResult> callback)
    {
        StartCoroutine(RetrieveTournamentRoomPlayersRankingInternal(tournamentRoomId, callback));
    }

    IEnumerator RetrieveTournamentRoomPlayersRankingInternal(string tournamentRoomId, Action<ServerResult> callback)
    {
        // Together with the Or below, fetches every row in the room that belongs to the current
        // user or is not a ghost, highest progress first.
        var subQuery1 = ParseObject.GetQuery("TournamentRoomPlayers")
           .WhereEqualTo("user", ParseUser.CurrentUser);

        var subQuery2 = ParseObject.GetQuery("TournamentRoomPlayers")
                                   .WhereEqualTo("isGhost", false);

        // Get non-ghost players and current player.
        var query = subQuery1
          .Or(subQuery2)
          .WhereEqualTo("tournamentRoom", ParseObject.CreateWithoutData("TournamentRooms", tournamentRoomId))
          .OrderByDescending("progress");

        var task = query.FindAsync();
        while (!task.IsCompleted)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.LogWarningFormat("RetrieveTournamentRoomPlayersRankingInternal Error {0}", task.IsCanceled ? "Task canceled" : task.Exception.InnerExceptions[0].Message);
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
            yield break;
        }

        var result = task.Result;

        // Rebuilt from scratch on each successful fetch; a failed fetch leaves the previous list
        // and index in place.
        rankingDataList.Clear();
        playerCurrentRankingIndex = 0;

        foreach(ParseObject playerItem in result)
        {
            TournamentRankingData rankingData = new TournamentRankingData();

            rankingData.playerName = playerItem.Get<string>("playerName");
            rankingData.progress = playerItem.Get<int>("progress");
            // Tied progress shares the previous row's rank, and the next distinct value takes its
            // list position. Example: progress 50, 40, 40, 30 gives ranks 1, 2, 2, 4.
            rankingData.rank = rankingDataList.Count + 1;

            if(rankingDataList.Count > 0 && rankingDataList[rankingDataList.Count - 1].progress == rankingData.progress)
            {
                rankingData.rank = rankingDataList[rankingDataList.Count - 1].rank;
            }

            #region To detect direct invalid un-linked object.
            // `playerItem` object may contains a invalid user object row inside Tournament Room Players row, we need to handle it by borad exception catching.
            try
            {
                if (playerItem.Get<ParseObject>("user").HasSameId(ParseUser.CurrentUser))
                {
                    // Taken before the Add below, so it equals this row's position in the list.
                    playerCurrentRankingIndex = rankingDataList.Count;
                    rankingData.isSamePlayer = true;
                }
                else
                {
                    rankingData.isSamePlayer = false;
                }
            }
            catch (KeyNotFoundException exception)
            {
                // The row still goes into the list, counted as another player's.
                rankingData.isSamePlayer = false;
            }
            #endregion To detect direct invalid un-linked object.

            rankingDataList.Add(rankingData);
        }

        // Stamped with server time so callers can tell how old the ranking is.
        LastRankingUpdateTime = TimeManager.Instance.ServerUtcTime;

        // Keeps up to two rows on each side of the player, at most five entries.
        CachePlayerAdjacentRankingData(2);

        if (callback != null)
        {
            callback(ServerResult.SUCCESS);
            callback = null;
        }
    }

    void CachePlayerAdjacentRankingData(int adjacentCount)
    {
        adjacentRankingDataList.Clear();
        // Offsets run from -adjacentCount to +adjacentCount around the player's index; offsets
        // that HasIndex rejects are skipped, so the window shrinks near the list's ends.
        for (int idx = -adjacentCount; idx <= adjacentCount; idx++)
        {
            if (rankingDataList.HasIndex(playerCurrentRankingIndex + idx))
            {
                adjacentRankingDataList.Add(rankingDataList[playerCurrentRankingIndex + idx]);
            }
        }
    }

    /// <summary>
    /// One ranked row: rank repeats for tied progress, and isSamePlayer marks the current user's
    /// row.
    /// </summary>
    public class TournamentRankingData
    {
        public int rank;
        public string playerName;
        public int progress;
        public bool isSamePlayer;
    }
}
