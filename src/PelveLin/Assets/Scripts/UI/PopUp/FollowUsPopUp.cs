/*
 * Popup offering a gem reward for following the game on Facebook, Twitter, Instagram and YouTube.
 * Tapping a network grants its reward through RewardManager and opens its page, and a matching
 * isPressing flag records that. When the app resumes from the page, OnApplicationPause uses the
 * flag to remove that network's gem label and play the gem effect. PrepareBeforeShowPopUp shows
 * labels only for networks not yet rewarded and clears the flags.
 */
using UnityEngine;

public class FollowUsPopUp : PopUp {
	private const string FREE_GEM_TEXT_FORMAT = "x{0}";

	public IconText facebookFreeGemText;
	public IconText twitterFreeGemText;
	public IconText instagramFreeGemText;
	public IconText youtubeFreeGemText;

	private bool isPressingFacebook;
	private bool isPressingTwitter;
	private bool isPressingInstagram;
	private bool isPressingYoutube;

	public override void Init() {
		base.Init();

		// The same amount goes to all four labels once, so 5 becomes x5. The text is not refreshed
		// on later opens.
		int rewardAmount = MonoSingleton<RewardManager>.Instance.FollowReward.amount;

		facebookFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, rewardAmount));
		twitterFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, rewardAmount));
		instagramFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, rewardAmount));
		youtubeFreeGemText.SetText(string.Format(FREE_GEM_TEXT_FORMAT, rewardAmount));
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();

		facebookFreeGemText.gameObject.SetActiveWithCheck(!MonoSingleton<RewardManager>.Instance.IsFollowFacebookRewarded);
		twitterFreeGemText.gameObject.SetActiveWithCheck(!MonoSingleton<RewardManager>.Instance.IsFollowTwitterRewarded);
		instagramFreeGemText.gameObject.SetActiveWithCheck(!MonoSingleton<RewardManager>.Instance.IsFollowInstagramRewarded);
		youtubeFreeGemText.gameObject.SetActiveWithCheck(!MonoSingleton<RewardManager>.Instance.IsFollowYoutubeRewarded);

		// Clearing the flags on each open keeps a press from an earlier visit from replaying its
		// effect.
		isPressingFacebook = false;
		isPressingTwitter = false;
		isPressingInstagram = false;
		isPressingYoutube = false;
	}
 
	/// <summary>
	/// Unity calls this with false when the app resumes. Only then, and only while the popup is
	/// active, are pending presses turned into label removal and the gem effect, with each flag
	/// cleared so the effect plays once.
	/// </summary>
	void OnApplicationPause(bool isPause) {
		if (isActiveAndEnabled && !isPause) {
			if (isPressingFacebook) {
				facebookFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.amount, 10, facebookFreeGemText.transform.position);
				isPressingFacebook = false;
			} 
			if (isPressingTwitter) {
				twitterFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.amount, 10, twitterFreeGemText.transform.position);
				isPressingTwitter = false;
			} 
			if (isPressingInstagram) {
				instagramFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.amount, 10, instagramFreeGemText.transform.position);
				isPressingInstagram = false;
			}
			if (isPressingYoutube) {
				youtubeFreeGemText.gameObject.SetActiveWithCheck(false);
				MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(MonoSingleton<RewardManager>.Instance.FollowReward.amount, 10, youtubeFreeGemText.transform.position);
				isPressingYoutube = false;
			}
		}
	}
	
	public void OpenFacebookUrl() {
		// The flag is set only when GiveFacebookReward returns true, so a network that is already
		// rewarded opens its page with no effect on return. The other three methods follow the
		// same pattern.
		bool facebookRewarded = MonoSingleton<RewardManager>.Instance.GiveFacebookReward();
		if (facebookRewarded) {
			isPressingFacebook = true;
		}
		MonoSingleton<UIManager>.Instance.OpenFacebookUrl();
	}
	
	public void OpenTwitterUrl() {
		bool twitterRewarded = MonoSingleton<RewardManager>.Instance.GiveTwitterReward();
		if (twitterRewarded) {
			isPressingTwitter = true;
		}
		MonoSingleton<UIManager>.Instance.OpenTwitterUrl();
	}

	public void OpenYoutubeUrl() {
		bool youtubeRewarded = MonoSingleton<RewardManager>.Instance.GiveYoutubeReward();
		if (youtubeRewarded) {
			isPressingYoutube = true;
		}
		MonoSingleton<UIManager>.Instance.OpenYoutubeUrl();
	}

	public void OpenInstagramUrl() {
		bool instagramRewarded = MonoSingleton<RewardManager>.Instance.GiveInstagramReward();
		if (instagramRewarded) {
			isPressingInstagram = true;
		}
		MonoSingleton<UIManager>.Instance.OpenInstagramUrl();
	}
}
