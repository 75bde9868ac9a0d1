/*
 * Plays the shop and achievements menus through host commands from a fresh first run, where the
 * player starts with no gold and no gems. Real-money purchases go through BillingStore, which
 * answers unpaid until a product is marked paid with MarkPaidForTest. On the unpaid path, both the
 * stored gems and the gem text must stay unchanged. Where a test needs gems, it seeds both the
 * real and the displayed counts so the UI agrees from the start. Several tests also check the host
 * output for exceptions.
 */
using Xunit;

// Buying in the shop tab (gem perks, the not-enough-gems path, real money) and claiming achievements.
public class ShopAndAchievementTests
{
	[Fact]
	public void ShopTakesGemsForPerksAsksForMoreAndGrantsRealMoneyItemsOnlyWhenPaid()
	{
		using var host = TestGame.StartPlaying();
		host.Run("click upgradeMenuButton");
		// Tab index 4 of the menu is the shop, as the look at uiShop below confirms.
		Assert.Contains("clicked", host.Run("click uiMenuTabButtons4"));
		host.Run("wait 1");
		var look = host.Run("look uiShop");
		Assert.Contains("nameText: Golden Ray", look);
		Assert.Contains("buyWithGemButton/costIconText/textMesh: 50", look);
		Assert.Contains("buyWithRealMoneyButton/costIconText/textMesh: $0.99", look);

		// Golden Ray (50 gems) with no gems: the not-enough-gems pop-up offers pearls, nothing is bought.
		host.Run("click buyWithGemButton");
		look = host.Run("look");
		Assert.Contains("pop-ups: NotEnoughGemPopUp", look);
		Assert.Contains("NOT_ENOUGH_GEM(Clone)/items0/descriptionText: Handful of Pearls", look);
		Assert.Contains("NOT_ENOUGH_GEM(Clone)/items1/descriptionText: Treasury of Pearls", look);
		Assert.Contains("Nothing to click", host.Run("click NOT_ENOUGH_GEM(Clone)/items2/buyButton")); // two offers only
		// Gold also stays at 0: the failed purchase grants nothing at all.
		Assert.Equal(0, PlayerSystem.Instance.Gold);
		host.Run("key Escape");
		Assert.Contains("pop-ups: none", host.Run("look"));

		// 100 pearls for $0.99: the store answers unpaid, so nothing comes; once paid, the pearls come.
		Assert.Contains("not paid", host.Run("click buyWithRealMoneyButton") + host.Run("wait 2"));
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
		// Marks the product behind the $0.99 button as paid, so the next click goes through.
		BillingStore.MarkPaidForTest("com.evmevan.crabwar.gems1");
		host.Run("click buyWithRealMoneyButton");
		host.Run("wait 5");
		Assert.Equal(100, (int)PlayerSystem.Instance.Gems);
		// The gem text is checked as well as the stored count, so both must have reached 100.
		Assert.Equal(100, TestGame.Number(host.Run("look"), "playerGemText2/textMesh"));

		// With the 100 pearls it is bought: 50 go, the ray's 500 gold comes down as coins.
		host.Run("click buyWithGemButton");
		// The long wait lets the falling coins land before the gold text is read; 500 is the whole
		// gift on a purse that held 0.
		host.Run("wait 10");
		look = host.Run("look");
		Assert.Contains("pop-ups: none", look);
		// 100 − 50 = 50 gems left.
		Assert.Equal(50, (int)PlayerSystem.Instance.Gems);
		Assert.Equal(50, TestGame.Number(look, "playerGemText2/textMesh"));
		Assert.Equal(500, TestGame.Number(look, "playerGoldText/textMesh"));
	}

