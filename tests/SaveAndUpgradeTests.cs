/*
 * Drives the game through the host's text commands (tap, wait, click, look, key) and checks the
 * crab upgrade against both the rendered UI and the systems' own state. The first test plays a
 * session, buys one upgrade, then fails to buy one it cannot afford, and quits through the back
 * key. It then boots a second host on the same data folder and compares gold, progress, levels and
 * the damage text with values captured in the first session. The second test seeds gold directly
 * and uses the double-tap extra buttons. UI numbers are read from look output with
 * TestGame.Number.
 */
using System.Linq;
using Xunit;

public class SaveAndUpgradeTests
{
	/// <summary>
	/// Path suffix of the main upgrade button, also used to build the path of its cost text.
	/// </summary>
	const string Button = "allItemsUpgradeLayout/upgradeButton";

	// One boot for both: the upgrade a player pays for is what the restart must bring back.
	[Fact]
	public void CrabUpgradeIsPaidFromGoldAndComesBackWithGoldAndProgressAfterARestart()
	{
		// Declared outside the first using block so the second boot can be compared with what the
		// first session held when it quit.
		string folder, shown;
		double gold, cost;
		int progress;
		using (var host = TestGame.StartPlaying())
		{
			// Thirty taps spaced by 0.3 s, then a 5 s wait, must earn enough gold for the first
			// upgrade, as the assertion on gold and cost requires.
			for (int i = 0; i < 30; i++)
			{
				host.Run("tap");
				host.Run("wait 0.3");
			}
			host.Run("wait 5");
			host.Run("click upgradeMenuButton");
			host.Run("wait 1");
			var look = host.Run("look UIManager");
			gold = TestGame.Number(look, "playerGoldText/textMesh");
			cost = TestGame.Number(look, Button + "/goldIconText/textMesh");
			double damage = TestGame.Number(look, "crabDamageText: Crab damage");
			Assert.True(gold >= cost && cost > 0, look);
			Assert.Contains("allItemsUpgradeLayout/levelText: Level 1", look);

			// The UI gold and the system gold must agree here, so the exact cost can be subtracted
			// and compared right after the click.
			Assert.Equal(gold, (double)PlayerSystem.Instance.Gold);
			Assert.Contains("clicked", host.Run("click " + Button));
			gold -= cost;
			Assert.Equal(gold, (double)PlayerSystem.Instance.Gold);
			host.Run("wait 1");
			look = host.Run("look UIManager");
			// Re-read after the wait rather than kept from the subtraction, since the game runs on
			// during it.
			gold = PlayerSystem.Instance.Gold;
			Assert.Contains("allItemsUpgradeLayout/levelText: Level 2", look);
			Assert.Equal(PlayerSystem.Instance.DisplayedGold, TestGame.Number(look, "playerGoldText/textMesh"));
			Assert.True(TestGame.Number(look, "crabDamageText: Crab damage") > damage, look);
			// All crab slots move together: one purchase puts every slot at level 2.
			Assert.All(PlayerCreatureSystem.Instance.CreatureSlots, s => Assert.Equal(2, s.Level));

			// The next level costs more than the gold left: neither the button nor the payment behind it upgrades.
			Assert.True(TestGame.Number(look, Button + "/goldIconText/textMesh") > gold, look);
			host.Run("click " + Button);
			// A direct static call for one level: while gold is short, the assertions below expect
			// it to change nothing.
			UpgradeSystem.UpdatePlayerCreatures(1);
			host.Run("wait 1");
			look = host.Run("look UIManager");
			Assert.Contains("allItemsUpgradeLayout/levelText: Level 2", look);
			// Compared with >= rather than == because fights may still add gold during the wait.
			Assert.True(PlayerSystem.Instance.Gold >= gold);
			Assert.All(PlayerCreatureSystem.Instance.CreatureSlots, s => Assert.Equal(2, s.Level));

			gold = PlayerSystem.Instance.Gold;
			host.Run("key Escape"); // closes the menu
			host.Run("key Escape"); // asks to quit: the device dialog answers yes, the game saves and quits
			Assert.True(host.Quit);
			folder = host.DataFolder;
			// Progress and the damage text are captured after the quit as the values the restarted
			// game must show.
			progress = PlayerSystem.Instance.Progress;
			shown = host.Run("look crabDamageText");
			Assert.True(progress > 0, "progress " + progress);
		}

		// Same folder as the first session, so this boot loads its save instead of starting a
		// first run.
		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			var look = host.Run("look UIManager");
			Assert.Contains("pop-ups: none", look);
			Assert.Equal(gold, TestGame.Number(look, "playerGoldText/textMesh"));
			Assert.Equal(progress, PlayerSystem.Instance.Progress);
			Assert.All(PlayerCreatureSystem.Instance.CreatureSlots, s => Assert.Equal(2, s.Level));
			Assert.Equal(shown, host.Run("look crabDamageText"));
		}
	}

	// A double tap on the upgrade button shows the x10 / x100 buttons with their costs; x10 takes the crabs ten levels.
	[Fact]
	public void DoubleTapShowsTheExtraCrabUpgradesAndTenLevelsAreBoughtAtOnce()
	{
		using var host = TestGame.StartPlaying();
		// A million gold, with the displayed value synced, makes every button affordable without
		// playing.
		PlayerSystem.Instance.AddGold(1e6);
		PlayerSystem.Instance.SyncDisplayedGold();
		host.Run("click upgradeMenuButton");
		Assert.Contains("Nothing to click", host.Run("click extraUpgradeButtons0"));
		host.Run("click " + Button);
		host.Run("click " + Button);
		var look = host.Run("look allItemsUpgradeLayout/extraUpgradeButtonsContainer");
		Assert.Contains("extraUpgradeButtons0/buttonText2: +10\n", look);
		Assert.Contains("extraUpgradeButtons1/buttonText2: +100\n", look);
		double cost = TestGame.Number(look, "extraUpgradeButtons0/goldIconText/textMesh");
		double gold = PlayerSystem.Instance.Gold;

		host.Run("click allItemsUpgradeLayout/extraUpgradeButtonsContainer/extraUpgradeButtons0");
		// 13 = 1 + 2 from the two single clicks + 10 from the x10 button.
		Assert.Equal(13, PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());
		Assert.Equal(gold - cost, (double)PlayerSystem.Instance.Gold);
		host.Run("wait 4");
		// After 4 s the extra buttons are gone again.
		Assert.Contains("Nothing to click", host.Run("click extraUpgradeButtons0"));
	}
}
