/*
 * Groups artifacts into a set and adds the set's single stat bonus to the global stat system while
 * every member has a level above zero. ApplyStats and RemoveStats use isBonusStatsApplied, so
 * repeated completeness checks add or remove the bonus at most once. The set also keeps a list of
 * member indices in the order they were added.
 */
using System.Collections.Generic;

public class ArtifactSet
{
    public ArtifactSetData data;
    public Artifact[] artifacts;

    /// <summary>
    /// Holds indices into artifacts. Remove drops only the first matching entry.
    /// </summary>
    public List<int> orderedArtifactIndexList = new List<int>();

    public bool IsSetComplete { get; private set; }
    private bool isBonusStatsApplied;

    public string Name { get { return data.Name; } }
    public Stat SetStatBonus { get { return data.setStatBonus; } }

    public event System.Action OnUpdated;    

    public void ApplyStats()
    {
        if (!isBonusStatsApplied)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(data.setStatBonus);
            isBonusStatsApplied = true;

            OnUpdated?.Invoke();
        }
    }

    public void RemoveStats()
    {
        if (isBonusStatsApplied)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(data.setStatBonus);
            isBonusStatsApplied = false;

            OnUpdated?.Invoke();
        }
    }

    public bool CheckIsSetComplete()
    {
        bool isSetComplete = true;
        for (int i = 0; i < artifacts.Length; i++)
        {
            // Any member at level 0 makes the set incomplete. An empty artifacts array counts as
            // complete.
            if (artifacts[i].Level <= 0)
            {
                isSetComplete = false;
            }
        }
        IsSetComplete = isSetComplete;

        if (isSetComplete)
        {
            ApplyStats();
        }
        else
        {
            RemoveStats();
        }

        return isSetComplete;
    }

    public void TriggerUpdated()
    {
        OnUpdated?.Invoke();
    }

    public void PrestigeReset()
    {
        // Clears the flag without calling RemoveStat, so the next ApplyStats adds the bonus again.
        isBonusStatsApplied = false;
    }

    public void AddArtifactToOrder(Artifact artifact)
    {
        int index = ArrayExtensions.IndexOf(artifacts, artifact);
        // An artifact that is not in this set returns a negative index and is ignored.
        if (index >= 0)
        {
            orderedArtifactIndexList.Add(index);
        }
    }

    public void RemoveArtifactFromOrder(Artifact artifact)
    {
        int index = ArrayExtensions.IndexOf(artifacts, artifact);
        if (index >= 0)
        {
            orderedArtifactIndexList.Remove(index);
        }
    }
}