	[Fact]
	public void KillerCrabInTheThirdShopRowKillsTheMonsterForItsGems()
	{
		using var host = TestGame.StartPlaying();
		// With 100 gems on both sides, the final text of 70 means the third-row item costs 100 −
		// 70 = 30 gems.
		PlayerSystem.Instance.AddGems(100);
		PlayerSystem.Instance.AddDisplayedGems(100);
		host.Run("click upgradeMenuButton");
		host.Run("click uiMenuTabButtons4");
		host.Run("wait 1");
		int progress = PlayerSystem.Instance.Progress;
		// The trailing 3 picks the third buy button.
		Assert.Contains("clicked", host.Run("click buyWithGemButton 3"));
		host.Run("wait 3");
		var look = host.Run("look");
		Assert.Equal(70, TestGame.Number(look, "playerGemText2/textMesh"));
		// Progress rises by exactly one: a single monster is killed.
		Assert.Equal(progress + 1, PlayerSystem.Instance.Progress);
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void RestorePurchasesAsksTheStoreWhichFindsNothing()
	{
		using var host = TestGame.StartPlaying();
		host.Run("click upgradeMenuButton");
		host.Run("click uiMenuTabButtons4");
		// The click itself reports the store's answer; the message pop-up follows after the wait.
		Assert.Contains("nothing to restore", host.Run("click restorePurchasesListItem/restoreButton"));
		host.Run("wait 1");
		Assert.Contains("pop-ups: GeneralMessagePopUp", host.Run("look"));
		Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void AchievementReachedFromAStatisticIsClaimedForItsGems()
	{
		using var host = TestGame.StartPlaying();
		// Ten kills meet the first Monster Hunter level at once, so its bar shows Claim.
		StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills, 10);
		host.Run("click settingsMenuButton");
		Assert.Contains("clicked", host.Run("click achievementsButton"));
		host.Run("wait 1");
		var look = host.Run("look achievementList");
		Assert.Contains("pop-ups: MenuPopUp, AchievementsPopUp", look);
		// Since . does not match a newline, each .* only spans the path prefix on the next line,
		// so the four fields must sit on consecutive lines in this order.
		Assert.Matches(@"nameText: Monster Hunter\n.*descriptionText: Defeat 10 monsters\n.*progressBarText: Claim\n.*rewardText: 5\n", look);
		Assert.Contains("progressBarText: 0 / 1\n", look);

		Assert.Contains("clicked", host.Run("click claimButton"));
		host.Run("wait 3");
		Assert.Equal(5, (int)PlayerSystem.Instance.Gems);
		look = host.Run("look ACHIEVEMENTS(Clone)");
		Assert.Contains("achievementsPopUpGemText/textMesh: 5", look);
		// After the claim the next level appears, with the 10 kills already counted towards 100.
		Assert.Matches(@"descriptionText: Defeat 100 monsters\n.*progressBarText: 10 / 100\n", look);
		host.Run("click claimButton"); // a claimed level gives nothing more
		Assert.Equal(5, (int)PlayerSystem.Instance.Gems);
	}

	[Fact]
	public void EvmevanCrabOfferComesPast350MetresWithItsTimerAndStaysUnpaid()
	{
		using var host = TestGame.StartPlaying();
		var player = PlayerSystem.Instance;
		// Clicked before the distance is reached, it opens nothing.
		host.Run("click evmevanCrabOfferButton");
		Assert.Contains("pop-ups: none", host.Run("look"));
		// Adds 349 to progress, then taps carry it past 350; the loop stops at 351 or after 100
		// taps.
		player.IncreaseProgress(349);
		for (int i = 0; i < 100 && player.Progress < 351; i++)
		{
			host.Run("tap");
			host.Run("wait 0.2");
		}
		host.Run("wait 2");
		Assert.True(UIManager.Instance.evmevanCrabOfferButton.IsEnabled);
		host.Run("click evmevanCrabOfferButton");
		host.Run("wait 2");
		var look = host.Run("look EVMEVAN_CRAB_LIMITED_OFFER(Clone)");
		Assert.Contains("pop-ups: EvmevanCrabOfferPopUp", look);
		Assert.Contains("priceText: $9.99", look);
		Assert.Contains("timeLabel: Offer ends in", look);
		// Just under 72 hours left, with the last seconds digit left open because time passes
		// during the waits.
		Assert.Contains("timeText: 71:59:5", look);

		Assert.Contains("not paid", host.Run("click buyButton") + host.Run("wait 2"));
		// After the unpaid answer the special crab stays locked, no gems are granted, and the
		// offer pop-up stays open.
		Assert.True(SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked);
		Assert.Equal(0, (int)player.Gems);
		Assert.Contains("pop-ups: EvmevanCrabOfferPopUp", host.Run("look"));
		Assert.DoesNotContain("Exception", host.Output);
	}
}
