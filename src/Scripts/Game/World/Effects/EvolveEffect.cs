/*
 * Plays a two-second evolve animation on a creature sprite. It shows the from sprite, grows to 1.3
 * times over the first second, swaps to the to sprite at the one-second trigger, then settles back
 * with an overshoot. SetSprite must come before PlayEffect, since AddTweens and OnTrigger read
 * both sprites.
 */
using DG.Tweening;
using UnityEngine;

public class EvolveEffect : VisualEffect
{
	public tk2dSprite creatureSprite;

	private tk2dSpriteData fromSpriteData;
	private tk2dSpriteData toSpriteData;

	protected override float Duration { get { return 2f; } }

	protected override float TriggerTime { get { return 1f; } }

	public void SetSprite(tk2dSpriteData from, tk2dSpriteData to)
	{
		fromSpriteData = from;
		toSpriteData = to;
	}

	protected override void AddTweens(Sequence sequence)
	{
		if (fromSpriteData != null)
		{
			creatureSprite.SetSprite(fromSpriteData);
		}

		Transform spriteTransform = creatureSprite.transform;
		sequence.Insert(0f, spriteTransform.DOScale(Vector3.one * 1.3f, 1f).SetEase(Ease.InCubic));
		sequence.Insert(1f, spriteTransform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBack));
	}

	protected override void OnTrigger()
	{
		if (toSpriteData != null)
		{
			creatureSprite.SetSprite(toSpriteData);
		}
	}
}
