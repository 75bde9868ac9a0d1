/*
 * Tests skills by buying them through the upgrade menu's power-up tab, clicking their skill
 * buttons and reading timers and state from PowerUpManager. UnlockNuke raises crabs through the
 * upgrade menu and then buys Colossal Crab levels; Wait turns a duration into a wait command with
 * half a second to spare. The talent test learns a talent, resets it for gems, quits through the
 * back key and boots again to check that level and talent were saved. Other tests check Crab
 * Swarm's damage buff on shadow crabs and that Colossal Crab harms the monster.
 */
using System;
using Xunit;

// Skills (power-ups): unlocking, activation, duration and cooldown, talents, and their save.
public class PowerUpTests
{
	/// <summary>
	/// Looked up on every access rather than kept, so it reads whatever PowerUpManager.Instance
	/// holds at the time, also in a second booted session.
	/// </summary>
	static PowerUp Nuke { get { return PowerUpManager.Instance.GetPowerUp(PowerUpManager.PowerUpType.Nuke); } }

	// Crabs to level 5 (Colossal Crab's requirement), then the skill bought up to the given level in the power-up tab.
	static void UnlockNuke(GameHost host, int level)
	{
		PlayerSystem.Instance.AddGold(100000);
		// Gold and the displayed gold are raised separately; both are set so the purchases below
		// can go through.
		PlayerSystem.Instance.AddDisplayedGold(100000);
		host.Run("click upgradeMenuButton");
		// Four clicks take the crabs from level 1 to 5, the level the skill needs.
		for (int i = 0; i < 4; i++) host.Run("click allItemsUpgradeLayout/upgradeButton");
		host.Run("click uiMenuTabButtons2");
		// Each click buys one level, so the assert checks that no click was refused.
		for (int i = 0; i < level; i++) host.Run("click listItemTemplate(Clone)/upgradeButton");
		Assert.Equal(level, Nuke.level);
	}

	/// <summary>
	/// Invariant formatting keeps a dot as the decimal sign whatever the culture; a 10-second
	/// duration gives "wait 10.5", the half second making sure the timer has run out.
	/// </summary>
	static string Wait(float seconds) { return FormattableString.Invariant($"wait {seconds + 0.5f}"); }

	[Fact]
	public void SkillStaysOffWhileLockedThenRunsItsDurationAndCoolsDown()
	{
		using var host = TestGame.StartPlaying();
		// Clicking a locked skill must not start it.
		host.Run("click skillButtons0");
		Assert.True(Nuke.IsLocked);
		Assert.False(Nuke.IsActive);

		UnlockNuke(host, 1);
		// Crab Swarm needs crabs at level 10, so at level 5 its button does nothing.
		host.Run("click skillButtons1");
		Assert.False(PowerUpManager.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.AutoSpawn));

		host.Run("click skillButtons0");
		Assert.True(Nuke.IsActive);
		// A cooldown longer than the duration means the cooldown is still running once the effect
		// ends.
		Assert.True(Nuke.ActualDuration > 0 && Nuke.ActualCooldown > Nuke.ActualDuration);
		Assert.Matches(@"skillButtons0/timeText: \d+:\d\d", host.Run("look PowerUpManager"));

		host.Run(Wait(Nuke.ActualDuration));
		Assert.False(Nuke.IsActive);
		// After waiting out the duration nearly the full cooldown remains, within 2 seconds, so
		// the cooldown counts from when the effect ends.
		Assert.True(Nuke.CooldownRemaining > Nuke.ActualCooldown - 2f, "cooldown " + Nuke.CooldownRemaining);
		Assert.Matches(@"skillButtons0/timeText: \d+:\d\d", host.Run("look PowerUpManager"));
		host.Run("click skillButtons0");
		// A click during cooldown does not restart the skill.
		Assert.False(Nuke.IsActive);

