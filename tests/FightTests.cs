using System.Linq;
using UnityEngine;
using Xunit;

// The monster fights back: its tongue catches crabs during an attack, a boss's death blast kills crabs near it.
public class FightTests
{
	static int BloodStains() { return Object.FindObjectsOfType<VisualEffect>().Count(v => v.gameObject.activeInHierarchy && v.name.Contains("BloodStain")); }

	[Fact]
	public void TongueCatchesCrabsAndBossDeathBlastKillsCrabsNearIt()
	{
		using var host = TestGame.StartPlaying();
		var tongue = GameManager.Instance.tongue;
		var detector = tongue.detectors[0].transform;
		Creature caught = null;
		// This taps for up to 20 s of game time until a crab hangs under the tongue's first
		// detector.
		for (int i = 0; i < 400 && caught == null; i++)
		{
			host.Run("tap");
			host.Run("wait 0.05");
			caught = Object.FindObjectsOfType<Creature>().FirstOrDefault(c => c.transform.IsChildOf(detector));
		}
		Assert.NotNull(caught);
		Assert.True(tongue.IsAttacking);
		// A caught crab is Disabled while the tongue holds it.
		Assert.Equal(Creature.State.Disabled, caught.currentState);
		host.Run("wait 2");
		Assert.False(tongue.IsAttacking);
		Assert.False(caught.transform.IsChildOf(detector)); // let go when the attack ended

		// Step 10 is a mini-boss; crabs sent at it are near it when it dies.
		PlayerSystem.Instance.IncreaseProgress(9 - PlayerSystem.Instance.Progress);
		Monster boss = null;
		// Any monster that is not Normal counts as the boss.
		MonsterSystem.Instance.OnMonsterDied += m => { if (m.type != Monster.Type.Normal) boss = m; };
		for (int i = 0; i < 1000 && boss == null; i++)
		{
			host.Run("tap");
			host.Run("wait 0.05");
		}
		Assert.NotNull(boss);
		host.Run("wait 0.3");
		Assert.True(GameManager.Instance.monsterDeathExplosionEffect.activeSelf);
		// Each crab killed by the blast leaves an active BloodStain effect.
		Assert.True(BloodStains() > 0, "no crab was killed by the blast");
		Assert.DoesNotContain("Exception", host.Output);
	}

	[Fact]
	public void DodgedCrabShowsTheDodgeText()
	{
		using var host = TestGame.StartPlaying();
		string look = "";
		// Keeps tapping until a dodge text shows, for at most 300 taps.
		for (int i = 0; i < 300 && !look.Contains("DodgeText/DodgeText"); i++)
		{
			host.Run("tap");
			host.Run("wait 0.1");
			look = host.Run("look DodgeText");
		}
		Assert.Contains("ObjectPoolManager/DodgeText/DodgeText: Dodge", look);
	}
}
