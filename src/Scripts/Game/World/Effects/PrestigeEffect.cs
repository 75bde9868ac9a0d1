/*
 * Prestige animation: grows in over 1.5 seconds, swells to 1.5 times, then shrinks to nothing by
 * three seconds. The trigger fires at 1.5 seconds, and the scale is restored when finished.
 */
using DG.Tweening;
using UnityEngine;

public class PrestigeEffect : VisualEffect
{
	protected override float Duration { get { return 3f; } }

	protected override float TriggerTime { get { return 1.5f; } }

	protected override void AddTweens(Sequence sequence)
	{
		transform.localScale = Vector3.zero;
		sequence.Insert(0f, transform.DOScale(baseScale, 1.5f).SetEase(Ease.OutBack));
		sequence.Insert(1.5f, transform.DOScale(baseScale * 1.5f, 0.5f));
		sequence.Insert(2f, transform.DOScale(Vector3.zero, 1f).SetEase(Ease.InCubic));
	}

	protected override void OnFinished()
	{
		transform.localScale = baseScale;
		base.OnFinished();
	}
}