		host.Run(Wait(Nuke.CooldownRemaining));
		// After waiting the remaining cooldown it must read exactly zero, not a small leftover.
		Assert.Equal(0f, Nuke.CooldownRemaining);
		host.Run("click skillButtons0");
		Assert.True(Nuke.IsActive);
	}

	[Fact]
	public void CrabSwarmDamageBuffLeavesTheShadowCrabsWhenItEnds()
	{
		using var host = TestGame.StartPlaying();
		PlayerSystem.Instance.AddGold(1e7);
		PlayerSystem.Instance.AddDisplayedGold(1e7);
		host.Run("click upgradeMenuButton");
		for (int i = 0; i < 9; i++) host.Run("click allItemsUpgradeLayout/upgradeButton"); // crabs to level 10, Crab Swarm's requirement
		host.Run("click uiMenuTabButtons2");
		// The trailing 2 picks the second match, Crab Swarm's upgrade button.
		host.Run("click listItemTemplate(Clone)/upgradeButton 2");
		var swarm = PowerUpManager.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn);
		Assert.Equal(1, swarm.level);
		var shadow = PlayerCreatureSystem.Instance.ShadowCreatureSlots[0];
		host.Run("click skillButtons1");
		Assert.True(swarm.IsActive);
		// The first shadow crab slot gets a 50 damage increase only while the skill runs, and
		// returns to 0 when it ends.
		Assert.Equal(50, shadow.SkillDamageIncrease);
		host.Run(Wait(swarm.ActualDuration));
		Assert.False(swarm.IsActive);
		Assert.Equal(0, shadow.SkillDamageIncrease);
	}

	[Fact]
	public void TalentIsLearnedAndResetForFiftyGemsInTheDetailsPopUpAndSurvivesARestart()
	{
		string folder;
		using (var host = TestGame.StartPlaying())
		{
			folder = host.DataFolder;
			// Level 10, which the talent tests use before opening the talent choice.
			UnlockNuke(host, 10);
			host.Run("click uiMenuTabButtons1"); // the queen tutorial keeps the back key until a queen is hired
			host.Run("click listItemTemplate(Clone)/upgradeButton");
			host.Run("click uiMenuTabButtons2");
			host.Run("click talentButton");
			var look = host.Run("look POWERUP_DETAILS(Clone)");
			Assert.Contains("pop-ups: PowerUpDetailsPopUp", look);
			Assert.Contains("talentItemPrefab(Clone)/nameText: Mother", look);
			host.Run("click talentItemPrefab(Clone)");
			host.Run("click applyTalentButton");
			Assert.Equal(NukePowerUp.TalentChoice.Mother, ((NukePowerUp)Nuke).selectedTalent);
			Assert.Contains("actionBarLabel: Reset", host.Run("look POWERUP_DETAILS(Clone)"));

			// No gems: the confirmed reset changes nothing and offers gems
			host.Run("click resetTalentButton");
			host.Run("click resetTalentButton");
			Assert.Contains("NotEnoughGemPopUp", host.Run("look"));
			Assert.Equal(NukePowerUp.TalentChoice.Mother, ((NukePowerUp)Nuke).selectedTalent);
			// Escape closes the gem offer so the details pop-up can be used again.
			host.Run("key Escape");

			// 100 gems; the reset costs 50, leaving the 50 checked below.
			PlayerSystem.Instance.AddGems(100);
			PlayerSystem.Instance.AddDisplayedGems(100);
			host.Run("click resetTalentButton");
			host.Run("click resetTalentButton");
			Assert.Equal(NukePowerUp.TalentChoice.None, ((NukePowerUp)Nuke).selectedTalent);
			Assert.Equal(50, (int)PlayerSystem.Instance.Gems);
			// The assignment inside the assert refreshes look for the check on the next line.
			Assert.Contains("pop-ups: PowerUpDetailsPopUp", look = host.Run("look POWERUP_DETAILS(Clone)"));
			Assert.Contains("actionBarLabel: Choose a talent", look);

			host.Run("click talentItemPrefab(Clone)");
			// Mother is learned again so the second session can check that a talent was saved.
			host.Run("click applyTalentButton");
			// Back closes the pop-up, then the menu; the third asks to quit, which saves
			host.Run("key Escape");
			host.Run("key Escape");
			host.Run("key Escape");
			Assert.True(host.Quit);
		}

		// The second boot reads the save written on quitting; level, talent and the skill's use
		// must all survive.
		using (var host = TestGame.Boot(folder))
		{
			host.Run("wait 8");
			host.Run("tap");
			host.Run("wait 3");
			Assert.Equal(10, Nuke.level);
			Assert.Equal(NukePowerUp.TalentChoice.Mother, ((NukePowerUp)Nuke).selectedTalent);
			host.Run("click upgradeMenuButton");
			host.Run("click uiMenuTabButtons2");
			Assert.Contains("levelText: 10", host.Run("look uiPowerUpList"));
			host.Run("click skillButtons0");
			Assert.True(Nuke.IsActive);
		}
	}

	[Fact]
	public void CommanderAndGuardianTalentsAreChosenFromTheSecondAndThirdRows()
	{
		using var host = TestGame.StartPlaying();
		UnlockNuke(host, 10);
		host.Run("click talentButton");
		// The pattern allows any lines between entries but requires Mother, Commander and Guardian
		// in that order.
		Assert.Matches(@"talentItemPrefab\(Clone\)/nameText: Mother\n(.*\n)*.*talentItemPrefab\(Clone\)/nameText: Commander\n(.*\n)*.*talentItemPrefab\(Clone\)/nameText: Guardian", host.Run("look POWERUP_DETAILS(Clone)"));
		// The trailing number picks the nth talent item, so 2 is the second row and 3 below is the
		// third.
		Assert.Contains("clicked", host.Run("click talentItemPrefab(Clone) 2"));
		host.Run("click applyTalentButton");
		Assert.Equal(NukePowerUp.TalentChoice.Commander, ((NukePowerUp)Nuke).selectedTalent);

		// Exactly the 50-gem reset price.
		PlayerSystem.Instance.AddGems(50);
		PlayerSystem.Instance.AddDisplayedGems(50);
		host.Run("click resetTalentButton");
		host.Run("click resetTalentButton");
		Assert.Contains("clicked", host.Run("click talentItemPrefab(Clone) 3"));
		host.Run("click applyTalentButton");
		Assert.Equal(NukePowerUp.TalentChoice.Guardian, ((NukePowerUp)Nuke).selectedTalent);
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void ColossalCrabRunsUpAndHurtsTheMonster()
	{
		using var host = TestGame.StartPlaying();
		UnlockNuke(host, 1);
		int killed = 0;
		// Counts deaths, since a killed monster is replaced and its health alone would no longer
		// show the hit.
		MonsterSystem.Instance.OnMonsterDied += m => killed++;
		Monster monster = MonsterSystem.Instance.ActiveMonster;
		double health = monster.CurrentHealth;
		host.Run("click skillButtons0");
		host.Run("wait 2");
		// Passes if the skill killed at least one monster or lowered the first one's health.
		Assert.True(killed > 0 || monster.CurrentHealth < health, "monster health " + monster.CurrentHealth);
		Assert.DoesNotContain("Exception", host.Output);
	}
}
