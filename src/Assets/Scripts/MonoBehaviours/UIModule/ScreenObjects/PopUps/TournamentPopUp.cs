/*
 * Shows tournament prizes and a leaderboard built from a fixed pool of twelve rows. Init fills
 * each prize row's rank range and rewards from the formula settings, then creates the row pool and
 * fills it. Each later showing refills the rows from the tournament manager. With a player ranking
 * index below 10, the rows show the rankings from the top; otherwise top entries, an ellipsis and
 * the player's adjacent entries share the twelve slots. The row array exists only after Init has
 * run.
 */
using System;
using System.Linq;
using UnityEngine;

public class TournamentPopUp : PopUp
{
    private const int LEADERBOARD_MAX_ITEMS = 12;

    [Header("Join")]
    public tk2dTextMesh timeLeftToJoinText;

    [Header("PrizeList")]
    public TournamentPrizeItem[] prizeItems;

    [Header("Leaderboard")]
    public Transform leaderboardItemContainer;
    public GameObject leaderboardItemPrefab;
    public GameObject ellipsisObject;
    /// <summary>
    /// Filled by CreateLeaderboardItems; it is null until Init has run.
    /// </summary>
    private TournamentLeaderboardItem[] leaderboardItems;

    public override void Init()
    {
        base.Init();

        FormulaSettings.TournamentVariables tournamentVars = FormulaSettings.Instance.tournamentVars;

        // Each prize covers ranks from its own lower bound up to one below the next prize's lower
        // bound, and the last prize runs to the room's default player cap. For example, lower
        // bounds 1, 4 and 11 with a cap of 50 give 1-3, 4-10 and 11-50.
        for(int i = 0; i < tournamentVars.prizes.Length; i++)
        {
            int startingRank = tournamentVars.prizes[i].rankLowerBound;
            int endingRank;

            if(tournamentVars.prizes.HasIndex(i + 1))
            {
                endingRank = tournamentVars.prizes[i + 1].rankLowerBound - 1;
            }
            else
            {
                endingRank = tournamentVars.defaultMaxPlayersPerRoom;
            }

            if(prizeItems.HasIndex(i))
            {
                prizeItems[i].UpdateRankText(startingRank, endingRank);
                prizeItems[i].UpdateGemText(tournamentVars.prizes[i].gemRewardAmount);
                prizeItems[i].UpdateCrystalText(tournamentVars.prizes[i].crystalRewardAmount);
                prizeItems[i].UpdateSkillPointText(tournamentVars.prizes[i].skillPointRewardAmount);
            }
        }
       
        CreateLeaderboardItems();
        UpdateLeaderboard();
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        UpdateLeaderboard();

        if(MonoSingleton<TournamentManager>.Instance.IsTournamentAvailableForJoin)
        {
        }
    }

    private void CreateLeaderboardItems()
    {
        leaderboardItemContainer.ClearChildren();
        leaderboardItems = new TournamentLeaderboardItem[LEADERBOARD_MAX_ITEMS];

        for(int i = 0; i < leaderboardItems.Length; i++)
        {
            GameObject go = Instantiate(leaderboardItemPrefab);
            go.SetActiveWithCheck(true);
            go.transform.SetParent(leaderboardItemContainer);

            leaderboardItems[i] = go.GetComponent<TournamentLeaderboardItem>();
        }
    }

    private void UpdateLeaderboard()
    {
        // No rankings have been received yet, so the rows are left as they are.
        if(!MonoSingleton<TournamentManager>.Instance.LastRankingUpdateTime.HasValue)
        {
            return;
        }

        ellipsisObject.SetActiveWithCheck(false);

        // With an index below 10, the rows show the rankings list from the top, 75 units apart,
        // and slots past the end of the list are hidden.
        if (MonoSingleton<TournamentManager>.Instance.PlayerCurrentRankingIndex < 10)
        {
            for (int i = 0; i < LEADERBOARD_MAX_ITEMS; i++)
            {
                if (MonoSingleton<TournamentManager>.Instance.RankingsList.HasIndex(i))
                {
                    leaderboardItems[i].transform.localPosition = new Vector3(0, i * -75, 0);
                    leaderboardItems[i].gameObject.SetActiveWithCheck(true);
                    leaderboardItems[i].UpdateItem(MonoSingleton<TournamentManager>.Instance.RankingsList[i]);
                }
                else
                {
                    leaderboardItems[i].gameObject.SetActiveWithCheck(false);
                }
            }
        }
        else
        {
            Debug.Log(MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count);
            for (int i = 0; i < LEADERBOARD_MAX_ITEMS; i++)
            {
                // With n adjacent entries, slots below 12 - n - 1 show the top of the rankings
                // list, slot 12 - n - 1 becomes the ellipsis, and the last n slots show the
                // adjacent entries. For n = 5, slots 0-5 show rankings 0-5, slot 6 holds the
                // ellipsis, and slots 7-11 show adjacent entries 0-4.
                if ((LEADERBOARD_MAX_ITEMS - MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count - 1) > i)
                {
                    leaderboardItems[i].transform.localPosition = new Vector3(0, i * -75, 0);
                    leaderboardItems[i].gameObject.SetActiveWithCheck(true);
                    leaderboardItems[i].UpdateItem(MonoSingleton<TournamentManager>.Instance.RankingsList[i]);
                }
                else if((LEADERBOARD_MAX_ITEMS - MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count - 1) == i)
                {
                    leaderboardItems[i].gameObject.SetActiveWithCheck(false);
                    // The ellipsis is placed in world space, at x 0 and at the container's y
                    // offset by the slot's 75-unit step, rather than through a local position like
                    // the rows.
                    ellipsisObject.transform.position = new Vector3(0, leaderboardItemContainer.position.y + i * -75, leaderboardItemContainer.position.z);
                    ellipsisObject.SetActiveWithCheck(true);
                }
                else
                {
                    leaderboardItems[i].transform.localPosition = new Vector3(0, i * -75, 0);
                    leaderboardItems[i].gameObject.SetActiveWithCheck(true);
                    // Subtracting 12 - n maps the last n slots onto adjacent indices 0 to n - 1.
                    leaderboardItems[i].UpdateItem(MonoSingleton<TournamentManager>.Instance.AdjacentRankingList[i - (LEADERBOARD_MAX_ITEMS - MonoSingleton<TournamentManager>.Instance.AdjacentRankingList.Count)]);
                }
            }
        }
    }
}
