/*
 * Offers a continue before the real game over. The panel slides in to the screen centre, the game
 * pauses, and a countdown of numbered objects starts; declining, or letting the countdown run out,
 * hides the panel with selectNo set. The buttons set selectNo, didUseStar or freeContinue, and
 * DidHidePanelMain reads those flags once the hide tween completes. It then either ends the game
 * on the active controller or schedules a hat continue or a free continue and resumes play. The
 * Continue button takes its free or video sprite from first use and reward-ad availability.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using GooglePlayGames;
using JALBEVIK;
using ExtensionMethods;

public class CanvasGameOverContinue : CanvasGameOver
{
	public static CanvasGameOverContinue canvasContinueInstance;

	public bool useHat;
	private bool selectNo = false;

	public GameObject panelContinue;
	public GameObject panelGameOver;

	public Image imgNewHighScore;
	public Text txtNumStar, txtTime;
	public Button btnClose;
	public Button btnWatchAdsToContinue;
	public Button btnUseStarToContinue;
	public bool isCountDown = false;
	public float timeRemaining = 6.0f;
	public bool didUseStar = false;
	public bool freeContinue = false;

	public GameObject[] countdownNumbers;
	int currentCountdown;

	public ParticleSystem particleSystemCD1;
	public ParticleSystem particleSystemCD2;

	public Sprite spriteContinueVideo, spriteContinueVideoHover, spriteContinueFree, spriteContinueFreeHover;
	public Button btnContinue;

	/// <summary>
	/// Does not call base.Start, so CanvasGameOver.instance is not set here and the canvas camera
	/// is not reassigned. The scores come from UpdateScoreTexts.
	/// </summary>
	public override void Start()
	{
		canvasContinueInstance = this;

		transitionDurationTime = 0.5f;
		Utilities.Log(btnClose.gameObject.activeSelf);
		showAds = useHat;

		originalPos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

		if (isBombExplode)
		{
			mainImage.sprite = spriteBombExploded;
		}
		ShowPanel();
		playGameOverSound = false;

		LoadDataContinue();

		GoogleMobileAdsDemoScript ggAdsInstance = GoogleMobileAdsDemoScript.instance;

		// A first-time continue gets the free sprite. Otherwise a loaded reward ad gets the video
		// sprite and shows the watch-ads button. If neither holds, that button is hidden until the
		// ads object's retry coroutine re-enables it.
		if (Utilities.IsFirstTimeContinue())
		{
			SpriteState state = btnContinue.spriteState;
			btnContinue.image.sprite = spriteContinueFree;
			state.pressedSprite = spriteContinueFreeHover;
			btnContinue.spriteState = state;
		}
		else if (ggAdsInstance.IsRewardAdsLoaded())
		{
			SpriteState state = btnContinue.spriteState;
			btnContinue.image.sprite = spriteContinueVideo;
			state.pressedSprite = spriteContinueVideoHover;
			btnContinue.spriteState = state;

			btnWatchAdsToContinue.SetActive(true);
		}
		else if (btnWatchAdsToContinue)
		{
			// no ads available
			btnWatchAdsToContinue.SetActive(false);
			// retry after delay
			ggAdsInstance.StartCoroutine(ggAdsInstance.WaitForNextvideoAds(() =>
			{
                btnWatchAdsToContinue.SetActive(true);
            }));
		}
		UpdateScoreTexts();
		// Square only (hex spends its hat on btnContinue): shown when the hats pay for a continue.
		btnUseStarToContinue.SetActive(useHat && GameController.instance != null);

		panelGameOver.transform.position = new Vector3(panelGameOver.transform.position.x - Screen.width, panelGameOver.transform.position.y);

		// The countdown runs through countdownNumbers from the last index down to 0, with its
		// first tick at 0.6 s and then one tick per second.
		currentCountdown = countdownNumbers.Length - 1;
		isCountDown = true;
		InvokeRepeating("Countdown", 0.6f, 1.0f);

		// The hex scene has no GameController (and no new-best flag).
		imageBest.gameObject.SetActive(GameController.instance != null && GameController.instance.isBeatHighScore);
	}

	private void Update()
	{

	}

	/// <summary>
	/// Trace with 4 numbers: ticks at 0.6, 1.6 and 2.6 s show indices 3, 2 and 1 with the normal
	/// sound, and the tick at 3.6 s shows index 0 with the end sound. The tick at 4.6 s finds -1,
	/// shows nothing, decrements to -2, cancels the repeat and declines through ButtonNo.
	/// </summary>
	void Countdown()
	{
		Utilities.Log("Countdown");
		if (currentCountdown >= 0)
		{

			countdownNumbers[currentCountdown].SetActive(true);

			particleSystemCD1.Play();
			particleSystemCD2.Play();
			if (currentCountdown > 0)
				AudioManager.PlaySound(AudioManager.Instance().countdownNormal);
			else
				AudioManager.PlaySound(AudioManager.Instance().countdownEnd);
		}
		currentCountdown--;
		if (currentCountdown == -2)
		{
			CancelInvoke("Countdown");
			ButtonNo();
		}
	}

	/// <summary>
	/// Unlike the base version, this does not call UpdateUI, so it neither sets the GameOver state
	/// nor starts a score counter.
	/// </summary>
	protected override void ShowPanel()
	{
		Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Game Over", string.Empty);
		if (panelMessage != null)
		{
			panelMessage.gameObject.SetActive(false);
		}
		panelMain.gameObject.SetActive(true);
		ShowPanelMain();
	}

	public void LoadDataContinue()
	{
		// Copies the hat cost into the shared static that DidHidePanelMain later compares with
		// numMagicHat.
		numStarToUse = FirebaseRemoteConfig.numStarToUse;
		txtNumStar.text = numStarToUse.ToString();

	}

	public void StarCountDown()
	{
		timeRemaining = 6.0f;
		isCountDown = true;
	}

	/// <summary>
	/// Called from the end of the ShowPanelMain sequence, so the game pauses only after the
	/// slide-in finishes.
	/// </summary>
	public override void DidShowPanelMain()
	{
		if (textFinalPoints != null)
		{
			AudioManager.PlaySound(AudioManager.Instance().gameOver);
		}
		PauseGame();
	}

	public override void DidHidePanelMain()
	{
		if (selectNo)
		{
			Utilities.Log("SelectNo");
			if (GameData.GetSharedGamedata().isHex)
			{
				// Hex passes !useHat as the second argument, where the square board always passes
				// true.
				GameControllerHex.instance.GameOver(false, !useHat, true);
			}
			else
			{
				GameController.instance.GameOver(false, true, true);
			}
			base.DidHidePanelMain();
		}
		else
		{
			// On the square board, the hat continue is scheduled only if the player owns at least
			// numStarToUse hats. Otherwise nothing is scheduled, but play still resumes below.
			if (didUseStar)
			{
				if (GameData.GetSharedGamedata().isHex)
				{
					// The method is called by its name string after a delay: 0.5 s for hex and 0.9
					// s for square.
					GameControllerHex.instance.Invoke("AutoUseOneMagicHat", 0.5f);
				}
				else if (GameData.GetSharedGamedata().numMagicHat >= numStarToUse)
				{
					GameController.instance.Invoke("AutoUseStarsToContinueGame", 0.9f);
				}
			}
			if (freeContinue)
			{
				// Hex has no free-continue effect of its own: its continue replaces the biggest block.
				if (GameData.GetSharedGamedata().isHex)
					GameControllerHex.instance.Invoke("AutoUseOneMagicHat", 0.5f);
				else
					GameController.instance.ContinueGameWithoutUseStar();
				// LOG EVENT FIRST TIME CONTINUE
				Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "first_time_continue");

				// Cleared so that a later hide does not grant the free continue again.
				freeContinue = false;
			}
			ResumeGame();
			base.DidHidePanelMain();
		}
	}

	public void UpdateScoreTexts()
	{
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

		if (textFinalPoints != null)
		{
			textFinalPoints.text = currentPoints.ToString();
		}

		if (textBest != null)
		{
			// Two trailing spaces are added when there is no new best, matching what UpdateUI
			// appends.
			string bestPadding = (GameController.instance != null && GameController.instance.isBeatHighScore) ? string.Empty : "  ";
			textBest.text = bestScore.ToString(VersionConfig.FORMAT_NUMBER) + bestPadding;
		}
	}

	/// <summary>
	/// Also reached from Countdown when the timer runs out.
	/// </summary>
	public void ButtonNo()
	{
		selectNo = true;
		isCountDown = false;
		HidePanelMain();
	}

	public void ButtonUseMagicHat()
	{
		if (GameController.instance != null)
			GameController.instance.isRunningEffect = true;
		isCountDown = false;
		HidePanelMain();
		// Setting didUseStar after HidePanelMain works because the flag is read only in the
		// callback at the end of the hide tween.
		didUseStar = true;
	}

	public void ButtonWatchVideo()
	{
		isCountDown = false;

		if (GameController.instance != null)
			GameController.instance.isRunningEffect = true;

		// Handle free continue
		if (Utilities.IsFirstTimeContinue())
		{
			// Writes the first-time key before hiding; freeContinue then makes DidHidePanelMain
			// continue without spending hats.
			PlayerPrefs.SetInt("KEY_FIRST_TIME_CONTINUE", 1);
			freeContinue = true;
			HidePanelMain();
		}
		else
		{
			GoogleMobileAdsDemoScript googleAdsInstance = GlobalServices.shareInstance.admob;
			if (googleAdsInstance.IsRewardAdsLoaded())
			{
				// The ad is shown at the end of the hide tween. DidHidePanelMain then runs with
				// all three flags false, so it only resumes the game.
				HidePanelMainWithCallBack(googleAdsInstance.ShowRewardAds);

				// LOG EVENT CONTINUE WATCH VIDEO
				Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "continue_watch_reward_ads");
			}
			else
			{
				// With no ad loaded, this path is handled the same as declining.
				selectNo = true;
				HidePanelMain();
			}
		}
	}

	/// <summary>
	/// Moves the panel straight to GetAnchorPos(hideAnchor), without the world conversion the base
	/// class uses, and does not check isRestart.
	/// </summary>
	public override void HidePanelMain()
	{
		Sequence s = DOTween.Sequence();
		s.Append(panelMain.transform.DOMove(GetAnchorPos(hideAnchor), transitionDurationTime).SetEase(easeInType).OnStart(() =>
		{
			panelBgr.GetComponent<Image>().DOFade(0, transitionDurationTime).SetEase(easeInType);
		}
		));
		s.AppendCallback(DidHidePanelMain);
	}

	public void HidePanelMainWithCallBack(System.Action callback)
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(panelMain.transform.DOMove(GetAnchorPos(hideAnchor), transitionDurationTime).SetEase(easeInType).OnStart(() =>
		{
			panelBgr.GetComponent<Image>().DOFade(0, transitionDurationTime);
		}
		));
		sequence.AppendCallback(() =>
		{
			callback();
			DidHidePanelMain();
		});
	}

	public override void ShowPanelMain()
	{
		// Placed at the show anchor and tweened to originalPos, the screen centre set in Start.
		panelMain.transform.position = GetAnchorPos(showAnchor);
		Sequence s = DOTween.Sequence();
		s.Append(panelMain.transform.DOMove(originalPos, transitionDurationTime).SetEase(easeOutType).OnStart(() =>
		{
			panelBgr.GetComponent<Image>().DOFade(0.90f, transitionDurationTime);
		}
		));
		s.AppendCallback(DidShowPanelMain);
		s.Play();
	}

	private void OnDestroy()
	{
		// Clears the static so that code holding it does not reach a destroyed canvas.
		canvasContinueInstance = null;
	}
}
