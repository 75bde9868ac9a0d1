/*
 * Pulses at up to 1.2 times its base scale until the player taps, then completes. Negative
 * Duration and TriggerTime leave completion to the tap handler. The handler is removed before
 * being added so replays do not stack it, and finishing or hiding removes it and resets the scale,
 * checking first that the InputManager instance is ready.
 */
using DG.Tweening;
using UnityEngine;

public class WaitForTapEffect : VisualEffect
{
	private Sequence pulseTween;

	protected override float Duration { get { return -1f; } }

	protected override float TriggerTime { get { return -1f; } }

	public override void PlayEffect(System.Action onCompleteHandler = null, System.Action onTriggerHandler = null)
	{
		StopPulse();
		base.PlayEffect(onCompleteHandler, onTriggerHandler);
		pulseTween = DOTween.Sequence()
			.Append(transform.DOScale(baseScale * 1.2f, 0.5f))
			.Append(transform.DOScale(baseScale, 0.5f))
			.SetLoops(-1);
		InputManager.Instance.OnTap -= TapHandler;
		InputManager.Instance.OnTap += TapHandler;
	}

	private void TapHandler(Vector3 position)
	{
		CompleteEffect();
	}

	protected override void OnFinished()
	{
		StopPulse();
		base.OnFinished();
	}

	protected override void Hide()
	{
		StopPulse();
		base.Hide();
	}

	private void StopPulse()
	{
		if (MonoSingleton<InputManager>.isInstanceReady)
		{
			InputManager.Instance.OnTap -= TapHandler;
		}
		if (pulseTween != null)
		{
			pulseTween.Kill();
			pulseTween = null;
			transform.localScale = baseScale;
		}
	}
}
