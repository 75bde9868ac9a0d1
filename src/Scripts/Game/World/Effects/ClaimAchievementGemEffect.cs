/*
 * Launches gem particles with the coin manager's gem icon, passing amounts to
 * PlayerSystem.AddDisplayedGems, and plays when enabled or whenever gemAmount is set above zero.
 */
using DG.Tweening;
using UnityEngine;

public class ClaimAchievementGemEffect : VisualEffect
{
	public int gemAmount;
	public int gemCount;
	public int startAngle;
	public int endAngle = 360;

	protected override float Duration { get { return 1.5f; } }

	private void OnEnable()
	{
		if (!IsPlaying)
		{
			PlayEffect();
		}
	}

	private void Update()
	{
		// Asked again while still playing
		if (gemAmount > 0)
		{
			PlayEffect();
		}
	}

	protected override void AddTweens(Sequence sequence)
	{
		LaunchParticles(gemAmount, gemCount, MonoSingleton<CoinManager>.Instance.gemIcon, startAngle, endAngle, amount => PlayerSystem.Instance.AddDisplayedGems(amount));
		// Zeroing here stops Update, which replays while gemAmount is above zero, once this has
		// run.
		gemAmount = 0;
	}
}
