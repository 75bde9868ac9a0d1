/*
 * Tests prestige, crystals across a prestige, Google Play and Facebook login, cloud saves and
 * server gifts. Most sessions come from TestGame.StartPlaying; a second session either boots the
 * same data folder after SetSaved edits, or boots a new temporary folder holding only a copy of
 * parse_server.json, so it shares the server's rows but has no save of its own.
 * OpenPrestigeAndReadRelics and LogInWithGooglePlay replay the menu clicks and return what the
 * tests check, and ServerUser reads the single user row from the server file.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PrestigeAndCloudTests
{
	/// <summary>
	/// Opens the prestige pop-up and returns the relic total it shows, read from totalDnaText.
	/// </summary>
	static int OpenPrestigeAndReadRelics(GameHost host)
	{
		host.Run("click prestigeLayout/prestigeButton");
		var look = host.Run("look PRESTIGE(Clone)");
		Assert.Contains("pop-ups: PrestigePopUp", look);
		return (int)TestGame.Number(look, "totalDnaText/textMesh");
	}

	[Fact]
	public void PremiumPrestigeKeepsTheProgressThePlainOneResetsItBothGiveRelics()
	{
		using var host = TestGame.StartPlaying();
		var player = PlayerSystem.Instance;
		host.Run("click upgradeMenuButton");
		host.Run("click prestigeLayout/prestigeButton");
		// Below the crab level requirement the prestige button opens nothing.
		Assert.Contains("pop-ups: none", host.Run("look")); // shut below the crab level requirement (60)

		player.AddGold(1e15);
		player.SyncDisplayedGold();
		var crabs = PlayerCreatureSystem.Instance;
		// At most 80 clicks, stopping once crabs reach 60, so the loop cannot run forever.
		for (int i = 0; i < 80 && crabs.GetCrabUpgradeLevel() < 60; i++) host.Run("click allItemsUpgradeLayout/upgradeButton");
		// Taps until progress reaches 12, at most 100 rounds of tap and 0.3 seconds.
		for (int i = 0; i < 100 && player.Progress < 12; i++) { host.Run("tap"); host.Run("wait 0.3"); }
		int progress = player.Progress;
		Assert.True(progress >= 12, "progress " + progress);

		// The relic count is read before paying, to compare with what the premium prestige gives.
		int relics = OpenPrestigeAndReadRelics(host);
		Assert.True(relics > 0);
		// 600 gems; the premium prestige costs 500, so 100 remain.
		player.AddGems(600);
		player.AddDisplayedGems(600);
		host.Run("click premiumPrestigeButton");
		host.Run("wait 10");
		var look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		Assert.Contains("UIManager/prestigeText: Prestige rank 1", look);
		Assert.Equal(relics, TestGame.Number(look, "playerRelicsText2/textMesh"));
		Assert.Equal(100, TestGame.Number(look, "playerGemText2/textMesh")); // 500 paid once
		// The premium prestige may keep progress at or above where it was, and crabs stay at 60.
		Assert.True(player.Progress >= progress, "progress " + player.Progress);
		Assert.Equal(60, crabs.GetCrabUpgradeLevel());

		host.Run("click upgradeMenuButton"); // the first relic's tip waits while the queen tutorial runs
		// A plain prestige after the premium one; its relics must add to those already held.
		int more = OpenPrestigeAndReadRelics(host);
		host.Run("click PRESTIGE(Clone)/prestigeButton");
		host.Run("wait 12");
		look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		Assert.Contains("UIManager/prestigeText: Prestige rank 2", look);
		Assert.Equal(relics + more, TestGame.Number(look, "playerRelicsText2/textMesh"));
		Assert.Equal(relics + more, (int)player.Relics);
		// The plain prestige sends progress and crabs back to 1.
		Assert.Equal(1, player.Progress);
		Assert.Equal(1, crabs.GetCrabUpgradeLevel());
	}

	// A later launch skips the intro, whose crabs stay hidden: Queen Frenzy and a plain prestige meet only the game's own crabs.
	[Fact]
	public void QueenFrenzyAndAPlainPrestigeRunOnASecondLaunch()
	{
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			// Writes the save so the fields below can be edited before the next boot.
			GameManager.Instance.SaveGame(false);
		}
		TestGame.SetSaved(folder, 60, "Queen", "Slots", 0, "Lvl"); // the crabs at the prestige level
		TestGame.SetSaved(folder, 1, "PowerUp", "BasicDatas", 3, "Lvl"); // Queen Frenzy bought
		// Progress 15, far enough for the prestige offered in the booted session.
		TestGame.SetSaved(folder, 15, "Player", "Progress");

		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			// The fourth skill button starts Queen Frenzy.
			host.Run("click skillButtons3");
			Assert.True(PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.ExtraAutoCreature));

			host.Run("click upgradeMenuButton");
			int relics = OpenPrestigeAndReadRelics(host);
			host.Run("click PRESTIGE(Clone)/prestigeButton");
			host.Run("wait 12");
			Assert.Contains("UIManager/prestigeText: Prestige rank 1", host.Run("look"));
			Assert.True(relics > 0);
			// The player's relics after the first prestige equal the total shown in the pop-up.
			Assert.Equal(relics, (int)PlayerSystem.Instance.Relics);
			Assert.Equal(1, PlayerSystem.Instance.Progress);
			Assert.Equal(1, PlayerCreatureSystem.Instance.GetCrabUpgradeLevel());
			Assert.DoesNotContain("Exception", host.Output);
		}
	}

	// Crystals outlast a prestige; one found after it adds its own bonus once.
	[Fact]
	public void CrystalFoundAfterAPrestigeAddsItsBonusOnce()
	{
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			GameManager.Instance.SaveGame(false);
		}
		TestGame.SetSaved(folder, 60, "Queen", "Slots", 0, "Lvl");
		TestGame.SetSaved(folder, 15, "Player", "Progress");

		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			var crystals = CrystalManager.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Amethyst);
			// One Amethyst crystal before the prestige and a second one after it.
			CrystalManager.Instance.AcquireCrystal(crystals[0]);
			host.Run("click upgradeMenuButton");
			OpenPrestigeAndReadRelics(host);
			host.Run("click PRESTIGE(Clone)/prestigeButton");
			host.Run("wait 12");
			Assert.Equal(1, PlayerSystem.Instance.PrestigeCount);
			CrystalManager.Instance.AcquireCrystal(crystals[1]);
			// The global bonus must equal the crystal manager's total for Amethyst; counting the
			// new crystal twice would make it larger.
			Assert.Equal(CrystalManager.Instance.GetCrystalBonusDamageStatAmount(CrystalManager.CrystalType.Amethyst),
				GlobalStatSystem.Instance.AllKrillCrystalBonusDamageIncrease);
		}
	}

	static string LogInWithGooglePlay(GameHost host)
	{
		host.Run("click settingsMenuButton");
		host.Run("click settingsButton");
		host.Run("click googlePlayLoginButton");
		host.Run("wait 1");
		// Returns the pop-up tree so callers can read the login text or the list of open pop-ups.
		return host.Run("look PopUpManager");
	}

	[Fact]
	public void LoggingInUploadsTheSaveAndAnotherDeviceGetsItBack()
	{
		// A fresh temporary folder, named with a 32-digit GUID, for the second device.
		string server, folder = Path.Combine(Path.GetTempPath(), "crabtest-" + Guid.NewGuid().ToString("N"));
		int progress;
		using (var host = TestGame.StartPlaying())
		{
			EngineHost.SetInternetReachable(true);
			// Twenty taps so progress is above 1, which tells the uploaded save apart from a new
			// one.
			for (int i = 0; i < 20; i++) { host.Run("tap"); host.Run("wait 0.3"); }
			host.Run("wait 3");
			var look = LogInWithGooglePlay(host);
			Assert.Contains("googlePlayLoginButton/textMesh: Logged in", look);
			progress = PlayerSystem.Instance.Progress;
			Assert.True(progress > 1);
			// The server's rows after the login, to copy into the second device's folder.
			server = File.ReadAllText(Path.Combine(host.DataFolder, "parse_server.json"));
		}

		// Another device: the same server, no save and nobody signed in.
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "parse_server.json"), server);
		using (var host = TestGame.Boot(folder))
		{
			EngineHost.SetInternetReachable(true);
			// Starts the second device as a new player; the name checks later expect Other, which
			// this sequence enters.
			foreach (var command in new[] { "wait 8", "tap", "wait 50", "key Other", "click closeButton", "wait 3" }) host.Run(command);
			Assert.Equal(1, PlayerSystem.Instance.Progress);
			// The login finds an account that already has a save and offers a restart.
			Assert.Contains("pop-ups: MenuPopUp, SettingsPopUp, RestartPopUp", LogInWithGooglePlay(host));
			// Closing the restart pop-up restarts into the downloaded save, so the game is waited
			// out and tapped as at boot.
			host.Run("click RESTART(Clone)/closeButton");
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			var look = host.Run("look");
			Assert.Contains("pop-ups: none", look);
			Assert.Contains("UIManager/playerNameText: Crabby", look);
			// The downloaded save carries the first device's name and progress.
			Assert.Equal(progress, PlayerSystem.Instance.Progress);
		}
	}

	[Fact]
	public void LoggingInToAnAccountLinkedElsewhereAsksFirstNoKeepsTheGameYesRestartsIntoIt()
	{
		string server, folder = Path.Combine(Path.GetTempPath(), "crabtest-" + Guid.NewGuid().ToString("N"));
		int progress;
		using (var host = TestGame.StartPlaying())
		{
			for (int i = 0; i < 20; i++) { host.Run("tap"); host.Run("wait 0.3"); }
			Assert.Contains("googlePlayLoginButton/textMesh: Logged in", LogInWithGooglePlay(host));
			progress = PlayerSystem.Instance.Progress;
			Assert.True(progress > 1);
			server = File.ReadAllText(Path.Combine(host.DataFolder, "parse_server.json"));
		}

		// Another device, logged in with Facebook, then asks for the Google Play account of the first.
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "parse_server.json"), server);
		using (var host = TestGame.Boot(folder))
		{
			foreach (var command in new[] { "wait 8", "tap", "wait 50", "key Other", "click closeButton", "wait 3" }) host.Run(command);
			host.Run("click settingsMenuButton");
			host.Run("click settingsButton");
			host.Run("click facebookLoginButton");
			host.Run("wait 1");
			host.Run("click googlePlayLoginButton");
			host.Run("wait 1");
			// The trailing newline makes ChangeAccountPopUp the last pop-up listed.
			Assert.Contains("pop-ups: MenuPopUp, SettingsPopUp, ChangeAccountPopUp\n", host.Run("look"));
			// No keeps the current game: the name stays Other and progress stays 1.
			host.Run("click noButton");
			host.Run("wait 1");
			var look = host.Run("look");
			Assert.Contains("pop-ups: MenuPopUp, SettingsPopUp\n", look);
			Assert.Contains("UIManager/playerNameText: Other", look);
			Assert.Equal(1, PlayerSystem.Instance.Progress);

			host.Run("click googlePlayLoginButton");
			host.Run("wait 1");
			// Yes restarts into the linked account's save; the wait covers the restart.
			host.Run("click yesButton");
			host.Run("wait 11");
			host.Run("tap");
			host.Run("wait 3");
			look = host.Run("look");
			Assert.Contains("pop-ups: none", look);
			Assert.Contains("UIManager/playerNameText: Crabby", look);
			Assert.Equal(progress, PlayerSystem.Instance.Progress);
			Assert.DoesNotContain("Exception", host.Output);
		}
	}

	static JObject ServerUser(string folder)
	{
		// Reads classes._User from the server file; Single throws unless there is exactly one user
		// row, whose value is returned.
		var root = JObject.Parse(File.ReadAllText(Path.Combine(folder, "parse_server.json")));
		return (JObject)((JObject)root["classes"]["_User"]).Properties().Single().Value;
	}

	// The password set at the first Facebook login is kept only in the server's password field, which clients never
	// read back; the Google Play login of another device still signs in with it.
	[Fact]
	public void FirstFacebookLoginLeavesNoReadableCopyOfThePasswordAndGooglePlayStillSignsIn()
	{
		string server, folder = Path.Combine(Path.GetTempPath(), "crabtest-" + Guid.NewGuid().ToString("N"));
		using (var host = TestGame.StartPlaying())
		{
			for (int i = 0; i < 20; i++) { host.Run("tap"); host.Run("wait 0.3"); }
			host.Run("click settingsMenuButton");
			host.Run("click settingsButton");
			host.Run("click facebookLoginButton");
			host.Run("wait 1");
			host.Run("click googlePlayLoginButton"); // links Google Play to the Facebook account
			host.Run("wait 1");
			Assert.Contains("googlePlayLoginButton/textMesh: Logged in", host.Run("look PopUpManager"));
			var user = ServerUser(host.DataFolder);
			// No field other than password may hold the same text as the password.
			Assert.DoesNotContain(user.Properties(), p => p.Name != "password" && p.Value.ToString() == (string)user["password"]);
			server = File.ReadAllText(Path.Combine(host.DataFolder, "parse_server.json"));
		}

		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "parse_server.json"), server);
		using (var host = TestGame.Boot(folder))
		{
			foreach (var command in new[] { "wait 8", "tap", "wait 50", "key Other", "click closeButton", "wait 3" }) host.Run(command);
			// The second device's Google Play login still reaches the restart offer, so the
			// account was found.
			Assert.Contains("pop-ups: MenuPopUp, SettingsPopUp, RestartPopUp", LogInWithGooglePlay(host));
		}
	}

	// Back from the background within two minutes, the game's saves reach the cloud again.
	[Fact]
	public void SavesReachTheCloudAfterAShortPause()
	{
		using var host = TestGame.StartPlaying();
		LogInWithGooglePlay(host);
		// Pauses and resumes a second later, well inside two minutes.
		EngineHost.SendApplicationPause(true);
		host.Run("wait 1");
		EngineHost.SendApplicationPause(false);
		for (int i = 0; i < 20; i++) { host.Run("tap"); host.Run("wait 0.3"); }
		int progress = PlayerSystem.Instance.Progress;
		Assert.True(progress > 1);
		// The save asked to reach the cloud, after which the server row is read.
		GameManager.Instance.SaveGame(true);
		host.Run("wait 1");
		// gameData holds JSON as a string, and its Player entry is itself a JSON string, so it is
		// parsed twice.
		var saved = JObject.Parse((string)JObject.Parse((string)ServerUser(host.DataFolder)["gameData"])["Player"]);
		Assert.Equal(progress, (int)saved["Progress"]);
	}

	[Fact]
	public void ServerGiftShowsItsPopUpOncePaysItsPearlsAndIsMarkedClaimed()
	{
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			LogInWithGooglePlay(host);
		}
		// The back office grants the player 120 pearls.
		string server = Path.Combine(folder, "parse_server.json");
		// Dates are kept as plain strings so writing the file back does not reformat them.
		var noDates = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
		var root = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(server), noDates);
		// The user id the gift row points to.
		string userId = ((JObject)root["classes"]["_User"]).Properties().First().Name;
		// The gift row is unclaimed and points to the user; giftData is itself a JSON string.
		root["classes"]["UserGifts"] = JObject.Parse("{ 'gift': { 'objectId': 'gift', 'claimed': false, 'messageType': 1, 'giftData': '[{\\'type\\': 0, \\'amount\\': 120}]', " +
			"'user': { '__type': 'Pointer', 'className': '_User', 'objectId': '" + userId + "' } } }");
		File.WriteAllText(server, root.ToString());
		Parse.ParseServer.Reset(); // the server reads its rows again

		// Two boots: the first shows the gift and pays it, the second must show no pop-up and the
		// same 120 gems, so the gift is paid only once.
		for (int run = 1; run <= 2; run++)
		{
			using var host = TestGame.Boot(folder);
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			var look = host.Run("look");
			if (run == 1)
			{
				Assert.Contains("pop-ups: GiftPopUp", look);
				Assert.Contains("GIFT(Clone)/gemText/textMesh: 120", look);
				host.Run("click GIFT(Clone)/closeButton");
				host.Run("wait 5");
				look = host.Run("look");
			}
			Assert.Contains("pop-ups: none", look);
			Assert.Equal(120, TestGame.Number(look, "playerGemText2/textMesh"));
			Assert.Equal(120, (int)PlayerSystem.Instance.Gems);
			Assert.DoesNotContain("Exception", host.Output);
		}
		root = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(server), noDates);
		// The server row is marked claimed after the gift is taken.
		Assert.True((bool)root["classes"]["UserGifts"]["gift"]["claimed"]);
	}
}
