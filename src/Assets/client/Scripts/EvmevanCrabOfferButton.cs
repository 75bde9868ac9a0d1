/*
 * Offer button that spins its particle container forever. While enabled and counting down, it
 * reduces the offer's remaining time each frame and asks UIManager to hide it once that time is
 * below zero. Each enable rechecks whether the last offer date plus 72 hours is still at or after
 * server UTC time; if so, it loads the remaining time from PlayerSystem and starts counting.
 */
using UnityEngine;
using DG.Tweening;

public class EvmevanCrabOfferButton : SpriteButton
{
	public Transform particleSystemContainer;

	private float timeRemaining;
	private bool isCountingDown;

	protected override void Start()
	{
		base.Start();

		particleSystemContainer.DOLocalRotate(new Vector3(0.0f,0.0f,-270.0f), 1.0f, RotateMode.FastBeyond360).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRecyclable(true);
	}

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			base.IsEnabled = value;
			
			if (value == true)
			{
				CheckRemainingTime();
			}
		}
	}

	private void Update()
	{
		if (IsEnabled && isCountingDown)
		{
			if (timeRemaining < 0.0f)
			{
				MonoSingleton<UIManager>.Instance.HideEvmevanCrabOfferButton(true);
			}
			timeRemaining -= Time.deltaTime;
		}
	}

	private void OnDestroy()
	{
		particleSystemContainer.DOKill(false);
	}

	public void CheckRemainingTime()
	{
		if (PlayerSystem.Instance.LastEvmevanCrabOfferDate.AddHours(72).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) >= 0)
		{
			timeRemaining = PlayerSystem.Instance.EvmevanCrabOfferRemainingTime;
			isCountingDown = true;
		}
		else
		{
			isCountingDown = false;
		}
	}
}
