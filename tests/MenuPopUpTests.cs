/*
 * Drives the HUD menu and the menu pop-up's buttons through the GameHost, reading the pop-up stack
 * from the "pop-ups:" line of "look". Escape unwinds in a fixed order: the top pop-up first, then
 * the menu pop-up, then the open upgrade menu, and finally the quit dialog, which saves. The other
 * tests check settings, help and credits texts, pearls paid once per follow link and on rating,
 * statistics totals, and the more-games button, which logs a request and opens no pop-up.
 */
using System;
using UnityEngine;
using Xunit;

// HUD menu and back key, the menu pop-up's settings texts, help, credits, follow us, rate the app.
public class MenuPopUpTests
{
	[Fact]
	public void BackKeyClosesTheTopPopUpThenTheMenuThenQuitsAfterSaving()
	{
		// The host is not a using declaration, so its DataFolder can still be read after disposal
		// for the reboot below.
		var host = TestGame.StartPlaying();
		using (host)
		{
		var ui = UIManager.Instance;
		host.Run("click upgradeMenuButton");
		Assert.True(ui.CheckIsMenuOpen());
		host.Run("click uiMenuTabButtons2");
		Assert.True(ui.uiPowerUpList.activeInHierarchy);
		Assert.False(ui.uiPlayerCreatureList.activeInHierarchy);

		host.Run("click settingsMenuButton");
		host.Run("click settingsButton");
		Assert.Contains("pop-ups: MenuPopUp, SettingsPopUp", host.Run("look"));
		// Each Escape removes one layer: first SettingsPopUp, then MenuPopUp; the upgrade menu
		// stays open until the third press.
		host.Run("key Escape");
		host.Run("wait 0.5");
		Assert.Contains("pop-ups: MenuPopUp\n", host.Run("look"));
		host.Run("key Escape");
		host.Run("wait 0.5");
		Assert.Contains("pop-ups: none", host.Run("look"));
		Assert.True(ui.CheckIsMenuOpen());
		host.Run("key Escape");
		host.Run("wait 0.5");
		Assert.False(ui.CheckIsMenuOpen());
		Assert.False(host.Quit);

		// Gold is added right before quitting, so the reboot can show it was saved on quit.
		PlayerSystem.Instance.AddGold(1234);
		Assert.Contains("[Dialog] Quit the game?", host.Run("key Escape"));
		Assert.True(host.Quit);
		}
		using var again = TestGame.Boot(host.DataFolder);
		again.Run("wait 8");
		// ">=" allows gold to grow after loading.
		Assert.True(PlayerSystem.Instance.Gold >= 1234, "gold " + PlayerSystem.Instance.Gold);
	}

