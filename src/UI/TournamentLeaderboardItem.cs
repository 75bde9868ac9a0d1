/*
 * Fills one tournament leaderboard row from a ranking entry and colors it with the current-player
 * palette when the entry is the player's own.
 */
using UnityEngine;

public class TournamentLeaderboardItem : MonoBehaviour
{
    /// <summary>
    /// A rank of 3 shows as "3.".
    /// </summary>
    const string RANK_TEXT_FORMAT = "{0}.";
    /// <summary>
    /// A progress of 120 shows as "120m".
    /// </summary>
    const string PROGRESS_TEXT_FORMAT = "{0}m";

    public tk2dTextMesh rankText;
    public tk2dTextMesh nameText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh progressText;

    public tk2dBaseSprite backgroundSprite;
    public tk2dBaseSprite progressFrameSprite;

    public void UpdateItem(TournamentManager.TournamentRankingData rankingData)
    {
        UpdateRankText(rankingData.rank);
        UpdateNameText(rankingData.playerName);
        UpdateProgressText(rankingData.progress);
        // Color is set on every update, so a reused row switches back to the regular palette for
        // other players.
        UpdateColor(rankingData.isSamePlayer);
    }

    public void UpdateRankText(int rank)
    {
        rankText.SetText(string.Format(RANK_TEXT_FORMAT, rank.ToString()), true);
    }

    public void UpdateNameText(string name)
    {
        nameText.SetText(name, true);
    }

    public void UpdateProgressText(int progress)
    {
        progressText.SetText(string.Format(PROGRESS_TEXT_FORMAT, progress.ToString()), true);
    }

    public void UpdateColor(bool isPlayer)
    {
        // Both the background and the progress frame take colors from ColorSettingManager, chosen
        // from a current-player pair or a regular pair.
        if (isPlayer)
        {
            backgroundSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiCurrentTournamentLeaderboardItemBackgroundColor;
            progressFrameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiCurrentTournamentLeaderboardItemProgressColor;
        }
        else
        {
            backgroundSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiTournamentLeaderboardItemBackgroundColor;
            progressFrameSprite.color = MonoSingleton<ColorSettingManager>.Instance.uiTournamentLeaderboardItemProgressColor;
        }
    }
}
