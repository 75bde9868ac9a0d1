/*
 * Drives crab evolution, artifacts and crystals through the GameHost command interface, checking
 * both model state and the text that the "look" command reports. Each test starts from
 * TestGame.StartPlaying and grants gold or relics straight on PlayerSystem, raising the displayed
 * counterpart too so the HUD agrees with the model. Clicks are followed by "wait" steps so
 * animations and pop-ups settle before any assertion. The helpers open the upgrade menu before
 * touching a tab or an upgrade button, because those buttons are clicked by path inside that menu.
 * The refund test quits and reboots from the same data folder to check that saved artifact state
 * reloads unchanged.
 */
using System.Linq;
using Xunit;

// Crab evolution, artifacts bought, upgraded and sold with relics, and crystals with their set bonus.
public class EvolutionArtifactCrystalTests
{
	/// <summary>
	/// Each click buys one level for the first crab row, so callers add gold and open the upgrade
	/// menu first; the tests use nine clicks to reach the level-10 evolution tier.
	/// </summary>
	static void UpgradeCrabs(GameHost host, int times)
	{
		for (int i = 0; i < times; i++) host.Run("click allItemsUpgradeLayout/upgradeButton");
	}

	// Shown damage is rounded: ratios within 3%
	static void Near(double expected, double actual) { Assert.InRange(actual, expected * 0.97, expected * 1.03); }

	// Relics come once the artifact tab is open (the first-relic tutorial otherwise opens the menu itself)
	static void OpenArtifactTab(GameHost host, int relics)
	{
		// Menu tab button 3 is the artifact tab, and the upgrade menu must be open for it to be
		// clickable.
		host.Run("click upgradeMenuButton");
		host.Run("click uiMenuTabButtons3");
		// Both the held and the displayed relic counts are raised so the model and the HUD counter
		// start equal; the tests assert on the model value.
		PlayerSystem.Instance.AddRelics(relics);
		PlayerSystem.Instance.AddDisplayedRelics(relics);
	}

