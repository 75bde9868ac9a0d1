/*
 * Plays monsters, bosses and crab queens through the GameHost and checks model state against the
 * "look" text. TapUntilProgress taps every 0.2 seconds until the wanted distance step is reached.
 * QueenSpawns samples the queen's active crabs every 0.1 seconds. Restart tests save, sometimes
 * edit the save with TestGame.SetSaved, then boot from the same folder and run "wait 8", "tap",
 * "wait 3" before asserting. Several tests jump ahead with IncreaseProgress so that the boss,
 * provoke, golden-monster and family-unlock steps are close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Monsters, bosses and queens, played through the host.
public class MonsterAndQueenTests
{
	/// <summary>
	/// Path of the first queen's row in the queen tab.
	/// </summary>
	const string QueenItem = "contentLayoutContainer/listItemTemplate(Clone)";

	// Taps crabs at the active monster until progress reaches the given step.
	static void TapUntilProgress(GameHost host, int progress)
	{
		// At most 200 taps, about 40 seconds of game time. The final equality also fails if
		// progress overshoots the step.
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
		// Gold starts at zero.
		Assert.Equal(0, TestGame.Number(host.Run("look UIManager"), "playerGoldText/textMesh"));

		TapUntilProgress(host, 2);
		Assert.Same(first, died);
		Assert.NotEqual(Monster.State.Alive, first.CurrentState);
		// The model is paid at the moment of death, while the coins are still flying; the HUD
		// shows the amount only after the coins are collected in the wait below.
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
		// The new monster's full health is what the HUD shows.
		Assert.Equal(next.CurrentHealth, TestGame.Number(look, "UIManager/monsterHealthText"));
	}

	[Fact]
	public void BossTimerRunningOutLeavesTheBossUntilFightBossIsClicked()
	{
		using var host = TestGame.StartPlaying();
		// After the jump, tapping to step 10 reaches the mini-boss.
		PlayerSystem.Instance.IncreaseProgress(8);
		Monster expired = null;
		MonsterSystem.Instance.OnBossTimerExpired += m => expired = m;
		TapUntilProgress(host, 10);
		host.Run("wait 3");
		Monster boss = MonsterSystem.Instance.ActiveMonster;
		Assert.Equal(Monster.Type.MiniBoss, boss.type);
		Assert.Equal(Monster.State.Alive, boss.CurrentState);
		// Five taps dent the boss without killing it, so its health lies strictly between 1 and
		// max - 1 after 15 seconds.
		for (int i = 0; i < 5; i++) host.Run("tap");
		host.Run("wait 15");
		double health = boss.CurrentHealth;
		Assert.InRange(health, 1, boss.maxHealth - 1);

		// The timer has not run out at 15 seconds but has by 30. Expiry puts the game in Stuck
		// mode with a normal monster and leaves progress at 10.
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
		// Fighting again brings back the same boss health, not a full bar.
		Assert.Equal(health, MonsterSystem.Instance.ActiveMonster.CurrentHealth);
	}

	// Counts the queen's crabs coming out over the given seconds.
	static int QueenSpawns(GameHost host, CreatureSlot queen, float seconds)
	{
		// seen holds only the previous sample, so a crab counts once while it stays active; a
		// pooled crab that goes inactive and comes back counts again.
		var seen = new HashSet<Creature>();
		int spawns = 0;
		// Example: 3 seconds gives about 30 samples of 0.1 seconds; float steps can add one more.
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
			// A locked queen sends no crabs.
			Assert.Equal(0, QueenSpawns(host, queen, 3));

			PlayerSystem.Instance.AddGold(100000);
			PlayerSystem.Instance.SyncDisplayedGold();
			host.Run("click upgradeMenuButton");
			host.Run("click uiMenuTabButtons1");
			// The first upgrade unlocks the queen at level 1.
			Assert.Contains("clicked", host.Run("click " + QueenItem + "/upgradeButton"));
			host.Run("wait 1");
			Assert.False(queen.IsLocked);
			Assert.Equal(1, queen.Level);
			// About one crab every two seconds at level 1: 4 to 6 in 10.5 seconds.
			Assert.InRange(QueenSpawns(host, queen, 10.5f), 4, 6);

			// Nine more levels reach 10, where the first skill can be learned; the save is then
			// written explicitly.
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

	// Queen Frenzy's spawn speed talent shortens the queens' spawn interval; each crab then carries that interval's share of her DPS.
	[Fact]
	public void FasterQueenSpawnsDealTheQueenDpsNotMore()
	{
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			GameManager.Instance.SaveGame(false);
		}
		// SetSaved writes a value at a path in the save, here the first queen's level, the level
		// of power-up 3 and its talent.
		TestGame.SetSaved(folder, 5, "Crab", "Slots", 0, "Lvl"); // the first queen
		TestGame.SetSaved(folder, 10, "PowerUp", "BasicDatas", 3, "Lvl"); // Queen Frenzy with its spawn speed talent
		TestGame.SetSaved(folder, 1, "PowerUp", "BasicDatas", 3, "Talent");

		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			var queen = (AutoCreatureSlot)AutoCreatureSystem.Instance.CreatureSlots[0];
			// Skill button 3 starts Queen Frenzy, whose talent shortens the spawn interval.
			host.Run("click skillButtons3");
			host.Run("wait 1");
			Assert.True(queen.FinalSpawnInterval < queen.SpawnInterval);
			// DPS must equal damage per crab divided by the shortened interval, to three decimals,
			// so faster spawns add no damage per second.
			Assert.Equal(queen.FinalDPS, queen.FinalDamage / queen.FinalSpawnInterval, 3);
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
		// The first click buys level 1; the second, as a double tap, shows the extra buttons, so
		// x10 goes from 2 to 12.
		host.Run("click " + QueenItem + "/upgradeButton");
		host.Run("click " + QueenItem + "/upgradeButton");
		var look = host.Run("look " + QueenItem + "/extraUpgradeButtonsContainer");
		Assert.Contains("extraUpgradeButtons0/buttonText2: +10\n", look);
		Assert.Contains("extraUpgradeButtons1/buttonText2: +100\n", look);
		double cost = TestGame.Number(look, "extraUpgradeButtons0/goldIconText/textMesh");
		double gold = PlayerSystem.Instance.Gold;

		host.Run("click " + QueenItem + "/extraUpgradeButtonsContainer/extraUpgradeButtons0");
		Assert.Equal(12, queen.Level);
		// Exactly the price shown on the x10 button is paid.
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
		// Ten clicks: unlock to level 1, then up to 10.
		for (int i = 0; i < 10; i++) host.Run("click " + QueenItem + "/upgradeButton");
		host.Run("click " + QueenItem + "/learnSkillButton"); // her first skill, at level 10, before she goes on
		// Fifteen more bring her from 10 to 25.
		for (int i = 0; i < 15; i++) host.Run("click " + QueenItem + "/upgradeButton");
		Assert.Equal(25, queen.Level); // digging level
		host.Run("click " + QueenItem);
		Assert.Contains("pop-ups: AutoCreatureDetailsPopUp", host.Run("look"));
		// Nothing can be collected before a dig starts.
		Assert.Contains("Nothing to click", host.Run("click digCollectButton"));

		Assert.Contains("clicked", host.Run("click digStartButton"));
		// A fresh dig shows 4:xx or 5:xx remaining.
		Assert.Matches(@"digProgressGroup/digRemainingTimeText: [45]:\d\d", host.Run("look AUTO_CREATURE_DETAILS(Clone)"));
		Assert.Contains("Nothing to click", host.Run("click digCollectButton"));
		// 301 seconds is just past five minutes, enough to finish the dig.
		host.Run("wait 301");
		Assert.Contains("clicked", host.Run("click digCollectButton"));
		// After one collection the button is gone, and the statistic counts 1.
		Assert.Contains("Nothing to click", host.Run("click digCollectButton"));
		Assert.Equal(1, StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedQueenDiggingRewardCollected));
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void AtTwentyMetresTheScriptedMonsterProvokesThenRetreatsAndTheDistanceGoesOn()
	{
		using var host = TestGame.StartPlaying();
		// Tapping from the jump reaches step 20, where the provoke event replaces normal play.
		PlayerSystem.Instance.IncreaseProgress(17);
		TapUntilProgress(host, 20);
		host.Run("wait 3");
		Assert.Equal(GameManager.GameMode.Special_MonsterProvoke, GameManager.Instance.CurrentGameMode);
		Monster provoker = MonsterSystem.Instance.ActiveMonster;
		Assert.Equal(Monster.Type.DailyBoss, provoker.type);
		// The provoking monster is a DailyBoss type with 10 health.
		Assert.Equal(10, provoker.maxHealth);
		host.Run("wait 16");
		Assert.Contains("cinematicText: Tap to provoke the monster!", host.Run("look"));
		Assert.Equal(20, PlayerSystem.Instance.Progress);
		// By 26 seconds it has retreated, progress has moved to 21, and a normal monster with its
		// HUD health is active.
		host.Run("wait 10");
		Assert.Equal(21, PlayerSystem.Instance.Progress);
		Assert.Equal(GameManager.GameMode.Normal, GameManager.Instance.CurrentGameMode);
		Monster next = MonsterSystem.Instance.ActiveMonster;
		Assert.Equal(Monster.Type.Normal, next.type);
		Assert.Equal(next.CurrentHealth, TestGame.Number(host.Run("look"), "UIManager/monsterHealthText"));
		Assert.DoesNotContain("Exception", host.Output);
	}

	// A first-run player who left during the provoke event meets it again at the next launch.
	[Fact]
	public void ProvokeEventLeftAtTwentyMetresComesBackAtTheNextLaunch()
	{
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			GameManager.Instance.SaveGame(false);
		}
		// Progress 20 is written into the save, so the next launch starts at the event's step.
		TestGame.SetSaved(folder, 20, "Player", "Progress");

		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			Assert.Equal(GameManager.GameMode.Special_MonsterProvoke, GameManager.Instance.CurrentGameMode);
			Assert.Equal(Monster.Type.DailyBoss, MonsterSystem.Instance.ActiveMonster.type);
		}
	}

	[Fact]
	public void AreaChangeFindsTheBackgroundAheadOfTheCameraFiveQuickKillsAfterATileCheck()
	{
		using var host = TestGame.StartPlaying();
		var game = GameManager.Instance;
		// Moves the camera five progress steps up, so the background must already reach past the
		// camera's top edge.
		game.gameCameraContainerTransform.position += Vector3.up * 5 * game.distancePerProgress;
		float cameraTop = game.gameCamera.ViewportToWorldPoint(Vector3.one).y;
		var tiles = BackgroundManager.Instance.backgroundContainer.GetComponentsInChildren<SpriteRenderer>();
		Assert.True(tiles.Max(t => t.bounds.max.y) > cameraTop); // else the area change never finds its tile
		// Loads the second area setting; six seconds let the area change run.
		MonoSingleton<AreaSettingManager>.Instance.LoadAreaSetting(MonoSingleton<AreaSettingManager>.Instance.allAreaSettings[1]);
		host.Run("wait 6");
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void GoldenMonsterComesPastTenMetresDropsFiftyCoinsAndIsCountedInTheStatistics()
	{
		using var host = TestGame.StartPlaying();
		var player = PlayerSystem.Instance;
		// The jump to step 20 plus gold for 40 crab upgrades lets the fight get past ten metres
		// until a golden monster dies.
		player.IncreaseProgress(20);
		player.AddGold(1e12);
		player.SyncDisplayedGold();
		host.Run("click upgradeMenuButton");
		for (int i = 0; i < 40; i++) host.Run("click allItemsUpgradeLayout/upgradeButton");
		// Closes the upgrade menu so taps reach the play field.
		host.Run("click upgradeMenuButton");
		Monster golden = null;
		MonsterSystem.Instance.OnMonsterDied += m => { if (m.type == Monster.Type.Golden) golden = m; };
		for (int i = 0; i < 1000 && golden == null; i++)
		{
			host.Run("tap");
			host.Run("wait 0.2");
		}
		Assert.NotNull(golden);
		// The golden monster drops at least 50 coins.
		Assert.True(UnityEngine.Object.FindObjectsOfType<Coin>().Count(c => c.gameObject.activeInHierarchy) >= 50);

		host.Run("click settingsMenuButton");
		host.Run("click statisticsButton");
		Assert.Contains("goldenMonstersKilledText: 1\n", host.Run("look STATISTICS(Clone)"));
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void CrabFamilyJoinsTheFightPastItsDistance()
	{
		using var host = TestGame.StartPlaying();
		PlayerSystem.Instance.IncreaseProgress(8);
		PlayerSystem.Instance.AddGold(1e6);
		PlayerSystem.Instance.SyncDisplayedGold();
		host.Run("click upgradeMenuButton");
		for (int i = 0; i < 15; i++) host.Run("click allItemsUpgradeLayout/upgradeButton");
		// With Krill upgraded, two families are still locked behind a distance.
		Assert.Equal(2, Regex.Matches(host.Run("look uiPlayerCreatureList"), "disabledText1: Unlock at").Count);
		host.Run("click upgradeMenuButton");

		// Reaching step 11 lets the Crab family join, leaving one locked family.
		TapUntilProgress(host, 11);
		Assert.Contains("Crab joined the fight!", host.Run("look"));
		host.Run("click upgradeMenuButton");
		Assert.Equal(1, Regex.Matches(host.Run("look uiPlayerCreatureList"), "disabledText1: Unlock at").Count);
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void QueenLearnsASkillAtItsLevelAndEvolvesAtLevelHundredOnlyWhenPaid()
	{
		using var host = TestGame.StartPlaying();
		var player = PlayerSystem.Instance;
		var queen = (AutoCreatureSlot)AutoCreatureSystem.Instance.CreatureSlots[0];
		player.AddGold(1e7);
		player.SyncDisplayedGold();
		host.Run("click upgradeMenuButton");
		host.Run("click uiMenuTabButtons1");
		for (int i = 0; i < 9; i++) host.Run("click " + QueenItem + "/upgradeButton");
		// At level 9 no skill can be learned yet.
		Assert.Contains("Nothing to click", host.Run("click " + QueenItem + "/learnSkillButton"));
		host.Run("click " + QueenItem + "/upgradeButton");
		var look = host.Run("look " + QueenItem);
		Assert.Contains("learnSkillButton/buttonText2: Sharp Claws", look);
		// The skill price, the gold and the damage are all read before learning the skill.
		double cost = TestGame.Number(look, "learnSkillButton/costIconText/textMesh"), gold = player.Gold, damage = queen.FinalDamage;
		host.Run("click " + QueenItem + "/learnSkillButton");
		Assert.Equal(1, queen.CurrentSkillUnlock);
		Assert.Equal(gold - cost, (double)player.Gold);
		Assert.InRange(queen.FinalDamage / damage, 1.45, 1.55); // +50% damage

		// Each pass buys a level and learns any skill now due; at most 200 passes, ending at level
		// 100 with three skills.
		for (int i = 0; i < 200 && !queen.IsEvolveRequirementMet; i++)
		{
			host.Run("click " + QueenItem + "/upgradeButton");
			host.Run("click " + QueenItem + "/learnSkillButton");
		}
		Assert.Equal(100, queen.Level);
		Assert.Equal(3, queen.CurrentSkillUnlock);
		cost = FormulaCalculations.CalculateAutoCreatureEvolutionCost(queen, queen.EvolveLevel);
		// Sets gold to 90% of the evolution price; AddGold with the negative difference lowers it.
		player.AddGold(cost * 0.9 - player.Gold);
		player.SyncDisplayedGold();
		damage = queen.FinalDamage;
		Assert.Contains("damageText: 156K", host.Run("look " + QueenItem));
		host.Run("click " + QueenItem + "/evolveButton");
		Assert.False(queen.IsEvolved);
		// With too little gold the evolve click does nothing and the gold is unchanged.
		Assert.InRange((double)player.Gold, cost * 0.9 - 1, cost * 0.9 + 1);

		// Adding 20% of the price leaves 110%; after paying, 10% remains, within 2 for rounding.
		player.AddGold(cost * 0.2);
		player.SyncDisplayedGold();
		host.Run("wait 0.5");
		host.Run("click " + QueenItem + "/evolveButton");
		host.Run("wait 1");
		Assert.True(queen.IsEvolved);
		Assert.InRange((double)player.Gold, cost * 0.1 - 2, cost * 0.1 + 2); // paid
		// Evolution multiplies damage by 10, so the shown 156K becomes 1.56M.
		Assert.InRange(queen.FinalDamage / damage, 9.9, 10.1);
		Assert.Contains("damageText: 1.56M", host.Run("look " + QueenItem));
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void QueenDetailsShowNameLevelDpsAndSkillsAndTheLevelAfterAnUpgrade()
	{
		using var host = TestGame.StartPlaying();
		PlayerSystem.Instance.AddGold(1e5);
		PlayerSystem.Instance.SyncDisplayedGold();
		host.Run("click upgradeMenuButton");
		host.Run("click uiMenuTabButtons1");
		// Nine clicks: unlock to level 1, then up to 9.
		for (int i = 0; i < 9; i++) host.Run("click " + QueenItem + "/upgradeButton");
		double dps = TestGame.Number(host.Run("look " + QueenItem), "damageText");
		Assert.Contains("clicked", host.Run("click " + QueenItem));
		var look = host.Run("look AUTO_CREATURE_DETAILS(Clone)");
		Assert.Contains("pop-ups: AutoCreatureDetailsPopUp", look);
		Assert.Contains("AUTO_CREATURE_DETAILS(Clone)/nameText: Krill Queen\n", look);
		Assert.Contains("AUTO_CREATURE_DETAILS(Clone)/levelText: Level 9\n", look);
		// The pop-up's DPS matches the row's damage text.
		Assert.Equal(dps, TestGame.Number(look, "damageText: DPS"));
		Assert.Matches(@"nameText: Sharp Claws\n.*descriptionText: Creature Damage \+50%\n.*skillLevelText: Level / 10\n", look);
		// The evolution entry is listed with level 100 as its requirement.
		Assert.Matches(@"nameText: Queen evolution\n.*\n.*skillLevelText: Level / 100\n", look);

		host.Run("click AUTO_CREATURE_DETAILS(Clone)/closeButton");
		host.Run("wait 1");
		host.Run("click " + QueenItem + "/upgradeButton");
		host.Run("click " + QueenItem);
		// After one more upgrade, the reopened details show level 10.
		Assert.Contains("AUTO_CREATURE_DETAILS(Clone)/levelText: Level 10\n", host.Run("look AUTO_CREATURE_DETAILS(Clone)"));
		Assert.DoesNotContain("Exception", host.Output);
	}
}
