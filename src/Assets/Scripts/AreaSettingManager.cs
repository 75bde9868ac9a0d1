/*
 * Tracks the previous, current and next area settings and picks which area follows from the
 * player's progress. LoadNextArea takes the preloaded next area as the new current one, or rolls a
 * random area that differs from the current and previous ones. It then rolls a different area to
 * preload and passes both to LoadAreaSetting. That method moves the references along and hands
 * them to the monster system and, when it is ready, the background manager. LoadAsyncCoroutine
 * does the same shift but waits on the coroutine loaders.
 */
using System.Collections;
using UnityEngine;

public class AreaSettingManager : MonoSingleton<AreaSettingManager>
{
    public AreaSetting[] startingAreaSettings;
    public AreaSetting[] allAreaSettings;

    private AreaSetting previousAreaSetting;
    private AreaSetting currentAreaSetting;
    private AreaSetting nextAreaSetting;

    public AreaSetting CurrentAreaSetting { get { return currentAreaSetting; } }

    public IEnumerator LoadAsyncCoroutine(AreaSetting areaSetting, AreaSetting preloadAreaSetting = null)
    {
        Debug.Log("Loading AreaSettingManager...");
        // Current moves into previous before it is overwritten, so LoadNextArea can avoid
        // repeating either of the last two areas.
        previousAreaSetting = currentAreaSetting;
        currentAreaSetting = areaSetting;
        nextAreaSetting = preloadAreaSetting;

        yield return StartCoroutine(MonsterSystem.Instance.LoadAreaMonsterAsyncCoroutine(this, areaSetting, preloadAreaSetting));

        if (MonoSingleton<BackgroundManager>.isInstanceReady)
        {
            yield return StartCoroutine(MonoSingleton<BackgroundManager>.Instance.LoadAsyncCoroutine(areaSetting.background));
        }
    }

    public AreaSetting LoadNextArea()
    {
        AreaSetting nextCurrentAreaSetting = null;
        if (nextAreaSetting != null)
        {
            nextCurrentAreaSetting = nextAreaSetting;
        }
        else
        {
            do
            {
                // Progress + 1 picks the area for the next progress step, and passing true stores
                // a random pool index in PlayerSystem.
                nextCurrentAreaSetting = GetAreaSettingByProgress(PlayerSystem.Instance.Progress + 1, true);
            } while (nextCurrentAreaSetting == currentAreaSetting || nextCurrentAreaSetting == previousAreaSetting);
        }

        // The preload is rolled one 50-step block further ahead without saving its index, and is
        // rerolled until it differs from both the current and the new area.
        do
        {
            nextAreaSetting = GetAreaSettingByProgress(PlayerSystem.Instance.Progress + 51, false);
        } while (nextAreaSetting == currentAreaSetting || nextAreaSetting == nextCurrentAreaSetting);

        LoadAreaSetting(nextCurrentAreaSetting, nextAreaSetting);

        return nextCurrentAreaSetting;
    }

    public void LoadAreaSetting(AreaSetting areaSetting, AreaSetting preloadAreaSetting = null)
    {
        previousAreaSetting = currentAreaSetting;
        currentAreaSetting = areaSetting;
        nextAreaSetting = preloadAreaSetting;

        MonsterSystem.Instance.LoadAreaMonster(this, areaSetting, preloadAreaSetting);
        if (MonoSingleton<BackgroundManager>.isInstanceReady)
        {
            MonoSingleton<BackgroundManager>.Instance.LoadBackground(areaSetting.background);
        }
    }

    public AreaSetting GetAreaSettingByProgress(int progress, bool saveIndex = false, bool isLoading = false)
    {
        // The first 50 progress steps map to each starting area in turn. With 3 starting areas,
        // progress 1–50 gives index 0, 51–100 gives 1 and 101–150 gives 2; progress 0 clamps to
        // index 0.
        if (progress <= (startingAreaSettings.Length * 50))
        {
            return startingAreaSettings[Mathf.Max(progress - 1, 0) / 50];
        }
        else
        {
            // While loading, a saved index that passes HasIndex restores the same random area
            // instead of rolling a new one.
            if (isLoading && allAreaSettings.HasIndex(PlayerSystem.Instance.SavedAreaSettingIndex))
            {
                return allAreaSettings[PlayerSystem.Instance.SavedAreaSettingIndex];
            }
            else
            {
                int newAreaSettingIndex = Random.Range(0, allAreaSettings.Length);
                if (saveIndex)
                {
                    PlayerSystem.Instance.SavedAreaSettingIndex = newAreaSettingIndex;
                }
                return allAreaSettings[newAreaSettingIndex];
            }
        }
    }

    public void ResetPreviousAreaSetting()
    {
        previousAreaSetting = null;
    }

    public void PrestigeReset()
    {
        previousAreaSetting = null;
        currentAreaSetting = null;
        nextAreaSetting = null;
    }
}
