/*
 * Drives the game's heads-up display: the gold, gem and relic counters, the monster health and
 * timer bars, a bottom menu that slides open with five tabbed lists, buttons that slide on and off
 * screen, fade overlays, pooled floating numbers, and the setup of popups before PopUpManager
 * shows them. Start subscribes to button clicks and to the player, crab and queen systems, so
 * their events flow into the Update*Text methods. LoadAsyncCoroutine must finish before any pooled
 * text is shown, because the pools are fetched there and are null until then. Update hides the
 * shared gem/relic counter on a timer and routes the Escape key. Status messages are stacked in
 * displayTextList, which CheckDisplayText compacts every half second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Reached elsewhere through UIManager.Instance; most public methods assume the inspector
/// references below are all assigned.
/// </summary>
public class UIManager : MonoSingleton<UIManager> {
	public Camera uiCamera;
	public ObjectLayer uiLayer;

	public IconText playerGoldText;
	public IconText playerGemText;
	public IconText playerRelicText;
	/// <summary>
	/// Seconds the gem or relic counter stays visible after its last Show call before Update hides
	/// it again.
	/// </summary>
	public float playerGemTextShowDuration;

	public tk2dUIProgressBar monsterHealthBar;
	public tk2dTextMesh monsterHealthText;
	public tk2dUIMultipleProgressBar monsterCooldownBar;
	public tk2dTextMesh monsterTimerText;
	
	public Transform bossObstacle;

	public ProgressRuler progressRuler;
	public tk2dSprite goldIcon;

	public tk2dTextMesh prestigeText;

	public SpriteButton leaveBossButton;
	public SpriteButton fightBossButton;
	public SpriteButton leaveDungeonButton;

	public Transform uiMenu;
	public Transform uiMenuButtonIcon;
	public SpriteButton settingsMenuButton;
	public tk2dSprite settingsMenuButtonIconSprite;
	public SpriteButton upgradeMenuButton;

	public tk2dUILayout uiLayoutMenuBar;
	public tk2dUILayout layoutSkillBar;
	public tk2dUILayout layoutMenuContent;
	public MenuTabButton[] uiMenuTabButtons;
	public GameObject uiOuter;
	public GameObject uiPlayerCreatureList;
	public GameObject uiAutoCreatureList;
	public GameObject uiPowerUpList;
	public GameObject uiArtifactList;
	public GameObject uiShop;
	public GameObject uiGemMask;
	public IconText playerGemText2;
	public IconText playerRelicsText2;
	public BuyArtifactButton buyArtifactButton;

	public tk2dTextMesh queenDpsText;
	public tk2dTextMesh crabDamageText;
	public tk2dTextMesh totalDpsText;
	/// <summary>
	/// Height the menu slides up by; Start also sets the menu content's height to this value.
	/// </summary>
	public float menuHeight;

	public tk2dTextMesh playerNameText;

	public GameObject offlineGoldButton;
	public GameObject dailyDungeonButton;
	public SpriteButton monsterGoldBoostButton;
	public EvmevanCrabOfferButton evmevanCrabOfferButton;

	public tk2dBaseSprite whiteOverlay;
	public tk2dBaseSprite blackOverlay;

	public CrabUnlockedMessage crabUnlockedMessage;
	public BossMessage bossMessage;
	
	public GameObject processingOverlay;

	public SlidingMessage slidingMessage;
	
	public NewArtifactEffect newArtifactEffect;
	public ClaimAchievementGemEffect gemExplosionEffect;
	public OfflineGoldEffect offlineGoldEffect;
	public ReceiveGemEffect receiveGemEffect;
	public ReceiveRewardEffect receiveRewardEffect;

	public AlertIcon menuButtonAlertIcon;
	public AlertIcon queenTabAlertIcon;
	public AlertIcon powerupTabAlertIcon;
	public AlertIcon settingsButtonAlertIcon;

	public Transform displayTextContainerWhenMenuClosed;
	public Transform displayTextContainerWhenMenuOpened;
	public Transform displayTextContainer;
	/// <summary>
	/// Display texts currently stacked on screen, in slot order; slot i sits at local Y = i * 75.
	/// </summary>
	private List<DisplayTextWithTimer> displayTextList = new List<DisplayTextWithTimer>();

	public CameraAnchor topCameraAnchor;
	public CameraAnchor bottomCameraAnchor;
	public CameraAnchor leftCameraAnchor;
	public CameraAnchor rightCameraAnchor;
	public CameraAnchor progressRulerCameraAnchor;

	/// <summary>
	/// When false, DisplayDamageNumber, DisplayDodgeText and DisplayGoldText return without
	/// touching their pools.
	/// </summary>
	public bool showFloatingText;

	/// <summary>
	/// Single source of truth for ToggleMenu and the Escape handling; written only by ShowMenu and
	/// HideMenu.
	/// </summary>
	private bool isMenuOpen;
	private ObjectPool displayTextObjectPool;

	// Auto hide gem text timer
	private float playerGemTextLastShowTime;

	// Floating Text Pools
	private ObjectPool damageTextPool;
	private ObjectPool criticalDamageTextPool;
	private ObjectPool dodgeTextPool;
	private ObjectPool coinAmountPool;

	/// <summary>
	/// Gates all Escape-key handling in Update. Start sets it to true, and other code can switch it
	/// off to block back navigation.
	/// </summary>
	public bool IsBackButtonEnabled { get; set; }

	/// <summary>
	/// Wires events and sizes the layouts but fetches no pools and leaves the lists uninitialized;
	/// LoadAsyncCoroutine does that part.
	/// </summary>
	void Start () {
		IsBackButtonEnabled = true;

		// Tab indices 0 to 4 must match the order the Show*List methods use when they disable
		// "their" button.
		uiMenuTabButtons[0].OnClick += ShowPlayerCreatureUpgradeList;
		uiMenuTabButtons[1].OnClick += ShowAutoCreatureUpgradeList;
		uiMenuTabButtons[2].OnClick += ShowPowerUpUpgradeList;
		uiMenuTabButtons[3].OnClick += ShowArtifactUpgradeList;
		uiMenuTabButtons[4].OnClick += ShowShopList;

		settingsMenuButton.OnClick += ShowMenuPopUp;

		upgradeMenuButton.OnClick += ToggleMenu;

		PlayerSystem.Instance.OnDisplayedGoldUpdated += GoldUpdatedHandler;
		PlayerSystem.Instance.OnDisplayedGemsUpdated += GemUpdatedHandler;
		PlayerSystem.Instance.OnDisplayedRelicsUpdated += RelicsUpdatedHandler;
		PlayerCreatureSystem.Instance.OnAverageStatsRecalculated += CrabDamageRecalculatedHandler;
		AutoCreatureSystem.Instance.OnTotalAutoCreatureDPSRecalculated += QueenDPSRecalculatedHandler;

		leaveBossButton.OnClick += LeaveBossButtonClickHandler;
		fightBossButton.OnClick += FightBossButtonClickHandler;
		leaveDungeonButton.OnClick += LeaveDungeonButtonClickHandler;
		offlineGoldButton.GetComponent<SpriteButton>().OnClick += OfflineGoldButtonClickHandler;
		dailyDungeonButton.GetComponent<SpriteButton>().OnClick += DailyDungeonButtonClickHandler;
		monsterGoldBoostButton.OnClick += MonsterGoldBoostButtonClickHandler;
		evmevanCrabOfferButton.OnClick += EvmevanCrabOfferButtonClickHandler;

		Tk2dExtensions.FitToCamera(layoutMenuContent, uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);
		// Pins the content's bottom edge to menuHeight below its top, so after the horizontal fit
		// the content is exactly menuHeight tall.
		layoutMenuContent.SetBoundsBottom(layoutMenuContent.GetBoundsTop() - menuHeight);
		Tk2dExtensions.FitToCamera(uiLayoutMenuBar, uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);

		whiteOverlay.gameObject.SetActive(false);
		blackOverlay.gameObject.SetActive(false);

		// Invoked by name, so renaming CheckDisplayText silently stops the stack from compacting;
		// it first runs after 0.5 s and then every 0.5 s.
		InvokeRepeating("CheckDisplayText", 0.5f, 0.5f);
	}

	/// <summary>
	/// Spreads list initialisation over frames with a yield after each Init, so no single frame
	/// pays for all five lists. It ends on the crab tab with the menu closed.
	/// </summary>
	public IEnumerator LoadAsyncCoroutine() {
		// Every Display*Text method and ShowDisplayText reads these pools, so they fail if called
		// before this line runs.
		displayTextObjectPool = ObjectPoolManager.Instance.GetPool("DisplayText");

		damageTextPool = ObjectPoolManager.Instance.GetPool("DamageNumber");
		criticalDamageTextPool = ObjectPoolManager.Instance.GetPool("CriticalDamageNumber");
		dodgeTextPool = ObjectPoolManager.Instance.GetPool("DodgeText");
		coinAmountPool = ObjectPoolManager.Instance.GetPool("CoinAmount");

		yield return null;
		uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().Init();
		yield return null;
		uiAutoCreatureList.GetComponent<AutoCreatureUpgradeList>().Init();
		yield return null;
		uiPowerUpList.GetComponent<PowerUpUpgradeList>().Init();
		yield return null;
		uiArtifactList.GetComponent<ArtifactUpgradeList>().Init();
		yield return null;
		uiShop.GetComponent<ShopMenuList>().Init();

		yield return null;
		// Selecting the first tab before HideMenu leaves the crab list as the active one whenever
		// the menu is first opened.
		ShowPlayerCreatureUpgradeList();

		HideMenu();
	}

	void Update() {
		// The timer is shared by the gem and relic counters, which take turns in one slot. For
		// example, with a duration of 3 and a show at t = 10, the counters and their mask are
		// hidden on the first frame after t = 13.
		if (this.playerGemTextLastShowTime + this.playerGemTextShowDuration < Time.time) {
			playerGemText.gameObject.SetActiveWithCheck(false);
			playerRelicText.gameObject.SetActiveWithCheck(false);
			this.uiGemMask.SetActiveWithCheck(false);
		}

		if (IsBackButtonEnabled && Input.GetKeyDown(KeyCode.Escape)) {
			// Escape handling goes top popup first, then the open menu, then the quit prompt. A
			// popup that is not cancellable swallows the key without falling through to the menu.
			if (PopUpManager.Instance.StackCount > 0) {
				PopUp topPopup = PopUpManager.Instance.PeekStack();
				if (topPopup.isCancellable) {
					topPopup.CancelPopUp();
				}
			} else if (CheckIsMenuOpen()) {
				HideMenu();
			} else {
				PluginAgent.Instance.callDialogBox(string.Empty, 
				                                   Language.Get("ui_text_quitmessage", "Game"),
				                                   Language.Get("ui_text_ok", "Game"),
				                                   Language.Get("ui_text_cancel", "Game"),
				                                   onQuitReturned);
			}
		}
	}
	
	/// <summary>
	/// A true result saves before quitting, so progress is written even though Application.Quit
	/// ends the app.
	/// </summary>
	void onQuitReturned(bool _yes) {
		if (_yes) {
			GameManager.Instance.SaveGame();
			Application.Quit();
		}
	}

	/// <summary>
	/// Pulls every value fresh from the systems rather than relying on events, and is used after
	/// bulk changes such as PrestigeReset.
	/// </summary>
	public void RefreshAllUI() {
		UpdateProgress(PlayerSystem.Instance.Progress);
		UpdatePlayerGoldText(PlayerSystem.Instance.DisplayedGold);
		UpdatePlayerGemText(PlayerSystem.Instance.DisplayedGems);
		UpdatePlayerRelicsText(PlayerSystem.Instance.DisplayedRelics);
		UpdateBuyArtifactButton();
		UpdatePlayerCreatureAverageDamage();
		UpdateAutoCreatureTotalDPS();
		UpdatePlayerName(PlayerSystem.Instance.Name);
		UpdatePrestigeText(PlayerSystem.Instance.PrestigeCount);
		
		// The gem and relic updates above call the Show methods, which turn the counters on; these
		// lines turn them back off so a refresh does not flash them.
		playerGemText.gameObject.SetActiveWithCheck(false);
		playerRelicText.gameObject.SetActiveWithCheck(false);
		this.uiGemMask.SetActiveWithCheck(false);
	}

	public void UpdateProgress(int progress) {
		progressRuler.SetProgress(progress);
	}

	public void MoveProgressRuler(int moveProgress = 1, float tweenDuration = 1f) {
		progressRuler.MoveRulerForward(moveProgress, tweenDuration);
	}

	public void UpdatePlayerGoldText(double gold) {
		playerGoldText.SetText(NumberUtils.ToGameDisplayString(gold));
	}

	/// <summary>
	/// Also writes the second gem label inside the menu, so both copies stay in step; the HUD copy
	/// is shown and its hide timer restarted.
	/// </summary>
	public void UpdatePlayerGemText(int gem) {
		playerGemText.SetText(gem.ToString());
		ShowPlayerGemText();

		playerGemText2.SetText(gem.ToString());
	}

	/// <summary>
	/// Gems and relics share one on-screen slot and mask, so showing the gem counter hides the
	/// relic counter and restarts the shared hide timer.
	/// </summary>
	public void ShowPlayerGemText() {
		this.uiGemMask.SetActiveWithCheck(true);
		playerRelicText.gameObject.SetActiveWithCheck(false);
		playerGemText.gameObject.SetActiveWithCheck(true);
		this.playerGemTextLastShowTime = Time.time;
	}

	public void UpdatePlayerRelicsText(int relic) {
		playerRelicText.SetText(relic.ToString());
		ShowPlayerRelicText();

		playerRelicsText2.SetText(relic.ToString());
	}

	public void ShowPlayerRelicText() {
		this.uiGemMask.SetActiveWithCheck(true);
		playerGemText.gameObject.SetActiveWithCheck(false);
		playerRelicText.gameObject.SetActiveWithCheck(true);
		this.playerGemTextLastShowTime = Time.time;
	}

	public void PlayGoldReceivedAnimation() {
		// Skips the pulse while one is already running on the icon (matched by the SetId below),
		// so rapid gold events don't stack scale tweens. Each pulse grows to 1.2 over 0.2 s, and
		// the two yoyo loops bring it back, 0.4 s in all.
		if (DOTween.IsTweening(this.goldIcon) == false) {
			this.goldIcon.DOToScale(new Vector3(1.2f, 1.2f, 1f), 0.2f)
				.SetLoops(2, LoopType.Yoyo)
					.SetRecyclable(true).SetId(this.goldIcon);
		}
	}

	private void GoldUpdatedHandler() {
		UpdatePlayerGoldText(PlayerSystem.Instance.DisplayedGold);
	}
	
	private void GemUpdatedHandler() {
		UpdatePlayerGemText(PlayerSystem.Instance.DisplayedGems);
	}
	
	private void RelicsUpdatedHandler() {
		UpdatePlayerRelicsText(PlayerSystem.Instance.DisplayedRelics);
	}
	
	private void CrabDamageRecalculatedHandler() {
		this.UpdatePlayerCreatureAverageDamage();
	}
	
	private void QueenDPSRecalculatedHandler() {
		this.UpdateAutoCreatureTotalDPS();
	}

	public void UpdatePlayerCreatureAverageDamage() {
		string crabDPSText = string.Format(Language.Get("ui_textformat_crabdamage", "Game"), NumberUtils.ToGameDisplayString(PlayerCreatureSystem.Instance.AverageDamage));
		crabDamageText.SetText(crabDPSText, true);
	}

	public void UpdateAutoCreatureTotalDPS() {
		string queenDPSText = string.Format(Language.Get("ui_textformat_queendps", "Game"), NumberUtils.ToGameDisplayString(AutoCreatureSystem.Instance.TotalAutoCreatureDPS));
		queenDpsText.SetText(queenDPSText, true);
	}

	public void UpdateTotalDPS(double dps) {
		totalDpsText.SetText(NumberUtils.ToGameDisplayString(dps));
	}

	public void UpdateMonsterHealthUI(Monster monster) {
		this.monsterHealthBar.Value = monster.GetHealthRatio();
		this.monsterHealthText.SetText(NumberUtils.ToGameDisplayString(monster.CurrentHealth));
	}

	public void UpdateMonsterTimerBar(float ratio) {
		// The ratio counts elapsed time, so the bar shows time left and is clamped. A ratio of
		// 0.25 gives 0.75; a ratio of 1.3 gives 0.
		this.monsterCooldownBar.Value = Mathf.Clamp01(1 - ratio);
	}

	public void UpdateMonsterTimerText(float seconds) {
		// One decimal place, so 12.345 seconds shows as "12.3".
		this.monsterTimerText.SetText(seconds.ToString("0.0"));
	}

	public void ToggleMonsterTimerUI(bool isVisible) {
		this.monsterCooldownBar.gameObject.SetActiveWithCheck(isVisible);
		this.monsterTimerText.gameObject.SetActiveWithCheck(isVisible);
	}

	public bool CheckIsMenuOpen() {
		return this.isMenuOpen;
	}

	/// <summary>
	/// Hides the outer HUD, lifts the menu by menuHeight, points the arrow icon up (0 degrees),
	/// brings the skill bar to z 0, and moves the message stack under the open-menu anchor.
	/// </summary>
	public void ShowMenu() {
		uiOuter.SetActiveWithCheck(false);
		layoutMenuContent.gameObject.SetActiveWithCheck(true);
		uiMenu.SetLocalPositionY(menuHeight);
		uiMenuButtonIcon.eulerAngles = new Vector3(0f, 0f, 0f);
		this.isMenuOpen = true;
		layoutSkillBar.transform.SetLocalPositionZ(0f);
		menuButtonAlertIcon.SetActive(false);
		// Passing false keeps the container's local offsets, so the stack keeps its layout
		// relative to whichever anchor now holds it.
		displayTextContainer.SetParent(displayTextContainerWhenMenuOpened, false);
	}


	/// <summary>
	/// Mirrors ShowMenu exactly: arrow at 180 degrees, skill bar at z -2, content deactivated, and
	/// the alert icon on the menu button shown again.
	/// </summary>
	public void HideMenu() {
		uiOuter.SetActiveWithCheck(true);
		uiMenu.SetLocalPositionY(0f);
		uiMenuButtonIcon.eulerAngles = new Vector3(0f, 0f, 180f);
		this.isMenuOpen = false;
		layoutSkillBar.transform.SetLocalPositionZ(-2f);
		layoutMenuContent.gameObject.SetActiveWithCheck(false);
		menuButtonAlertIcon.SetActive(true);
		displayTextContainer.SetParent(displayTextContainerWhenMenuClosed, false);
	}

	public void ToggleMenu() {
		if (this.isMenuOpen) {
			HideMenu();
		}
		else {
			ShowMenu();
		}
	}

	/// <summary>
	/// Each tab method hides every list and re-enables all tabs first, then shows its own list and
	/// disables its own button so the active tab can't be clicked again.
	/// </summary>
	public void ShowPlayerCreatureUpgradeList() {
		HideAllMenuList();
		uiPlayerCreatureList.SetActiveWithCheck(true);
		uiMenuTabButtons[0].IsEnabled = false;
	}
	public void ShowAutoCreatureUpgradeList() {
		HideAllMenuList();
		uiAutoCreatureList.SetActiveWithCheck(true);
		uiMenuTabButtons[1].IsEnabled = false;
	}
	public void ShowPowerUpUpgradeList() {
		HideAllMenuList();
		uiPowerUpList.SetActiveWithCheck(true);
		uiMenuTabButtons[2].IsEnabled = false;
	}
	public void ShowArtifactUpgradeList() {
		HideAllMenuList();
		uiArtifactList.SetActiveWithCheck(true);
		uiMenuTabButtons[3].IsEnabled = false;
	}

	public void ShowShopList() {
		HideAllMenuList();
		uiShop.SetActiveWithCheck(true);
		uiMenuTabButtons[4].IsEnabled = false;
	}

	/// <summary>
	/// Also hides uiOuter, like ShowMenu does.
	/// </summary>
	private void HideAllMenuList() {
		uiOuter.SetActiveWithCheck(false);
		uiPlayerCreatureList.SetActiveWithCheck(false);
		uiAutoCreatureList.SetActiveWithCheck(false);
		uiPowerUpList.SetActiveWithCheck(false);
		uiArtifactList.SetActiveWithCheck(false);
		uiShop.SetActiveWithCheck(false);
		for (int i = 0; i < uiMenuTabButtons.Length; i++) {
			uiMenuTabButtons[i].IsEnabled = true;
		}
	}

	/// <summary>
	/// Each game-mode button disables itself before calling GameManager, so a second tap during the
	/// transition can't call the same action twice.
	/// </summary>
	void LeaveBossButtonClickHandler() {
		leaveBossButton.IsEnabled = false;
		GameManager.Instance.LeaveBoss();
	}

	void FightBossButtonClickHandler() {
		fightBossButton.IsEnabled = false;
		GameManager.Instance.FightBoss();
	}

	void LeaveDungeonButtonClickHandler() {
		leaveDungeonButton.IsEnabled = false;
		GameManager.Instance.LeaveDailyDungeon();
	}

	public void HideAllGameModeButton() {
		HideLeaveBossButton();
		HideFightBossButton();
		HideLeaveDungeonButton();
	}

	/// <summary>
	/// The three game-mode buttons share the same two positions: local Y -78 when shown and 178
	/// when hidden, either tweened over 0.5 s or set at once.
	/// </summary>
	public void ShowLeaveBossButton(bool showAnimation = false) {
		leaveBossButton.IsEnabled = true;
		// DOComplete jumps any running tween on the button to its end first, so a new show or hide
		// starts from a settled position instead of fighting a tween still in motion.
		leaveBossButton.transform.DOComplete();
		if (showAnimation) {
			leaveBossButton.transform.DOLocalMoveY(-78, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			leaveBossButton.transform.SetLocalPositionY(-78);
		}
	}

	public void HideLeaveBossButton(bool showAnimation = false) {
		leaveBossButton.IsEnabled = false;
		leaveBossButton.transform.DOComplete();
		if (showAnimation) {
			leaveBossButton.transform.DOLocalMoveY(178, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			leaveBossButton.transform.SetLocalPositionY(178);
		}
	}
	
	public void ShowFightBossButton(bool showAnimation = false) {
		fightBossButton.IsEnabled = true;
		fightBossButton.transform.DOComplete();
		if (showAnimation) {
			fightBossButton.transform.DOLocalMoveY(-78, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			fightBossButton.transform.SetLocalPositionY(-78);
		}
	}
	
	public void HideFightBossButton(bool showAnimation = false) {
		fightBossButton.IsEnabled = false;
		fightBossButton.transform.DOComplete();
		if (showAnimation) {
			fightBossButton.transform.DOLocalMoveY(178, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			fightBossButton.transform.SetLocalPositionY(178);
		}
	}
	
	public void ShowLeaveDungeonButton(bool showAnimation = false) {
		leaveDungeonButton.IsEnabled = true;
		leaveDungeonButton.transform.DOComplete();
		if (showAnimation) {
			leaveDungeonButton.transform.DOLocalMoveY(-78, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			leaveDungeonButton.transform.SetLocalPositionY(-78);
		}
	}
	
	public void HideLeaveDungeonButton(bool showAnimation = false) {
		leaveDungeonButton.IsEnabled = false;
		leaveDungeonButton.transform.DOComplete();
		if (showAnimation) {
			leaveDungeonButton.transform.DOLocalMoveY(178, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			leaveDungeonButton.transform.SetLocalPositionY(178);
		}
	}

	/// <summary>
	/// Takes a pooled message, fills it and places it in the next free slot; with two messages
	/// already listed, the new one goes to Y = 150. timerDelegate is passed straight to Show, and
	/// the default is null.
	/// </summary>
	public void ShowDisplayText(string text, tk2dSpriteData iconSpriteData, Func<float> timerDelegate = null) {
		GameObject go = displayTextObjectPool.RequestObject();
		DisplayTextWithTimer displayText = go.GetComponent<DisplayTextWithTimer>();
		displayText.UpdateDisplayText(text);
		displayText.UpdateIconSprite(iconSpriteData);
		displayText.transform.SetLocalPositionY(displayTextList.Count * (75));
		displayText.Show(timerDelegate);
		displayTextList.Add(displayText);
	}

	/// <summary>
	/// Compacts the stack. The index only advances when nothing is removed, because Remove shifts
	/// the next item into slot i. With [A hidden, B, C], A is placed at 0 and removed, then B moves
	/// to 0 and C to 75.
	/// </summary>
	public void CheckDisplayText() {
		for (int i = 0; i < displayTextList.Count;) {
			displayTextList[i].transform.SetLocalPositionY(i * (75));
			if (displayTextList[i].isActiveAndEnabled == false) {
				displayTextList.Remove(displayTextList[i]);
			}
			else {
				i++;
			}
		}

	}
	
	/// <summary>
	/// The black overlay is half-transparent at most (0.5), while the white overlay fades to fully
	/// opaque.
	/// </summary>
	public void ShowBlackOverlay() {
		blackOverlay.SetAlpha(0.5f);
		blackOverlay.gameObject.SetActiveWithCheck(true);
	}
	
	public void HideBlackOverlay() {
		blackOverlay.gameObject.SetActiveWithCheck(false);
	}
	
	/// <summary>
	/// The fade methods return their tweens so callers can chain or wait on them. Each fade-in
	/// resets alpha to 0 and activates the overlay before tweening.
	/// </summary>
	public Tween FadeInBlackOverlay(float duration) {
		blackOverlay.SetAlpha(0f);
		blackOverlay.gameObject.SetActiveWithCheck(true);
		return blackOverlay.DOToAlpha(0.5f, duration);
	}
	
	public Tween FadeOutBlackOverlay(float duration) {
		// The overlay is deactivated only when the fade finishes; killing the tween early leaves
		// it active at partial alpha.
		return blackOverlay.DOToAlpha(0f, duration)
				.OnComplete(delegate() { blackOverlay.gameObject.SetActiveWithCheck(false); } );
	}
	
	public Tween FadeInWhiteOverlay(float duration) {
		whiteOverlay.SetAlpha(0f);
		whiteOverlay.gameObject.SetActiveWithCheck(true);
		return whiteOverlay.DOToAlpha(1f, duration);
	}
	
	public Tween FadeOutWhiteOverlay(float duration) {
		return whiteOverlay.DOToAlpha(0f, duration)
				.OnComplete(delegate() { whiteOverlay.gameObject.SetActiveWithCheck(false); } );
	}
	
	/// <summary>
	/// Closes the menu and game-mode buttons, resets three upgrade lists, hides the boss obstacle
	/// and five popup types, then refreshes every counter last so it shows the values after the
	/// reset.
	/// </summary>
	public void PrestigeReset() {
		HideMenu();
		HideAllGameModeButton();
		uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().PrestigeReset();
		uiAutoCreatureList.GetComponent<AutoCreatureUpgradeList>().PrestigeReset();
		uiPowerUpList.GetComponent<PowerUpUpgradeList>().PrestigeReset();
		HideBossObstacle(0.1f);
		PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.DAILY_DUNGEON);
		PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.OFFLINE_GOLD);
		PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.PRESTIGE);
		PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.MENU);
		PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.AUTO_CREATURE_DETAILS);
		RefreshAllUI();
	}
	
	public void UpdateBuyArtifactButton() {
		buyArtifactButton.UpdateArtifactCost();
	}
	
	/// <summary>
	/// The popup methods below all follow one order: fetch the popup, configure it, then ShowPopUp,
	/// so it opens with its new content.
	/// </summary>
	public void DisplayArtifact(Artifact artifact) {
		ArtifactPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ARTIFACT_DETAILS) as ArtifactPopUp;
		popUp.SetArtifact(artifact);
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ARTIFACT_DETAILS);
	}
	
	/// <summary>
	/// Tagged with the obstacle as its id; HideBossObstacle kills it that way.
	/// </summary>
	public void ShowBossObstacle(float tweenDuration) {
		bossObstacle.DOLocalMoveY(0, tweenDuration).SetEase(Ease.InOutSine)
				.SetId(bossObstacle);
	}
	
	public void HideBossObstacle(float tweenDuration = 0.5f) {
		// Kills any running slide without completing it, then snaps the obstacle to Y 800, so the
		// hide is always instant.
		bossObstacle.DOKill(false);
		bossObstacle.SetLocalPositionY(800);
	}
	
	/// <summary>
	/// The offline-gold, daily-dungeon and gold-boost buttons share the same X positions: -200 when
	/// shown and 50 when hidden.
	/// </summary>
	public void ShowOfflineGoldButton(bool showAnimation = false) {
		offlineGoldButton.transform.DOComplete();
		if (showAnimation) {
			offlineGoldButton.transform.DOLocalMoveX(-200, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			offlineGoldButton.transform.SetLocalPositionX(-200);
		}
	}

	public void HideOfflineGoldButton(bool showAnimation = false) {
		offlineGoldButton.transform.DOComplete();
		if (showAnimation) {
			offlineGoldButton.transform.DOLocalMoveX(50, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			offlineGoldButton.transform.SetLocalPositionX(50);
		}
	}
	
	private void OfflineGoldButtonClickHandler() {
		// Both timed features open their popup only once server time is synced; otherwise the
		// internet-required popup opens instead.
		if (TimeManager.Instance.IsServerTimeSync) {
			PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.OFFLINE_GOLD);
		}
		else {
			PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
		}
	}

	private void DailyDungeonButtonClickHandler() {
		if (TimeManager.Instance.IsServerTimeSync) {
			PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.DAILY_DUNGEON);
		}
		else {
			PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
		}
	}
	
	public void ShowDailyDungeonButton(bool showAnimation = false) {
		dailyDungeonButton.transform.DOComplete();
		if (showAnimation) {
			dailyDungeonButton.transform.DOLocalMoveX(-200, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			dailyDungeonButton.transform.SetLocalPositionX(-200);
		}
	}
	
	public void HideDailyDungeonButton(bool showAnimation = false) {
		dailyDungeonButton.transform.DOComplete();
		if (showAnimation) {
			dailyDungeonButton.transform.DOLocalMoveX(50, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			dailyDungeonButton.transform.SetLocalPositionX(50);
		}
	}
	
	public void ShowDailyDungeonRewardsPopUp() {
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.DAILY_DUNGEON_REWARD);
	}
	
	public void DisplayGeneralMessagePopUp(string title, string message, tk2dSpriteData icon) {
		GeneralMessagePopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.GENERAL_MESSAGE) as GeneralMessagePopUp;
		popUp.SetIcon(icon);
		popUp.SetTitle(title);
		popUp.SetMessage(message);
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.GENERAL_MESSAGE);
	}

	public void ShowMenuPopUp() {
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.MENU);
	}

	public void ShowCrabUnlockedMessage(CreatureSlot slot) {
		// The format string receives the crab name, the crab family's color code, and the
		// message's own current color code, in that order.
		Color cacheColor = crabUnlockedMessage.messageText.color;
		string message = string.Format(Language.Get("ui_messageformat_crabunlocked", "Game"), slot.CreatureName,
			MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(slot.CreatureFamily).ToTk2dTextColorCode(),
		    cacheColor.ToTk2dTextColorCode());
	    crabUnlockedMessage.Show(message, slot.CreatureThumbnailSprite);
	}
	
	public void ShowBossMessage() {
		bossMessage.Show();
	}
	
	public void ShowAutoCreatureDetailsPopUp(AutoCreatureSlot slot) {
		AutoCreatureDetailsPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.AUTO_CREATURE_DETAILS) as AutoCreatureDetailsPopUp;
		popUp.SetCreatureSlot(slot);
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.AUTO_CREATURE_DETAILS);
	}
	
	public void ShowPlayerCreatureDetailsPopUp(PlayerCreatureSlot slot) {
		PlayerCreatureDetailsPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS) as PlayerCreatureDetailsPopUp;
		popUp.SetCreatureSlot(slot);
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS);
	}

	public void ShowSpecialCreatureDetailsPopUp(SpecialCreatureSlot slot) {
		SpecialCreatureDetailsPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS) as SpecialCreatureDetailsPopUp;
		popUp.SetCreatureSlot(slot);
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS);
	}

	public void ShowPowerUpDetailsPopUp(PowerUp powerUp) {
		PowerUpDetailsPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.POWERUP_DETAILS) as PowerUpDetailsPopUp;
		popUp.SetPowerUp(powerUp);
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.POWERUP_DETAILS);
	}

	public void ShowFairyAdPopUp(Fairy.Bonus bonus, Action onOptionYesCallback) {
		FairyAdPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FAIRY_AD) as FairyAdPopUp;
		popUp.SetFairyBonus(bonus);
		popUp.SetCallbacks(onOptionYesCallback, null);
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.FAIRY_AD);
	}

	/// <summary>
	/// Does not call ShowPopUp; it only switches the FairyAdPopUp instance to its collect button
	/// with the given callback.
	/// </summary>
	public void ShowFairyCollectPopUp(Action onCollectCallback) {
		FairyAdPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FAIRY_AD) as FairyAdPopUp;
		popUp.ShowCollectButton(onCollectCallback);
	}

	public void ShowFairyOfferPopUp(OfferFairy.Offer offer, PopUpManager.PopUpType popUpType) {
		// The caller's type must map to a FairyOfferPopUp; otherwise the cast gives null and the
		// next line throws.
		FairyOfferPopUp popUp = PopUpManager.Instance.GetPopUp(popUpType) as FairyOfferPopUp;
		popUp.SetFairyOffer(offer);
		PopUpManager.Instance.ShowPopUp(popUpType);
	}
	
	public void ShowProcessingOverlay() {
		processingOverlay.SetActiveWithCheck(true);
	}
	
	public void HideProcessingOverlay() {
		processingOverlay.SetActiveWithCheck(false);
	}

	public void ShowNotEnoughGemPopUp(int gemsNeeded) {
		NotEnoughGemPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.NOT_ENOUGH_GEM) as NotEnoughGemPopUp;
		popUp.UpdateListItems(gemsNeeded);
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.NOT_ENOUGH_GEM);
	}
	
	public void ShowNewArtifact(Artifact newArtifact) {
		this.newArtifactEffect.AssignArtifact(newArtifact);
		this.newArtifactEffect.gameObject.SetActiveWithCheck(true);
	}
	
	public void UpdatePlayerName(string name) {
		this.playerNameText.SetText(name, true);
	}

	/// <summary>
	/// Uses one shared message instance, so a new call replaces any message already showing.
	/// autoHide passes 10 seconds to ShowMessage and false passes 0. The instance is returned so
	/// the caller can keep working with it.
	/// </summary>
	public SlidingMessage ShowSlidingMessage(string message, tk2dSpriteData iconSpriteData, bool autoHide = true) {
		this.slidingMessage.SetMessage(message, iconSpriteData);
		this.slidingMessage.ShowMessage(autoHide ? 10f : 0f);
		return this.slidingMessage;
	}

	public void HideSlidingMessage() {
		this.slidingMessage.HideMessage();
	}

	private void MonsterGoldBoostButtonClickHandler() {
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.MONSTER_GOLD_BOOST);
	}

	public void ShowMonsterGoldBoostButton(bool showAnimation = false) {
		monsterGoldBoostButton.transform.DOComplete();
		if (showAnimation) {
			monsterGoldBoostButton.transform.DOLocalMoveX(-200, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			monsterGoldBoostButton.transform.SetLocalPositionX(-200);
		}
	}


	public void HideMonsterGoldBoostButton(bool showAnimation = false) {
		monsterGoldBoostButton.transform.DOComplete();
		if (showAnimation) {
			monsterGoldBoostButton.transform.DOLocalMoveX(50, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			monsterGoldBoostButton.transform.SetLocalPositionX(50);
		}
	}

	private void EvmevanCrabOfferButtonClickHandler() {
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.EVMEVAN_CRAB_LIMITED_OFFER);
	}
	
	/// <summary>
	/// This button uses X 80 when shown and -80 when hidden; it is enabled before the slide and its
	/// remaining time is checked right away.
	/// </summary>
	public void ShowEvmevanCrabOfferButton(bool showAnimation = false) {
		evmevanCrabOfferButton.transform.DOComplete();
		evmevanCrabOfferButton.IsEnabled = true;
		evmevanCrabOfferButton.CheckRemainingTime();
		if (showAnimation) {
			evmevanCrabOfferButton.transform.DOLocalMoveX(80, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			evmevanCrabOfferButton.transform.SetLocalPositionX(80);
		}
	}
	
	public void HideEvmevanCrabOfferButton(bool showAnimation = false) {
		evmevanCrabOfferButton.transform.DOComplete();
		evmevanCrabOfferButton.IsEnabled = false;
		if (showAnimation) {
			evmevanCrabOfferButton.transform.DOLocalMoveX(-80, 0.5f).SetEase(Ease.InOutCirc);
		}
		else {
			evmevanCrabOfferButton.transform.SetLocalPositionX(-80);
		}
	}

	/// <summary>
	/// A drop-in entrance: the button starts at (540, -110) at scale 0, then falls to (540, -500)
	/// while growing to full size over 0.5 s. After a 0.5 s pause it moves over 1 s to X 80,
	/// keeping its current Y and Z, so 2 s in all.
	/// </summary>
	public void ShowEvmevanCrabOfferButtonDrop() {
		Transform buttonTransform = evmevanCrabOfferButton.transform;
		Vector3 originalPos = new Vector3(80, buttonTransform.localPosition.y, buttonTransform.localPosition.z);
		buttonTransform.DOComplete();
		buttonTransform.localPosition = new Vector3(540, -110, originalPos.z);
		buttonTransform.localScale = Vector3.zero;
		// Stays disabled for the whole sequence; the completion callback re-enables it and checks
		// its remaining time.
		evmevanCrabOfferButton.IsEnabled = false;
		DOTween.Sequence()
			.Append(buttonTransform.DOLocalMove(new Vector3(540, -500, originalPos.z), 0.5f).SetEase(Ease.InOutQuad))
			.Join(buttonTransform.DOScale(1, 0.5f).SetEase(Ease.InOutQuad))
				.AppendInterval(0.5f)
				.Append(buttonTransform.DOLocalMove(originalPos, 1f).SetEase(Ease.InOutQuad))
				.OnComplete(delegate() {
					evmevanCrabOfferButton.IsEnabled = true;
					evmevanCrabOfferButton.CheckRemainingTime();
				}).SetId(buttonTransform);
	}

	public void ShowMoreGames() {
		CBAgent.Instance.playMoreApps();
	}

	public void DisplayDamageNumber(double damage, Vector3 position, bool isCriticalHit) {
		// Damage, dodge and gold numbers are placed in world space and given their text before
		// being activated, so they never show a stale value.
		if (this.showFloatingText == false) return;
		GameObject go;
		if (isCriticalHit) {
			go = criticalDamageTextPool.RequestObject();
		}
		else {
			go = damageTextPool.RequestObject();
		}
		go.transform.position = position;
		go.GetComponent<tk2dTextMesh>().SetText(NumberUtils.ToGameDisplayString(damage));
		go.SetActiveWithCheck(true);
	}
	public void DisplayDodgeText(Vector3 position) {
		if (this.showFloatingText == false) return;
		GameObject go;
		go = dodgeTextPool.RequestObject();
		go.transform.position = position;
		go.SetActiveWithCheck(true);
	}

	public void DisplayGoldText(Vector3 position, double amount) {
		if (this.showFloatingText == false) return;
		GameObject go;
		go = coinAmountPool.RequestObject();
		go.transform.position = position;
		go.GetComponent<tk2dTextMesh>().SetText(NumberUtils.ToGameDisplayString(amount));
		go.SetActiveWithCheck(true);
	}

	public void UpdatePrestigeText(int level) {
		this.prestigeText.SetText(string.Format(Language.Get("ui_textformat_prestigerank", "Game"), level.ToString()), true);
	}

	//hide all ui in side edge
	public void ToggleUI(bool show, float duration = 0.5f, bool top = false, bool bottom = false, bool left = false, bool right = false, bool progressRuler = false) {
		// Each flag slides one edge anchor. Showing tweens its offset to 0, and hiding tweens it
		// to top +200, bottom -1100, left -300, right +300 or ruler -200. If no flag is set,
		// nothing happens.
		if (top) {
			DOTween.To(() => {
				return this.topCameraAnchor.yTransform;
			}, x => {
				// The anchor only takes a new offset on ResetAnchor, so the setter calls it on
				// every tween step.
				this.topCameraAnchor.yTransform = x;
				this.topCameraAnchor.ResetAnchor();
			}, show ? 0f : 200f, duration);
		}
		
		if (bottom) {
			DOTween.To(() => {
				return this.bottomCameraAnchor.yTransform;
			}, x => {
				this.bottomCameraAnchor.yTransform = x;
				this.bottomCameraAnchor.ResetAnchor();
			}, show ? 0f : -1100f, duration);
		}

		if (left) {
			DOTween.To(() => {
				return this.leftCameraAnchor.xTransform;
			}, x => {
				this.leftCameraAnchor.xTransform = x;
				this.leftCameraAnchor.ResetAnchor();
			}, show ? 0f : -300f, duration);
		}

		if (right) {
			DOTween.To(() => {
				return this.rightCameraAnchor.xTransform;
			}, x => {
				this.rightCameraAnchor.xTransform = x;
				this.rightCameraAnchor.ResetAnchor();
			}, show ? 0f : 300f, duration);
		}

		if (progressRuler) {
			DOTween.To(() => {
				return this.progressRulerCameraAnchor.xTransform;
			}, x => {
				this.progressRulerCameraAnchor.xTransform = x;
				this.progressRulerCameraAnchor.ResetAnchor();
			}, show ? 0f : -200f, duration);
		}
	}

	public void OpenRateAppUrl() {
		Application.OpenURL("market://details?id=com.example.game");
	}

	public void OpenFacebookUrl() {
        Application.OpenURL("https://facebook.example/game");
	}
	
	public void OpenTwitterUrl() {
        Application.OpenURL("https://twitter.example/studio");
	}

	public void OpenYoutubeUrl() {
        Application.OpenURL("http://youtube.example/user/studio");
	}

	public void OpenInstagramUrl() {
        Application.OpenURL("https://instagram.example/studio/");
	}

	/// <summary>
	/// The no-callback defaults to null.
	/// </summary>
	public void ShowChangeAccountPopUp(Action onYesCallback, Action onNoCallback = null) {
ChangeAccountPopUp popUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.CHANGE_ACCOUNT) as ChangeAccountPopUp;
		popUp.SetCallbacks(onYesCallback, onNoCallback);
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.CHANGE_ACCOUNT);
	}
	
	public void ShowGameServiceAchievementUI() {
		GameAgent.Instance.showAchievementUI();
	}

	public void ShowGemExplosionEffect(int gemAmount, int gemCount, Vector3? origin = null, float? zPosition = null) {
		// Without an origin the burst starts at the world origin, and zPosition overrides only Z.
		// With no origin and Z 5, it starts at (0, 0, 5).
		Vector3 finalOrigin = Vector3.zero;
		if (origin != null) {
			finalOrigin = origin.Value;
		}
		if (zPosition != null) {
			finalOrigin.z = zPosition.Value;
		}
		this.gemExplosionEffect.gemAmount = gemAmount;
		this.gemExplosionEffect.gemCount = gemCount;
		// The burst covers a full circle, from 0 to 360 degrees.
		this.gemExplosionEffect.startAngle = 0;
		this.gemExplosionEffect.endAngle = 360;
		
		this.gemExplosionEffect.transform.position = finalOrigin;
		this.gemExplosionEffect.gameObject.SetActive(true);
		// Shows the gem counter and restarts its hide timer so the incoming gems have a visible
		// target.
		UIManager.Instance.ShowPlayerGemText();
	}

	public void ShowOfflineGoldEffect(double offlineGoldAmount) {
		// The amount must be set before PlayEffect runs, because the effect is started through
		// EffectsManager rather than on this reference.
		this.offlineGoldEffect.totalAmount = offlineGoldAmount;
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Offline_Gold);
	}

	public void ShowReceiveGemEffect(int gemAmount, int gemCount) {
		this.receiveGemEffect.gemAmount = gemAmount;
		this.receiveGemEffect.gemCount = gemCount;
		this.receiveGemEffect.PlayEffect();
	}

	public void ShowReceiveRewardEffect(RewardData rewardData, Action onTriggerCallback = null, Action onCompleteCallback = null) {
		this.receiveRewardEffect.rewardData = rewardData;
		// The completion callback is passed before the trigger callback, the reverse of this
		// method's parameter order.
		this.receiveRewardEffect.PlayEffect(onCompleteCallback, onTriggerCallback);
	}

	public void HideReceiveRewardEffect(bool hasAnimation = true) {
		this.receiveRewardEffect.StopEffect();
		// StopEffect is always called; without animation the object is also deactivated at once.
		if (!hasAnimation) {
			this.receiveRewardEffect.gameObject.SetActive(false);
		}
	}

	public void AddEvmevanCrabUI() {
		uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().AddEvmevanCrabListItem();
	}
}
