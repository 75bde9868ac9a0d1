/*
 * Pulses the queen's dig marker until stopped from code. Negative Duration and TriggerTime mean no
 * trigger or completion callback is scheduled. Each play kills any earlier loop first, and hiding
 * kills it and resets the scale.
 */
using DG.Tweening;
using UnityEngine;

public class QueenDigEffect : VisualEffect
{
	private Sequence digTween;

	protected override float Duration { get { return -1f; } }

	protected override float TriggerTime { get { return -1f; } }

	public override void PlayEffect(System.Action onCompleteHandler = null, System.Action onTriggerHandler = null)
	{
		KillDigTween();
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		digTween = DOTween.Sequence()
			.Append(transform.DOScale(baseScale * 1.1f, 0.3f))
			.Append(transform.DOScale(baseScale, 0.3f))
			.SetLoops(-1);
	}

	protected override void Hide()
	{
		KillDigTween();
		base.Hide();
	}

	private void KillDigTween()
	{
		if (digTween != null)
		{
			digTween.Kill();
			digTween = null;
			transform.localScale = baseScale;
		}
	}
}
