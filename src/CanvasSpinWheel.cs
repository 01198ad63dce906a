/*
 * Runs a spin-wheel prize screen: it starts spins on the spinner, lights an LED ring in a pattern
 * for each phase, shows the won amount and adds it to the shared numMagicHat count, and puts free
 * spins behind a cooldown. The cooldown lives in PlayerPrefs as a DateTime binary timestamp that
 * OnButtonStopPressed writes. GetOfflineTime turns it into seconds left, which LoadTimeData (on
 * Start and on resume) and OnSpinComplete load into timeReamining for Update to count down. Extra
 * spins go through the ad button and set isButtonSpinAgainPressed so they don't restart the
 * cooldown. WaitForAdsLoaded polls the ad singleton before showing that button, and most state
 * changes first call StopAllCoroutines and TurnOffAllLed so one LED pattern runs at a time.
 */
using Firebase.Analytics;
using GoogleMobileAds.Api;
using DG.Tweening;
using JALBEVIK;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasSpinWheel : CanvasGame
{

	#region constants

	/// <summary>
	/// Cooldown length in seconds between free spins, compared against elapsed wall-clock seconds
	/// in GetOfflineTime.
	/// </summary>
	public static float NEXT_SPIN = VersionConfig.NEXT_SPIN;

	#endregion constants

	#region fields

	/// <summary>
	/// Set in Awake; the last CanvasSpinWheel to wake replaces any earlier one.
	/// </summary>
	public static CanvasSpinWheel instance;


	[SerializeField] private Button btnStop;
	[SerializeField] private Button btnClaim;
	[SerializeField] private Button btnWatchAds;
	[SerializeField] private Button btnNoThanks;
	[SerializeField] private Button btnBack;

	/// <summary>
	/// LEDs are lit by index parity, so even and odd positions alternate in every pattern
	/// coroutine.
	/// </summary>
	[SerializeField] private List<Led> leds;

	/// <summary>
	/// Handles for the LED coroutines; StopAllCoroutines ends them without clearing these
	/// references.
	/// </summary>
	public Coroutine coroutineLedLightStopSpin;
	private Coroutine coroutineLedLightFast;
	private Coroutine coroutineLedLightSlow;
	private Coroutine coroutineLedLightSpin;

	public Spinner spinner;
	public PanelReward panelReward;
	public Needle needle;
	public Text txtNumStar;

	public Transform transformStar;

	public Text txtTimeToNextFreeSpin;
	/// <summary>
	/// While true, Update subtracts frame time from timeReamining and auto-spins once it reaches
	/// zero.
	/// </summary>
	public bool isCountDownForNextFreeSpin = false;
	/// <summary>
	/// Seconds left until the next free spin; values of zero or less mean no cooldown is pending.
	/// </summary>
	public float timeReamining;

	private Canvas _canvas;
	/// <summary>
	/// Set once by HidePanelMain and never reset here, so the close path and Escape handling run at
	/// most once per instance.
	/// </summary>
	private bool isBackButtonClicked;
	/// <summary>
	/// Marks a spin paid for by the ad button so OnButtonStopPressed skips writing the cooldown
	/// timestamp and OnSpinComplete keeps the existing countdown.
	/// </summary>
	public bool isButtonSpinAgainPressed = false;

	public Sprite[] listStarSprites;
	public ParticleSystem particleStarHolder;

	public AudioSource audioSourceSpin;

	public Sprite spriteSpinAgain;
	public Sprite spriteSpinAgainHover;
	public Sprite spriteSpinAgainNoVideo;
	public Sprite spriteSpinAgainNoVideoHover;
	public Sprite spriteSpinNow;
	public Sprite spriteSpinNowHover;

	#endregion fields

	#region methods

	#region unity callbacks

	void Awake()
	{
		instance = this;
		this._canvas = GetComponent<Canvas>();
	}

	public override void Start()
	{
		Utilities.Log("Start func in class SpinWheel");
		// With isFirstTimeCall true and no cooldown left, LoadTimeData starts a spin right away.
		LoadTimeData(isFirstTimeCall: true);
		if (timeReamining > 0)
		{
			// A cooldown is still running, so the action button is revealed only after a reward ad
			// has loaded.
			StartCoroutine(WaitForAdsLoaded(firstOpen: true));
		}
		Utilities.SetTextWithAutoFontSize(txtNumStar, GameData.GetSharedGamedata().numMagicHat.ToString());

		this._canvas.worldCamera = Camera.main;
		panelMain.transform.position = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
		base.Start();
	}

	public void Update()
	{
		if (isCountDownForNextFreeSpin)
		{
			// Time.deltaTime does not advance while the app is paused; OnApplicationPause reloads
			// the real remaining time from the stored timestamp.
			timeReamining -= Time.deltaTime;
			txtTimeToNextFreeSpin.text = string.Format("{0} {1}", "Next Turn: ", Utilities.FormatTime(timeReamining));
			if (timeReamining <= 0)
			{
				// Clearing the key makes GetOfflineTime return -1 until the next stop press writes
				// a fresh timestamp.
				PlayerPrefs.DeleteKey(Constants.KEY_LAST_TIME_SPIN);
				txtTimeToNextFreeSpin.gameObject.SetActive(false);
				if (!spinner.isRotating)
				{
					if (!panelReward.gameObject.activeSelf)
					{
						// Spin-now sprite marks a waiting free spin; the branches differ only in
						// hiding the button when it is visible.
						if (btnWatchAds.image.sprite == spriteSpinNow && btnWatchAds.gameObject.activeSelf)
						{
							StopAllCoroutines();
							TurnOffAllLed();
							coroutineLedLightSpin = StartCoroutine(AnimationLedWhenSpin());

							btnWatchAds.gameObject.SetActive(false);

							// Runs on the spinner so that this canvas's StopAllCoroutines calls do
							// not stop the spin itself.
							spinner.StartCoroutine(spinner.StartSpin());
						}
						else if (btnWatchAds.image.sprite == spriteSpinNow)
						{
							StopAllCoroutines();
							TurnOffAllLed();
							coroutineLedLightSpin = StartCoroutine(AnimationLedWhenSpin());
							spinner.StartCoroutine(spinner.StartSpin());
						}
					}
					isButtonSpinAgainPressed = false;
				}
				isCountDownForNextFreeSpin = false;
			}
		}
		// Escape is ignored while the reward panel is open so the player must claim or dismiss the
		// prize first.
		if (!isBackButtonClicked && Input.GetKeyUp(KeyCode.Escape) && !panelReward.gameObject.activeSelf)
		{
			if (!GameData.GetSharedGamedata().isSoundOff)
			{
				AudioManager.PlaySound(AudioManager.Instance().buttonClicked);
			}
			HidePanelMain();
		}
	}

	#endregion unity callbacks

	#region overrides

	public override void ShowPanelMain()
	{
		Vector3 pos = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
		Vector3 targetPos = Camera.main.ScreenToWorldPoint(originalPos);
		pos.z = targetPos.z = 0;
		// Only targetPos is applied; z is zeroed so the panel stays on the camera-facing plane.
		panelMain.transform.position = targetPos;

		DidShowPanelMain();
	}

	public void DestroyAllStar(GameObject[] listStars)
	{
		if (listStars != null && listStars.Length > 0)
		{
			foreach (var star in listStars)
			{
				Destroy(star);
			}
		}
	}

	public override void HidePanelMain()
	{
		if (isBackButtonClicked)
		{
			return;
		}
		// Set before any other step so a second Escape or button press during the 0.3 s transition
		// does nothing.
		isBackButtonClicked = true;
		StopSoundSpinning();
		StopAllCoroutines();
		DestroyAllStar(panelReward.listStars);
		// Cancels a pending Invoke("HidePanelMain") from HidePanelReward so it cannot fire after
		// this close.
		CancelInvoke();

		Vector3 targetPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(hideAnchor));
		targetPos.z = 0;
		FadeInOutOverlay.StartTransition(delegate ()
		{
			panelMain.transform.position = targetPos;
			DidHidePanelMain();
		}, 0.3f);
	}

	/// <summary>
	/// Resumes the game before the base class finishes its hide handling.
	/// </summary>
	public override void DidHidePanelMain()
	{
		ResumeGame();
		base.DidHidePanelMain();
	}

	#endregion overrides

	#region methods

	/// <summary>
	/// Maps a reward value to a sprite index: 1–25 gives 0, 26–75 gives 1, and anything else,
	/// including 0 and negatives, gives 2 (e.g. 50 gives 1, 100 gives 2).
	/// </summary>
	public int GetSpriteIdx(int value)
	{
		if (value > 0 && value <= 25)
		{
			return 0;
		}
		else if (value > 25 && value <= 75)
		{
			return 1;
		}
		return 2;
	}

	/// <summary>
	/// Called when the wheel stops: switches to the fast LED blink, shows the prize panel and,
	/// after its show animation, credits the prize and sets up the cooldown.
	/// </summary>
	public void OnSpinComplete()
	{
		StopAllCoroutines();
		TurnOffAllLed();
		coroutineLedLightFast = StartCoroutine(AnimationLed());
		panelReward.gameObject.SetActive(true);
		Piece resultPiece = spinner.resultPiece;
		resultPiece.SetActive(false);
		panelReward.SetValue(resultPiece.value, resultPiece.SpriteRenderer.sprite, resultPiece.IsLost);
		panelReward.PlayAnimationShowReward(resultPiece, () =>
		{
			txtTimeToNextFreeSpin.gameObject.SetActive(false);
			int currentStarValue = GameData.GetSharedGamedata().numMagicHat;
			if (!resultPiece.IsLost)
			{
				GameData.GetSharedGamedata().numMagicHat += resultPiece.value;
				btnClaim.interactable = true;
				SetButtonClaimActive(true);
				if (GameController.instance)
				{
					GameController.instance.UpdateNumMagicHatText();
				}
			}

			// No timestamp means the stop press was a spin-again (or none was made), so no
			// cooldown was recorded for this spin.
			if (!PlayerPrefs.HasKey(Constants.KEY_LAST_TIME_SPIN))
			{
				if (!isButtonSpinAgainPressed)
				{
					// GetOfflineTime returns -1 here because the key is absent, so Update ends the
					// countdown on the next frame without spinning while the reward panel is open.
					timeReamining = GetOfflineTime();

					isCountDownForNextFreeSpin = true;
					if (resultPiece.IsLost)
					{
						StartCoroutine(WaitForAdsLoaded());
					}
					Utilities.Log("NoKey No Pressed");
				}
				else
				{
					isButtonSpinAgainPressed = false;
					Utilities.Log("NoKey Pressed");
				}
			}
			else
			{
				// A timestamp exists, so the real remaining cooldown is loaded and counted down.
				timeReamining = GetOfflineTime();

				isCountDownForNextFreeSpin = true;
			}
			SetButtonStopActive(false);
		});
	}

	/// <summary>
	/// Closes the prize panel, then either shuts the screen after 1.2 s when no reward ad is loaded
	/// or offers another spin.
	/// </summary>
	public void HidePanelReward()
	{
		if (panelReward.gameObject.activeSelf)
		{
			spinner.resultPiece.SetActive(true);
			panelReward.PlayAnimationHideReward(() =>
			{
				// Counts the label up from its shown number to the new total; int.Parse expects
				// the label to hold only digits, as set in Start.
				StartCoroutine(Utilities.CoroutineIncreasePoint(txtNumStar, 0.1f, int.Parse(txtNumStar.text), GameData.GetSharedGamedata().numMagicHat, true));
				panelReward.gameObject.SetActive(false);
				if (coroutineLedLightFast != null)
				{
					StopCoroutine(coroutineLedLightFast);
					TurnOffAllLed();
				}
				var admob = GoogleMobileAdsDemoScript.instance;
				if (!admob.IsRewardAdsLoaded())
				{
					Invoke("HidePanelMain", 1.2f);
				}
				else
				{
					// First spin-again is offered with the no-video sprite; ShowRewardAds then
					// spins without showing an ad.
					if (Utilities.IsFirstTimeSpinAgain())
					{
						btnStop.interactable = false;

						SpriteState buttonSprState = btnWatchAds.spriteState;
						btnWatchAds.image.sprite = spriteSpinAgainNoVideo;
						buttonSprState.pressedSprite = spriteSpinAgainNoVideoHover;
						btnWatchAds.spriteState = buttonSprState;

						btnWatchAds.interactable = true;

						SetButtonNothanksActive(btnNoThanks, true);
						SetButtonSpinAgainActive(btnWatchAds, true);

						txtTimeToNextFreeSpin.gameObject.SetActive(false);
					}
					else
					{
						StartCoroutine(WaitForAdsLoaded());
					}
				}
			});
		}
	}

	/// <summary>
	/// Handles the ad button: the first spin-again starts a spin directly, later presses show the
	/// reward ad.
	/// </summary>
	public void ShowRewardAds()
	{
		// Set before either path so the following stop press does not overwrite the cooldown
		// timestamp.
		isButtonSpinAgainPressed = true;

		// The spin-now sprite means a free-spin offer, so that case always goes to the ad path
		// even on the first use.
		if (Utilities.IsFirstTimeSpinAgain() && btnWatchAds.image.sprite != spriteSpinNow)
		{
			btnWatchAds.interactable = false;

			StartSpinAfterWatchAds();
			PlayerPrefs.SetInt(Constants.KEY_FIRST_TIME_SPIN_AGAIN, 1);

			FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "spin_wheel_button_ads_click_firstTime");
		}
		else
		{
			GoogleMobileAdsDemoScript admob = GoogleMobileAdsDemoScript.instance;
			admob.ShowRewardAds();

			FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "spin_wheel_button_ads_click");
		}
	}

	public void ButtonShop()
	{
		Instantiate(GlobalServices.shareInstance.canvasShop);
		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "spin_wheel_button_shop_click");
	}

	/// <summary>
	/// Returns seconds left in the cooldown, or -1 when there is no timestamp or the cooldown is
	/// over.
	/// </summary>
	public float GetOfflineTime()
	{
		if (PlayerPrefs.HasKey(Constants.KEY_LAST_TIME_SPIN))
		{
			DateTime currentDate = DateTime.Now;
			// Stored as DateTime.ToBinary text; Convert.ToInt64 throws if the saved string is not
			// a valid integer.
			long temp = Convert.ToInt64(PlayerPrefs.GetString(Constants.KEY_LAST_TIME_SPIN));
			DateTime oldDate = DateTime.FromBinary(temp);
			print("oldDate: " + oldDate);
			TimeSpan difference = currentDate.Subtract(oldDate);
			print("Difference: " + difference);

			// Elapsed time must lie strictly between 0 and NEXT_SPIN; a clock moved backwards
			// gives a negative difference and returns -1. If NEXT_SPIN were 600 and 150 s had
			// passed, this returns 450.
			if (difference.TotalSeconds < NEXT_SPIN && difference.TotalSeconds > 0)
			{
				return (float)(NEXT_SPIN - difference.TotalSeconds);
			}
			return -1;
		}
		return -1;
	}

	/// <summary>
	/// Syncs the screen with the stored cooldown: with none left it may auto-spin, otherwise it
	/// shows the countdown and the slow LED blink.
	/// </summary>
	public void LoadTimeData(bool isFirstTimeCall = false)
	{
		float offlineTime = GetOfflineTime();

		Utilities.Log("offlineTime: " + offlineTime);
		if (offlineTime <= 0)
		{
			timeReamining = 0;
			txtTimeToNextFreeSpin.gameObject.SetActive(false);
			PlayerPrefs.DeleteKey(Constants.KEY_LAST_TIME_SPIN);
			if (!spinner.isRotating && !PlayerPrefs.HasKey(Constants.KEY_LAST_TIME_SPIN))
			{
				if (!isButtonSpinAgainPressed)
				{
					if (!panelReward.gameObject.activeSelf)
					{
						Utilities.Log("NoKey No Pressed");
						// Auto-spins on the first call from Start, or on resume when a free-spin
						// button is waiting.
						if (isFirstTimeCall || (btnWatchAds.image.sprite == spriteSpinNow && btnWatchAds.gameObject.activeSelf))
						{
							btnWatchAds.gameObject.SetActive(false);
							spinner.StartCoroutine(spinner.StartSpin());
						}
					}
				}
				else
				{
					isButtonSpinAgainPressed = false;
					Utilities.Log("NoKey Pressed");
				}
			}
		}
		else
		{
			// While the wheel is rotating nothing changes; the countdown is picked up again in
			// OnSpinComplete.
			if (!spinner.isRotating)
			{
				Utilities.Log("has offline time");
				if (panelReward.gameObject.activeSelf)
				{
					txtTimeToNextFreeSpin.gameObject.SetActive(false);
				}
				else
				{
					// Only a hidden button is switched to the spin-now sprite, so a visible
					// spin-again button keeps its sprite.
					if (!btnWatchAds.gameObject.activeSelf)
					{
						SpriteState buttonSprState = btnWatchAds.spriteState;
						btnWatchAds.image.sprite = spriteSpinNow;
						buttonSprState.pressedSprite = spriteSpinNowHover;
						btnWatchAds.spriteState = buttonSprState;

						txtTimeToNextFreeSpin.gameObject.SetActive(true);
					}
				}
				{
					timeReamining = offlineTime;
					txtTimeToNextFreeSpin.text = string.Format("{0} {1}", "Next Turn: ", Utilities.FormatTime(timeReamining));
					isCountDownForNextFreeSpin = true;
					StopAllCoroutines();
					TurnOffAllLed();
					coroutineLedLightSlow = StartCoroutine(AnimationLedSlow());
				}
			}
		}
	}

	/// <summary>
	/// Hides the offer buttons and timer text before spinning so they cannot be pressed again
	/// mid-spin.
	/// </summary>
	public void StartSpinAfterWatchAds()
	{
		txtTimeToNextFreeSpin.gameObject.SetActive(false);

		btnWatchAds.gameObject.SetActive(false);
		btnNoThanks.gameObject.SetActive(false);

		spinner.StartCoroutine(spinner.StartSpin());
	}

	/// <summary>
	/// Waits for a reward ad before showing the action button; WaitUntil polls every frame with no
	/// timeout until StopAllCoroutines ends it.
	/// </summary>
	private IEnumerator WaitForAdsLoaded(bool firstOpen = false)
	{
		if (firstOpen)
		{
			btnStop.interactable = false;

			btnWatchAds.gameObject.SetActive(false);
			btnNoThanks.gameObject.SetActive(false);

			var admob = GoogleMobileAdsDemoScript.instance;

			yield return new WaitUntil(() => admob.IsRewardAdsLoaded() == true);

			SpriteState buttonSprState = btnWatchAds.spriteState;
			btnWatchAds.image.sprite = spriteSpinNow;
			buttonSprState.pressedSprite = spriteSpinNowHover;
			btnWatchAds.spriteState = buttonSprState;

			btnWatchAds.interactable = true;

			SetButtonSpinAgainActive(btnWatchAds, true);
		}
		else
		{
			btnStop.interactable = false;
			SetButtonSpinAgainActive(btnWatchAds, false);
			SetButtonNothanksActive(btnNoThanks, false);

			// Matches the 0.3 s hide tweens, whose OnComplete deactivates the buttons, so that
			// they run before the buttons are shown again.
			yield return new WaitForSeconds(0.3f);

			var admob = GoogleMobileAdsDemoScript.instance;

			yield return new WaitUntil(() => admob.IsRewardAdsLoaded() == true);

			SpriteState buttonSprState = btnWatchAds.spriteState;
			btnWatchAds.image.sprite = spriteSpinAgain;
			buttonSprState.pressedSprite = spriteSpinAgainHover;
			btnWatchAds.spriteState = buttonSprState;

			btnWatchAds.interactable = true;
			SetButtonNothanksActive(btnNoThanks, true);
			SetButtonSpinAgainActive(btnWatchAds, true);
			txtTimeToNextFreeSpin.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Alternates even and odd LEDs every 0.15 s until stopped; AnimationLedSlow does the same
	/// every 0.3 s.
	/// </summary>
	private IEnumerator AnimationLed()
	{
		bool isOdd = false;
		while (true)
		{
			if (isOdd)
			{
				isOdd = false;
				for (int i = 0; i < leds.Count; i++)
				{
					if (i % 2 == 1)
					{
						leds[i].TurnOn();
					}
					else
					{
						leds[i].TurnOff();
					}
				}
			}
			else
			{
				isOdd = true;
				for (int i = 0; i < leds.Count; i++)
				{
					if (i % 2 == 0)
					{
						leds[i].TurnOn();
					}
					else
					{
						leds[i].TurnOff();
					}
				}
			}
			yield return new WaitForSeconds(0.15f);
		}
	}

	private IEnumerator AnimationLedSlow()
	{
		bool isOdd = false;
		while (true)
		{
			if (isOdd)
			{
				isOdd = false;
				for (int i = 0; i < leds.Count; i++)
				{
					if (i % 2 == 1)
					{
						leds[i].TurnOn();
					}
					else
					{
						leds[i].TurnOff();
					}
				}
			}
			else
			{
				isOdd = true;
				for (int i = 0; i < leds.Count; i++)
				{
					if (i % 2 == 0)
					{
						leds[i].TurnOn();
					}
					else
					{
						leds[i].TurnOff();
					}
				}
			}
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Blink interval is timeCounter / startSpinDuration: it starts at 1 s and shrinks by about 11%
	/// per step (1, 0.887, 0.786, …).
	/// </summary>
	private IEnumerator AnimationLedWhenSpin()
	{
		float startSpinDuration = 8.823529f;

		float timeCounter = startSpinDuration;
		bool isOdd = false;
		while (true)
		{
			if (isOdd)
			{
				isOdd = false;
				for (int i = 0; i < leds.Count; i++)
				{
					if (i % 2 == 1)
					{
						leds[i].TurnOn();
					}
					else
					{
						leds[i].TurnOff();
					}
				}
			}
			else
			{
				isOdd = true;
				for (int i = 0; i < leds.Count; i++)
				{
					if (i % 2 == 0)
					{
						leds[i].TurnOn();
					}
					else
					{
						leds[i].TurnOff();
					}
				}
			}

			// Shrinking stops once timeCounter would drop below 2, leaving the interval at about
			// 0.23–0.26 s.
			if (timeCounter - (timeCounter / startSpinDuration) >= 2)
			{
				timeCounter -= timeCounter / startSpinDuration;
			}

			// Interval in seconds is timeCounter / startSpinDuration.
			yield return new WaitForSeconds(timeCounter / startSpinDuration);
		}
	}

	/// <summary>
	/// Blink slows as the wheel stops: interval starts at 2 / duration and grows. With duration 4:
	/// 0.625, 0.78, 0.98, then stays near 0.98 s.
	/// </summary>
	public IEnumerator AnimationLedWhenStopSpin(float duration)
	{
		float timeCounter = 2f;
		bool isOdd = false;
		TurnOffAllLed();
		while (true)
		{
			if (isOdd)
			{
				isOdd = false;
				for (int i = 0; i < leds.Count; i++)
				{
					if (i % 2 == 1)
					{
						leds[i].TurnOn();
					}
					else
					{
						leds[i].TurnOff();
					}
				}
			}
			else
			{
				isOdd = true;
				for (int i = 0; i < leds.Count; i++)
				{
					if (i % 2 == 0)
					{
						leds[i].TurnOn();
					}
					else
					{
						leds[i].TurnOff();
					}
				}
			}

			// Growth stops when timeCounter would pass duration, which caps the interval at 1 s.
			if (timeCounter + (timeCounter / duration) <= duration)
			{
				timeCounter += timeCounter / duration;
			}

			yield return new WaitForSeconds(timeCounter / duration);
		}
	}

	public void TurnOffAllLed()
	{
		for (int i = 0; i < leds.Count; i++)
		{
			leds[i].TurnOff();
		}
	}

	public void ClaimReward()
	{
		HidePanelReward();

		SetButtonClaimActive(false);

		coroutineLedLightSlow = StartCoroutine(AnimationLedSlow());
	}

	/// <summary>
	/// On resume the cooldown is reloaded from the timestamp because Update did not count the
	/// paused time.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			LoadTimeData();
		}
	}

	public void OnButtonStopPressed()
	{
		// Starts the cooldown from the moment the stop is pressed, except for spin-again spins.
		if (!isButtonSpinAgainPressed)
			PlayerPrefs.SetString(Constants.KEY_LAST_TIME_SPIN, DateTime.Now.ToBinary().ToString());
		SetButtonStopActive(false);
		// Stops only the spin blink; OnSpinComplete starts the fast blink afterwards.
		StopCoroutine(coroutineLedLightSpin);
	}

	/// <summary>
	/// Starts the spin blink and closes any open prize panel when a new spin begins.
	/// </summary>
	public void OnSpinStart()
	{
		StopAllCoroutines();
		TurnOffAllLed();
		coroutineLedLightSpin = StartCoroutine(AnimationLedWhenSpin());

		HidePanelReward();
		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "spin_wheel_start");
	}

	/// <summary>
	/// Shows or hides a button with a 0.3 s scale and fade; after fade-in, the CustomEventTrigger
	/// is added if missing and given the shown scale.
	/// </summary>
	public void SetButtonStopActive(bool isActive)
	{
		float duration = (isActive == true) ? 0.3f : 0.3f;
		if (isActive)
		{
			float scale = 0.6830507f;
			btnStop.gameObject.SetActive(isActive);
			btnStop.transform.DOScale(scale, duration);
			btnStop.image.DOFade(1, duration).OnComplete(() =>
			{
				CustomEventTrigger customEventTrigger = btnStop.GetComponent<CustomEventTrigger>();
				if (customEventTrigger == null)
				{
					customEventTrigger = btnStop.gameObject.AddComponent<CustomEventTrigger>();
					customEventTrigger.localScale = Vector3.one * scale;
				}
				else
				{
					customEventTrigger.localScale = Vector3.one * scale;
				}
			});
		}
		else
		{
			// Disabled at once so the stop cannot be pressed twice during the hide tween.
			btnStop.interactable = false;
			btnStop.transform.DOScale(0.3f, duration).OnComplete(() =>
			{
				btnStop.gameObject.SetActive(isActive);
			});
			btnStop.image.DOFade(0, duration);
		}
	}

	/// <summary>
	/// Same as SetButtonStopActive, but the claim button stays non-interactable until its fade-in
	/// finishes.
	/// </summary>
	public void SetButtonClaimActive(bool isActive)
	{
		float duration = (isActive == true) ? 0.3f : 0.3f;
		if (isActive)
		{
			btnClaim.interactable = false;
			float scale = 0.6830507f;
			btnClaim.gameObject.SetActive(isActive);
			btnClaim.transform.DOScale(scale, duration);
			btnClaim.image.DOFade(1, duration).OnComplete(() =>
			{
				CustomEventTrigger customEventTrigger = btnClaim.GetComponent<CustomEventTrigger>();
				if (customEventTrigger == null)
				{
					customEventTrigger = btnClaim.gameObject.AddComponent<CustomEventTrigger>();
					customEventTrigger.localScale = Vector3.one * scale;
				}
				else
				{
					customEventTrigger.localScale = Vector3.one * scale;
				}
				btnClaim.interactable = true;
			});
		}
		else
		{
			btnClaim.transform.DOScale(0.3f, duration).OnComplete(() =>
			{
				btnClaim.gameObject.SetActive(isActive);
			});
			btnClaim.image.DOFade(0, duration);
		}
	}

	/// <summary>
	/// Same scale and fade as the other button helpers, applied to the given button and made
	/// interactable only after the fade-in.
	/// </summary>
	public void SetButtonSpinAgainActive(Button btn, bool isActive)
	{
		float duration = (isActive == true) ? 0.3f : 0.3f;
		if (isActive)
		{
			btn.interactable = false;
			float scale = 0.6830507f;
			btn.gameObject.SetActive(isActive);
			btn.transform.DOScale(scale, duration);
			btn.image.DOFade(1, duration).OnComplete(() =>
			{
				btn.interactable = true;
				CustomEventTrigger customEventTrigger = btn.GetComponent<CustomEventTrigger>();
				if (customEventTrigger == null)
				{
					customEventTrigger = btn.gameObject.AddComponent<CustomEventTrigger>();
					customEventTrigger.localScale = Vector3.one * scale;
				}
				else
				{
					customEventTrigger.localScale = Vector3.one * scale;
				}
			});
		}
		else
		{
			btn.transform.DOScale(0.3f, duration).OnComplete(() =>
			{
				btn.gameObject.SetActive(isActive);
			});
			btn.image.DOFade(0, duration);
		}
	}

	/// <summary>
	/// Uses full scale 1 when shown and shrinks to 0.45 when hidden, unlike the 0.683 scale of the
	/// other buttons.
	/// </summary>
	public void SetButtonNothanksActive(Button btn, bool isActive)
	{
		float duration = (isActive == true) ? 0.3f : 0.3f;
		if (isActive)
		{
			btn.interactable = false;
			float scale = 1;
			btn.gameObject.SetActive(isActive);
			btn.transform.DOScale(scale, duration);
			btn.image.DOFade(1, duration).OnComplete(() =>
			{
				btn.interactable = true;
				CustomEventTrigger customEventTrigger = btn.GetComponent<CustomEventTrigger>();
				if (customEventTrigger == null)
				{
					customEventTrigger = btn.gameObject.AddComponent<CustomEventTrigger>();
					customEventTrigger.localScale = Vector3.one * scale;
				}
				else
				{
					customEventTrigger.localScale = Vector3.one * scale;
				}
			});
		}
		else
		{
			btn.transform.DOScale(0.45f, duration).OnComplete(() =>
			{
				btn.gameObject.SetActive(isActive);
			});
			btn.image.DOFade(0, duration);
		}
	}

	/// <summary>
	/// Plays the spinning clip unless sound is off or no audio source is set.
	/// </summary>
	public void PlayLoopSpinning(float delay)
	{
		GameData gameData = GameData.GetSharedGamedata();
		if (gameData.isSoundOff || audioSourceSpin == null)
			return;

		audioSourceSpin.clip = AudioManager.Instance().spinning;
		audioSourceSpin.Play();
	}

	/// <summary>
	/// Fades volume to 0 after the delay, then stops; does nothing if the clip is not playing.
	/// </summary>
	public void FadeOutSoundLoopSpinning(float duration,float delay)
	{
		Utilities.Log("audioSourceSpin.isPlaying: " + audioSourceSpin.isPlaying);
		if (audioSourceSpin.isPlaying)
		{
			Utilities.Log("FadeOutSoundLoopSpinning");
			audioSourceSpin.DOFade(0, duration).OnComplete(() =>
			{
				StopSoundSpinning();
			}).SetDelay(delay);
		}
	}

	/// <summary>
	/// Restores full volume after a fade so the next PlayLoopSpinning is audible.
	/// </summary>
	public void StopSoundSpinning()
	{
		audioSourceSpin.Stop();
		audioSourceSpin.volume = 1;
	}

	public Button GetButtonStop()
	{
		return btnStop;
	}
	#endregion methods

	#endregion methods
}
