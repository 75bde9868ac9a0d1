/*
 * Plays the game through TestGame hosts, which take text commands (click, wait, tap, hold, look),
 * and checks the results through the game's singletons. The offline-gold and crystal-day tests run
 * two sessions on one data folder: the first plays, then the save on disk is edited, then a second
 * host boots from that folder and so reads the edited values. The daily dungeon and Claw of Midas
 * tests stay in one session and raise progress by 40 first. Boss fights take the boss to one
 * health and then hold until the reward pop-up appears.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Offline gold, daily dungeon, Claw of Midas monster gold boost.
public class OfflineGoldDungeonBoostTests
{
	[Fact]
	public void QueensEarnWhileAwayAndTheAdAddsItsBonus()
	{
		// Declared outside the first using block so the second boot can reuse the same data
		// folder.
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			// Gold for the queen upgrade bought below; the displayed counter is synced so the
			// purchase sees the same amount.
			PlayerSystem.Instance.AddGold(100000);
			PlayerSystem.Instance.SyncDisplayedGold();
			host.Run("click upgradeMenuButton");
			host.Run("click uiMenuTabButtons1");
			// Opens the upgrade menu, switches to tab 1 and buys its first item; the assert only
			// confirms the button took the click.
			Assert.Contains("clicked", host.Run("click contentLayoutContainer/listItemTemplate(Clone)/upgradeButton"));
			host.Run("click closeButton");
			host.Run("wait 1");
			// Without positive auto-creature DPS there would be no gold to earn while away, and
			// the later offline check would fail.
			Assert.True(AutoCreatureSystem.Instance.TotalAutoCreatureDPS > 0);
		}
		// Two hours away: the saved last login moves back
		var prefs = Path.Combine(folder, "PlayerPrefs.json");
		var text = File.ReadAllText(prefs);
		// The save holds LastLogin inside escaped JSON, so the pattern allows one or more
		// backslashes before each quote and captures the value up to the next backslash or quote.
		var login = Regex.Match(text, @"LastLogin\\+"":\\+""([^\\""]+)").Groups[1].Value;
		// RoundtripKind keeps the parsed time's kind, so the "o" format writes it back in the same
		// shape, two hours earlier.
		var earlier = DateTime.Parse(login, null, System.Globalization.DateTimeStyles.RoundtripKind).AddHours(-2).ToString("o");
		// Replace swaps every copy of the old timestamp text in the file, not only the LastLogin
		// field.
		File.WriteAllText(prefs, text.Replace(login, earlier));

		using (var host = TestGame.Boot(folder))
		{
			// Lets the booted game start, taps once, and waits again so the offline gold is
			// computed before it is read.
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 10");
			double offline = PlayerSystem.Instance.UncollectedOfflineGold;
			Assert.True(offline >= 1, "offline gold " + offline);
			// Gold and the displayed counter are recorded before collecting, to compare against
			// afterwards.
			double gold = PlayerSystem.Instance.Gold, shown = PlayerSystem.Instance.DisplayedGold;
			Assert.Contains("clicked", host.Run("click offlineGoldButton"));
			var look = host.Run("look OFFLINE_GOLD(Clone)");
			Assert.Contains("pop-ups: OfflineGoldPopUp", look);
			Assert.Contains("clicked", host.Run("click watchAdButton"));
			host.Run("wait 3");
			// The ad flow takes two clicks, watch and then collect, with a wait in between for the
			// ad to finish.
			Assert.Contains("clicked", host.Run("click collectAdRewardButton"));
			host.Run("wait 2");
			Assert.Equal(0d, PlayerSystem.Instance.UncollectedOfflineGold);
			// Expected at least the old gold plus the offline amount times one plus the bonus
			// multiplier, less 1 for rounding; e.g. gold 500, offline 40, multiplier 1 gives at
			// least 579.
			Assert.True(PlayerSystem.Instance.Gold >= gold + offline * (1 + FormulaSettings.Instance.monsterGoldVars.offlineGoldBonusMultiplier) - 1,
				"gold " + gold + " -> " + PlayerSystem.Instance.Gold + ", offline " + offline);
			// The counter is only required to rise by the base offline amount, not by the ad
			// bonus.
			Assert.True(PlayerSystem.Instance.DisplayedGold >= shown + offline, "gold counter " + shown + " -> " + PlayerSystem.Instance.DisplayedGold);
		}
	}

	[Fact]
	public void DailyDungeonOpensPastItsProgressAndItsBossPaysTheDayReward()
	{
		using var host = TestGame.StartPlaying();
		// At the starting progress the check must leave the dungeon unavailable.
		GameManager.Instance.CheckDailyDungeon();
		Assert.False(PlayerSystem.Instance.IsDailyDungeonAvailable);

		// The same check after raising progress by 40 opens the dungeon, which the following click
		// confirms.
		PlayerSystem.Instance.IncreaseProgress(40);
		GameManager.Instance.CheckDailyDungeon();
		Assert.Contains("clicked", host.Run("click dailyDungeonButton"));
		Assert.Contains("dayText: Day 1", host.Run("look DAILY_DUNGEON(Clone)"));
		Assert.Contains("clicked", host.Run("click fightButton"));
		host.Run("wait 3");
		Assert.Equal(GameManager.GameMode.Special_DailyDungeon, GameManager.Instance.CurrentGameMode);
		Assert.Equal(Monster.Type.DailyBoss, MonsterSystem.Instance.ActiveMonster.type);

		int gems = PlayerSystem.Instance.Gems;
		var boss = MonsterSystem.Instance.ActiveMonster;
		// Leaves the boss one health point so the killing blow, and whatever follows it, comes
		// from play.
		boss.ReceiveDamage(boss.CurrentHealth - 1);
		// Holds at most 20 times 0.5 seconds, about 10 seconds, stopping as soon as the reward
		// pop-up is listed.
		for (int i = 0; i < 20 && !host.Run("look").Contains("pop-ups: DailyDungeonRewardsPopUp"); i++) host.Run("hold 0.5");
		Assert.Contains("pop-ups: DailyDungeonRewardsPopUp", host.Run("look"));
		// Clearing the dungeon uses up today's run before the reward is collected.
		Assert.False(PlayerSystem.Instance.IsDailyDungeonAvailable);
		Assert.Contains("clicked", host.Run("click collectRewardButton"));
		host.Run("wait 2");
		// Day 1 pays 10 gems.
		Assert.Equal(gems + 10, (int)PlayerSystem.Instance.Gems);
	}

	[Fact]
	public void CrystalDayPaysItsCrystalIntoTheCrystalBook()
	{
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			PlayerSystem.Instance.IncreaseProgress(40);
			// Writes the save to disk so the fields edited below exist in it.
			GameManager.Instance.SaveGame(false);
		}
		// Three days cleared, the last one yesterday: today is day 4, a crystal day
		TestGame.SetSaved(folder, 3, "Player", "DailyDgnDays");
		TestGame.SetSaved(folder, DateTime.UtcNow.AddDays(-1), "Player", "LastDailyDgn");

		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 5");
			Assert.Contains("clicked", host.Run("click dailyDungeonButton"));
			Assert.Contains("dayText: Day 4", host.Run("look DAILY_DUNGEON(Clone)"));
			host.Run("click fightButton");
			host.Run("wait 3");
			var boss = MonsterSystem.Instance.ActiveMonster;
			boss.ReceiveDamage(boss.CurrentHealth - 1);
			for (int i = 0; i < 20 && !host.Run("look").Contains("pop-ups: DailyDungeonRewardsPopUp"); i++) host.Run("hold 0.5");
			// A crystal day's reward pop-up shows one crystal.
			Assert.Contains("crystalRewardAmountText: 1", host.Run("look DAILY_DUNGEON_REWARD(Clone)"));
			Assert.Contains("clicked", host.Run("click collectRewardButton"));
			host.Run("wait 3");
			host.Run("click settingsMenuButton");
			host.Run("click crystalsButton");
			// Exactly one crystal-book item may read amount 1, so the crystal went into a single
			// slot.
			Assert.Single(Regex.Matches(host.Run("look CRYSTAL(Clone)"), @"Items\d/amountText: 1\n"));
			// Errors logged by the game appear in host output, so a thrown exception fails the
			// test even if the checks above pass.
			Assert.DoesNotContain("Exception", host.Output);
		}
	}

	[Fact]
	public void ClawOfMidasAfterTheAdRaisesMonsterGoldForAnHour()
	{
		using var host = TestGame.StartPlaying();
		PlayerSystem.Instance.IncreaseProgress(40);
		GameManager.Instance.CheckMonsterGoldBoost();
		// The gold a normal monster at 41 pays before the boost, the baseline for the doubling
		// check.
		double before = FormulaCalculations.CalculateMonsterGold(41, Monster.Type.Normal);
		Assert.Contains("clicked", host.Run("click monsterGoldBoostButton"));
		Assert.Contains("pop-ups: MonsterGoldBoostPopUp", host.Run("look"));
		Assert.Contains("clicked", host.Run("click watchAdButton"));
		host.Run("wait 3");
		Assert.True(PowerUpManager.Instance.monsterGoldBoostSpecialPowerUp.IsActive);
		// A timer reading 59:5x means the hour-long boost started only seconds ago.
		Assert.Matches(@"MONSTER_GOLD_BOOST\(Clone\)/timeText: 59:5\d", host.Run("look MONSTER_GOLD_BOOST(Clone)"));
		host.Run("click closeButton");
		// After the pop-up closes, the main button shows the same running timer.
		Assert.Matches(@"UIManager/monsterGoldBoostButton/timeText: 59:5\d", host.Run("look monsterGoldBoostButton"));
		Assert.DoesNotContain("Exception", host.Output);
		// With the boost active the same monster must pay at least twice the earlier gold.
		Assert.True(FormulaCalculations.CalculateMonsterGold(41, Monster.Type.Normal) >= before * 2);
	}
}
