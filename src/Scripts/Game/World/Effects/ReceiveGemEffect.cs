/*
 * Sends gemCount gem particles to the gem icon, each adding its share of gemAmount to the
 * displayed gems on arrival.
 */
using DG.Tweening;
using UnityEngine;

public class ReceiveGemEffect : VisualEffect
{
	public int gemAmount;
	public int gemCount;

	protected override float Duration { get { return 1.5f; } }

	protected override void AddTweens(Sequence sequence)
	{
		LaunchParticles(gemAmount, gemCount, MonoSingleton<CoinManager>.Instance.gemIcon, 0f, 360f, amount => PlayerSystem.Instance.AddDisplayedGems(amount));
		gemAmount = 0;
	}
}