	[Fact]
	public void KrillEvolvesIntoTheChosenBranchAtLevelTenAndTheLevelTwentyFiveTierPaysARelic()
	{
		using var host = TestGame.StartPlaying();
		PlayerSystem.Instance.AddGold(1e9);
		PlayerSystem.Instance.AddDisplayedGold(1e9);
		host.Run("click upgradeMenuButton");
		// Nine upgrades bring Krill to level 10, where the evolve button offers two branches; the
		// one-second wait lets the choice list appear before it is read.
		UpgradeCrabs(host, 9);
		host.Run("click evolveButton");
		host.Run("wait 1");
		var look = host.Run("look uiPlayerCreatureList");
		Assert.Contains("evolutionChoices0/evolutionName: Swift Krill", look);
		Assert.Contains("evolutionChoices1/evolutionName: Armored Krill", look);

		// Choice index 1 is Armored Krill. After the evolution animation the row shows its dodge,
		// the next tier's "Level 25" gate, and still no relic.
		host.Run("click evolutionChoices1/uiItem");
		host.Run("wait 3");
		look = host.Run("look uiPlayerCreatureList");
		Assert.Contains("nameText: Krill : Armored Krill", look);
		Assert.Contains("dodgeText: 10%", look);
		Assert.Contains("evolveButton/disabledText2: Level 25", look);
		Assert.Equal(0, (int)PlayerSystem.Instance.Relics);

		// Fifteen more upgrades bring Krill from 10 to 25. Evolving there with choice 0 pays the
		// first relic, seen in both the model and the HUD text. The slot keeps one selection per
		// tier, so {1, 0} records choice 1 at level 10 and choice 0 at level 25.
		UpgradeCrabs(host, 15);
		host.Run("click evolveButton");
		host.Run("wait 1");
		host.Run("click evolutionChoices0/uiItem");
		host.Run("wait 4");
		Assert.Equal(1, (int)PlayerSystem.Instance.Relics);
		Assert.Contains("playerRelicsText2/textMesh: 1", host.Run("look playerRelicsText2"));
		Assert.Equal(new[] { 1, 0 }, ((PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[0]).EvolutionSelections);
	}

	[Fact]
	public void ArtifactIsBoughtForItsRelicCostAndListedOwnedAndNotWithoutRelics()
	{
		using var host = TestGame.StartPlaying();
		// Four relics: the first artifact costs 1 and leaves 3, and the shown price of the next
		// one becomes 3.
		OpenArtifactTab(host, 4);
		host.Run("wait 1");
		Assert.Contains("buyArtifactButton/costIconText/textMesh: 1", host.Run("look buyArtifactButton"));
		host.Run("click buyArtifactButton");
		host.Run("wait 3");
		// The test does not fix which artifact is bought, so it is found as the single artifact at
		// level 1 across all sets; Single fails if none or several are owned.
		var owned = ArtifactManager.Instance.AllArtifactSets.SelectMany(s => s.artifacts).Single(a => a.Level == 1);
		Assert.Equal(3, (int)PlayerSystem.Instance.Relics);
		var look = host.Run("look uiArtifactList");
		Assert.Contains("enabledLayerLayout/nameText: " + owned.Name, look);
		Assert.Contains("enabledLayerLayout/levelText: Level 1", look);
		Assert.Contains("buyArtifactButton/costIconText/textMesh: 3", host.Run("look buyArtifactButton"));

		// The first of these clicks spends the remaining 3 relics. The second finds 0 relics and
		// buys nothing, so the count stays 2 and the relics stay 0.
		host.Run("click buyArtifactButton");
		host.Run("click buyArtifactButton");
		host.Run("wait 3");
		Assert.Equal(2, ArtifactManager.Instance.ArtifactsCount);
		Assert.Equal(0, (int)PlayerSystem.Instance.Relics);
	}

	[Fact]
	public void ArtifactTabShowsEachFamilysArtifactDamage()
	{
		using var host = TestGame.StartPlaying();
		// 1000 relics are far more than eight purchases need.
		OpenArtifactTab(host, 1000);
		host.Run("wait 1");
		// Before any purchase each family shows +0%.
		Assert.Contains("artifactDamageText1: Krill : +0%", host.Run("look artifactDamageListItem"));
		for (int i = 0; i < 8; i++) { host.Run("click buyArtifactButton"); host.Run("wait 3"); }
		Assert.Equal(8, ArtifactManager.Instance.ArtifactsCount);
		// each family has its shell and pearl, +10% each
		var look = host.Run("look artifactDamageListItem");
		Assert.Contains("artifactDamageText1: Krill : +20%", look);
		Assert.Contains("artifactDamageText2: Crab : +20%", look);
		Assert.Contains("artifactDamageText3: Lobster : +20%", look);
		// host.Output is the accumulated log; any logged exception text fails the test.
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void ArtifactUpgradesFromTheListAndItsPopUpAndSellsForPearlsRefundingItsRelics()
	{
		using var host = TestGame.StartPlaying();
		// 10000 relics cover the eight purchases and both upgrades. The buys are clicked without
		// waits in between and settle together in the single wait that follows.
		OpenArtifactTab(host, 10000);
		for (int i = 0; i < 8; i++) host.Run("click buyArtifactButton");
		host.Run("wait 3");
		Assert.Equal(8, ArtifactManager.Instance.ArtifactsCount);
		double relics = PlayerSystem.Instance.Relics;
		// TestGame.Number reads the number after a label in the look text. The price shown on the
		// first row's upgrade button must be exactly what the click removes; "relics -= cost"
		// updates the running total and the expected value at once.
		double cost = TestGame.Number(host.Run("look enabledLayerLayout"), "upgradeButton/costIconText/textMesh");
		host.Run("click enabledLayerLayout/upgradeButton");
		Assert.Equal(relics -= cost, PlayerSystem.Instance.Relics);

		// Opens the details pop-up of the first artifact, which is the one just upgraded to level
		// 2 from the list.
		host.Run("click artifactItemPrefab(Clone)");
		var look = host.Run("look ARTIFACT_DETAILS(Clone)");
		Assert.Contains("pop-ups: ArtifactPopUp", look);
		Assert.Contains("levelNumberText: Level 2", look);
		// The artifact's name is kept so that, after it is sold, it can be found among the unowned
		// entries in the disabled layer of the list.
		string name = look.Split('\n').Single(l => l.Contains("artifactNameText: ")).Split(": ")[1].Trim();
		cost = TestGame.Number(look, "ARTIFACT_DETAILS(Clone)/upgradeButton/costIconText/textMesh");
		host.Run("click upgradeButton");
		Assert.Equal(relics - cost, PlayerSystem.Instance.Relics);
		look = host.Run("look ARTIFACT_DETAILS(Clone)");
		Assert.Contains("levelNumberText: Level 3", look);
		// The refund is the N in "+N relics"; pearls is the sell price read from the sell button.
		double refund = double.Parse(System.Text.RegularExpressions.Regex.Match(look, @"relicsUsed/textMesh: \+(\d+) relics").Groups[1].Value);
		double pearls = TestGame.Number(look, "sellButton/costIconText/textMesh");

		// Sell asks to confirm; without pearls it offers pearls and keeps the artifact
		host.Run("click sellButton");
		// The second click confirms the sale. With no pearls the not-enough pop-up opens instead,
		// the artifact count stays 8, and Escape dismisses that pop-up.
		host.Run("click sellButton");
		Assert.Contains("NotEnoughGemPopUp", host.Run("look"));
		Assert.Equal(8, ArtifactManager.Instance.ArtifactsCount);
		host.Run("key Escape");

		PlayerSystem.Instance.AddGems(100);
		PlayerSystem.Instance.AddDisplayedGems(100);
		// Relics are read again right before the paid sale so the refund is measured on its own.
		relics = PlayerSystem.Instance.Relics;
		host.Run("click sellButton");
		host.Run("click sellButton");
		host.Run("wait 3");
		Assert.Equal(7, ArtifactManager.Instance.ArtifactsCount);
		// Selling returns exactly the refund shown, takes exactly the shown pearl price from the
		// 100, closes every pop-up, and moves the artifact's name to the disabled list.
		Assert.Equal(relics + refund, PlayerSystem.Instance.Relics);
		Assert.Equal(100 - pearls, PlayerSystem.Instance.Gems);
		Assert.Contains("pop-ups: none", host.Run("look"));
		Assert.Contains("disabledLayerLayout/nameTextDisabled: " + name, host.Run("look uiArtifactList"));
		Assert.DoesNotContain("Exception", host.Output);
	}

	static string ArtifactRefund(GameHost host)
	{
		// Opens the first artifact's pop-up and returns the trimmed text after
		// "relicsUsed/textMesh: ", compared as a plain string across sessions.
		host.Run("click artifactItemPrefab(Clone)");
		var look = host.Run("look relicsUsed");
		Assert.Contains("pop-ups: ArtifactPopUp", look);
		return System.Text.RegularExpressions.Regex.Match(look, @"relicsUsed/textMesh: (.*)").Groups[1].Value.Trim();
	}

	[Fact]
	public void ArtifactRefundIsTheSameAfterTwoRestarts()
	{
		string folder, refund;
		using (var host = TestGame.StartPlaying())
		{
			// 100 relics cover the four purchases.
			OpenArtifactTab(host, 100);
			for (int i = 0; i < 4; i++) host.Run("click buyArtifactButton");
			host.Run("wait 3");
			refund = ArtifactRefund(host);
			// The refund must be a positive whole number of relics, so an empty or zero value
			// would fail.
			Assert.Matches(@"^\+[1-9]\d* relics$", refund);
			// Quitting saves the game; the folder is kept for the two reboots below.
			host.Run("quit");
			folder = host.DataFolder;
		}
		for (int restart = 0; restart < 2; restart++)
		{
			using var host = TestGame.Boot(folder);
			// Boot wait, a tap and a settle wait get into play, then the upgrade menu and the
			// artifact tab are opened as before.
			foreach (var command in new[] { "wait 8", "tap", "wait 3", "click upgradeMenuButton", "click uiMenuTabButtons3", "wait 1" }) host.Run(command);
			// The same text after each of two reloads shows the refund survives repeated save and
			// load without drifting.
			Assert.Equal(refund, ArtifactRefund(host));
			host.Run("quit");
			Assert.DoesNotContain("Exception", host.Output);
		}
	}

	[Fact]
	public void CrystalAddsTenPercentToItsFamilyAndACompleteSetMultipliesItsDamage()
	{
		using var host = TestGame.StartPlaying();
		PlayerSystem.Instance.AddGold(1e9);
		PlayerSystem.Instance.AddDisplayedGold(1e9);
		host.Run("click upgradeMenuButton");
		UpgradeCrabs(host, 9);
		var krill = PlayerCreatureSystem.Instance.CreatureSlots[0];
		// Damage at level 10 with no crystals is the baseline for every ratio below.
		double damage = krill.FinalDamage;

		var crystals = CrystalManager.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Amethyst);
		// The random crystal may or may not be an amethyst, and it may even be crystals[0] itself,
		// so the expectations below branch on it.
		var first = CrystalManager.Instance.GetRandomNewCrystal();
		CrystalManager.Instance.AcquireCrystal(first);
		CrystalManager.Instance.AcquireCrystal(crystals[0]);
		host.Run("wait 1");
		Assert.Equal(2, CrystalManager.Instance.TotalCrystalCount);
		// Amethysts count toward Krill. Example: a random amethyst gives two Krill crystals, and
		// the expected damage ratio is 1 + 2/10 = 1.2; any other type gives 1.1.
		int krillCrystals = first.crystalType == CrystalManager.CrystalType.Amethyst ? 2 : 1;
		Near(1 + krillCrystals / 10.0, krill.FinalDamage / damage);

		host.Run("click settingsMenuButton");
		host.Run("click crystalsButton");
		var look = host.Run("look CRYSTAL(Clone)");
		Assert.Contains("pop-ups: MenuPopUp, CrystalsPopUp", look);
		// The first amethyst slot shows 2 when the random crystal has the same index as
		// crystals[0], else 1.
		Assert.Contains("set1Items0/amountText: " + (first.crystalIndex == crystals[0].crystalIndex ? 2 : 1), look);
		Assert.Contains("set1CrystalEffectText: Each crystal: +" + krillCrystals * 10 + "% Krill damage", look);
		Assert.Contains("set1SetEffectText: Sets: x1 damage (next x5)", look);
		host.Run("click closeButton"); // the first-crystal tutorial holds the back button: its trigger comes with a reward's particles
		// The "\n" after MenuPopUp proves nothing is stacked above it.
		Assert.Contains("pop-ups: MenuPopUp\n", host.Run("look"));

		// One of each amethyst: a set, shown as x5 and applied as x5
		CrystalManager.Instance.AcquireCrystal(crystals.Skip(1).ToArray());
		host.Run("wait 1");
		// A full amethyst set multiplies damage by 5 on top of the summed crystal bonus. Example:
		// a total of 40 gives (1 + 0.4) * 5 = 7.0 times the baseline.
		int total = CrystalManager.Instance.GetCrystalBonusDamageStatAmount(CrystalManager.CrystalType.Amethyst);
		Near((1 + total / 100.0) * 5, krill.FinalDamage / damage);
		host.Run("click crystalsButton");
		look = host.Run("look CRYSTAL(Clone)");
		Assert.Contains("set1SetProgressText: Krill sets: 1", look);
		Assert.Contains("set1SetEffectText: Sets: x5 damage (next x10)", look);
	}

	// Krill to level 10, evolved into Armored Krill in the crab tab.
	static void EvolveArmoredKrill(GameHost host)
	{
		// Gold for the nine upgrades and the evolution, raised in both model and display.
		PlayerSystem.Instance.AddGold(1e9);
		PlayerSystem.Instance.AddDisplayedGold(1e9);
		host.Run("click upgradeMenuButton");
		UpgradeCrabs(host, 9);
		host.Run("click evolveButton");
		host.Run("wait 1");
		host.Run("click evolutionChoices1/uiItem");
		host.Run("wait 3");
	}

	[Fact]
	public void CrabDetailsListItsEvolutionsAndOneOpensItsDetails()
	{
		using var host = TestGame.StartPlaying();
		EvolveArmoredKrill(host);
		// Opens the crab row's details pop-up.
		host.Run("click layoutContainerSizer/listItemTemplate(Clone)");
		var look = host.Run("look PLAYER_CREATURE_DETAILS(Clone)");
		Assert.Contains("pop-ups: PlayerCreatureDetailsPopUp", look);
		// One of three evolution stages is chosen, which the pop-up counts as 2/3.
		Assert.Contains("evolutionStageCountText: 2/3", look);
		host.Run("click evolutionItems1"); // the second tier's evolution is not chosen yet
		Assert.DoesNotContain("evolutionDetailsNameText", host.Run("look PLAYER_CREATURE_DETAILS(Clone)"));

		host.Run("click evolutionItems0");
		look = host.Run("look PLAYER_CREATURE_DETAILS(Clone)");
		// The chosen level-10 evolution lists its own stats, which differ from the 10% dodge the
		// crab row shows.
		Assert.Contains("evolutionDetailsNameText: Armored Krill", look);
		Assert.Contains("evolutionDetailsStatsText0: Creature Dodge Chance +5%", look);
		Assert.Contains("evolutionDetailsStatsText1: Creature Damage +20%", look);
	}

	[Fact]
	public void EvolutionBookCountsEachFamilyAndShowsTheEvolutionsSeen()
	{
		using var host = TestGame.StartPlaying();
		EvolveArmoredKrill(host);
		host.Run("click settingsMenuButton");
		host.Run("click evolutionButton");
		var look = host.Run("look EVOLUTIONS(Clone)");
		// After one evolution Krill has seen 1 of its 6 evolutions, and Lobster has seen none.
		Assert.Contains("familyCountText0: Krill: 1/6 evolutions", look);
		Assert.Contains("familyCountText2: Lobster: 0/6 evolutions", look);
		// The family bonus stays +0% until two evolutions are seen.
		Assert.Contains("familyBonusDamageText0: Bonus: +0% damage (at 2: +5%)", look);
		// The unseen Swift Krill shows as ???, while the seen Armored Krill is named.
		Assert.Contains("tabs0/amethystItems0/nameText: ???", look);
		Assert.Contains("tabs0/amethystItems1/nameText: Armored Krill", look);

		host.Run("click amethystItems1");
		Assert.Contains("evolutionDataInfoStatsText0: Creature Dodge Chance +5%", host.Run("look evolutionDataInfoObject"));
	}
}
