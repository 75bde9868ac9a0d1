/*
 * Base class for timed visual effects built on a DOTween sequence. PlayEffect captures the base
 * scale once, activates the object and lets subclasses add tweens, then schedules the trigger and
 * completion callbacks. A negative Duration leaves completion to code such as StopEffect or
 * CompleteEffect. The particle helpers launch pooled ExplosionParticle children and pay each one's
 * share out when it arrives or when the effect is disabled.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class VisualEffect : MonoBehaviour
{
	/// <summary>
	/// Raised on natural completion and by StopEffect if it was playing; the per-play handler runs
	/// only on natural completion.
	/// </summary>
	public event Action OnComplete;

	protected Sequence sequence;
	/// <summary>
	/// Taken from the local scale at the first play and reused afterwards.
	/// </summary>
	protected Vector3 baseScale = Vector3.one;

	private bool isPlaying;
	private bool hasBaseScale;
	private Action onCompleteHandler;
	private List<ExplosionParticle> particles = new List<ExplosionParticle>();
	/// <summary>
	/// Maps each particle in flight to the credit it owes; being listed also marks it as in use.
	/// </summary>
	private Dictionary<ExplosionParticle, Action> flyingParticles = new Dictionary<ExplosionParticle, Action>();

	protected bool IsPlaying { get { return isPlaying; } }

	// Seconds until the effect completes by itself; negative: it runs until stopped or completed from code.
	protected virtual float Duration { get { return 1f; } }

	/// <summary>
	/// Defaults to halfway, e.g. 0.5 for a one-second effect; a negative Duration gives a negative
	/// trigger time, which schedules no trigger.
	/// </summary>
	protected virtual float TriggerTime { get { return Duration * 0.5f; } }

	public virtual void PlayEffect(Action onCompleteHandler = null, Action onTriggerHandler = null)
	{
		// Killing first stops a restarted effect from firing the old play's callbacks; the old
		// completion handler is dropped without being called.
		KillSequence();

		if (!hasBaseScale)
		{
			baseScale = transform.localScale;
			hasBaseScale = true;
		}

		this.onCompleteHandler = onCompleteHandler;
		isPlaying = true;
		// Set before activation so OnEnable overrides read IsPlaying as true.
		gameObject.SetActive(true);

		sequence = DOTween.Sequence();
		AddTweens(sequence);

		if (TriggerTime >= 0f)
		{
			sequence.InsertCallback(TriggerTime, () =>
			{
				OnTrigger();
				if (onTriggerHandler != null)
				{
					onTriggerHandler();
				}
			});
		}

		if (Duration >= 0f)
		{
			sequence.InsertCallback(Duration, CompleteEffect);
		}
	}

	public virtual void StopEffect()
	{
		// Kept so OnComplete only fires when an actual play was interrupted.
		bool wasPlaying = isPlaying;

		KillSequence();
		isPlaying = false;
		onCompleteHandler = null;
		Hide();

		if (wasPlaying && OnComplete != null)
		{
			OnComplete();
		}
	}

	protected void CompleteEffect()
	{
		// Guards against completing twice, e.g. a tap arriving after a stop.
		if (!isPlaying)
		{
			return;
		}

		// Only nulled, not killed, since this runs as a callback of that sequence.
		sequence = null;
		isPlaying = false;
		OnFinished();

		Action handler = onCompleteHandler;
		onCompleteHandler = null;
		if (handler != null)
		{
			handler();
		}

		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	protected virtual void AddTweens(Sequence sequence)
	{
	}

	protected virtual void OnTrigger()
	{
	}

	protected virtual void OnFinished()
	{
		gameObject.SetActive(false);
	}

	protected virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	protected void KillSequence()
	{
		if (sequence != null)
		{
			sequence.Kill();
			sequence = null;
		}
	}

	#region Particles

	// Sends count particles from this effect to target, splitting totalAmount among them; onArrived gets each one's share.
	protected void LaunchParticles(int totalAmount, int count, Transform target, float startAngle, float endAngle, Action<int> onArrived)
	{
		// Never more particles than units: 3 gems across 10 particles launches 3; a total of 0
		// launches none.
		count = Mathf.Min(count, totalAmount);

		for (int i = 0; i < count; i++)
		{
			// Spreads the remainder over the first particles: 7 across 3 gives 3, 2, 2.
			int amount = totalAmount / count + (i < totalAmount % count ? 1 : 0);
			ExplosionParticle particle = GetFreeParticle();

			particle.transform.position = transform.position;
			particle.SetTarget(target);
			// Random angle around the z axis, measured from up.
			Vector3 direction = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward) * Vector3.up;
			particle.SetExplosion(direction, UnityEngine.Random.Range(600f, 1000f));

			flyingParticles[particle] = () => onArrived(amount);
			// Unsubscribed again in ParticleTargetReached.
			particle.OnTargetReached += ParticleTargetReached;
			particle.gameObject.SetActive(true);
		}
	}

	private ExplosionParticle GetFreeParticle()
	{
		foreach (ExplosionParticle particle in particles)
		{
			// Skips destroyed entries and any particle still active or owed a credit.
			if (particle != null && !particle.gameObject.activeSelf && !flyingParticles.ContainsKey(particle))
			{
				return particle;
			}
		}

		// New particles start inactive as children of this effect and join the pool.
		GameObject particleObject = new GameObject("Particle");
		particleObject.SetActive(false);
		particleObject.transform.SetParent(transform, false);
		ExplosionParticle newParticle = particleObject.AddComponent<ExplosionParticle>();
		particles.Add(newParticle);

		return newParticle;
	}

	private void ParticleTargetReached(ExplosionParticle particle)
	{
		particle.OnTargetReached -= ParticleTargetReached;
		particle.gameObject.SetActive(false);

		Action credit;
		if (flyingParticles.TryGetValue(particle, out credit))
		{
			flyingParticles.Remove(particle);
			credit();
		}
	}

	// Particles that can no longer fly (the effect was hidden) deliver their share at once.
	protected virtual void OnDisable()
	{
		if (flyingParticles.Count == 0)
		{
			return;
		}

		// The keys are copied because crediting removes entries during the loop.
		List<ExplosionParticle> pending = new List<ExplosionParticle>(flyingParticles.Keys);
		foreach (ExplosionParticle particle in pending)
		{
			if (particle != null)
			{
				ParticleTargetReached(particle);
			}
			else
			{
				// A destroyed particle compares equal to null here but is still a dictionary key,
				// so its credit is paid and removed directly.
				flyingParticles[particle]();
				flyingParticles.Remove(particle);
			}
		}
	}

	#endregion
}
