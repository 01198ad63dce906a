/*
 * A pause popup over a running game. Start places the panel at its show anchor in world space and
 * disables restart in daily mode. ShowPanelMain slides the panel in while fading in the backdrop,
 * and DidShowPanelMain pauses the game. Close, restart and similar paths end in HidePanelMain,
 * whose last callback resumes the game, or restarts the hex or square controller when isRestart is
 * set. Both flags ignore repeat presses during the hide.
 */
using System;
using DG.Tweening;
using JALBEVIK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase.Analytics;

public class CanvasPause : CanvasGame
{
    public GameObject particleTitle;
    public GameObject goButtonQuest;

    private Canvas _canvas;
    /// <summary>
    /// Set by RestartGame and not cleared here. It changes how HidePanelMain finishes and blocks
    /// ButtonClose and BackToHome.
    /// </summary>
    private bool isRestart = false;
    /// <summary>
    /// Set on the first close, so later Escape presses or clicks can't start another hide.
    /// </summary>
    private bool isBackButtonClicked = false;

    void Awake()
    {
        _canvas = GetComponent<Canvas>();
    }

    public override void Start()
    {
        transitionDurationTime = 0.5f;
        Utilities.Log("Start");
        // The canvas renders through the main camera, so panel positions are world points
        // converted from screen anchors.
        _canvas.worldCamera = Camera.main;

        panelMain.transform.position = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));

        base.Start();

        GameObject buttonRestart = GameObject.Find("ButtonRestart");
        if (buttonRestart)
        {
            Button buttonReplay = buttonRestart.gameObject.GetComponent<Button>();
            // Daily mode can't be replayed, so the restart button is disabled and shows its
            // disabled tint.
            if (GameController.instance != null && GameController.gameMode == GameController.GameMode.DailyMode)
            {
                buttonReplay.transition = Selectable.Transition.ColorTint;
                buttonReplay.interactable = false;
            }
        }

        // Show quest
        if (!VersionConfig.QUEST)
        {
            goButtonQuest.SetActive(false);
        }
        SetActiveParticleTitle(GlobalServices.isSavingBattery);
    }

    void Update()
    {
        if (!isBackButtonClicked)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ButtonClose();
            }
        }
    }
    
    public override void ShowPanelMain()
    {
        AudioManager.PlaySound(AudioManager.Instance().panelPauseTransistionIn, 1f);
        Utilities.Log("ShowPanelMain");
        Vector3 tempBeginPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
        Vector3 tempEndPos = Camera.main.ScreenToWorldPoint(originalPos);

        // Both ends get z = 0 so the panel stays on the canvas plane whatever z the conversion
        // returns.
        tempBeginPos.z = tempEndPos.z = 0f;
        panelMain.transform.position = tempBeginPos;

        // The backdrop fades in over the same time as the move. DidShowPanelMain runs only after
        // the move ends.
        Sequence sq = DOTween.Sequence();
        // Move panel
        sq.Append(panelMain.transform.DOMove(tempEndPos, transitionDurationTime).SetEase(easeOutType).OnStart(
            () =>
            {
                // Fade in panel background
                panelBgr.GetComponent<Image>().DOFade(0.9f, transitionDurationTime);
            }
        ));
        sq.AppendCallback(DidShowPanelMain);

        sq.Play();
    }

    public void ButtonClose()
    {
        // Ignored once a restart has begun too: its hide is already running.
        if (isBackButtonClicked || isRestart)
        {
            return;
        }
        // Skipped while the square game controller is handling its own back press; DidShowPanelMain
        // clears that flag. The hex scene has no GameController.
        if (GameController.instance != null && GameController.instance.isBackButtonClicked)
        {
            return;
        }

        isBackButtonClicked = true;
        AudioManager.PlaySound(AudioManager.Instance().panelPauseTransistionOut, 1f);
        HidePanelMain();
    }

    public override void HidePanelMain()
    {
        Vector3 targetPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(hideAnchor));
        targetPos.z = 0f;

        Sequence sq = DOTween.Sequence();

        sq.Append(panelBgr.GetComponent<Image>().DOFade(0f, transitionDurationTime).SetEase(easeInType).OnStart(
            () =>
            {
                panelMain.transform.DOMove(targetPos, transitionDurationTime).SetEase(easeInType);
            }
        ));
        // The branch is chosen when the callback fires, so a restart flagged before then still
        // takes the restart path.
        sq.AppendCallback(() =>
        {
            if (isRestart)
            {
                DidHidePanelMainAfterPressedButtonRestart();
            }
            else
            {
                DidHidePanelMain();
            }
        });
    }

    /// <summary>
    /// The game pauses only once the panel is fully in. Clearing the square controller's flag lets
    /// ButtonClose work again.
    /// </summary>
    public override void DidShowPanelMain()
    {
        base.DidShowPanelMain();
        PauseGame();
        if (GameController.instance != null)
            GameController.instance.isBackButtonClicked = false;
    }

    public void RestartGame()
    {
        // Set first, so the hide's callback restarts the game instead of resuming it and Escape is
        // ignored meanwhile.
        isRestart = true;
        GlobalServices.shareInstance.ShowRateUs();
        HidePanelWithRestartGame();
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "pause_click_restart");
	}

	void HidePanelWithRestartGame() {
		GameData gamedata = GameData.GetSharedGamedata();
		// The interstitial is due when ads are on and a 1..100 roll is at most
		// intersReplayPercent; with 30, rolls 1 to 30 show it.
		bool isShowInter = gamedata.isAdmobEnable && gamedata.isAdmobEnableTemp && !(UnityEngine.Random.Range (1, 101) > FirebaseRemoteConfig.intersReplayPercent);

		GoogleMobileAdsDemoScript mAd = GlobalServices.shareInstance.admob;
        if (mAd.IsInterstitialLoaded())
        {
			if (isShowInter) {
				// From level 2 on, the ad is shown and the hide waits 0.35 s. Lower levels hide at
				// once.
				if (ProgressBarManager.instance.GetCurrentLevel() >= 2) {
					mAd.ShowInterstitial ();
					StartCoroutine(Utilities.CallBlockCodeAfterWaitForSeconds(0.35f, HidePanelMain));
				} else {
					HidePanelMain ();
				}
			} else {
				HidePanelMain ();
			}
        }
        else
        {
            HidePanelMain();
        }
    }

    public void BackToHome()
    {
        if (isRestart)
        {
            return;
        }

        // Init instance
        GoogleMobileAdsDemoScript mAd = GlobalServices.shareInstance.admob;
        // Loading the menu is passed to the 0.3 s fade as a callback. The ad roll, event and saves
        // below follow in this same method.
        FadeInOutOverlay.StartTransition(() =>
        {
            SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
        }, 0.3f, false);

        // Show Interstitial Ad
        if (ProgressBarManager.instance.GetCurrentLevel() >= 2)
        {
            GameData gamedata = GameData.GetSharedGamedata();
            if (gamedata.isAdmobEnable
                && gamedata.isAdmobEnableTemp
                && UnityEngine.Random.Range(1, 101) <= FirebaseRemoteConfig.intersHomePercent)
            {
                mAd.ShowInterstitial();
            }
        }
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "pause_click_back_home");

        // Report best (the hex game reports its scores at game over)
        if (GameController.instance != null)
            GameController.instance.ReportBestScore();
        Utilities.ReportCurrentLevel();
        // The saved game comes back with its level bar.
        ProgressBarManager.instance.SaveProgressbarValue();
    }

    public void ButtonBuyMagicHat()
    {
        GlobalServices.shareInstance.inAppPurchaser.Buy3MagicHats();
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_buy");
    }

    public void ButtonShowShopNow()
    {
        Instantiate(GlobalServices.shareInstance.canvasShop);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_shop_now");
    }

    public void ButtonShowQuest()
    {
        Instantiate(GlobalServices.shareInstance.canvasQuest);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "pause_click_quest");
    }

    public override void DidHidePanelMain()
    {
        // The game resumes before the base class finishes the hide.
        ResumeGame();
        base.DidHidePanelMain();
    }

    /// <summary>
    /// Only the controller for the current board type is called, based on the isHex flag set when
    /// the game was loaded. ResumeGame, which the normal hide path calls, is skipped here.
    /// </summary>
    public void DidHidePanelMainAfterPressedButtonRestart()
    {
        GameData gamedata = GameData.GetSharedGamedata();
		if (gamedata.isHex) {
			GameControllerHex.instance.RestartGame ();
		} else {
			GameController.instance.RestartGame ();
		}

		base.DidHidePanelMain ();// Destroy gameObject
	}

    public override void SetActiveParticleTitle(bool isSavingBattery)
    {
        particleTitle.SetActive(!isSavingBattery);
    }
}
