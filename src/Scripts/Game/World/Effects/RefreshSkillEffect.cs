/*
 * Scales the object from twice its base scale down to base in 0.4 s, then to zero in the next 0.4
 * s, within a 0.8 s duration.
 */
using DG.Tweening;
using UnityEngine;

public class RefreshSkillEffect : VisualEffect
{
	protected override float Duration { get { return 0.8f; } }

	protected override float TriggerTime { get { return 0.4f; } }

	protected override void AddTweens(Sequence sequence)
	{
		transform.localScale = baseScale * 2f;
		sequence.Insert(0f, transform.DOScale(baseScale, 0.4f).SetEase(Ease.OutCubic));
		sequence.Insert(0.4f, transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InCubic));
	}

	protected override void OnFinished()
	{
		// The last tween leaves the scale at zero, so restore it for the next play.
		transform.localScale = baseScale;
		base.OnFinished();
	}
}
