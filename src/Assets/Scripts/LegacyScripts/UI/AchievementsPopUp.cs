using UnityEngine;

public class AchievementsPopUp : PopUp
{
    public AchievementList achievementList;
    public SpriteButton gameCenterButton;
    public IconText achievementsPopUpGemText;
    public ClaimAchievementGemEffect achievementCollectGemEffect;

    public override void Init()
    {
        base.Init();

        achievementList.Init();

        MonoSingleton<EffectsManager>.Instance.achievementCollectGemEffect = achievementCollectGemEffect.gameObject;

        // Update player gem
        achievementsPopUpGemText.SetText(PlayerSystem.Instance.DisplayedGems.ToString());

        gameCenterButton.OnClick += GameCenterButtonClickHandler;

        PlayerSystem.Instance.OnDisplayedGemsUpdated += PlayerGemsUpdated;

        // Force the popup to wake then sleep so all the child objects get to call their Awake().
        // This is to initialize the list items so we dont need to spread cost of item initialization 
        // across multiple frames when opening the popup.
        gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    private void PlayerGemsUpdated()
    {
        achievementsPopUpGemText.SetText(PlayerSystem.Instance.DisplayedGems.ToString());
    }

    private void GameCenterButtonClickHandler()
    {
        MonoSingleton<UIManager>.Instance.ShowGameServiceAchievementUI();
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        achievementList.UpdateAllItemsProgress();
    }

    public override void ShowPopUp()
    {
        base.ShowPopUp();

        achievementList.Refresh();
    }
}
