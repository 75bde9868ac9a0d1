using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Monsters, bosses and queens, played through the host (issue 8).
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

	[Fact]
	public void AtTwentyMetresTheScriptedMonsterProvokesThenRetreatsAndTheDistanceGoesOn()
	{
		using var host = TestGame.StartPlaying();
		PlayerSystem.Instance.IncreaseProgress(17);
		TapUntilProgress(host, 20);
		host.Run("wait 3");
		Assert.Equal(GameManager.GameMode.Special_MonsterProvoke, GameManager.Instance.CurrentGameMode);
		Monster provoker = MonsterSystem.Instance.ActiveMonster;
		Assert.Equal(Monster.Type.DailyBoss, provoker.type);
		Assert.Equal(10, provoker.maxHealth);
		host.Run("wait 16");
		Assert.Contains("cinematicText: Tap to provoke the monster!", host.Run("look"));
		Assert.Equal(20, PlayerSystem.Instance.Progress);
		host.Run("wait 10");
		Assert.Equal(21, PlayerSystem.Instance.Progress);
		Assert.Equal(GameManager.GameMode.Normal, GameManager.Instance.CurrentGameMode);
		Monster next = MonsterSystem.Instance.ActiveMonster;
		Assert.Equal(Monster.Type.Normal, next.type);
		Assert.Equal(next.CurrentHealth, TestGame.Number(host.Run("look"), "UIManager/monsterHealthText"));
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void GoldenMonsterComesPastTenMetresDropsFiftyCoinsAndIsCountedInTheStatistics()
	{
		using var host = TestGame.StartPlaying();
		var player = PlayerSystem.Instance;
		player.IncreaseProgress(20);
		player.AddGold(1e12);
		player.SyncDisplayedGold();
		host.Run("click upgradeMenuButton");
		for (int i = 0; i < 40; i++) host.Run("click allItemsUpgradeLayout/upgradeButton");
		host.Run("click upgradeMenuButton");
		Monster golden = null;
		MonsterSystem.Instance.OnMonsterDied += m => { if (m.type == Monster.Type.Golden) golden = m; };
		for (int i = 0; i < 1000 && golden == null; i++)
		{
			host.Run("tap");
			host.Run("wait 0.2");
		}
		Assert.NotNull(golden);
		Assert.True(UnityEngine.Object.FindObjectsOfType<Coin>().Count(c => c.gameObject.activeInHierarchy) >= 50);

		host.Run("click settingsMenuButton");
		host.Run("click statisticsButton");
		Assert.Contains("goldenMonstersKilledText: 1\n", host.Run("look STATISTICS(Clone)"));
		Assert.DoesNotContain("Exception", host.Output);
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
}
