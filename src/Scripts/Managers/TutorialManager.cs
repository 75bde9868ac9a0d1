/*
 * Runs a set of one-time guided tutorials, each started by a game event, and saves which ones have
 * already been shown. Load subscribes a Check handler to a game event for every completion flag
 * that is still false. Each handler tests its own condition and, if no tutorial is running, starts
 * a coroutine. The coroutine shows a sliding message, points an arrow at a control, raises that
 * control in z above the overlay and waits for clicks through WaitForClick. isTutorialRunning is
 * the shared gate that stops a second guided sequence from starting. The Has* flags record
 * completion, are written to and read from JSON, and after a load PostLoadChecking removes the
 * handlers whose flags the save restored.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class TutorialManager : MonoSingleton<TutorialManager>, ISaveGameDataHandler
{
    /// <summary>
    /// Sheet name passed to Language.Get with every tutorial text key, so all tutorial strings come
    /// from this one sheet.
    /// </summary>
    private const string LOCALIZATION_SHEET_NAME = "Tutorial";

    /// <summary>
    /// Primary pointing arrow. It is reparented onto whatever control a tutorial targets and
    /// returned to the root by HideTutorialArrow.
    /// </summary>
    public Transform tutorialArrowTransform;
    /// <summary>
    /// Second arrow, used when two targets must be pointed at together: the first two evolution
    /// choices, and the crystals button on the menu pop-up.
    /// </summary>
    public Transform tutorialArrowTransform2;
    /// <summary>
    /// Overlay shown behind controls raised by BringToFront during guided steps.
    /// </summary>
    public GameObject tutorialOverlay;
    /// <summary>
    /// Overlay used only in the crystal tutorial, shown while a menu pop-up control is raised with
    /// BringToFrontOfPopUps.
    /// </summary>
    public GameObject tutorialOverlay2;
    /// <summary>
    /// Icons passed to ShowSlidingMessage alongside each tutorial's localized text.
    /// </summary>
    public tk2dSpriteData tutorialFirstCrabPopUpIcon;
    public tk2dSpriteData tutorialFirstQueenPopUpIcon;
    public tk2dSpriteData tutorialFirstPowerUpPopUpIcon;
    public tk2dSpriteData tutorialBossTimerPopUpIcon;
    public tk2dSpriteData tutorialRelicPopUpIcon;
    public tk2dSpriteData tutorialFairyPopUpIcon;
    public tk2dSpriteData tutorialPrestigePopUpIcon;
    public tk2dSpriteData tutorialFirstEvolutionPopUpIcon;
    public tk2dSpriteData tutorialFirstTalentPopUpIcon;
    public tk2dSpriteData tutorialGiftMassiveGoldPopUpIcon;
    /// <summary>
    /// Effect played once, after the welcome pop-up's close button is clicked.
    /// </summary>
    public WaitForTapEffect waitForTapEffect;
    /// <summary>
    /// Controls the tutorials point at and wait on. Their z is changed while highlighted and
    /// restored afterwards.
    /// </summary>
    public Transform openSettingsMenuButton;
    public Transform openUpgradeMenuButton;
    public tk2dUIItem upgradeFirstCrabButtonUiItem;
    public Transform openQueenTabButton;
    public Transform openPowerUpTabButton;
    public tk2dUIItem prestigeButton;
    public Transform openShopTabButton;

    /// <summary>
    /// Completion flags. They are set by the tutorial coroutines, restored by LoadSaveGameData and
    /// written by GetSaveGameData. While a flag is false, its Check handler stays subscribed.
    /// </summary>
    public bool HasStartedGame { get; private set; }
    public bool HasUpgradedFirstCrab { get; private set; }
    public bool HasUpgradedTenCrab { get; private set; }
    public bool HasUnlockedFirstQueen { get; private set; }
    public bool HasUnlockedFirstPowerUp { get; private set; }
    public bool HasFirstBossTimerExpired { get; private set; }
    public bool HasFirstRelic { get; private set; }
    public bool HasFirstFairy { get; private set; }
    public bool HasFirstPrestige { get; private set; }
    public bool HasFirstEvolution { get; private set; }
    public bool HasFirstTalent { get; private set; }
    public bool HasGiftedMassiveGold { get; private set; }
    public bool HasFirstCrystal { get; private set; }

    private List<Transform> tutorialArrowsList = new List<Transform>();
    /// <summary>
    /// Gate checked by every Check handler before it starts a coroutine. Some coroutines clear it
    /// before their final timed wait, so another tutorial can start while an arrow from the
    /// previous one is still shown.
    /// </summary>
    private bool isTutorialRunning;
    /// <summary>
    /// Set by Trigger; reset and then polled each frame by WaitForTrigger.
    /// </summary>
    private bool isTriggered;

    /// <summary>
    /// Hides both arrows and both overlays at start so that nothing tutorial-related appears until
    /// a coroutine enables it.
    /// </summary>
    protected override void init()
    {
        base.init();

        tutorialArrowTransform.gameObject.SetActive(false);
        tutorialArrowTransform2.gameObject.SetActive(false);
        tutorialOverlay.SetActive(false);
        tutorialOverlay2.SetActive(false);
    }

    /// <summary>
    /// Registers for save handling and subscribes every Check handler whose flag is still false.
    /// Flags that a later LoadSaveGameData restores to true are unsubscribed again by
    /// PostLoadChecking.
    /// </summary>
    public void Load()
    {
        // The key "Tutorial" is what the save system uses to route data to GetSaveGameData and
        // LoadSaveGameData.
        SaveGameSystem.Instance.RegisterSaveGameData("Tutorial", this);

        if (!HasStartedGame)
        {
            GameManager.Instance.OnIntroComplete += CheckHasStartedGame;
        }

        if (!HasUpgradedFirstCrab)
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated += CheckUpgradedFirstCrabCondition;
        }

        if (!HasUpgradedTenCrab)
        {
            PlayerSystem.Instance.OnProgressUpdated += CheckUpgradedTenCrabCondition;
        }

        if (!HasUnlockedFirstQueen)
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated += CheckUnlockedFirstQueenCondition;
        }

        if (!HasUnlockedFirstPowerUp)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CheckUnlockedFirstPowerUpCondition;
            // The first-power-up condition depends on both creature level and gold, so it
            // re-checks when either one changes.
            PlayerSystem.Instance.OnDisplayedGoldUpdated += CheckUnlockedFirstPowerUpCondition;
        }

        if (!HasFirstBossTimerExpired)
        {
            MonsterSystem.Instance.OnBossTimerExpired += CheckFirstBossTimeExpired;
        }
        
        if (!HasFirstRelic)
        {
            PlayerSystem.Instance.OnDisplayedRelicsUpdated += CheckFirstRelic;
        }

        if (!HasFirstPrestige)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CheckFirstPrestige;
        }

        if (!HasFirstEvolution)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += CheckFirstEvolutionCondition;
        }

        // Subscribes to every power-up's OnUpgraded because any power-up can be the first to meet
        // its talent requirement. If powerUps is empty, no handler is attached.
        if (!HasFirstTalent)
        {
            for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; i++)
            {
                PowerUpManager.Instance.powerUps[i].OnUpgraded += CheckFirstTalentCondition;
            }
        }

        if (!HasGiftedMassiveGold)
        {
            GameManager.Instance.OnLeaveBoss += CheckGiftedMassiveGoldCondition;
        }

        if (!HasFirstCrystal)
        {
            CrystalManager.Instance.OnCrystalAcquired += CheckFirstCrystal;
        }
    }

    /// <summary>
    /// Runs the two gold-based checks once without waiting for an event. Those checks otherwise run
    /// only when OnDisplayedGoldUpdated fires, so a player who already has enough gold would not
    /// see the tutorials until gold changed.
    /// </summary>
    public void StartGameCheck()
    {
        if (!HasUpgradedFirstCrab)
        {
            CheckUpgradedFirstCrabCondition();
        }

        if (!HasUnlockedFirstQueen)
        {
            CheckUnlockedFirstQueenCondition();
        }
    }

    /// <summary>
    /// Mirrors Load. For each flag that is already true, it removes the handler Load attached, so
    /// completed tutorials stop listening to game events.
    /// </summary>
    private void PostLoadChecking()
    {
        if (HasStartedGame)
        {
            GameManager.Instance.OnIntroComplete -= CheckHasStartedGame;
        }

        if (HasUpgradedFirstCrab)
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUpgradedFirstCrabCondition;
        }

        if (HasUpgradedTenCrab)
        {
            PlayerSystem.Instance.OnProgressUpdated -= CheckUpgradedTenCrabCondition;
        }

        if (HasUnlockedFirstQueen)
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUnlockedFirstQueenCondition;
        }

        if (HasUnlockedFirstPowerUp)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckUnlockedFirstPowerUpCondition;
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUnlockedFirstPowerUpCondition;
        }

        if (HasFirstBossTimerExpired)
        {
            MonsterSystem.Instance.OnBossTimerExpired -= CheckFirstBossTimeExpired;
        }
        
        if (HasFirstRelic)
        {
            PlayerSystem.Instance.OnDisplayedRelicsUpdated -= CheckFirstRelic;
        }

        if (HasFirstPrestige)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckFirstPrestige;
        }

        if (HasFirstEvolution)
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckFirstEvolutionCondition;
        }

        if (HasFirstTalent)
        {
            for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; i++)
            {
                PowerUpManager.Instance.powerUps[i].OnUpgraded -= CheckFirstTalentCondition;
            }
        }

        if (HasGiftedMassiveGold)
        {
            GameManager.Instance.OnLeaveBoss -= CheckGiftedMassiveGoldCondition;
        }
        
        if (HasFirstCrystal)
        {
            CrystalManager.Instance.OnCrystalAcquired -= CheckFirstCrystal;
        }
    }

    /// <summary>
    /// Convenience overload that drives the primary arrow.
    /// </summary>
    private void ShowTutorialArrow(Transform parent, Vector3 targetPosition, float angle, float endDistance, bool flip = false)
    {
        ShowTutorialArrow(tutorialArrowTransform, parent, targetPosition, angle, endDistance, flip);
    }

    /// <summary>
    /// Convenience overload that drives the second arrow.
    /// </summary>
    private void ShowTutorialArrow2(Transform parent, Vector3 targetPosition, float angle, float endDistance, bool flip = false)
    {
        ShowTutorialArrow(tutorialArrowTransform2, parent, targetPosition, angle, endDistance, flip);
    }

    /// <summary>
    /// Places the arrow and starts an endless bobbing tween along its own axis. The arrow is
    /// parented to the target, placed at local targetPosition, rotated angle degrees about
    /// Vector3.back and mirrored on x when flip is set. It is then moved endDistance units along
    /// its own down direction; that point is the tween's end point.
    /// </summary>
    private void ShowTutorialArrow(Transform arrowTransform, Transform parent, Vector3 targetPosition, float angle, float endDistance, bool flip = false)
    {
        arrowTransform.SetParent(parent);
        arrowTransform.localPosition = targetPosition;
        arrowTransform.rotation = Quaternion.AngleAxis(angle, Vector3.back);
        arrowTransform.localScale = new Vector3(flip ? -1 : 1, 1, 1);
        arrowTransform.position = arrowTransform.TransformPoint(Vector3.down * endDistance);

        Vector3 pointAtEnd = arrowTransform.position;
        // Pushes the arrow a further 20 local units along its down direction. The relative yoyo
        // tween then moves it back to pointAtEnd in 0.2 s and repeats. With endDistance 0, the
        // arrow bobs between targetPosition and a point 20 units down its axis.
        arrowTransform.position = arrowTransform.TransformPoint(Vector3.down * 20);

        // Kills any loop left from an earlier call on this arrow. The tween loops forever (-1), so
        // without this a second infinite tween would stack on the first.
        arrowTransform.DOKill();
        arrowTransform.DOLocalMove(pointAtEnd - arrowTransform.position, 0.2f).SetRelative().SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetId(arrowTransform);
        arrowTransform.gameObject.SetActive(true);
    }

    private void HideTutorialArrow()
    {
        HideTutorialArrow(tutorialArrowTransform);
    }

    private void HideTutorialArrow2()
    {
        HideTutorialArrow(tutorialArrowTransform2);
    }

    /// <summary>
    /// Unparents the arrow so it stops following the previous target, then stops its infinite tween
    /// before hiding it.
    /// </summary>
    private void HideTutorialArrow(Transform arrowTransform)
    {
        arrowTransform.SetParent(null);
        arrowTransform.DOKill();
        arrowTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does not set isTutorialRunning itself. StartCoroutine runs the coroutine up to its first
    /// yield at once, and the coroutine's first line sets the gate.
    /// </summary>
    private void CheckHasStartedGame()
    {
        if (!HasStartedGame)
        {
            if (!isTutorialRunning)
            {
                StartCoroutine(StartTutorial_StartedGame());
            }
        }
        else
        {
            GameManager.Instance.OnIntroComplete -= CheckHasStartedGame;
        }
    }

    /// <summary>
    /// Starts the first-crab tutorial when the player can afford one level of creature slot 0. Both
    /// DisplayedGold and Gold must reach the cost. For example, with a cost of 10, Gold of 12 and
    /// DisplayedGold of 8 still counting up, the check waits for a later display update.
    /// </summary>
    private void CheckUpgradedFirstCrabCondition()
    {
        if (!HasUpgradedFirstCrab)
        {
            if (!isTutorialRunning)
            {
                double cost = FormulaCalculations.CalculatePlayerCreatureUpgradeCost(PlayerCreatureSystem.Instance.CreatureSlots[0], 1);
                if (PlayerSystem.Instance.DisplayedGold >= cost && PlayerSystem.Instance.Gold >= cost)
                {
                    // The gate is set here, before StartCoroutine, as well as inside the
                    // coroutine.
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_UpgradedFirstCrab());
                }
            }
        }
        else
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUpgradedFirstCrabCondition;
        }
    }

    /// <summary>
    /// Shows the upgrade reminder once Progress reaches 50 while slot 0 is below level 10. For
    /// example, progress 50 at level 7 shows it. At level 10 nothing is shown, the flag stays false
    /// and the handler keeps listening.
    /// </summary>
    private void CheckUpgradedTenCrabCondition()
    {
        if (!HasUpgradedTenCrab)
        {
            if (!isTutorialRunning && PlayerSystem.Instance.Progress >= 50 &&
                PlayerCreatureSystem.Instance.CreatureSlots[0].Level < 10)
            {
                StartCoroutine(StartTutorial_UpgradedTenCrab());
            }
        }
        else
        {
            PlayerSystem.Instance.OnProgressUpdated -= CheckUpgradedTenCrabCondition;
        }
    }

    /// <summary>
    /// The cost for auto creature slot 0 is computed with level argument 0, and both gold values
    /// must reach it before the first-queen tutorial starts.
    /// </summary>
    private void CheckUnlockedFirstQueenCondition()
    {
        if (!HasUnlockedFirstQueen)
        {
            if (!isTutorialRunning)
            {
                double cost = FormulaCalculations.CalculateAutoCreatureUpgradeCost(AutoCreatureSystem.Instance.CreatureSlots[0], 0);
                if (PlayerSystem.Instance.DisplayedGold >= cost && PlayerSystem.Instance.Gold >= cost)
                {
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_UnlockedFirstQueen());
                }
            }
        }
        else
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUnlockedFirstQueenCondition;
        }
    }

    /// <summary>
    /// Requires slot 0 to reach the first power-up's unlockLevelRequirement, and both gold values
    /// to cover that power-up's upgrade cost for argument 1.
    /// </summary>
    private void CheckUnlockedFirstPowerUpCondition()
    {
        if (!HasUnlockedFirstPowerUp)
        {
            if (!isTutorialRunning && PlayerCreatureSystem.Instance.CreatureSlots[0].Level >= PowerUpManager.Instance.powerUps[0].powerUpData.unlockLevelRequirement)
            {
                double cost = FormulaCalculations.CalculatePowerUpUpgradeCost(PowerUpManager.Instance.powerUps[0], 1);
                if (PlayerSystem.Instance.DisplayedGold >= cost && PlayerSystem.Instance.Gold >= cost)
                {
                    isTutorialRunning = true;
                    StartCoroutine(StartTutorial_UnlockedFirstPowerUp());
                }
            }
        }
        else
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckUnlockedFirstPowerUpCondition;
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= CheckUnlockedFirstPowerUpCondition;
        }
    }

    /// <summary>
    /// The monster argument is not used; any boss timer expiry starts the tutorial once.
    /// </summary>
    private void CheckFirstBossTimeExpired(Monster monster)
    {
        if (!HasFirstBossTimerExpired)
        {
            if (!isTutorialRunning)
            {
                StartCoroutine(StartTutorial_FirstBossTimerExpired());
            }
        }
        else
        {
            MonsterSystem.Instance.OnBossTimerExpired -= CheckFirstBossTimeExpired;
        }
    }

    /// <summary>
    /// Requires both DisplayedRelics and Relics to be above zero, so the tutorial waits until the
    /// displayed count has caught up.
    /// </summary>
    private void CheckFirstRelic()
    {
        if (!HasFirstRelic)
        {
            if (!isTutorialRunning && PlayerSystem.Instance.DisplayedRelics > 0 && PlayerSystem.Instance.Relics > 0)
            {
                StartCoroutine(StartTutorial_FirstRelic());
            }
        }
        else
        {
            PlayerSystem.Instance.OnDisplayedRelicsUpdated -= CheckFirstRelic;
        }
    }

    /// <summary>
    /// Same pattern as the other checks, keyed on HasFirstFairy. Once the flag is set, it detaches
    /// from FairyManager.OnFairySpawned.
    /// </summary>
    private void CheckFirstFairy()
    {
        if (!HasFirstFairy)
        {
            if (!isTutorialRunning)
            {
                StartCoroutine(StartTutorial_FirstFairy());
            }
        }
        else
        {
            FairyManager.Instance.OnFairySpawned -= CheckFirstFairy;
        }
    }

    /// <summary>
    /// Fires when the crab upgrade level reaches prestigeLevelRequirement from the formula
    /// settings.
    /// </summary>
    private void CheckFirstPrestige()
    {
        if (!HasFirstPrestige)
        {
            if (!isTutorialRunning && PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() >= FormulaSettings.Instance.gameVars.prestigeLevelRequirement)
            {
                StartCoroutine(StartTutorial_FirstPrestige());
            }
        }
        else
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckFirstPrestige;
        }
    }

    /// <summary>
    /// The threshold is tier 0's levelRequirement from slot 0's base setting. The explicit cast
    /// throws InvalidCastException if that setting is not a PlayerCreatureSlotBaseSetting.
    /// </summary>
    private void CheckFirstEvolutionCondition()
    {
        if (!HasFirstEvolution)
        {
            if (!isTutorialRunning && PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() >= ((PlayerCreatureSlotBaseSetting) PlayerCreatureSystem.Instance.CreatureSlots[0].BaseSetting).evolutions.tiers[0].levelRequirement)
            {
                isTutorialRunning = true;
                StartCoroutine(StartTutorial_FirstEvolution());
            }
        }
        else
        {
            PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= CheckFirstEvolutionCondition;
        }
    }

    /// <summary>
    /// Starts the talent tutorial when any power-up meets its talent requirement. The loop breaks
    /// at the first match.
    /// </summary>
    private void CheckFirstTalentCondition()
    {
        if (!HasFirstTalent)
        {
            bool foundPowerUp = false;
            for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; i++)
            {
                if (PowerUpManager.Instance.powerUps[i].IsTalentRequirementMet)
                {
                    foundPowerUp = true;
                    break;
                }   
            }
            if (foundPowerUp && !isTutorialRunning)
            {
                StartCoroutine(StartTutorial_FirstTalent());
            }
        }
        else
        {
            // Detaches from every power-up, mirroring the per-power-up subscription in Load.
            for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; i++)
            {
                PowerUpManager.Instance.powerUps[i].OnUpgraded -= CheckFirstTalentCondition;
            }
        }
    }

    /// <summary>
    /// Checked each time the player leaves a boss. It fires once Progress reaches
    /// massiveGoldPowerUpProgressRequirement.
    /// </summary>
    private void CheckGiftedMassiveGoldCondition()
    {
        if (!HasGiftedMassiveGold)
        {
            if (!isTutorialRunning && PlayerSystem.Instance.Progress >= FormulaSettings.Instance.gameVars.massiveGoldPowerUpProgressRequirement)
            {
                isTutorialRunning = true;
                StartCoroutine(StartTutorial_GiftedMassiveGold());
            }
        }
        else
        {
            GameManager.Instance.OnLeaveBoss -= CheckGiftedMassiveGoldCondition;
        }
    }

    private void CheckUnlockedDiggingCondition(AutoCreatureSlot creatureSlot)
    {
    }

    private void CheckFirstDiggingCompleteCondition(AutoCreatureSlot creatureSlot)
    {
    }

    /// <summary>
    /// The crystalData argument is not used; the decision rests on TotalCrystalCount being above
    /// zero.
    /// </summary>
    private void CheckFirstCrystal(CrystalData crystalData)
    {
        if (!HasFirstCrystal)
        {
            if (!isTutorialRunning && CrystalManager.Instance.TotalCrystalCount > 0)
            {
                StartCoroutine(StartTutorial_FirstCrystal());
            }
        }
        else
        {
            CrystalManager.Instance.OnCrystalAcquired -= CheckFirstCrystal;
        }
    }

    /// <summary>
    /// Shows the welcome pop-up and blocks the back button until its close button is clicked. No
    /// timeout is given, so it waits as long as needed.
    /// </summary>
    private IEnumerator StartTutorial_StartedGame()
    {
        isTutorialRunning = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;

        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.WELCOME_MESSAGE);
        PopUp welcomeMessagePopUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.WELCOME_MESSAGE);
        yield return StartCoroutine(new WaitForClick(welcomeMessagePopUp.closeButton));
        waitForTapEffect.PlayEffect();

        isTutorialRunning = false;
        HasStartedGame = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;
    }

    /// <summary>
    /// Guides the player to the first crab upgrade. If the menu is closed, the player first opens
    /// it, then presses the slot 0 upgrade button. The back button stays disabled until the end.
    /// </summary>
    private IEnumerator StartTutorial_UpgradedFirstCrab()
    {
        isTutorialRunning = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_firstcrab", LOCALIZATION_SHEET_NAME), tutorialFirstCrabPopUpIcon);
        tutorialOverlay.SetActive(true);
        MonoSingleton<UIManager>.Instance.ShowPlayerCreatureUpgradeList();
        // Scrolls the list to Value 0 so the first creature's upgrade button is in view.
        MonoSingleton<UIManager>.Instance.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().scrollableArea.Value = 0;

        float previousZ;
        // The open-menu step is skipped when the menu is already open.
        if (!MonoSingleton<UIManager>.Instance.CheckIsMenuOpen())
        {
            previousZ = BringToFront(openUpgradeMenuButton);
            // Puts the arrow near the right edge of the menu button: with a bounds width of 300, x
            // is 200.
            Vector3 upgradeMenuButtonOffset = new Vector3(openUpgradeMenuButton.GetComponent<tk2dUILayout>().GetBoundsWidth() - 100, -50, -1);
            ShowTutorialArrow(openUpgradeMenuButton, upgradeMenuButtonOffset, 180, 0);
            yield return StartCoroutine(new WaitForClick(openUpgradeMenuButton.GetComponent<tk2dUIItem>()));
            openUpgradeMenuButton.SetPositionZ(previousZ);
        }

        // Raises the button above the overlay and keeps its previous z so it can be restored after
        // the click.
        previousZ = BringToFront(upgradeFirstCrabButtonUiItem.transform);
        ShowTutorialArrow(upgradeFirstCrabButtonUiItem.transform, new Vector3(50, -50, -1), 0, 0, true);
        // Stops the parent list item from taking presses from this button while the tutorial
        // waits. It is switched back on right after the click.
        upgradeFirstCrabButtonUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(upgradeFirstCrabButtonUiItem));
        upgradeFirstCrabButtonUiItem.ParentUIItem.registerPressFromChildren = true;
        upgradeFirstCrabButtonUiItem.transform.SetPositionZ(previousZ);
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        HasUpgradedFirstCrab = true;

        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;

        // The queen check was blocked by the gate while this tutorial ran, so it is re-run here in
        // case the player can already afford it.
        CheckUnlockedFirstQueenCondition();
    }
	
	/// <summary>
	/// A reminder with no guided steps. The flag is set before the message so the reminder is shown
	/// only once.
	/// </summary>
	private IEnumerator StartTutorial_UpgradedTenCrab()
    {
        isTutorialRunning = true;
        HasUpgradedTenCrab = true;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_upgradecrabreminder", LOCALIZATION_SHEET_NAME), tutorialFirstCrabPopUpIcon, true);

        isTutorialRunning = false;

        yield break;
    }

    /// <summary>
    /// Guides the player through opening the menu and the queen tab, if needed, then pressing the
    /// upgrade button of the first auto-creature list item.
    /// </summary>
    private IEnumerator StartTutorial_UnlockedFirstQueen()
    {
        isTutorialRunning = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_firstqueen", LOCALIZATION_SHEET_NAME), tutorialFirstQueenPopUpIcon);
        tutorialOverlay.SetActive(true);
        MonoSingleton<UIManager>.Instance.uiAutoCreatureList.GetComponent<AutoCreatureUpgradeList>().scrollableArea.Value = 0;

        float previousZ;
        if (!MonoSingleton<UIManager>.Instance.CheckIsMenuOpen())
        {
            previousZ = BringToFront(openUpgradeMenuButton);
            Vector3 upgradeMenuButtonOffset = new Vector3(openUpgradeMenuButton.GetComponent<tk2dUILayout>().GetBoundsWidth() - 100, -50, -1);
            ShowTutorialArrow(openUpgradeMenuButton, upgradeMenuButtonOffset, 180, 0);
            yield return StartCoroutine(new WaitForClick(openUpgradeMenuButton.GetComponent<tk2dUIItem>()));
            openUpgradeMenuButton.SetPositionZ(previousZ);
        }

        // The tab step is skipped when the auto-creature list is already active.
        if (!MonoSingleton<UIManager>.Instance.uiAutoCreatureList.activeSelf)
        {
            previousZ = BringToFront(openQueenTabButton);
            ShowTutorialArrow(openQueenTabButton, new Vector3(120, -70, -1), 0, 0);
            yield return StartCoroutine(new WaitForClick(openQueenTabButton.GetComponent<tk2dUIItem>()));
            openQueenTabButton.SetPositionZ(previousZ);
        }

        // Takes the upgrade button of layout item 0, the first entry of the auto-creature list.
        tk2dUIItem firstQueenUpgradeUiItem = MonoSingleton<UIManager>.Instance.uiAutoCreatureList.GetComponent<AutoCreatureUpgradeList>().scrollableArea.ContentLayoutContainer.layoutItems[0].gameObj.GetComponent<AutoCreatureUpgradeListItem>().upgradeButton.GetUIItem();

        previousZ = BringToFront(firstQueenUpgradeUiItem.transform);
        ShowTutorialArrow(firstQueenUpgradeUiItem.transform, new Vector3(50, -50, -1), 0, 0, true);
        firstQueenUpgradeUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(firstQueenUpgradeUiItem));
        firstQueenUpgradeUiItem.ParentUIItem.registerPressFromChildren = true;
        firstQueenUpgradeUiItem.transform.SetPositionZ(previousZ);
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        HasUnlockedFirstQueen = true;

        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;
    }

    /// <summary>
    /// Same guided flow as the queen tutorial, but for the power-up tab and the first power-up. The
    /// flag is set at the start, so this tutorial is not started again while it is still running.
    /// </summary>
    private IEnumerator StartTutorial_UnlockedFirstPowerUp()
    {
        isTutorialRunning = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;
        HasUnlockedFirstPowerUp = true;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_firstability", LOCALIZATION_SHEET_NAME), tutorialFirstPowerUpPopUpIcon);
        tutorialOverlay.SetActive(true);
        MonoSingleton<UIManager>.Instance.uiPowerUpList.GetComponent<PowerUpUpgradeList>().scrollableArea.Value = 0;

        float previousZ;
        if (!MonoSingleton<UIManager>.Instance.CheckIsMenuOpen())
        {
            previousZ = BringToFront(openUpgradeMenuButton);
            Vector3 upgradeMenuButtonOffset = new Vector3(openUpgradeMenuButton.GetComponent<tk2dUILayout>().GetBoundsWidth() - 100, -50, -1);
            ShowTutorialArrow(openUpgradeMenuButton, upgradeMenuButtonOffset, 180, 0);
            yield return StartCoroutine(new WaitForClick(openUpgradeMenuButton.GetComponent<tk2dUIItem>()));
            openUpgradeMenuButton.SetPositionZ(previousZ);
        }

        if (!MonoSingleton<UIManager>.Instance.uiPowerUpList.activeSelf)
        {
            previousZ = BringToFront(openPowerUpTabButton);
            ShowTutorialArrow(openPowerUpTabButton, new Vector3(120, -70, -1), 0, 0);
            yield return StartCoroutine(new WaitForClick(openPowerUpTabButton.GetComponent<tk2dUIItem>()));
            openPowerUpTabButton.SetPositionZ(previousZ);
        }

        tk2dUIItem firstPowerUpUpgradeUiItem = MonoSingleton<UIManager>.Instance.uiPowerUpList.GetComponent<PowerUpUpgradeList>().scrollableArea.ContentLayoutContainer.layoutItems[0].gameObj.GetComponent<PowerUpUpgradeListItem>().upgradeButton.GetUIItem();

        previousZ = BringToFront(firstPowerUpUpgradeUiItem.transform);
        ShowTutorialArrow(firstPowerUpUpgradeUiItem.transform, new Vector3(50, -50, -1), 0, 0, true);
        firstPowerUpUpgradeUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(firstPowerUpUpgradeUiItem));
        firstPowerUpUpgradeUiItem.ParentUIItem.registerPressFromChildren = true;
        firstPowerUpUpgradeUiItem.transform.SetPositionZ(previousZ);
        tutorialOverlay.SetActive(false);
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();

        // The gate and back button are released before the final hint. The arrow then points at
        // the first skill button for up to 10 seconds or until it is clicked.
        isTutorialRunning = false;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;

        ShowTutorialArrow(PowerUpManager.Instance.skillButtons[0].transform, new Vector3(75, -100, -1), 0, 0);
        yield return StartCoroutine(new WaitForClick(PowerUpManager.Instance.skillButtons[0].GetUIItem(), 10));
        HideTutorialArrow();
    }

    /// <summary>
    /// Sets the flag and clears the gate before waiting. The fight-boss arrow and message stay
    /// until a click or a 10 second timeout, and other tutorials may start meanwhile.
    /// </summary>
    private IEnumerator StartTutorial_FirstBossTimerExpired()
    {
        isTutorialRunning = true;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_bosstimer", LOCALIZATION_SHEET_NAME), tutorialBossTimerPopUpIcon, true);

        isTutorialRunning = false;
        HasFirstBossTimerExpired = true;

        ShowTutorialArrow(MonoSingleton<UIManager>.Instance.fightBossButton.transform, new Vector3(100, -70, -1), 0, 0);
        yield return StartCoroutine(new WaitForClick(MonoSingleton<UIManager>.Instance.fightBossButton.GetComponent<tk2dUIItem>(), 10));
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();
        HideTutorialArrow();
    }

    /// <summary>
    /// Opens the menu if needed, shows the artifact list and points at the buy button for up to 10
    /// seconds. The flag and gate are settled first.
    /// </summary>
    private IEnumerator StartTutorial_FirstRelic()
    {
        isTutorialRunning = true;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_relic", LOCALIZATION_SHEET_NAME), tutorialRelicPopUpIcon, true);

        isTutorialRunning = false;
        HasFirstRelic = true;

        if (!MonoSingleton<UIManager>.Instance.CheckIsMenuOpen())
        {
            MonoSingleton<UIManager>.Instance.ShowMenu();
        }
        MonoSingleton<UIManager>.Instance.ShowArtifactUpgradeList();

        ShowTutorialArrow(MonoSingleton<UIManager>.Instance.buyArtifactButton.transform, new Vector3(750, -50, -1), 0, 0);
        yield return StartCoroutine(new WaitForClick(MonoSingleton<UIManager>.Instance.buyArtifactButton.GetComponent<tk2dUIItem>(), 10));
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();
        HideTutorialArrow();
    }

    /// <summary>
    /// Message only: it sets the flag and finishes in the same frame.
    /// </summary>
    private IEnumerator StartTutorial_FirstFairy()
    {
        isTutorialRunning = true;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_fairy", LOCALIZATION_SHEET_NAME), tutorialFairyPopUpIcon, true);

        isTutorialRunning = false;
        HasFirstFairy = true;

        yield break;
    }

    /// <summary>
    /// Scrolls the creature list to Value 1, the opposite end from Value 0, and points at the
    /// prestige button for up to 10 seconds. The flag and gate are settled before the wait.
    /// </summary>
    private IEnumerator StartTutorial_FirstPrestige()
    {
        isTutorialRunning = true;
        HasFirstPrestige = true;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_prestige", LOCALIZATION_SHEET_NAME), tutorialPrestigePopUpIcon, true);

        isTutorialRunning = false;

        MonoSingleton<UIManager>.Instance.ShowPlayerCreatureUpgradeList();
        MonoSingleton<UIManager>.Instance.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().scrollableArea.Value = 1;

        ShowTutorialArrow(prestigeButton.transform, new Vector3(50, -50, -1), 180, 0);
        yield return StartCoroutine(new WaitForClick(prestigeButton, 10));
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();
        HideTutorialArrow();
    }

    /// <summary>
    /// Two phases. First the player presses the first crab's evolve button. Then, after the first
    /// message has had time to slide away, the player picks any evolution choice.
    /// </summary>
    private IEnumerator StartTutorial_FirstEvolution()
    {
        isTutorialRunning = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_firstevolution", LOCALIZATION_SHEET_NAME), tutorialFirstEvolutionPopUpIcon);
        tutorialOverlay.SetActive(true);
        MonoSingleton<UIManager>.Instance.ShowPlayerCreatureUpgradeList();

        // Reads layout item 0 through layoutContainerSizer, unlike the other lists, which go
        // through scrollableArea.
        PlayerCreatureUpgradeListItem listItem = MonoSingleton<UIManager>.Instance.uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().layoutContainerSizer.layoutItems[0].gameObj.GetComponent<PlayerCreatureUpgradeListItem>();
        tk2dUIItem firstCrabEvolveUiItem = listItem.evolveButton.GetUIItem();

        float previousZ = BringToFront(firstCrabEvolveUiItem.transform);
        ShowTutorialArrow(firstCrabEvolveUiItem.transform, new Vector3(50, -50, -1), 0, 0, true);
        firstCrabEvolveUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(firstCrabEvolveUiItem));
        firstCrabEvolveUiItem.ParentUIItem.registerPressFromChildren = true;
        firstCrabEvolveUiItem.transform.SetPositionZ(previousZ);
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();

        // Raises every evolution choice and blocks parent press capture, keeping each old z in
        // previousZList so the loop after the click can restore it by index.
        tk2dUIItem[] uiItemList = new tk2dUIItem[listItem.evolutionChoices.Length];
        float[] previousZList = new float[uiItemList.Length];
        for (int i = 0; i < uiItemList.Length; i++)
        {
            uiItemList[i] = listItem.evolutionChoices[i].uiItem;
            uiItemList[i].ParentUIItem.registerPressFromChildren = false;
            previousZList[i] = BringToFront(listItem.evolutionChoices[i].transform);
        }

        // Waits one sliding-message tween duration so the first message finishes hiding before the
        // second one is shown.
        yield return new WaitForSeconds(MonoSingleton<UIManager>.Instance.slidingMessage.tweenDuration);

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_firstevolution2", LOCALIZATION_SHEET_NAME), tutorialFirstEvolutionPopUpIcon);
        // Only the first two choices get arrows, so this step needs at least two entries in
        // evolutionChoices.
        ShowTutorialArrow(uiItemList[0].transform, new Vector3(92, -35, -1), 0, 0, true);
        ShowTutorialArrow2(uiItemList[1].transform, new Vector3(92, -35, -1), 0, 0, true);

        // Ends on a click on any one choice. WaitForClick detaches from all of them at once.
        yield return StartCoroutine(new WaitForClick(uiItemList));

        for (int i = 0; i < uiItemList.Length; i++)
        {
            listItem.evolutionChoices[i].transform.SetPositionZ(previousZList[i]);
            uiItemList[i].ParentUIItem.registerPressFromChildren = true;
        }
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();
        HideTutorialArrow();
        HideTutorialArrow2();
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        HasFirstEvolution = true;

        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;
    }

    /// <summary>
    /// Points at the talent button of the first power-up that meets its talent requirement, or of
    /// index 0 if none does.
    /// </summary>
    private IEnumerator StartTutorial_FirstTalent()
    {
        isTutorialRunning = true;
        HasFirstTalent = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_firsttalent", LOCALIZATION_SHEET_NAME), tutorialFirstTalentPopUpIcon);
        tutorialOverlay.SetActive(true);
        MonoSingleton<UIManager>.Instance.ShowPowerUpUpgradeList();

        int powerUpIndex = 0;
        for (int i = 0; i < PowerUpManager.Instance.powerUps.Length; i++)
        {
            if (PowerUpManager.Instance.powerUps[i].IsTalentRequirementMet)
            {
                powerUpIndex = i;
                break;
            }
        }
        // powerUpIndex is used as a layout item index, so the order of the power-up list must
        // match the order of PowerUpManager.powerUps.
        tk2dUIItem powerUpTalentUiItem = MonoSingleton<UIManager>.Instance.uiPowerUpList.GetComponent<PowerUpUpgradeList>().scrollableArea.ContentLayoutContainer.layoutItems[powerUpIndex].gameObj.GetComponent<PowerUpUpgradeListItem>().talentButton.GetUIItem();

        float previousZ = BringToFront(powerUpTalentUiItem.transform);
        ShowTutorialArrow(powerUpTalentUiItem.transform, new Vector3(50, -50, -1), 0, 0, true);
        yield return StartCoroutine(new WaitForClick(powerUpTalentUiItem));
        powerUpTalentUiItem.transform.SetPositionZ(previousZ);
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;

        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;
    }

    /// <summary>
    /// Makes shop item 0 free for one guided purchase. It stores the item's price, sets the price
    /// to 0 and allows a free item, then restores both after the buy button is clicked.
    /// </summary>
    private IEnumerator StartTutorial_GiftedMassiveGold()
    {
        isTutorialRunning = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_giftgoldenray", LOCALIZATION_SHEET_NAME), tutorialGiftMassiveGoldPopUpIcon);
        tutorialOverlay.SetActive(true);

        MonoSingleton<UIManager>.Instance.uiShop.GetComponent<ShopMenuList>().scrollableArea.Value = 0;
        // The original price is kept in a local and written back at the restore step below. Any
        // change to this flow has to keep that pairing.
        double originalPrice = MonoSingleton<ShopManager>.Instance.Items[0].price;
        MonoSingleton<ShopManager>.Instance.Items[0].price = 0;
        ShopMenuListItem goldenRayItem = MonoSingleton<UIManager>.Instance.uiShop.GetComponent<ShopMenuList>().scrollableArea.ContentLayoutContainer.layoutItems[0].gameObj.GetComponent<ShopMenuListItem>();
        goldenRayItem.allowFreeItem = true;
        // Refreshes the list item so it reflects the zero price and the free-item permission.
        goldenRayItem.UpdateStatInfo();

        float previousZ;
        if (!MonoSingleton<UIManager>.Instance.CheckIsMenuOpen())
        {
            previousZ = BringToFront(openUpgradeMenuButton);
            Vector3 upgradeMenuButtonOffset = new Vector3(openUpgradeMenuButton.GetComponent<tk2dUILayout>().GetBoundsWidth() - 100, -50, -1);
            ShowTutorialArrow(openUpgradeMenuButton, upgradeMenuButtonOffset, 180, 0);
            yield return StartCoroutine(new WaitForClick(openUpgradeMenuButton.GetComponent<tk2dUIItem>()));
            openUpgradeMenuButton.SetPositionZ(previousZ);
        }

        if (!MonoSingleton<UIManager>.Instance.uiShop.activeSelf)
        {
            previousZ = BringToFront(openShopTabButton);
            ShowTutorialArrow(openShopTabButton, new Vector3(120, -70, -1), 0, 0);
            yield return StartCoroutine(new WaitForClick(openShopTabButton.GetComponent<tk2dUIItem>()));
            openShopTabButton.SetPositionZ(previousZ);
        }

        tk2dUIItem buyGoldenRayButtonUiItem = goldenRayItem.buyWithGemButton.GetUIItem();

        previousZ = BringToFront(buyGoldenRayButtonUiItem.transform);
        ShowTutorialArrow(buyGoldenRayButtonUiItem.transform, new Vector3(50, -50, -1), 0, 0, true);
        buyGoldenRayButtonUiItem.ParentUIItem.registerPressFromChildren = false;
        yield return StartCoroutine(new WaitForClick(buyGoldenRayButtonUiItem));
        buyGoldenRayButtonUiItem.ParentUIItem.registerPressFromChildren = true;
        buyGoldenRayButtonUiItem.transform.SetPositionZ(previousZ);
        MonoSingleton<ShopManager>.Instance.Items[0].price = originalPrice;
        goldenRayItem.allowFreeItem = false;
        // Refreshes the list item again so it shows the restored price.
        goldenRayItem.UpdateStatInfo();

        MonoSingleton<UIManager>.Instance.HideSlidingMessage();
        HideTutorialArrow();
        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        HasGiftedMassiveGold = true;

        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;
    }

    /// <summary>
    /// Starts with the gate held and the back button disabled, then waits until Trigger is called
    /// before showing anything.
    /// </summary>
    private IEnumerator StartTutorial_FirstCrystal()
    {
        isTutorialRunning = true;
        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = false;

        yield return StartCoroutine(WaitForTrigger());
        tutorialOverlay.SetActive(true);

        MonoSingleton<UIManager>.Instance.ShowSlidingMessage(Language.Get("tutorial_firstcrystal", LOCALIZATION_SHEET_NAME), tutorialFirstQueenPopUpIcon);

        float previousZ;
        // Both branches raise the settings button. The arrow is rotated 180 and mirrored when the
        // menu is closed, and pointed at 0 when it is open.
        if (!MonoSingleton<UIManager>.Instance.CheckIsMenuOpen())
        {
            previousZ = BringToFront(openSettingsMenuButton);
            ShowTutorialArrow(openSettingsMenuButton, new Vector3(100, -50, -1), 180, 0, true);
        }
        else
        {
            previousZ = BringToFront(openSettingsMenuButton);
            ShowTutorialArrow(openSettingsMenuButton, new Vector3(100, -50, -1), 0, 0);
        }
        yield return StartCoroutine(new WaitForClick(openSettingsMenuButton.GetComponent<tk2dUIItem>()));
        openSettingsMenuButton.SetPositionZ(previousZ);
        MonoSingleton<UIManager>.Instance.HideSlidingMessage();
        HideTutorialArrow();

        // After the click, takes the menu pop-up to highlight its crystals button. The `as` cast
        // yields null if that pop-up is not a MenuPopUp.
        MenuPopUp menuPopUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.MENU) as MenuPopUp;
        tutorialOverlay2.SetActive(true);
        // Uses the pop-up z level and the second overlay, because this button is on a pop-up
        // rather than on the main UI.
        previousZ = BringToFrontOfPopUps(menuPopUp.crystalsButton.transform);
        ShowTutorialArrow2(menuPopUp.crystalsButton.transform, new Vector3(-20, -20, -1), 0, 0);
        yield return StartCoroutine(new WaitForClick(menuPopUp.crystalsButton.GetComponent<tk2dUIItem>()));
        menuPopUp.crystalsButton.transform.SetPositionZ(previousZ);
        HideTutorialArrow2();
        tutorialOverlay2.SetActive(false);

        tutorialOverlay.SetActive(false);

        isTutorialRunning = false;
        HasFirstCrystal = true;

        MonoSingleton<UIManager>.Instance.IsBackButtonEnabled = true;
    }

    /// <summary>
    /// Custom yield instruction for StartCoroutine. It finishes when any of its items is clicked or
    /// when timeOut seconds have passed. A timeOut of 0 or less means it never times out.
    /// </summary>
    public class WaitForClick : IEnumerator
    {
        private tk2dUIItem[] uiItemList;
        private float timeOut;

        private bool hasClicked;
        private float startTime;

        public WaitForClick(tk2dUIItem uiItem, float timeOut = 0)
        {
            Initialize(new tk2dUIItem[] { uiItem }, timeOut);
        }

        /// <summary>
        /// Unwraps the SpriteButton to its tk2dUIItem.
        /// </summary>
        public WaitForClick(SpriteButton button, float timeOut = 0)
        {
            Initialize(new tk2dUIItem[] { button.GetUIItem() }, timeOut);
        }

        public WaitForClick(tk2dUIItem[] uiItemList, float timeOut = 0)
        {
            Initialize(uiItemList, timeOut);
        }

        /// <summary>
        /// Converts each SpriteButton in the list to its tk2dUIItem before initializing.
        /// </summary>
        public WaitForClick(SpriteButton[] buttonList, float timeOut = 0)
        {
            tk2dUIItem[] uiItemList = new tk2dUIItem[buttonList.Length];
            for (int i = 0; i < buttonList.Length; i++)
            {
                uiItemList[i] = buttonList[i].GetUIItem();
            }
            Initialize(uiItemList, timeOut);
        }

        /// <summary>
        /// The timer starts and click handlers attach at construction, not when the coroutine first
        /// polls.
        /// </summary>
        private void Initialize(tk2dUIItem[] uiItemList, float timeOut = 0)
        {
            this.uiItemList = uiItemList;
            this.timeOut = timeOut;

            // Real time is used, so the timeout keeps counting when Time.timeScale changes.
            startTime = Time.realtimeSinceStartup;
            for (int i = 0; i < this.uiItemList.Length; i++)
            {
                this.uiItemList[i].OnClick += UiItemClickHandler;
            }
        }

        /// <summary>
        /// Returns true while still waiting. On a timeout it detaches the click handlers first. For
        /// example, with timeOut 10 and construction at t = 100, a poll at 110.02 detaches and
        /// returns false, so the coroutine resumes.
        /// </summary>
        public bool MoveNext()
        {
            if (!hasClicked && HasTimeRunOut())
            {
                for (int i = 0; i < uiItemList.Length; i++)
                {
                    uiItemList[i].OnClick -= UiItemClickHandler;
                }
            }
            return !hasClicked && !HasTimeRunOut();
        }

        /// <summary>
        /// Clears only hasClicked; startTime and the click subscriptions stay as they are.
        /// </summary>
        public void Reset()
        {
            hasClicked = false;
        }

        /// <summary>
        /// While waiting, it yields WaitForEndOfFrame, so the coroutine polls MoveNext once per
        /// frame.
        /// </summary>
        public object Current
        {
            get
            {
                return (!hasClicked && !HasTimeRunOut()) ? new WaitForEndOfFrame() : null;
            }
        }

        /// <summary>
        /// One click on any item ends the wait and detaches from every item, so later clicks on the
        /// others do not touch this instance.
        /// </summary>
        private void UiItemClickHandler()
        {
            hasClicked = true;
            for (int i = 0; i < uiItemList.Length; i++)
            {
                uiItemList[i].OnClick -= UiItemClickHandler;
            }
        }

        private bool HasTimeRunOut()
        {
            if (timeOut > 0)
            {
                return (Time.realtimeSinceStartup - startTime) > timeOut;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Moves t to world z -110 so it sits in front of the tutorial overlay. It returns the old z so
    /// the caller can restore it with SetPositionZ.
    /// </summary>
    private float BringToFront(Transform t)
    {
        float originalZ = t.position.z;
        t.SetPositionZ(-110f);
        return originalZ;
    }

    /// <summary>
    /// Same as BringToFront but uses z -465, which is used for controls on pop-ups.
    /// </summary>
    private float BringToFrontOfPopUps(Transform t)
    {
        float originalZ = t.position.z;
        t.SetPositionZ(-465f);
        return originalZ;
    }

    /// <summary>
    /// Resets isTriggered first, so a Trigger call made before this wait began does not count. It
    /// then polls once per frame.
    /// </summary>
    private IEnumerator WaitForTrigger()
    {
        isTriggered = false;
        while (!isTriggered)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Releases a pending WaitForTrigger. Calling it again while already triggered changes nothing.
    /// </summary>
    public void Trigger()
    {
        if (!isTriggered)
        {
            isTriggered = true;
        }
    }

    /// <summary>
    /// Copies every completion flag into the save DTO under shorter property names and serializes
    /// it to JSON with Newtonsoft.Json.
    /// </summary>
    public string GetSaveGameData()
    {
        TutorialManagerSaveData tutorialManagerSaveData = new TutorialManagerSaveData
        {
            StartedGame = HasStartedGame,
            FirstCrab = HasUpgradedFirstCrab,
            TenCrab = HasUpgradedTenCrab,
            FirstQueen = HasUnlockedFirstQueen,
            FirstPowerUp = HasUnlockedFirstPowerUp,
            FirstBossExpired = HasFirstBossTimerExpired,
            FirstRelic = HasFirstRelic,
            FirstFairy = HasFirstFairy,
            FirstPrestige = HasFirstPrestige,
            FirstEvolution = HasFirstEvolution,
            FirstTalent = HasFirstTalent,
            GiftedGold = HasGiftedMassiveGold,
            FirstCrystal = HasFirstCrystal
        };

        return JsonConvert.SerializeObject(tutorialManagerSaveData);
    }

    /// <summary>
    /// Restores the flags from JSON. Two flags are then derived from the current game state, and
    /// PostLoadChecking runs to detach handlers for completed tutorials.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        TutorialManagerSaveData tutorialManagerSaveData = JsonConvert.DeserializeObject<TutorialManagerSaveData>(dataString);

        HasStartedGame = tutorialManagerSaveData.StartedGame;
        HasUpgradedFirstCrab = tutorialManagerSaveData.FirstCrab;
        // A save with FirstEvolution set always marks the ten-crab reminder as done, whatever
        // TenCrab holds.
        if (!tutorialManagerSaveData.FirstEvolution)
        {
            HasUpgradedTenCrab = tutorialManagerSaveData.TenCrab;
        }
        else
        {
            HasUpgradedTenCrab = true;
        }
        HasUnlockedFirstQueen = tutorialManagerSaveData.FirstQueen;
        HasUnlockedFirstPowerUp = tutorialManagerSaveData.FirstPowerUp;
        HasFirstBossTimerExpired = tutorialManagerSaveData.FirstBossExpired;
        HasFirstRelic = tutorialManagerSaveData.FirstRelic;
        HasFirstFairy = tutorialManagerSaveData.FirstFairy;
        HasFirstPrestige = tutorialManagerSaveData.FirstPrestige;
        HasFirstEvolution = tutorialManagerSaveData.FirstEvolution;
        HasFirstTalent = tutorialManagerSaveData.FirstTalent;
        HasGiftedMassiveGold = tutorialManagerSaveData.GiftedGold;
        HasFirstCrystal = tutorialManagerSaveData.FirstCrystal;

        // A player whose first power-up already has a level above 0 is treated as having done that
        // tutorial.
        if (!HasUnlockedFirstPowerUp)
        {
            if (PowerUpManager.Instance.powerUps[0].level > 0)
            {
                HasUnlockedFirstPowerUp = true;
            }
        }

        // Any crystals already owned count as the first-crystal tutorial being done.
        if (!HasFirstCrystal)
        {
            if (CrystalManager.Instance.TotalCrystalCount > 0)
            {
                HasFirstCrystal = true;
            }
        }

        // Runs last, so the unsubscriptions use the final flag values, including the two derived
        // above.
        PostLoadChecking();
    }
}
