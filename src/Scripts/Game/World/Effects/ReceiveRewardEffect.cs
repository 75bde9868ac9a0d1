/*
 * Pops up a reward amount and adds it to the displayed gold, gems or relics exactly once. The
 * reward is held as pending when play starts and credited at the half-second trigger, or earlier
 * when hidden, disabled or replayed. Completion leaves it on screen; Hide shrinks it away.
 */
using DG.Tweening;
using UnityEngine;

public class ReceiveRewardEffect : VisualEffect
{
	public RewardData rewardData;
	public tk2dTextMesh amountText;

	private RewardData pendingReward;

	protected override float Duration { get { return 1f; } }

	protected override float TriggerTime { get { return 0.5f; } }

	protected override void AddTweens(Sequence sequence)
	{
		// Credits any reward still pending from a previous play before it is replaced.
		CreditReward();
		pendingReward = rewardData;

		if (rewardData != null)
		{
			GoldRewardData goldReward = rewardData as GoldRewardData;
			// Gold shows as a formatted game number; other rewards show their raw amount.
			amountText.text = "+" + (goldReward != null ? NumberUtils.ToGameDisplayString(goldReward.goldAmount) : rewardData.amount.ToString());
		}

		transform.localScale = Vector3.zero;
		sequence.Insert(0f, transform.DOScale(baseScale, 0.5f).SetEase(Ease.OutBack));
	}

	protected override void OnTrigger()
	{
		CreditReward();
	}

	protected override void OnFinished()
	{
	}

	protected override void Hide()
	{
		CreditReward();
		// An object inactive in the hierarchy is deactivated directly instead of tweened.
		if (!gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			return;
		}

		// Kept in the shared sequence field so the next PlayEffect kills this shrink before it can
		// deactivate the object.
		sequence = DOTween.Sequence()
			.Append(transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InCubic))
			.AppendCallback(() => gameObject.SetActive(false));
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		CreditReward();
	}

	private void CreditReward()
	{
		if (pendingReward == null)
		{
			return;
		}

		RewardData reward = pendingReward;
		pendingReward = null;

		switch (reward.type)
		{
			case RewardItem.RewardType.GoldByMonster:
				PlayerSystem.Instance.AddDisplayedGold(((GoldRewardData)reward).goldAmount);
				break;
			case RewardItem.RewardType.Gem:
				PlayerSystem.Instance.AddDisplayedGems(reward.amount);
				break;
			case RewardItem.RewardType.Relic:
				PlayerSystem.Instance.AddDisplayedRelics(reward.amount);
				break;
		}
	}
}
