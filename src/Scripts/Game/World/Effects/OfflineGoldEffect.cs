/*
 * Bursts 20 coin particles worth totalAmount when played, then scales in over 0.3 seconds. The
 * amount is zeroed after use so a replay does not spend it again; totals under 1 launch no coins.
 */
using DG.Tweening;
using UnityEngine;

public class OfflineGoldEffect : VisualEffect
{
	private const int COIN_COUNT = 20;

	public double totalAmount;

	protected override float Duration { get { return 1.5f; } }

	protected override void AddTweens(Sequence sequence)
	{
		if (totalAmount >= 1d)
		{
			MonoSingleton<CoinManager>.Instance.CreateCoinParticleExplosion(totalAmount, COIN_COUNT, transform.position, 1500f, 500f);
		}
		totalAmount = 0d;

		transform.localScale = Vector3.zero;
		sequence.Insert(0f, transform.DOScale(baseScale, 0.3f).SetEase(Ease.OutBack));
	}

	protected override void OnFinished()
	{
		transform.localScale = baseScale;
		base.OnFinished();
	}
}
