/*
 * Keeps a fixed catalogue of thirty crystals, ten for each of the three types, counts how many of
 * each the player owns, and turns those counts into global damage stats. init creates the Stat
 * objects, and Load builds the catalogue and registers with the save system; both must run before
 * any acquisition, since ReapplyStats sets amounts on those Stat objects. Every acquisition or
 * save load recomputes all seven stats and pushes them into GlobalStatSystem. Save data is JSON
 * keyed by crystal index and holds each crystal's count and its new flag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class CrystalManager : MonoSingleton<CrystalManager>, ISaveGameDataHandler
{
	public enum CrystalType
	{
		Amethyst,
		Emerald,
		Garnet,
	}

	/// <summary>
	/// Load reads indices 0 to 9 of each sprite array, so each array needs at least ten entries or
	/// Load throws IndexOutOfRangeException.
	/// </summary>
	public tk2dSpriteData[] amethystCrystalSprites;
	public tk2dSpriteData[] emeraldCrystalSprites;
	public tk2dSpriteData[] garnetCrystalSprites;

	public int TotalCrystalCount { get; private set; }

	/// <summary>
	/// Keyed by crystal index. These CrystalData objects are the same instances stored in
	/// crystalsByType, so a count changed through one lookup is seen through the other.
	/// </summary>
	private Dictionary<int, CrystalData> crystalsList = new Dictionary<int, CrystalData>();
	private Dictionary<CrystalType, CrystalData[]> crystalsByType = new Dictionary<CrystalType, CrystalData[]>();
	private Dictionary<int, tk2dSpriteData> crystalsSpriteDataList = new Dictionary<int, tk2dSpriteData>();

	/// <summary>
	/// Created once and reused so that ReapplyStats can remove the exact instance it added earlier
	/// before changing its amount.
	/// </summary>
	private Stat amethystCrystalDamageBonus;
	private Stat emeraldCrystalDamageBonus;
	private Stat garnetCrystalDamageBonus;

	private Stat amethystCrystalSetDamageMultiplier;
	private Stat emeraldCrystalSetDamageMultiplier;
	private Stat garnetCrystalSetDamageMultiplier;

	private Stat allCreatureCrystalFullSetDamageMultiplier;

	/// <summary>
	/// Raised with the catalogue's own CrystalData, not the caller's argument, and only after the
	/// stats have been reapplied.
	/// </summary>
	public event Action <CrystalData> OnCrystalAcquired;

	protected override void init()
	{
		base.init();

		amethystCrystalDamageBonus = new Stat(Stat.Type.AllKrillCrystalBonusDamageIncrease, 0);
		emeraldCrystalDamageBonus = new Stat(Stat.Type.AllCrabCrystalBonusDamageIncrease, 0);
		garnetCrystalDamageBonus = new Stat(Stat.Type.AllLobsterCrystalBonusDamageIncrease, 0);

		amethystCrystalSetDamageMultiplier = new Stat(Stat.Type.AllKrillCrystalSetDamageMultiplierIncrease, 0);
		emeraldCrystalSetDamageMultiplier = new Stat(Stat.Type.AllCrabCrystalSetDamageMultiplierIncrease, 0);
		garnetCrystalSetDamageMultiplier = new Stat(Stat.Type.AllLobsterCrystalSetDamageMultiplierIncrease, 0);

		allCreatureCrystalFullSetDamageMultiplier = new Stat(Stat.Type.AllCreatureCrystalFullSetDamageMultiplierIncrease, 0);
	}

	/// <summary>
	/// Uses Dictionary.Add throughout, so a second call throws ArgumentException on the duplicate
	/// keys.
	/// </summary>
	public void Load()
	{
		crystalsByType.Add(CrystalType.Amethyst, new CrystalData[10]);
		crystalsByType.Add(CrystalType.Emerald, new CrystalData[10]);
		crystalsByType.Add(CrystalType.Garnet, new CrystalData[10]);

		for (int ii = 0; ii < 10; ii++)
		{
			// Amethyst indices run 101 to 110, emerald 201 to 210 and garnet 301 to 310; the array
			// slot ii and the sprite ii share the same offset.
			int amethystCrystalIndex = 101;
			CrystalData crystalData = new CrystalData
			{
				crystalIndex = amethystCrystalIndex + ii,
				crystalType = CrystalType.Amethyst,
			};

			crystalsSpriteDataList.Add(crystalData.crystalIndex, this.amethystCrystalSprites[ii]);
			crystalsList.Add(amethystCrystalIndex + ii, crystalData);
			crystalsByType[CrystalManager.CrystalType.Amethyst][ii] = crystalData;
		}

		for (int ii = 0; ii < 10; ii++)
		{
			int emeraldCrystalIndex = 201;
			CrystalData crystalData = new CrystalData
			{
				crystalIndex = emeraldCrystalIndex + ii,
				crystalType = CrystalType.Emerald,
			};

			crystalsSpriteDataList.Add(crystalData.crystalIndex, this.emeraldCrystalSprites[ii]);
			crystalsList.Add(emeraldCrystalIndex + ii, crystalData);
			crystalsByType[CrystalManager.CrystalType.Emerald][ii] = crystalData;
		}

		for (int ii = 0; ii < 10; ii++)
		{
			int garnetCrystalIndex = 301;
			CrystalData crystalData = new CrystalData
			{
				crystalIndex = garnetCrystalIndex + ii,
				crystalType = CrystalType.Garnet,
			};

			crystalsSpriteDataList.Add(crystalData.crystalIndex, this.garnetCrystalSprites[ii]);
			crystalsList.Add(garnetCrystalIndex + ii, crystalData);
			crystalsByType[CrystalManager.CrystalType.Garnet][ii] = crystalData;
		}

		TotalCrystalCount = 0;

		SaveGameSystem.Instance.RegisterSaveGameData("Crystal", this);
	}

	public CrystalData[] GetCrystalDataByType(CrystalType type)
	{
		if (crystalsByType.ContainsKey(type))
		{
			return crystalsByType[type];
		}
		else
		{
			return new CrystalData[0];
		}
	}

	public tk2dSpriteData GetCrystalSprite(int crystalIndex)
	{
		if (crystalsSpriteDataList.ContainsKey(crystalIndex))
		{
			return crystalsSpriteDataList[crystalIndex];
		}
		// Unknown indices fall back to default(tk2dSpriteData) instead of throwing.
		return default(tk2dSpriteData);
	}

	public tk2dSpriteData GetCrystalSprite(CrystalData crystalData)
	{
		return GetCrystalSprite(crystalData.crystalIndex);
	}

	public CrystalData GetRandomNewCrystal()
	{
		List<int> crystalProbabilityList = new List<int>();
		// The two lists are filled in the same foreach, so position ii in the weights array, in
		// the count list and in the index list all refer to the same crystal.
		List<int> crystalIndexList = new List<int>(crystalsList.Count);
		int[] weights = new int[crystalsList.Count];

		foreach (KeyValuePair<int, CrystalData> crystal in this.crystalsList)
		{
			crystalProbabilityList.Add(crystal.Value.crystalCount);
			crystalIndexList.Add(crystal.Value.crystalIndex);
		}

		// Needs a loaded catalogue; with an empty one, reading element 0 throws
		// ArgumentOutOfRangeException.
		int minProbability = crystalProbabilityList[0];

		for(int ii = 1; ii < crystalProbabilityList.Count; ii++)
		{
			if (crystalProbabilityList[ii] < minProbability)
			{
				minProbability = crystalProbabilityList[ii];
			}
		}

		// Example: if the least-owned crystal has a count of 2, the threshold is 9. Counts of 9 or
		// more get weight 0, a count of 8 gets 5, and anything lower gets 10. For non-negative
		// counts, the least-owned crystals always get weight 10, so some weight is always nonzero.
		int maxProbabilityThreshold = (minProbability + 1) * 3;

		for(int ii = 0; ii < crystalProbabilityList.Count; ii++)
		{
			if (crystalProbabilityList[ii] >= maxProbabilityThreshold)
			{
				weights[ii] = 0;
			}
			else if (crystalProbabilityList[ii] == maxProbabilityThreshold - 1)
			{
				weights[ii] = 5;
			}
			else
			{
				weights[ii] = 10;
			}
		}

		// The chosen value is used as a key into crystalsList, so it must be a crystal index
		// rather than a list position.
		int index = RandomEx.WeightedChoice(crystalIndexList, weights);

		// Returns a fresh copy with a count of 0, so the catalogue stays unchanged until the copy
		// is passed to AcquireCrystal.
		return
			new CrystalData
			{
				crystalType = crystalsList[index].crystalType,
				crystalIndex = crystalsList[index].crystalIndex
			};
	}

	public void AcquireCrystal(CrystalData crystalData)
	{
		// Unknown indices are silently ignored; no count changes and no event is raised.
		if (crystalsList.ContainsKey(crystalData.crystalIndex))
		{
			crystalsList[crystalData.crystalIndex].crystalCount++;
			crystalsList[crystalData.crystalIndex].isNewCrystal = true;
			TotalCrystalCount++;

			ReapplyStats();

			if (OnCrystalAcquired != null)
			{
				OnCrystalAcquired(crystalsList[crystalData.crystalIndex]);
			}
		}
		else
		{
			// Invalid crystal data.
		}
	}

	public void AcquireCrystal(CrystalData[] crystalsDataList)
	{
		// Null entries are skipped. Stats are reapplied and the event fires once per crystal, not
		// once per batch.
		for (int ii = 0; ii < crystalsDataList.Length; ii++)
		{
			if (crystalsDataList[ii] != null)
			{
				AcquireCrystal(crystalsDataList[ii]);
			}
		}
	}

	public void ReapplyStats()
	{
		// Each stat is removed before its amount changes and then added again. This keeps
		// GlobalStatSystem from holding the stale value or the same instance twice.
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(amethystCrystalDamageBonus);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(emeraldCrystalDamageBonus);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(garnetCrystalDamageBonus);

		amethystCrystalDamageBonus.amount = GetCrystalBonusDamageStatAmount(CrystalType.Amethyst);
		emeraldCrystalDamageBonus.amount = GetCrystalBonusDamageStatAmount(CrystalType.Emerald);
		garnetCrystalDamageBonus.amount = GetCrystalBonusDamageStatAmount(CrystalType.Garnet);

		MonoSingleton<GlobalStatSystem>.Instance.AddStat(amethystCrystalDamageBonus);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(emeraldCrystalDamageBonus);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(garnetCrystalDamageBonus);

		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(amethystCrystalSetDamageMultiplier);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(emeraldCrystalSetDamageMultiplier);
		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(garnetCrystalSetDamageMultiplier);

		amethystCrystalSetDamageMultiplier.amount = GetCrystalSetDamageMultiplier(CrystalType.Amethyst);
		emeraldCrystalSetDamageMultiplier.amount = GetCrystalSetDamageMultiplier(CrystalType.Emerald);
		garnetCrystalSetDamageMultiplier.amount = GetCrystalSetDamageMultiplier(CrystalType.Garnet);

		MonoSingleton<GlobalStatSystem>.Instance.AddStat(amethystCrystalSetDamageMultiplier);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(emeraldCrystalSetDamageMultiplier);
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(garnetCrystalSetDamageMultiplier);

		MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(allCreatureCrystalFullSetDamageMultiplier);
		allCreatureCrystalFullSetDamageMultiplier.amount = GetCrystalFullSetDamageMultiplier();
		MonoSingleton<GlobalStatSystem>.Instance.AddStat(allCreatureCrystalFullSetDamageMultiplier);
	}

	public int GetCrystalBonusDamageStatAmount(CrystalType type)
	{
		CrystalData[] datas = GetCrystalDataByType(type);
		int value = 0;

		for (int ii = 0; ii < datas.Length; ii++)
		{
			value += datas[ii].crystalCount;
		}

		// Sums every copy owned of the type. Example: counts of 3, 4 and 0 across the type give 7,
		// which yields a bonus of 70.
		return value * 10;
	}

	public int GetCrystalSetActiveCount(CrystalType type)
	{
		CrystalData[] datas = GetCrystalDataByType(type);
		int value = 0;

		for (int ii = 0; ii < datas.Length; ii++)
		{
			// Counts distinct crystals owned of the type, from 0 to 10; duplicates add nothing.
			value += datas[ii].crystalCount > 0 ? 1 : 0;
		}

		return value;
	}

	/// <summary>
	/// The lowest count in the type is the number of complete sets. Example: nine crystals at 2 and
	/// one at 1 give 1. Only the types filled by Load have data at slot 0.
	/// </summary>
	public int GetCrystalSetCount(CrystalType type)
	{
		CrystalData[] datas = GetCrystalDataByType(type);
		int value = datas[0].crystalCount;

		for (int ii = 1; ii < datas.Length; ii++)
		{
			if (value > datas[ii].crystalCount)
			{
				value = datas[ii].crystalCount;
			}
		}

		return value;
	}

	public int GetCrystalSetDamageMultiplier(CrystalType type)
	{
		return GetCrystalSetDamageMultiplier(GetCrystalSetCount(type));
	}

	public int GetCrystalSetDamageMultiplier(int setCount)
	{
		// Example: 2 complete sets give 10.
		return setCount * 5;
	}

	public int GetCrystalFullSetActiveCount()
	{
		return GetCrystalSetActiveCount(CrystalType.Amethyst) + GetCrystalSetActiveCount(CrystalType.Emerald) + GetCrystalSetActiveCount(CrystalType.Garnet);
	}

	public int GetCrystalFullSetTotal()
	{
		// After Load this is 30.
		return crystalsList.Count;
	}

	public int GetCrystalFullSetCount()
	{
		// A full set needs one crystal of every type, so the count is the smallest of the three
		// per-type set counts.
		return Mathf.Min (GetCrystalSetCount(CrystalType.Amethyst), GetCrystalSetCount(CrystalType.Emerald), GetCrystalSetCount(CrystalType.Garnet));
	}

	public int GetCrystalFullSetDamageMultiplier()
	{
		return GetCrystalFullSetDamageMultiplier(GetCrystalFullSetCount());
	}

	public int GetCrystalFullSetDamageMultiplier(int setCount)
	{
		return setCount * 5;
	}

	public void UnsetAllNewCrystals()
	{
		foreach (KeyValuePair <int, CrystalData> crystal in this.crystalsList)
		{
			crystal.Value.isNewCrystal = false;
		}
	}

	#region Save Data Related Methods

	public string GetSaveGameData()
	{
		CrystalManagerSaveData data = new CrystalManagerSaveData();

		data.Crystals = new Dictionary<int, CrystalSaveData>();

		// Saves every catalogue entry, including those with a count of 0.
		foreach (KeyValuePair <int, CrystalData> crystal in this.crystalsList)
		{
			CrystalSaveData crystalSaveData = new CrystalSaveData
			{
				Count = crystal.Value.crystalCount,
				New = crystal.Value.isNewCrystal
			};

			data.Crystals.Add(crystal.Key, crystalSaveData);
		}

		return JsonConvert.SerializeObject(data);
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		CrystalManagerSaveData data = JsonConvert.DeserializeObject<CrystalManagerSaveData>(dataString);

		TotalCrystalCount = 0;

		// Saved keys that are not in the catalogue are skipped. TotalCrystalCount is rebuilt from
		// the saved counts before the stats are recomputed.
		foreach (KeyValuePair <int, CrystalSaveData> crystalSaveData in data.Crystals)
		{
			if (crystalsList.ContainsKey(crystalSaveData.Key))
			{
				CrystalData crystal = crystalsList[crystalSaveData.Key];

				crystal.crystalCount = crystalSaveData.Value.Count;
				crystal.isNewCrystal = crystalSaveData.Value.New;

				TotalCrystalCount += crystal.crystalCount;
			}
		}

		ReapplyStats();
	}

	#endregion
}

/// <summary>
/// Catalogue entry for one crystal. The instances held by CrystalManager are mutated in place,
/// while those returned by GetRandomNewCrystal are standalone copies with a count of 0.
/// </summary>
public class CrystalData
{
	public int crystalIndex;
	public CrystalManager.CrystalType crystalType;
	public int crystalCount;
	public bool isNewCrystal;
}
