/*
 * Drives the home screen. Start logs the screen to analytics, applies the color theme, shows the
 * reward-ad button only when a reward ad is loaded, hands the settings button's height to the
 * popup and starts the wheel icon spinning. Button handlers either spawn prefab popups from
 * Resources or set the static board size and game mode before loading a game scene, and most of
 * them log an analytics event. LoadTimeData and GetOfflineTime share the saved last-spin time to
 * decide whether the free wheel is ready or counting down. The static instance is set in Start and
 * cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TheNextFlow.UnityPlugins;
using System;
using DG.Tweening;
using Firebase.Analytics;

public class CanvasMainMenu : CanvasGame
{
	public Button buttonDailyMode;
	public Button buttonWatchAd;
	public Button buttonSpinWheel;
	public Button buttonPlay;

	/// <summary>
	/// Hides the base class's instance with new. Other screens can test it for null to know whether
	/// the home menu exists.
	/// </summary>
	public new static CanvasMainMenu instance;
	/// <summary>
	/// Cooldown in seconds between free spins, read from VersionConfig once when the class is first
	/// used. GetOfflineTime compares elapsed seconds against it.
	/// </summary>
	public static float NEXT_SPIN = VersionConfig.NEXT_SPIN;
	public GameObject spinWheelIcon;
	public Canvas canvasMoreSettings;
	public GameObject panelDisable;
	public GameObject panelMoreSpin;
	/// <summary>
	/// Set to true by LoadTimeData when a saved spin time is still inside the cooldown.
	/// </summary>
	public bool isCountDownForNextFreeSpin = false;
	/// <summary>
	/// Seconds left until the next free spin, taken from GetOfflineTime. It is zero once the wheel
	/// is free.
	/// </summary>
	public float timeReamining = 0;
	/// <summary>
	/// Holds the sliding locked-mode message while it is on screen, so ShowMessageDailyModeLocked
	/// can't stack a second copy.
	/// </summary>
	private GameObject messageDailyModeLocked;
	/// <summary>
	/// Vector3.back is (0,0,-1), so times 360*4 gives -1440 degrees on z, which is four full turns
	/// per loop.
	/// </summary>
	static Vector3 rotateDirection = Vector3.back;

	public void OnPointerDownDelegate (UnityEngine.EventSystems.PointerEventData data) {
		Utilities.Log ("OnPointerDownDelegate called.");
	}

    public override void Start()
    {
        GoogleMobileAdsDemoScript mAd = GoogleMobileAdsDemoScript.instance;
        instance = this;
        FirebaseAnalytics.SetCurrentScreen("Home", string.Empty);

        // Init Theme.
        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            GameObject background = GameObject.Find("background");
            background.SetActive(false);
            ThemeModeController.UpdateThemeMode();
        }
        // ButtonWatchAds hides this button again once it is used.
        if (buttonWatchAd != null)
        {
            if (mAd.IsRewardAdsLoaded())
            {
                buttonWatchAd.gameObject.SetActive(true);
            }
            else
            {
                buttonWatchAd.gameObject.SetActive(false);
            }
        }
        // The settings button's world y is kept in a static field, so a CanvasMainMenuPopUp
        // created later can line its panel up with it.
        GameObject objectSetting = GameObject.Find("ButtonSettings");
		if (objectSetting) {
			CanvasMainMenuPopUp.yPanel = objectSetting.transform.position.y;
		}
		SpinInfinity();
	}

	void Update () {
		// Escape, which is Android's back key, asks to quit only while no settings, spin-wheel or
		// shop canvas is open, judged by their static instances being null.
		if(Input.GetKeyUp(KeyCode.Escape)
            && CanvasSetting.instance == null 
            && CanvasSpinWheel.instance == null
            && CanvasShop.instance == null)
        {
			// The No callback is empty, so declining just closes the dialog.
			MobileNativePopups.OpenAlertDialog(Application.productName, "Are you sure you want to exit?","Yes","No", 
				() => {
					StartCoroutine(Quit());
				}, 
				() => {
				}
			);

		}
	}

	/// <summary>
	/// Static coroutine run through the menu's StartCoroutine. It lets the current frame finish
	/// before quitting.
	/// </summary>
	public static IEnumerator Quit(){
		yield return new WaitForEndOfFrame();
		Application.Quit ();
	}

	void OnDestroy () {
		instance = null;
	}

	/// <summary>
	/// Refreshes the free-wheel state. A non-positive offline time means the cooldown is over: the
	/// saved key is dropped, the wheel button is shown and the icon spins again. Otherwise the
	/// remaining seconds are stored and the icon's tween is stopped.
	/// </summary>
	public void LoadTimeData () {
		float offlineTime = GetOfflineTime();
		if (offlineTime <= 0) {
			PlayerPrefs.DeleteKey(Constants.KEY_LAST_TIME_SPIN);
			buttonSpinWheel.gameObject.SetActive(true);
			panelMoreSpin.SetActive(false);
			SpinInfinity();
			timeReamining = 0;
		} else {
			// Init to FREE. Can view ads to see this button.
			spinWheelIcon.transform.DOKill();

			// The DOKill above stops the looping rotation, so the icon stays still during the
			// cooldown.
			timeReamining = offlineTime;
			isCountDownForNextFreeSpin = true;
			GoogleMobileAdsDemoScript admob = GoogleMobileAdsDemoScript.instance;
			if (admob.IsRewardAdsLoaded()) {
				buttonSpinWheel.interactable = true;
				buttonSpinWheel.gameObject.SetActive(true);
				panelMoreSpin.SetActive(true);
			} else {
				// With no reward ad loaded, the wheel button stays hidden until LoadTimeData runs
				// again.
				buttonSpinWheel.gameObject.SetActive(false);
			}
		}
	}


	/// <summary>
	/// Turns the icon four times over 8 s after a 0.5 s delay, then calls itself from OnComplete.
	/// The loop runs until the tween is killed, as LoadTimeData does. FastBeyond360 keeps the full
	/// -1440 degrees instead of taking the shortest path.
	/// </summary>
	public void SpinInfinity () {
		spinWheelIcon.transform.DORotate(rotateDirection*360*4, 8, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(0.5f).OnComplete(()=>{
			SpinInfinity();
		});
	}

	/// <summary>
	/// Returns the seconds left in the cooldown, or -1 when no spin time is saved or the cooldown
	/// has passed. For example, with a cooldown of 3600 s and a spin 1000 s ago it returns 2600; at
	/// 4000 s ago it returns -1.
	/// </summary>
	public float GetOfflineTime () {
		if(PlayerPrefs.HasKey(Constants.KEY_LAST_TIME_SPIN)){
			DateTime currentDate = System.DateTime.Now;
			
			// The time is stored as a string of DateTime.ToBinary. Convert.ToInt64 throws
			// FormatException if the string is not an integer.
			long lastSpinBinary = Convert.ToInt64(PlayerPrefs.GetString(Constants.KEY_LAST_TIME_SPIN));
			DateTime oldDate = DateTime.FromBinary(lastSpinBinary);
			print ("oldDate: " + oldDate);
			
			TimeSpan difference = currentDate.Subtract(oldDate);
			print("Difference: " + difference);
			
			// A difference of zero or below, such as a saved time in the future after the clock
			// was set back, also counts as no cooldown.
			if (difference.TotalSeconds < NEXT_SPIN && difference.TotalSeconds > 0) {
				return (float) (NEXT_SPIN - difference.TotalSeconds);
			} else {
				return -1;
			}
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Static, so callers need no menu instance. Each call spawns a new copy and keeps no reference
	/// to it.
	/// </summary>
	public static void ShowCanvasReceivedMagicHats () {
		string pathCanvasResult = "Prefab/CanvasAddMagicHat";
		GameObject canvasResult = Resources.Load(pathCanvasResult) as GameObject;
		Instantiate(canvasResult);
	}

	public void ShowMessageDailyModeLocked () {
		if (messageDailyModeLocked) {
			return;
		}
		GameObject prefab = Resources.Load("Prefab/MessageDailyModeLocked") as GameObject;
		messageDailyModeLocked = Instantiate<GameObject>(prefab);
		messageDailyModeLocked.transform.SetParent(gameObject.transform);
		messageDailyModeLocked.transform.localScale = Vector3.one;
		RectTransform rect = messageDailyModeLocked.GetComponent<RectTransform>();

		// Screen-pixel example: on 1080x1920, middlePos starts at (540, 960). A 200-high rect
		// gives posY 960-100 = 860, so the message stops at y 1820 and starts at y 2880, one
		// screen above centre.
		Vector3 middlePos = new Vector3(Screen.width*0.5f, Screen.height*0.5f);
		float posY = Screen.height / 2.0f - rect.rect.height / 2.0f;
		Vector3 startPos = middlePos + new Vector3(0, Screen.height);
		middlePos += new Vector3(0, posY, 0);

		messageDailyModeLocked.transform.position = startPos;
		iTween.MoveTo(messageDailyModeLocked, iTween.Hash("position", middlePos, "time", 0.5f));
		// Both tweens are queued at once, and this one waits 3 s. The message slides in over 0.5
		// s, rests about 2.5 s, slides out over 0.5 s, and then DestroyMessageDailyModeLocked is
		// called on the menu by name.
		iTween.MoveTo(messageDailyModeLocked, iTween.Hash("position", startPos, "delay", 3.0f, "time", 0.5f, "onComplete", "DestroyMessageDailyModeLocked", "onCompleteTarget", gameObject));
	}

	/// <summary>
	/// Must keep this exact name, because iTween calls it by string. Clearing the field lets the
	/// message be shown again.
	/// </summary>
	void DestroyMessageDailyModeLocked () {
		Destroy(messageDailyModeLocked);
		messageDailyModeLocked = null;
	}


	// ----------------------------------------
	// BUTTON ACTION
	// ----------------------------------------
	public void ButtonPlayHex () {
		ButtonPlay(true);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_hex");
    }

    /// <summary>
    /// Skips the mode chooser: it forces square play on a 7x7 board, sets the static mode and loads
    /// the square scene directly.
    /// </summary>
    public void ButtonPlayDoubleCross()
    {
        GameData.GetSharedGamedata().isHex = false;
        Board.matrixWidth = 7;
        Board.matrixHeight = 7;
        GameController.gameMode = GameController.GameMode.DoubleCross;
        ThemeModeController.InitCurrentSkin();
        UnityEngine.SceneManagement.SceneManager.LoadScene(VersionConfig.SCENE_GAME_1010_NAME);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_double_cross");
    }

    /// <summary>
    /// Starts classic square play on a VersionConfig-sized board without the chooser, then asks the
    /// ad script for a banner.
    /// </summary>
    public void ButtonPlayNow () {
		int deltaSize = VersionConfig.DELTA_SIZE;
		Board.matrixWidth = Board.matrixHeight = deltaSize;
		CanvasNewGame.LoadGameScene (false, GameController.GameMode.Classic);

		// Request Banner
		GoogleMobileAdsDemoScript mAd = GoogleMobileAdsDemoScript.instance;
		mAd.AutoRequestBanner ();
	}

	/// <summary>
	/// Opens the mode chooser with the hex flag; CanvasNewGame picks the mode and loads the scene.
	/// The event name uses the board width already set, which is why ButtonPlay1010WithSize sets
	/// the size first.
	/// </summary>
	public void ButtonPlay (bool isHex) {
		GameObject myPrefab = Resources.Load("Prefab/CanvasNewGame") as GameObject;
		GameObject go = Instantiate<GameObject>(myPrefab);
		go.GetComponent<CanvasNewGame>().isHex = isHex;
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_1010_" + Board.matrixWidth);
    }

    public void ButtonLeader()
    {
        Debug.Log("ButtonLeader");
        // If the user is not signed in, a sign-in starts and didClickButtonLeaderboard records the
        // click instead.
        if (UnityEngine.Social.localUser.authenticated)
        {
            GlobalServices.didShowLeaderboard = true;
            GlobalServices.shouldShowAds = false;
            Social.ShowLeaderboardUI();
            Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_leaderboard");
        }
        else
        {
            FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "button_click_leader_not_login");
            GlobalServices.LoginGameServices();
            GlobalServices.didClickButtonLeaderboard = true;
        }
	}

	public void ButtonSettings () {
		GameObject myPrefab = Resources.Load("Prefab/CanvasSelectSkin") as GameObject;
		Instantiate<GameObject>(myPrefab);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_settings");
    }

    public void ButtonMoreSettings()
    {
        // Uses the inspector canvas if one is assigned, else the Resources prefab. Either way a
        // new copy is made on each click.
        Canvas myPrefab = this.canvasMoreSettings;
        if (myPrefab == null)
        {
            myPrefab = Resources.Load<GameObject>("Prefab/CanvasMoreSettingsPopup").GetComponent<Canvas>();
        }
        Instantiate<Canvas>(myPrefab);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_more_settings");
    }

    public void ButtonRate () {
		// The rated flag is saved as soon as the store page opens. When offline, only an alert is
		// shown and nothing is logged.
		if (Utilities.IsConnected ())
		{
			Application.OpenURL (RateManager.GetCurrentPlatformStoreURL ());
			PlayerPrefs.SetInt (GlobalServices.KEY_DID_RATE_US, 1);
			Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_rate");
		}
		else
		{
			Utilities.ShowAlertNoInternetConnection ();
		}
	}

	public void ButtonNoAds () {		
		GameData gamedata = GameData.GetSharedGamedata();
		// When ads are already disabled, no purchase starts and the dialog only confirms it.
		if (gamedata.isAdmobEnable)
        {
            var purchaser = GlobalServices.shareInstance.inAppPurchaser;
            purchaser.BuyRemoveAds();
            FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_remove_ads");
		} else {
			MobileNativePopups.OpenAlertDialog(Application.productName, "All ads removed!","OK", 
			    () => {
			    }
			);
		}
	}

	public void ButtonPlay1010WithSize(int size) {
		Board.matrixWidth = Board.matrixHeight = size;
		ButtonPlay (false);
	}

	public void ButtonToogleDayNight()
	{
		// The returned flag goes into the event name as True or False.
		bool isDay = ThemeModeController.ToggleThemeMode();

		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_select_day_mode_" + isDay);
	}

	public void ButtonShowTutorial () {
		// The flag is set before the square scene loads, so it is already in place when that scene
		// starts.
		GlobalServices.isOpeningTutorial = true;
		UnityEngine.SceneManagement.SceneManager.LoadScene(VersionConfig.SCENE_GAME_1010_NAME);
		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_tutorial");
	}

	public void ButtonWatchAds () {
		// Integer Random.Range excludes its maximum, hence the +1: with a min of 1 and a max of 3,
		// the reward is 1, 2 or 3 hats. The button is hidden right away, so it can't be pressed
		// twice for one ad.
		int numHat = UnityEngine.Random.Range (FirebaseRemoteConfig.magicHatMinReward, FirebaseRemoteConfig.magicHatMaxReward+1);
        GoogleMobileAdsDemoScript.instance.ShowRewardAds(numHat);
        buttonWatchAd.gameObject.SetActive(false);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_reward_ads");
    }

    public void ButtonShop()
    {
        // The shop is spawned from the 0.3 s fade's callback, while the event below is logged in
        // this same call.
        FadeInOutOverlay.StartTransition(() => {
            Instantiate(GlobalServices.shareInstance.canvasShop);
        }, 0.3f, true);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_shop");
    }

    public void ButtonWheel()
    {
        FadeInOutOverlay.StartTransition(() => {
            Instantiate(GlobalServices.shareInstance.canvasSpinWheel);
        }, 0.3f, true);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_wheel");
    }

}
