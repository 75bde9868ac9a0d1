/*
 * Tests engine-level services on a bare EngineHost without booting the game scene; only the social
 * sign-in demo boots a named scene through GameHost. FreshEngine resets the host, marks the
 * internet reachable and points persistent data at a new temp folder, so each such test starts
 * without a save. Components are created by adding them to new GameObjects, and the engine is
 * advanced with RunFor. The statistics test shows a save surviving a Reset when the persistent
 * data path is set back to the same folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	static void FreshEngine()
	{
		EngineHost.Reset();
		EngineHost.SetInternetReachable(true);
		// A GUID-named folder per call keeps saves from one test out of the next.
		EngineHost.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "crabtest-" + Guid.NewGuid().ToString("N")));
	}

	[Fact]
	public void TimeManagerSyncsServerTimeOnlyWhenOnline()
	{
		FreshEngine();
		new GameObject("timeout").AddComponent<TimeoutHelper>();
		var time = new GameObject("time").AddComponent<TimeManager>();
		int synced = 0;
		time.OnServerTimeSynced += () => synced++;
		EngineHost.RunFor(0.5f);
		Assert.True(time.IsServerTimeSync);
		// Exactly one sync event in 0.5 s: it fires once, not every frame.
		Assert.Equal(1, synced);

		FreshEngine();
		EngineHost.SetInternetReachable(false);
		new GameObject("timeout").AddComponent<TimeoutHelper>();
		time = new GameObject("time").AddComponent<TimeManager>();
		var saved = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Slot 1 is given the last known time as a JSON-serialised UTC DateTime, the offline
		// starting point checked below.
		time.LoadSaveGameData(1, Newtonsoft.Json.JsonConvert.SerializeObject(saved));
		EngineHost.RunFor(0.5f);
		Assert.False(time.IsServerTimeSync);
		// Offline, the clock goes on from the saved time.
		Assert.InRange((time.ServerUtcTime - saved).TotalSeconds, 0.4, 1.0);
		// Restored so the static host is not left offline for whatever runs next.
		EngineHost.SetInternetReachable(true);
	}

	[Fact]
	public void StatisticsKeepTheirRulesThroughASave()
	{
		FreshEngine();
		new GameObject("time").AddComponent<TimeManager>();
		var stats = new GameObject("stats").AddComponent<StatisticsManager>();
		stats.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGold, 100);
		// AccumulatedGold sums (100 + 50 = 150); HighestDistanceReached keeps the maximum and
		// returns false when a value does not beat it (20 < 30).
		stats.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGold, 50);
		Assert.True(stats.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached, 30));
		Assert.False(stats.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached, 20));
		SaveGameSystem.Instance.SaveGame();

		EngineHost.Reset();
		// Setting the path back to the same folder after Reset is what lets LoadGame find the
		// saved file.
		EngineHost.SetPersistentDataPath(EngineHost.PersistentDataPath);
		SaveGameSystem.Instance.LoadGame();
		// Created only after LoadGame, so it starts from the loaded values.
		stats = new GameObject("stats").AddComponent<StatisticsManager>();
		Assert.Equal(150, stats.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGold));
		Assert.Equal(30, stats.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached));
	}

	// The demo scene signs in with the read permissions of the shipped settings, user_friends among them.
	[Fact]
	public void FacebookDemoGetsTheFriendsAfterSigningIn()
	{
		using var host = new GameHost();
		host.Boot(null, "FBDemo");
		foreach (var command in new[] { "wait 1", "gui StartFacebook", "wait 1", "gui GetFriends", "wait 1" }) host.Run(command);
		Assert.Contains("buttons: OnFriendCallback: True,", host.Run("gui"));
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void GlobalStatSystemAppliesAStatOnce()
	{
		FreshEngine();
		var global = new GameObject("global").AddComponent<GlobalStatSystem>();
		int changes = 0;
		global.OnStatsChanged += () => changes++;
		var stat = new Stat(Stat.Type.AllCreatureDamageIncrease, 25);
		global.AddStat(stat);
		// The same Stat instance added twice counts once, giving 25 rather than 50, and the change
		// event fires only for the first add and the remove, 2 in all.
		global.AddStat(stat);
		Assert.Equal(25, global.AllCreatureDamageIncrease);
		global.RemoveStat(stat);
		Assert.Equal(0, global.AllCreatureDamageIncrease);
		Assert.Equal(2, changes);
	}
}
