using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Monsters, bosses and queens, played through the host.
public class MonsterAndQueenTests
{
	const string QueenItem = "contentLayoutContainer/listItemTemplate(Clone)";

	// Taps crabs at the active monster until progress reaches the given step.
	static void TapUntilProgress(GameHost host, int progress)
	{
		for (int i = 0; i < 200 && PlayerSystem.Instance.Progress < progress; i++)
		{
			host.Run("tap");
			host.Run("wait 0.2");
		}
		Assert.Equal(progress, PlayerSystem.Instance.Progress);
	}

	[Fact]
	public void TappedMonsterDiesDropsCoinsAndPaysGold()
	{
		using var host = TestGame.StartPlaying();
		Monster first = MonsterSystem.Instance.ActiveMonster;
		Monster died = null;
		MonsterSystem.Instance.OnMonsterDied += m => died = m;
		Assert.Equal(0, TestGame.Number(host.Run("look UIManager"), "playerGoldText/textMesh"));

		TapUntilProgress(host, 2);
		Assert.Same(first, died);
		Assert.NotEqual(Monster.State.Alive, first.CurrentState);
		Assert.Equal(first.goldAmount, (double)PlayerSystem.Instance.Gold);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Coin>(), c => c.gameObject.activeInHierarchy);

		host.Run("wait 5");
		var look = host.Run("look");
		Assert.Equal(first.goldAmount, TestGame.Number(look, "playerGoldText/textMesh"));
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Coin>(), c => c.gameObject.activeInHierarchy);
		Assert.Contains("ProgressRulerText: 2M", look);
		Monster next = MonsterSystem.Instance.ActiveMonster;
		Assert.NotSame(first, next);
		Assert.Equal(Monster.State.Alive, next.CurrentState);
		Assert.Equal(next.CurrentHealth, TestGame.Number(look, "UIManager/monsterHealthText"));
	}

	[Fact]
	public void BossTimerRunningOutLeavesTheBossUntilFightBossIsClicked()
	{
		using var host = TestGame.StartPlaying();
		PlayerSystem.Instance.IncreaseProgress(8);
		Monster expired = null;
		MonsterSystem.Instance.OnBossTimerExpired += m => expired = m;
		TapUntilProgress(host, 10);
		host.Run("wait 3");
		Monster boss = MonsterSystem.Instance.ActiveMonster;
		Assert.Equal(Monster.Type.MiniBoss, boss.type);
		Assert.Equal(Monster.State.Alive, boss.CurrentState);
		for (int i = 0; i < 5; i++) host.Run("tap");
		host.Run("wait 15");
		double health = boss.CurrentHealth;
		Assert.InRange(health, 1, boss.maxHealth - 1);

		Assert.Null(expired);
		host.Run("wait 15");
		Assert.Same(boss, expired);
		Assert.Equal(GameManager.GameMode.Stuck, GameManager.Instance.CurrentGameMode);
		Assert.NotEqual(Monster.Type.MiniBoss, MonsterSystem.Instance.ActiveMonster.type);
		Assert.Equal(10, PlayerSystem.Instance.Progress);
		Assert.True(UIManager.Instance.fightBossButton.IsEnabled);
		Assert.False(UIManager.Instance.leaveBossButton.IsEnabled);

		Assert.Contains("clicked", host.Run("click fightBossButton"));
		host.Run("wait 3");
		Assert.Equal(GameManager.GameMode.Normal, GameManager.Instance.CurrentGameMode);
		Assert.Equal(Monster.Type.MiniBoss, MonsterSystem.Instance.ActiveMonster.type);
		Assert.Equal(health, MonsterSystem.Instance.ActiveMonster.CurrentHealth);
	}

	// Counts the queen's crabs coming out over the given seconds.
	static int QueenSpawns(GameHost host, CreatureSlot queen, float seconds)
	{
		var seen = new HashSet<Creature>();
		int spawns = 0;
		for (float t = 0; t < seconds; t += 0.1f)
		{
			host.Run("wait 0.1");
			var active = CreatureSpawnManager.Instance.allActiveCreatures.Where(c => c.OriginCreatureSlot == queen && c.gameObject.activeInHierarchy).ToList();
			spawns += active.Count(c => !seen.Contains(c));
			seen = new HashSet<Creature>(active);
		}
		return spawns;
	}

	[Fact]
	public void UnlockedQueenSpawnsHerCrabsAndKeepsLevelAndSkillThroughARestart()
	{
		string folder;
		AutoCreatureSlot queen;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			queen = (AutoCreatureSlot)AutoCreatureSystem.Instance.CreatureSlots[0];
			Assert.Equal(0, QueenSpawns(host, queen, 3));

			PlayerSystem.Instance.AddGold(100000);
			PlayerSystem.Instance.SyncDisplayedGold();
			host.Run("click upgradeMenuButton");
			host.Run("click uiMenuTabButtons1");
			Assert.Contains("clicked", host.Run("click " + QueenItem + "/upgradeButton"));
			host.Run("wait 1");
			Assert.False(queen.IsLocked);
			Assert.Equal(1, queen.Level);
			Assert.InRange(QueenSpawns(host, queen, 10.5f), 4, 6);

			for (int i = 0; i < 9; i++) host.Run("click " + QueenItem + "/upgradeButton");
			Assert.Equal(10, queen.Level);
			Assert.Contains("clicked", host.Run("click " + QueenItem + "/learnSkillButton"));
			Assert.Equal(1, queen.CurrentSkillUnlock);
			GameManager.Instance.SaveGame(false);
		}

		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			queen = (AutoCreatureSlot)AutoCreatureSystem.Instance.CreatureSlots[0];
			Assert.Equal(10, queen.Level);
			Assert.Equal(1, queen.CurrentSkillUnlock);
			Assert.False(queen.IsLocked);
			host.Run("click upgradeMenuButton");
			host.Run("click uiMenuTabButtons1");
			Assert.Contains("levelText: 10", host.Run("look " + QueenItem));
			Assert.True(QueenSpawns(host, queen, 6.5f) >= 3);
		}
	}

	// A double tap on a queen's upgrade button shows the x10 / x100 buttons with their costs; x10 takes her ten levels.
	[Fact]
	public void DoubleTapShowsTheExtraQueenUpgradesAndTenLevelsAreBoughtAtOnce()
	{
		using var host = TestGame.StartPlaying();
		var queen = (AutoCreatureSlot)AutoCreatureSystem.Instance.CreatureSlots[0];
		PlayerSystem.Instance.AddGold(1e6);
		PlayerSystem.Instance.SyncDisplayedGold();
		host.Run("click upgradeMenuButton");
		host.Run("click uiMenuTabButtons1");
		host.Run("click " + QueenItem + "/upgradeButton");
		host.Run("click " + QueenItem + "/upgradeButton");
		var look = host.Run("look " + QueenItem + "/extraUpgradeButtonsContainer");
		Assert.Contains("extraUpgradeButtons0/buttonText2: +10\n", look);
		Assert.Contains("extraUpgradeButtons1/buttonText2: +100\n", look);
		double cost = TestGame.Number(look, "extraUpgradeButtons0/goldIconText/textMesh");
		double gold = PlayerSystem.Instance.Gold;

		host.Run("click " + QueenItem + "/extraUpgradeButtonsContainer/extraUpgradeButtons0");
		Assert.Equal(12, queen.Level);
		Assert.Equal(gold - cost, (double)PlayerSystem.Instance.Gold);
	}

	// A queen's details show only the dig group of her state; a finished dig is collected once.
	[Fact]
	public void QueenDigShowsItsStateAndItsFindIsCollectedOnce()
	{
		using var host = TestGame.StartPlaying();
		var queen = (AutoCreatureSlot)AutoCreatureSystem.Instance.CreatureSlots[0];
		PlayerSystem.Instance.AddGold(1e9);
		PlayerSystem.Instance.SyncDisplayedGold();
		host.Run("click upgradeMenuButton");
		host.Run("click uiMenuTabButtons1");
		for (int i = 0; i < 10; i++) host.Run("click " + QueenItem + "/upgradeButton");
		host.Run("click " + QueenItem + "/learnSkillButton"); // her first skill, at level 10, before she goes on
		for (int i = 0; i < 15; i++) host.Run("click " + QueenItem + "/upgradeButton");
		Assert.Equal(25, queen.Level); // digging level
		host.Run("click " + QueenItem);
		Assert.Contains("pop-ups: AutoCreatureDetailsPopUp", host.Run("look"));
		Assert.Contains("Nothing to click", host.Run("click digCollectButton"));

		Assert.Contains("clicked", host.Run("click digStartButton"));
		Assert.Matches(@"digProgressGroup/digRemainingTimeText: [45]:\d\d", host.Run("look AUTO_CREATURE_DETAILS(Clone)"));
		Assert.Contains("Nothing to click", host.Run("click digCollectButton"));
		host.Run("wait 301");
		Assert.Contains("clicked", host.Run("click digCollectButton"));
		Assert.Contains("Nothing to click", host.Run("click digCollectButton"));
		Assert.Equal(1, StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedQueenDiggingRewardCollected));
		Assert.DoesNotContain("Exception", host.Output);
	}
}
