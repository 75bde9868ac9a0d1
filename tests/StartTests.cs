/*
 * Follows a player's first steps through the host: the loading screen, the tap to start, the
 * intro, the welcome pop-up's name entry, early fights and the first tutorial step. Several tests
 * play in one host and capture state. They then end the session by a restart, the quit command or
 * the back key, and boot a second host on the same data folder to check what the save restored.
 * One test edits the saved JSON with TestGame.SetSaved between boots to start in a later-game
 * state. Timings are fixed waits in game seconds, and the assertions depend on them being long
 * enough.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstRunGetsPastTheIntroFightsAndRestartKeepsTheSave()
	{
		using var host = TestGame.Boot();
		host.Run("wait 8");
		Assert.Contains("LoadingManager/loadingText: Touch Screen to Start", host.Run("look"));

		host.Run("tap");
		// 50 s covers the intro before the welcome pop-up appears.
		host.Run("wait 50");
		Assert.Contains("pop-ups: WelcomeMessagePopUp", host.Run("look"));
		// The key command types the name into the welcome field.
		host.Run("key Crabby");
		Assert.Contains("clicked", host.Run("click closeButton"));
		host.Run("wait 3");
		var look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		Assert.Contains("UIManager/playerNameText: Crabby", look);
		Assert.Equal(0, TestGame.Number(look, "playerGoldText/textMesh"));

		int spawned = 0;
		// Spawns are counted through the event, not on screen; at least 25 of the 30 taps must
		// spawn a crab.
		CreatureSpawnManager.Instance.OnPlayerCreatureSpawn += c => spawned++;
		for (int i = 0; i < 30; i++)
		{
			host.Run("tap");
			host.Run("wait 0.3");
		}
		Assert.True(spawned >= 25, "crabs spawned by 30 taps: " + spawned);
		host.Run("wait 5");
		look = host.Run("look");
		Assert.True(TestGame.Number(look, "playerGoldText/textMesh") > 0, look);
		Assert.True(PlayerSystem.Instance.Progress > 2, "monsters killed: progress " + PlayerSystem.Instance.Progress);
		// The ruler shows the same number as Progress, in metres.
		Assert.Contains("ProgressRulerText: " + PlayerSystem.Instance.Progress + "M", look);

		host.Run("wait 61");
		// Captured right before RestartGame, so the restarted game must show exactly these values.
		double gold = PlayerSystem.Instance.Gold;
		int progress = PlayerSystem.Instance.Progress;
		// Restarts in the same host and folder; no welcome pop-up returns because the name was
		// kept.
		GameManager.Instance.RestartGame();
		host.Run("wait 8");
		Assert.Contains("LoadingManager/loadingText: Touch Screen to Start", host.Run("look"));
		host.Run("tap");
		host.Run("wait 3");
		look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		Assert.Contains("UIManager/playerNameText: Crabby", look);
		Assert.Equal(gold, TestGame.Number(look, "playerGoldText/textMesh"));
		Assert.Equal(progress, PlayerSystem.Instance.Progress);
	}

	[Fact]
	public void SessionEndedByQuitAfterTheWelcomeStartsAgainWithItsNameAndGold()
	{
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			PlayerSystem.Instance.AddGold(500);
			// The quit command ends the session; the 500 gold added just before must be in the
			// save for the second boot.
			host.Run("quit");
			Assert.DoesNotContain("Exception", host.Output);
		}

		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 5");
			var look = host.Run("look");
			Assert.Contains("pop-ups: none", look);
			Assert.Contains("UIManager/playerNameText: Crabby", look);
			Assert.Equal(500, TestGame.Number(look, "playerGoldText/textMesh"));
		}
	}

	[Fact]
	public void WelcomePopUpRefusesAnEmptyOrShortNameAndKeepsTheNameGiven()
	{
		using var host = TestGame.Boot();
		host.Run("wait 8");
		host.Run("tap");
		host.Run("wait 50");
		// Closing first with an empty name, then with "Cra", is refused both times, and the pop-up
		// stays open.
		host.Run("click closeButton");
		host.Run("key Cra");
		host.Run("click closeButton");
		host.Run("wait 3");
		Assert.Contains("pop-ups: WelcomeMessagePopUp", host.Run("look"));
		// Adding b makes "Crab", four letters, which is accepted.
		host.Run("key b");
		host.Run("click closeButton");
		host.Run("wait 3");
		var look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		// The trailing \n makes this an exact match of the shown name.
		Assert.Contains("UIManager/playerNameText: Crab\n", look);
		Assert.Equal("Crab", PlayerSystem.Instance.Name);
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void FirstTutorialStepWaitsThroughTheBackKeyGoesWithTheCrabUpgradeAndStaysDoneAfterARestart()
	{
		const string Step = "slidingMessage/messageText: Upgrade your crabs to deal more damage.";
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			Assert.DoesNotContain(Step, host.Run("look"));
			// Taps until the displayed gold reaches 5, or for at most 60 taps, after which the
			// step is expected to show.
			for (int i = 0; i < 60 && PlayerSystem.Instance.DisplayedGold < 5; i++)
			{
				host.Run("tap");
				host.Run("wait 0.3");
			}
			host.Run("wait 1");
			Assert.Contains(Step, host.Run("look"));
			// The back key during the step opens no quit dialog and does not quit; the step stays
			// up.
			Assert.DoesNotContain("[Dialog]", host.Run("key Escape"));
			Assert.False(host.Quit);
			Assert.Contains(Step, host.Run("look"));

			host.Run("click upgradeMenuButton");
			host.Run("click allItemsUpgradeLayout/upgradeButton");
			host.Run("wait 1");
			// Level 2 after one purchase, and the purchase ends the step.
			Assert.Equal(2, PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());
			Assert.DoesNotContain(Step, host.Run("look"));
			host.Run("key Escape"); // closes the menu
			host.Run("key Escape"); // quits after saving
			Assert.True(host.Quit);
		}

		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			// Gold is added after the reboot so the condition that first showed the step holds
			// again; the step must still stay away.
			PlayerSystem.Instance.AddGold(1000);
			PlayerSystem.Instance.SyncDisplayedGold();
			host.Run("wait 2");
			Assert.DoesNotContain(Step, host.Run("look"));
			Assert.DoesNotContain("Exception", host.Output);
		}
	}

	[Fact]
	public void ABossTimerRunningOutDuringTheFirstCrabStepStartsNoOtherTutorialBesideIt()
	{
		const string Step = "slidingMessage/messageText: Upgrade your crabs to deal more damage.";
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			host.Run("quit");
		}
		TestGame.SetSaved(folder, 20, "Player", "Progress"); // a boss, and far enough for the golden ray gift
		TestGame.SetSaved(folder, 1000, "Player", "Gold");

		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			Assert.Contains(Step, host.Run("look"));
			// The first shop item's price; a change in it would mean the gift had started.
			double price = ShopManager.Instance.Items[0].price;
			host.Run("wait 40"); // the boss timer runs out and the game leaves the boss
			Assert.Equal(price, ShopManager.Instance.Items[0].price); // the golden ray gift has not started beside it

			host.Run("click upgradeMenuButton");
			host.Run("click allItemsUpgradeLayout/upgradeButton");
			host.Run("wait 1");
			// Once the crab step is done, the next step shown is the queen one.
			Assert.Contains("slidingMessage/messageText: Hire a queen", host.Run("look"));
			Assert.DoesNotContain("Exception", host.Output);
		}
	}
}