	[Fact]
	public void APopUpThatMinimizesBelowOpensAndClosesWithNoOtherPopUpOpen()
	{
		using var host = TestGame.StartPlaying();
		UnityEngine.Object.FindObjectOfType<MenuPopUp>(true).willMinimizeBelow = true; // as a prefab may set it
		host.Run("click settingsMenuButton");
		// The "\n" after MenuPopUp means nothing is stacked above it.
		Assert.Contains("pop-ups: MenuPopUp\n", host.Run("look"));
		host.Run("key Escape");
		host.Run("wait 0.5");
		Assert.Contains("pop-ups: none", host.Run("look"));
		host.Run("click settingsMenuButton");
		host.Run("click settingsButton");
		Assert.Contains("pop-ups: MenuPopUp, SettingsPopUp", host.Run("look"));
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void SettingsHelpAndCreditsShowTheirTexts()
	{
		using var host = TestGame.StartPlaying();
		host.Run("click settingsMenuButton");
		host.Run("click settingsButton");
		var look = host.Run("look SETTINGS(Clone)");
		Assert.Contains("versionLabel: Version : " + Application.version, look);
		// No user ID is shown before the login button is used.
		Assert.DoesNotContain("User ID", look);
		host.Run("click googlePlayLoginButton");
		host.Run("wait 1");
		host.Run("key Escape");
		host.Run("click settingsButton"); // shown from the next opening on
		Assert.Contains("userIdText: User ID: " + CloudSaveManager.Instance.UserId, host.Run("look SETTINGS(Clone)"));
		Assert.False(string.IsNullOrEmpty(CloudSaveManager.Instance.UserId));
		host.Run("key Escape");

		host.Run("click helpButton");
		look = host.Run("look HELP(Clone)");
		Assert.Contains("pop-ups: MenuPopUp, HelpPopUp", look);
		Assert.Contains("helpBodyTextMeshPrefab(Clone): Send crabs against the monsters by tapping.", look);
		Assert.Contains("helpHeaderTextMeshPrefab(Clone): Numbers", look);
		host.Run("key Escape");

		host.Run("click creditsButton");
		look = host.Run("look CREDITS(Clone)");
		Assert.Contains("pop-ups: MenuPopUp, CreditsPopUp", look);
		Assert.Contains("www.evmevan.com", look);
		Assert.Contains("Version : " + Application.version, look);
		Assert.Contains("creditsTitleTextMeshPrefab(Clone): Developed by", look);
		Assert.Contains("creditsNameTextMeshPrefab(Clone): Evmevan", look);
	}

	[Fact]
	public void FollowLinksPayTheirGemsOnceAndRatingPaysOnYes()
	{
		using var host = TestGame.StartPlaying();
		var player = PlayerSystem.Instance;
		var menu = UnityEngine.Object.FindObjectOfType<MenuPopUp>(true);
		host.Run("click settingsMenuButton");
		Assert.True(menu.freePearlTextObject.activeSelf);
		host.Run("click followUsButton");
		// The first follow link opens its page and pays 10 pearls. After the wait its free-pearl
		// badge is gone, while the others still show x10.
		Assert.Contains("OpenURL: https://facebook.example/game", host.Run("click facebookButton"));
		Assert.Equal(10, (int)player.Gems);
		host.Run("wait 3");
		var look = host.Run("look");
		Assert.DoesNotContain("facebookFreeGemText", look);
		Assert.Contains("twitterFreeGemText/textMesh: x10", look);
		Assert.Equal(10, TestGame.Number(look, "playerGemText2/textMesh"));
		// A second click on the same link pays nothing.
		host.Run("click facebookButton");
		Assert.Equal(10, (int)player.Gems);
		foreach (var link in new[] { "twitterButton", "youtubeButton", "instagramButton" })
		{
			host.Run("click " + link);
		}
		// The remaining three links add 10 each: 10 + 30 = 40.
		Assert.Equal(40, (int)player.Gems);
		Assert.DoesNotContain("Exception", host.Output);
		host.Run("key Escape");
		host.Run("key Escape");
		host.Run("click settingsMenuButton");
		// With every link claimed, the free-pearl marker is hidden on the next opening of the
		// menu.
		Assert.False(menu.freePearlTextObject.activeSelf);

		// The menu's rate button only opens the store page; the pearl count is still checked after
		// the rating pop-up below.
		Assert.Contains("OpenURL: market://", host.Run("click rateAppButton"));
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.RATE_APP); // as a fairy tap does once the gold gift was given
		// Yes on the rating pop-up opens the store and pays 20 pearls (40 to 60), and the game
		// stops asking for a rating.
		Assert.Contains("OpenURL: market://", host.Run("click RATE_APP(Clone)/yesButton"));
		Assert.Equal(60, (int)player.Gems);
		Assert.True(RewardManager.Instance.HasAskedForRating);
		Assert.False(RewardManager.Instance.ShouldAskForRating);
		host.Run("click collectButton");
		host.Run("wait 3");
		look = host.Run("look");
		Assert.Contains("pop-ups: MenuPopUp", look);
		Assert.Equal(60, TestGame.Number(look, "playerGemText2/textMesh"));
	}

	[Fact]
	public void StatisticsShowTapsKillsAndGoldAndMoreAfterMorePlay()
	{
		using var host = TestGame.StartPlaying();
		int kills = 0;
		// Kills are counted from the death event so the statistics can be compared with an
		// independent count.
		MonsterSystem.Instance.OnMonsterDied += m => kills++;
		double gold = 0;
		for (int round = 1; round <= 2; round++)
		{
			for (int i = 0; i < 20; i++)
			{
				host.Run("tap");
				host.Run("wait 0.3");
			}
			host.Run("wait 3");
			host.Run("click settingsMenuButton");
			host.Run("click statisticsButton");
			var look = host.Run("look");
			Assert.Contains("pop-ups: MenuPopUp, StatisticsPopUp", look);
			// Totals are cumulative across rounds: 20 taps after round one and 40 after round two.
			Assert.Equal(20 * round, TestGame.Number(look, "totalClicksText"));
			Assert.Equal(kills, TestGame.Number(look, "totalMonsterKillsText"));
			Assert.True(kills >= 2 * round, "kills " + kills);
			// Nothing is spent, so the all-time gold equals the gold held, and it must grow each
			// round.
			Assert.Equal(TestGame.Number(look, "playerGoldText/textMesh"), TestGame.Number(look, "totalGoldText"));
			Assert.True(TestGame.Number(look, "totalGoldText") > gold);
			gold = TestGame.Number(look, "totalGoldText");
			host.Run("key Escape");
			host.Run("key Escape");
		}
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void MoreGamesAsksTheAdNetworkForMoreApps()
	{
		using var host = TestGame.StartPlaying();
		host.Run("click settingsMenuButton");
		Assert.DoesNotContain("More Apps", host.Output);
		// The button's effect is a log line; no pop-up is pushed.
		Assert.Contains("[Chartboost] More Apps shown", host.Run("click moreGamesButton"));
		Assert.Contains("pop-ups: MenuPopUp\n", host.Run("look"));
		Assert.DoesNotContain("Exception", host.Output);
	}
}
