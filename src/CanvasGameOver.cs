/*
 * Runs the end-of-game panel for both the square and the hex board. Start attaches the canvas to
 * the main camera and calls ShowPanel, which hides the message panel, fills the score texts
 * through UpdateUI and scales the main panel in. Each score and restart call branches on
 * GameData's isHex flag between GameControllerHex and GameController. Restart fades the UI
 * elements out, and then HidePanelMain squashes the panel; because isRestart is set, it restarts
 * the controller and destroys this canvas. The home button instead hands a main-menu load to the
 * fade overlay, and both exits log analytics events and may show an interstitial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using GooglePlayGames;
using JALBEVIK;

public class CanvasGameOver : CanvasGame
{
	public Image mainImage;

	public GameObject panelMessage;
	public Sprite spriteBombExplodedMsg;

	public Text textMessage;
	public Text textFinalPoints;
	public Text textBest;
	public Image imageBest;

	public Sprite spriteBombExploded;
	public bool isBombExplode = false;

	public GameObject panelLeftHand;
	public GameObject panelRightHand;
	public GameObject panelDark;
	private ParticleSystem par1;
	private ParticleSystem par2;
	public bool isRestart = false;
	public GameObject particleTitle;
	public ButtonShareFacebook buttonShareFb;
	public GameObject moreGamesContainer;
	public bool showAds = true;
	protected bool playGameOverSound = true;

	public static CanvasGameOver instance;

	private Canvas _canvas;

	public GameObject[] listUI;
	public Button[] listButtons;

	private EffectNewBestScore effectNewBestScore;

	/// <summary>
	/// Hat cost of one continue, filled from remote config by
	/// CanvasGameOverContinue.LoadDataContinue and compared with numMagicHat in its
	/// DidHidePanelMain.
	/// </summary>
	public static int numStarToUse = 0;

	/// <summary>
	/// Cached so that Start can attach the canvas to the main camera.
	/// </summary>
	void Awake()
	{
		_canvas = GetComponent<Canvas>();
	}

	public override void Start()
	{
		// move it to the main camera
		_canvas.worldCamera = Camera.main;

		// Places the panel at the show anchor converted from screen to world space; ShowPanelMain
		// sets it again with z flattened to 0.
		panelMain.transform.position = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));

		instance = this;

		// The title particles are active only when battery saving is off.
		SetActiveParticleTitle(GlobalServices.isSavingBattery);

		transitionDurationTime = 0.5f;

		// Screen centre in pixels.
		originalPos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

		if (isBombExplode)
		{
			mainImage.sprite = spriteBombExploded;
		}
		ShowPanel();
	}

	/// <summary>
	/// After 0.3 s, pops each listUI element up with an OutBack scale, staggered by delay seconds:
	/// with 4 elements and delay 0.1, the elements start at 0.3, 0.4, 0.5 and 0.6 s.
	/// </summary>
	IEnumerator AnimUIIn(float delay)
	{
		yield return new WaitForSeconds(0.3f);
		for (int i = 0; i < listUI.Length; ++i)
		{
			DoScale(listUI[i], 1f, 0.3f, Ease.OutBack);
			yield return new WaitForSeconds(delay);
		}
	}

	/// <summary>
	/// Waits timeToWait, shrinks listUI[0] first, then after 0.3 s shrinks all the others together,
	/// and calls callback 0.3 s later, so callback runs at timeToWait + 0.6 s. listUI must hold at
	/// least one element.
	/// </summary>
	IEnumerator AnimUIOut(float timeToWait, float delay, System.Action callback)
	{
		yield return new WaitForSeconds(timeToWait);
		DoScale(listUI[0], 0f, 0.3f, Ease.InBack);
		yield return new WaitForSeconds(0.3f);
		for (int i = 1; i < listUI.Length; ++i)
		{
			DoScale(listUI[i], 0f, 0.3f, Ease.InBack);
		}

		yield return new WaitForSeconds(0.3f);
		callback();
	}

	private void DoScale(GameObject obj, float scale, float duration, Ease ease)
	{
		obj.transform.DOScale(scale, duration).SetEase(ease);
	}

	public void ButtonShareFacebookClicked()
	{
	}

	/// <summary>
	/// CanvasGameOverContinue overrides this and skips DidShowPanelMessage, so UpdateUI never runs
	/// there.
	/// </summary>
	protected virtual void ShowPanel()
	{
		Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Game Over", string.Empty);
		DidShowPanelMessage();
	}

	/// <summary>
	/// Dispatches to whichever controller owns the current board type; RestartTest does the same
	/// for restarting.
	/// </summary>
	public void CheckTest()
	{
		if (GameData.GetSharedGamedata().isHex)
		{
			GameControllerHex.instance.CheckGameOver();
		}
		else
		{
			GameController.instance.CheckGameOver();
		}
	}

	public void RestartTest()
	{
		if (GameData.GetSharedGamedata().isHex)
		{
			GameControllerHex.instance.RestartGame();
		}
		else
		{
			GameController.instance.RestartGame();
		}
	}

	/// <summary>
	/// The order matters: the main panel is activated and its texts are filled before ShowPanelMain
	/// starts scaling it in.
	/// </summary>
	private void DidShowPanelMessage()
	{
		if (panelMessage != null)
		{
			panelMessage.gameObject.SetActive(false);
		}

		panelMain.gameObject.SetActive(true);
		UpdateUI();
		ShowPanelMain();
	}

	public override void DidShowPanelMain()
	{
		SetScaleButton();
		GameData gameData = GameData.GetSharedGamedata();
	}

	/// <summary>
	/// Sets the global state to GameOver before reading scores (hex: its controller has already
	/// stored the new best of its mode).
	/// </summary>
	protected void UpdateUI()
	{
        GameController.gameState = GameController.GameState.GameOver;
        int currentPoints = 0;
		int bestScore = 0;

		if (GameData.GetSharedGamedata().isHex)
		{
			currentPoints = GameControllerHex.instance.pointsScored;
			bestScore = GameControllerHex.instance.GetBestScore();
		}
		else
		{
			currentPoints = GameController.instance.pointsScored;
			bestScore = GameController.instance.GetBestScore();
		}
		// The point counter is handed a 0.5 s delay, and the new-best effect is scheduled 0.5 s
		// after that, at 1.0 s.
		float delayShowEffect = 0.5f;
		if (textFinalPoints != null)
		{
			// The game-over sound plays only when a final-score text exists.
			AudioManager.PlaySound(AudioManager.Instance().gameOver, 1f);
			StartCoroutine(Utilities.CoroutineIncreasePoint(textFinalPoints, delayShowEffect, 0, currentPoints, false));
		}

		if (textBest != null)
		{
			textBest.text = bestScore.ToString(VersionConfig.FORMAT_NUMBER);
		}

		ProgressBarManager.instance.ResetToCurrentLevel();

		// The high-score flag is read from GameController; the hex scene has none, so hex shows no
		// new-best effect.
		if (GameController.instance != null && GameController.instance.isBeatHighScore)
		{
			// Invoke finds the method by its name string, so renaming ShowEffectNewBestScore
			// silently stops the effect.
			Invoke("ShowEffectNewBestScore", delayShowEffect + 0.5f);
		}
		else
		{
			// Hot fix
			textBest.text += "  ";
			// Without a new best, the badge object is destroyed, and the best text gets the same
			// two trailing spaces that UpdateScoreTexts adds in the continue panel.
			Destroy(imageBest.gameObject);
		}

	}

	private void ShowEffectNewBestScore()
	{
		panelDark.SetActive(true);

		// Loads the prefab from Resources by path. The reference is kept so that HidePanelMain can
		// destroy the effect before the panel leaves.
		GameObject newBestEffect = (GameObject)Resources.Load("Prefab/NewBestEffect");
		effectNewBestScore = Instantiate(newBestEffect).GetComponent<EffectNewBestScore>();
	}

	public void SetScaleButton()
	{
		if (listButtons != null)
		{
			foreach (Button button in listButtons)
			{
				button.interactable = true;

				// Buttons without a CustomEventTrigger are re-enabled but keep their current press
				// scale.
				CustomEventTrigger trigger = button.GetComponent<CustomEventTrigger>();
				if (trigger == null)
				{
					continue;
				}
				// The match is by GameObject name, so renaming the restart button in the scene
				// sends it to the 1x branch.
				if (button.gameObject.name == "ButtonRestart")
				{
					trigger.localScale = Vector3.one * 0.6830507f;
				}
				else
				{
					trigger.localScale = Vector3.one * 1f;
				}
			}
		}
	}

	public void DisableAllButton()
	{
		if (listButtons != null)
		{
			foreach (Button button in listButtons)
			{
				button.interactable = false;
			}
		}
	}

	public void RestartGame()
	{
		GoogleMobileAdsDemoScript ggAdsInstance = GoogleMobileAdsDemoScript.instance;
		// isRestart makes HidePanelMain's final callback restart the game instead of calling
		// DidHidePanelMain.
		isRestart = true;
		// Locks every button for the rest of the exit, so another tap cannot start a second
		// out-animation.
		DisableAllButton();

		GlobalServices.shareInstance.ShowRateUs();

		// LOG EVENT BUTTON RESTART CLICKED
		Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "game_over_click_restart");

		// Random.Range(int, int) excludes its upper bound, so the roll is 1..100, and the ad is
		// allowed when the roll is at most intersEndPercent. With a value of 30, rolls 1 to 30
		// pass.
		bool isShowInter = GameData.GetSharedGamedata().isAdmobEnable && GameData.GetSharedGamedata().isAdmobEnableTemp && !(Random.Range(1, 101) > FirebaseRemoteConfig.intersEndPercent);

		if (ggAdsInstance.IsInterstitialLoaded() && isShowInter)
		{
			// Below level 2 no interstitial is shown. From level 2 up, the ad starts after 0.1 s
			// and the UI waits 0.4 s before its out-animation.
			if (ProgressBarManager.instance.GetCurrentLevel() >= 2)
			{
				ggAdsInstance.ShowInterstitialWithDelay(0.1f);
				// Each branch ends in HidePanelMain through AnimUIOut, and that restarts the game
				// because isRestart is set.
				StartCoroutine(AnimUIOut(0.4f, 0.2f, HidePanelMain));
			}
			else
			{
				StartCoroutine(AnimUIOut(0f, 0.1f, HidePanelMain));
			}
		}
		else
		{
			StartCoroutine(AnimUIOut(0f, 0.1f, HidePanelMain));
		}
	}

	public void BackToHome()
	{
		GoogleMobileAdsDemoScript ggAdsInstance = GoogleMobileAdsDemoScript.instance;
		// The menu load is passed to the fade overlay as a callback, together with 0.3 and false.
		FadeInOutOverlay.StartTransition(() =>
		{
			SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
		}, 0.3f, false);

		if (ProgressBarManager.instance.GetCurrentLevel() >= 2)
		{
			GameData gameData = GameData.GetSharedGamedata();
			// Same 1..100 roll as in RestartGame, but applied only from level 2 up.
			if (gameData.isAdmobEnable && gameData.isAdmobEnableTemp && Random.Range(1, 101) <= FirebaseRemoteConfig.intersEndPercent)
			{
				ggAdsInstance.ShowInterstitial();
			}
		}
		// LOG EVENT BUTTON HOME CLICKED
		Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "game_over_click_home");

		// SAVE BEST SCORE TO CLOUD (the hex game reported its score at game over)
		if (GameController.instance != null)
			GameController.instance.ReportBestScore();

		// Report level
		Utilities.ReportCurrentLevel();
		ggAdsInstance.AutoRequestBanner();
	}

    public override void HidePanelMain()
	{
		GoogleMobileAdsDemoScript ggAdsInstance = GoogleMobileAdsDemoScript.instance;
		// Unity's bool conversion is false both when the effect was never created and when it is
		// already destroyed.
		if (effectNewBestScore)
		{
			Destroy(effectNewBestScore.gameObject);
		}

		Vector3 hideAnchorPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(hideAnchor));
		hideAnchorPos.z = 0;

		Sequence s = DOTween.Sequence();
		// Squashes the panel vertically. OnStart resets the square board and fades the background
		// out over the same duration.
		s.Append(panelMain.transform.DOScaleY(0f, transitionDurationTime).SetEase(easeInType).OnStart(() =>
		{
			// Hex: RestartGame clears its board at the end of the hide.
			if (GameController.instance != null)
				GameController.instance.GetBoard().Reset();
			panelBgr.GetComponent<Image>().DOFade(0, transitionDurationTime).SetEase(easeInType);
		}
		));
		// Runs after the squash completes and chooses between restarting and the normal hide
		// handling.
		s.AppendCallback(() =>
		{
			if (isRestart)
				DidHidePanelMainAfterButtonRestartPressed();
			else
				DidHidePanelMain();
		});
	}

	public override void ShowPanelMain()
	{
		// Starts from the show anchor in world space with z set to 0, then grows the Y scale to 1
		// while the background fades to 0.9 alpha. No completion callback is attached.
		Vector3 showAnchorPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
		Vector3 originalPost = Camera.main.ScreenToWorldPoint(originalPos);
		showAnchorPos.z = 0;
		originalPost.z = 0;
		panelMain.transform.position = showAnchorPos;

		Sequence s = DOTween.Sequence();
		Tweener t = panelMain.transform.DOScaleY(1f, transitionDurationTime).
		SetEase(easeOutType).OnStart(() => panelBgr.GetComponent<Image>().DOFade(0.90f, transitionDurationTime));

		s.Append(t);
		s.Play();
	}

	public override void SetActiveParticleTitle(bool isSavingBattery)
	{
		// The flag is inverted: saving battery hides the particles.
		particleTitle.SetActive(!isSavingBattery);
	}

	/// <summary>
	/// Restarts the active controller, then destroys this whole canvas object.
	/// </summary>
	public void DidHidePanelMainAfterButtonRestartPressed()
	{
		if (GameData.GetSharedGamedata().isHex)
		{
			GameControllerHex.instance.RestartGame();
		}
		else
		{
			GameController.instance.RestartGame();
		}

		Destroy(gameObject);
	}
}
