using DG.Tweening;
using UnityEngine;

public class SellArtifactEffect : VisualEffect
{
	public Transform relicIcon;
	public int relicAmount;
	public int relicCount;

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
		if (relicAmount > 0)
		{
			PlayEffect();
		}
	}

	protected override void AddTweens(Sequence sequence)
	{
		LaunchParticles(relicAmount, relicCount, relicIcon, 0f, 360f, amount => PlayerSystem.Instance.AddDisplayedRelics(amount));
		relicAmount = 0;
	}
}
