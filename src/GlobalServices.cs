/*
 * Acts as the persistent hub that loads saved data at start-up, signs in to Google Play Games, and
 * reacts to the app pausing and resuming. It routes rewarded-ad results to whichever panel or game
 * screen is open, or else may show an interstitial. It also adds, subtracts and cloud-saves magic
 * hats, counts play events for Firebase Analytics, and unlocks quests when statistic milestones
 * are reached. Most state lives in static flags shared with other screens, and shareInstance must
 * be set before the static login methods post notifications with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Firebase.RemoteConfig;

public class GlobalServices : MonoBehaviour
{
	/// <summary>
	/// Set once the rate prompt has been opened in this session, so ShowRateUs asks at most once
	/// per run.
	/// </summary>
	public static bool didShowRateUs;
	public static string KEY_DID_RATE_US = "DidRateUs";
	public static string KEY_NUM_GAMES = "NumGames";
	public static string UpdateNotificationID = "UpdateWithNewGameData";
	/// <summary>
	/// When true, the next successful sign-in loads from the cloud instead of posting the update
	/// notification, then clears itself.
	/// </summary>
	public static bool needLoadFromCloud = false;
	public static bool isSavingBattery;
	public static bool isOpeningTutorial;
	/// <summary>
	/// Set by a successful sign-in and cleared when the Game Center view closes or an interstitial
	/// is attempted. While it is set, DidBecomeActiveEnd shows no interstitial, so returning from
	/// the leaderboard UI does not trigger an ad.
	/// </summary>
	public static bool didShowLeaderboard;
	public static bool didClickButtonLeaderboard;
	/// <summary>
	/// Cleared by sign-in, set by DidEnterForeground when no loading canvas is open, and used to
	/// gate interstitials on resume.
	/// </summary>
	public static bool shouldShowAds;
	public static bool hasMoreSpin;
	public GameObject canvasLeaves;
	public GameObject canvasExitGamePrefab;
	public GameObject canvasTutorialPrefab;
	public GameObject canvasRankingNotification;
	public GameObject canvasShop;
	public GameObject canvasDailyIntroPrefab;
	public GameObject canvasDailyGameOverPrefab;
	public GameObject canvasDailyWonPrefab;
	public GameObject canvasQuest;
	public GameObject canvasSpinWheel;
	public GameObject canvasQuestCompleted;
	public GameObject canvasQuestCompleted2;
	public GameObject canvasUseItem;
	public GameObject canvasLevelCompleted;
	public GameObject particleBackground;
	public UnityEngine.U2D.SpriteAtlas spriteAtlasSquare;

	public TutorialNewController tutorialNewControllerPrefab;
	public TutorialNewController tutorialNewControllerHatPrefab;
	public Purchaser inAppPurchaser;
	public GoogleMobileAdsDemoScript admob;
	public RateManager rateManager;
	public AnimationCurve animationCurve;
	public AnimationCurve animationCurve2;
	public static GlobalServices shareInstance;

	private static Action<bool> callBackOnCloudInitLocalUser = null;

	private static Action<bool> _current = null;
	
	
	/// <summary>
	/// PlayerPrefs key written by UnlockDailyMode; DailyModeUnlocked does not read it.
	/// </summary>
	private static string KEY_DAILY_MODE_UNLOCKED = "dailyModeUnlocked";

	/// <summary>
	/// DontDestroyOnLoad keeps this object, and the static state it feeds, alive across scene
	/// loads.
	/// </summary>
	void Awake() {DontDestroyOnLoad(this);
		VersionConfig.NEW_ROTATE = true;
		VersionConfig.VIBRATE = true;
	}

	void Start()
	{
		// The stored flag is 1 for battery saving on and 0 or absent for off; passing true to
		// SetActiveParticle hides the background particles.
		isSavingBattery = PlayerPrefs.GetInt("KEY_SAVE_BATTERY",0) == 1 ? true : false;
		SetActiveParticle(isSavingBattery);
		// This is assigned before Init so that a login started from Init posts its notifications
		// with a non-null sender.
		shareInstance = this;
		Init();
		// Prefabs left empty in the inspector are loaded from Resources instead, so the daily-mode
		// panels still work when the fields are unset.
		if (canvasDailyIntroPrefab == null)
		{
			canvasDailyIntroPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverDailyModeIntro");
		}
		if (canvasDailyGameOverPrefab == null)
		{
			canvasDailyGameOverPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverDailyMode");
		}
		if (canvasDailyWonPrefab == null)
		{
			canvasDailyWonPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverDailyModeWon");
		}
	}

	public void Init()
	{
		// Load the local game and progress data and save it straight away before the theme is
		// applied. Sign-in is only attempted if the player was logged in before.
		GameData.GetSharedGamedata(); //get local game data
		ProgressData.GetSharedProgressData(); //get local progess data
		SaveLoadProgress.SaveGame();
		ThemeModeController.UpdateThemeMode();
		
		if (Utilities.IsLoggedInLeaderBoard())
		{
			LoginGameServicesWithOutShowLeaderBoard();
		}
	}

	/// <summary>
	/// Performs the same Play Games setup and sign-in as LoginGameServices, but does not report
	/// scores or open the leaderboard. The loading canvas it creates is destroyed inside the
	/// callback on both success and failure.
	/// </summary>
	public static void LoginGameServicesWithOutShowLeaderBoard()
	{
		Utilities.Log("LoginGameServicesWithOutShowLeaderBoard");
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
		// This notification goes out before authentication, and another one is posted after the
		// callback, so listeners refresh twice.
		NotificationCenter.DefaultCenter.PostNotification(shareInstance, UpdateNotificationID);
		GameObject prefabLoading = Utilities.LoadPrefab("Prefab/CanvasLoading");
		Instantiate(prefabLoading);
		Social.localUser.Authenticate((bool success) =>
		{
			Debug.Log("Signin callback");

			if (success)
			{
				PlayerPrefs.SetInt("KEY_LOGGED_LEADERBOARD", 1);
				Debug.Log("Login Sucess");
				didShowLeaderboard = true;
				shouldShowAds = false;
				Debug.Log("Ads enable " + GameData.GetSharedGamedata().isAdmobEnable);
				CanvasLoading.SelfDestroy();
				// A pending cloud load replaces the notification. The listeners are then left to
				// whatever LoadFromCloud triggers.
				if (needLoadFromCloud)
				{
					GPG_CloudSaveSystem.Instance.LoadFromCloud();
					needLoadFromCloud = false;
				}
				else
				{
					NotificationCenter.DefaultCenter.PostNotification(shareInstance, UpdateNotificationID);
				}
			}
			else
			{
				CanvasLoading.SelfDestroy();
				Debug.Log("Login failed");
				NotificationCenter.DefaultCenter.PostNotification(shareInstance, UpdateNotificationID);
			}
		});
		// These steps run right after Authenticate is called; they do not wait for the sign-in
		// callback.
		ProgressData.GetSharedProgressData(); //get local progess data
		SaveLoadProgress.SaveGame();
		ThemeModeController.UpdateThemeMode();
	}
	
	/// <summary>
	/// Runs the interactive sign-in. On success it remembers the login in PlayerPrefs, reports the
	/// best score and current level, and opens the leaderboard UI. On both success and failure it
	/// removes the loading canvas and posts the update notification, unless a cloud load is
	/// pending.
	/// </summary>
	public static void LoginGameServices()
	{
		Utilities.Log("LoginGameServices");
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
		NotificationCenter.DefaultCenter.PostNotification(shareInstance, UpdateNotificationID);
		GameObject prefabLoading = Utilities.LoadPrefab("Prefab/CanvasLoading");
		Instantiate(prefabLoading);
		Social.localUser.Authenticate((bool success) =>
		{
			Utilities.Log("Signin callback");
			if (success)
			{
				PlayerPrefs.SetInt("KEY_LOGGED_LEADERBOARD", 1);
				Utilities.Log("Login Sucess");
				didShowLeaderboard = true;
				shouldShowAds = false;
				Utilities.ReportBestScore();
				Utilities.ReportCurrentLevel();
				Social.ShowLeaderboardUI();
				Utilities.Log("Ads enable " + GameData.GetSharedGamedata().isAdmobEnable);
				CanvasLoading.SelfDestroy();
				if (needLoadFromCloud)
				{
					GPG_CloudSaveSystem.Instance.LoadFromCloud();
					needLoadFromCloud = false;
				}
				else
				{
					NotificationCenter.DefaultCenter.PostNotification(shareInstance, UpdateNotificationID);
				}
			}
			else
			{
				CanvasLoading.SelfDestroy();
				Utilities.Log("Login failed");
				NotificationCenter.DefaultCenter.PostNotification(shareInstance, UpdateNotificationID);
			}
		});
		ProgressData.GetSharedProgressData(); //get local progess data
		SaveLoadProgress.SaveGame();
		ThemeModeController.UpdateThemeMode();
	}

	public void onSoomlaStoreInitialized()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Waits until the end of the frame before quitting, so the frame in progress can finish
	/// rendering. It must be started as a coroutine.
	/// </summary>
	public static IEnumerator Quit()
	{
		yield return new WaitForEndOfFrame();
		Application.Quit();
	}

	/// <summary>
	/// Arms the resume interstitial only when no loading canvas is open, so returning from a
	/// sign-in flow does not count.
	/// </summary>
	public void DidEnterForeground()
	{
		Utilities.Log("DidEnterForeground");
		if (CanvasLoading.instance == null)
		{
			shouldShowAds = true;
		}
	}

	/// <summary>
	/// Shows an interstitial only when it was armed, ads are enabled both permanently and
	/// temporarily, and the random roll passes. With intersSplashAdsPercent 30, a roll from 1 to
	/// 100 passes for 1 to 30, a 30% chance. No loading canvas or reward panel may be open, and no
	/// leaderboard may be involved. Both shouldShowAds and didClickButtonLeaderboard are reset
	/// afterwards whatever the outcome.
	/// </summary>
	public void DidBecomeActiveEnd()
	{
		Utilities.Log("DidBecomeActiveEnd");
		Utilities.Log("didClickButtonLeaderboard: "+didClickButtonLeaderboard);
		Debug.Log("didShowLeaderboard: "+didShowLeaderboard);
		if (shouldShowAds)
		{
            if (GameData.GetSharedGamedata().isAdmobEnable && GameData.GetSharedGamedata().isAdmobEnableTemp && UnityEngine.Random.Range(1, 101) <= FirebaseRemoteConfig.intersSplashAdsPercent)
			{
				if (shareInstance != null)
				{
					Utilities.Log("iOS Check shouldShowAds");
					Utilities.Log("Should show ads");
					if (CanvasLoading.instance == null && JALBEVIK.PanelReward.instance == null && !didShowLeaderboard && !didClickButtonLeaderboard)
					{
						admob.ShowInterstitial();
						shouldShowAds = false;
					}
				}
			}
			didClickButtonLeaderboard = false;
			shouldShowAds = false;
		}
	}

	/// <summary>
	/// Clears the leaderboard flag so later resumes may show interstitials again.
	/// </summary>
	public void DidCloseGameCenterViewController()
	{
		Debug.Log("DidCloseGameCenterViewController: "+didShowLeaderboard);
		didShowLeaderboard = false;
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		Utilities.Log("OnApplicationPause shouldShowAds:" + shouldShowAds);
		// On resume the branches are checked in order and only the first match runs: social share
		// reward, remove-ads reward, main menu, classic game (or a quest panel in either game), hex
		// game, then the interstitial.
		if (!pauseStatus) // didResume
		{
			// The ad manager is fetched once here and shared by all the branches below. The reward
			// branches reset its didViewRewardAd and didReceiveReward flags so that one ad result
			// is handled only once.
			GoogleMobileAdsDemoScript googleManager = GoogleMobileAdsDemoScript.instance;

			if (SoundMusicToogle.didShareSocial)
			{
				if (SoundMusicToogle.currentSocialButton != null)
				{
					// Only a share started from a share button is rewarded; the stars fly from
					// that button. Outside the menu (the game-over button) the hats are added at once
					// and the game's counter shows them.
					if (SceneManager.GetActiveScene().name == VersionConfig.SCENE_MAIN_MENU_NAME)
					{
						AddRewardedMagicHats(FirebaseRemoteConfig.shareSocialReward);
					}
					else
					{
						AddMagicHats(FirebaseRemoteConfig.shareSocialReward);
						if (GameController.instance != null)
						{
							GameController.instance.UpdateNumMagicHatText();
						}
						else if (GameControllerHex.instance != null)
						{
							GameControllerHex.instance.UpdateNumMagicHatText();
						}
					}
				}
				// The share flag is cleared even when no share button was set, so a share that has
				// no button gives no reward.
				SoundMusicToogle.didShareSocial = false;
			}
			else if (PanelRemoveAdsTemp.viewAdsReward && googleManager.didViewRewardAd)
			{
				if (googleManager.didReceiveReward) // View ads success
				{
					GoogleMobileAdsDemoScript.instance.DisableAds();
					Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "reward_ads_remove_ads_temp");
				}
				PanelRemoveAdsTemp.viewAdsReward = false;
				googleManager.didViewRewardAd = false;
				googleManager.didReceiveReward = false;
			}
			else if (CanvasMainMenu.instance != null && googleManager.didViewRewardAd) // View ads in main menu
			{
				// The open spin wheel takes the ad first. A watched ad starts the spin, and a
				// closed ad releases the spin-again button so it can be pressed again.
				if (CanvasSpinWheel.instance)
				{
					if (googleManager.didReceiveReward) // View ads success
					{
						CanvasSpinWheel.instance.StartSpinAfterWatchAds();
						Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "reward_ads_spin");
					}
					else
					{
						CanvasSpinWheel.instance.isButtonSpinAgainPressed = false;
						Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "reward_ads_spin_closed");
					}
				}
				else if(googleManager.didReceiveReward) // View ads success AddMagicHat
				{
					AddRewardedMagicHats(googleManager.numHatsRewarded);
				}
				googleManager.didViewRewardAd = false;
				googleManager.didReceiveReward = false;
			}
			else if ((GameController.instance != null || CanvasQuest.instance) && googleManager.didViewRewardAd)
			{
				// While a game runs, the first open panel takes the ad: quest chest (in either
				// game), spin wheel, level complete, then continue. After game over the ad grants
				// hats.
				if (CanvasQuest.instance || GameController.gameState != GameController.GameState.GameOver)
				{
					if (CanvasQuest.instance)
					{
						if (googleManager.didReceiveReward) // Open chest by ads
						{
							// After a match, Find returns null when no row has that quest type.
							// typeOfRewardAds is reset to None at the end of this branch.
							switch (googleManager.typeOfRewardAds)
							{
								case TypeOfRewardAds.Quest1:
									// Quest1 to Quest3 go to that quest's video row (a row with no
									// block is left out of the list); any other reward type opens
									// no chest.
									CanvasQuest.instance.listItems.Find(item => item is JALBEVIK.ItemQuestVideo video && video.questType == QuestData.Quest.Quest1).CallbackAfterRewardAds();
									break;
								case TypeOfRewardAds.Quest2:
									CanvasQuest.instance.listItems.Find(item => item is JALBEVIK.ItemQuestVideo video && video.questType == QuestData.Quest.Quest2).CallbackAfterRewardAds();
									break;
								case TypeOfRewardAds.Quest3:
									CanvasQuest.instance.listItems.Find(item => item is JALBEVIK.ItemQuestVideo video && video.questType == QuestData.Quest.Quest3).CallbackAfterRewardAds();
									break;
								
							}
						}
					}
					else if (CanvasSpinWheel.instance)
					{
						if (googleManager.didReceiveReward) // View ads success
						{
							CanvasSpinWheel.instance.spinner.ButtonReset();
						}
						else
						{
							CanvasSpinWheel.instance.isButtonSpinAgainPressed = false;
						}
					}
					else if (CanvasLevelCompleted.instance)
					{
						if (googleManager.didReceiveReward) // double hats
						{
							CanvasLevelCompleted panel = CanvasLevelCompleted.instance;
							panel.btnClaim.gameObject.SetActive(false);
							panel.btnClaimX2.gameObject.SetActive(false);

							// The claim buttons are hidden before the hats are added, so the
							// doubled reward cannot be claimed a second time. The hats are added
							// directly to the saved data, and AnimRunScore then shows the new
							// total.
							GameData.GetSharedGamedata().numMagicHat += panel.currentReward * 2;
							panel.AnimRunScore();

							Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX +"reward_ads_claim_X2");
						}
						else
						{
							Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX +"reward_ads_claim_X2_closed");
						}
					}
					else if (googleManager.didReceiveReward) // continue
					{
						// On Android the continue is delayed by 0.3 seconds through Invoke, on iOS
						// it runs at once, and on other platforms it does not happen.
						if (Application.platform == RuntimePlatform.Android)
						{
							GameController.instance.Invoke("ContinueGameWithoutUseStar", 0.3f);
						}
						else if (Application.platform == RuntimePlatform.IPhonePlayer)
						{
							GameController.instance.ContinueGameWithoutUseStar();
						}
						Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX +"reward_ads_continue");
					}
					else
					{
						Utilities.Log("Call Invoke");
						// Closing the continue ad ends the game: on Android after 1.1 seconds, on
						// iOS at once, and on other platforms not at all.
						if (Application.platform == RuntimePlatform.Android)
						{
							Invoke("CallGameOver", 1.1f);
						}
						else if (Application.platform == RuntimePlatform.IPhonePlayer)
						{
							CallGameOver();
						}
						Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX +"reward_ads_continue_closed");
					}
				}
				else 
				{
					// After game over, the ad grants numHatsRewarded hats, which are cloud-saved
					// and shown on the game's counter.
					if (googleManager.didReceiveReward) // View ads success
					{
						AddMagicHats(googleManager.numHatsRewarded);
						GameController.instance.UpdateNumMagicHatText(false);
					}
				}
				googleManager.didViewRewardAd = false;
				googleManager.didReceiveReward = false;
				googleManager.typeOfRewardAds = TypeOfRewardAds.None;
			}
			else if (GameControllerHex.instance != null && googleManager.didViewRewardAd)
			{
				// In the hex game, a watched ad uses one magic hat after 0.5 seconds; a closed ad
				// ends the game.
				if (googleManager.didReceiveReward)
				{
					GameControllerHex.instance.Invoke("AutoUseOneMagicHat", 0.5f);
				}
				else
				{
					GameControllerHex.instance.GameOver(false, true, true);
				}
				googleManager.didViewRewardAd = false;
				googleManager.didReceiveReward = false;
			}
            else if (GameData.GetSharedGamedata().isAdmobEnable && GameData.GetSharedGamedata().isAdmobEnableTemp && UnityEngine.Random.Range(1, 101) <= FirebaseRemoteConfig.intersSplashAdsPercent)
            {
                if (shareInstance != null)
                {
                    // An unarmed flag is armed here instead, so a resume that does not show an ad
                    // makes the next qualifying resume eligible for one.
                    if (shouldShowAds)
                    {
                        if (CanvasLoading.instance == null)
                        {
                            googleManager.ShowInterstitial();
                        }
                        didShowLeaderboard = false;
                    }
                    else
                    {
                        shouldShowAds = true;
                    }

                    // A leftover share screen and its loading canvas are removed whether or not an
                    // ad was shown.
                    if (GameOverShareSocial.instance)
                    {
                        if (CanvasLoading.instance)
                        {
                            CanvasLoading.SelfDestroy();
                        }
                        Destroy(GameOverShareSocial.instance.gameObject);
                    }
                }
            }
            else if (shareInstance != null)
			{
				if (GameOverShareSocial.instance)
				{
					if (CanvasLoading.instance)
					{
						CanvasLoading.SelfDestroy();
					}
					Destroy(GameOverShareSocial.instance.gameObject);
				}
			}

            // The extra-spin flag is cleared after every resume, whichever branch ran.
            hasMoreSpin = false;
		}
		else
		{
			Utilities.Log("OnApplicationPause true");
			// Progress is saved each time the app is paused, because the app may be killed while
			// it is in the background.
			SaveLoad.SaveGame();
		}
	}

	
	/// <summary>
	/// Ends the classic game. It is called directly on iOS, and by name through Invoke on Android.
	/// </summary>
	public void CallGameOver()
	{
		Utilities.Log("CallGameOver");
		GameController.instance.GameOver(false, true, true);
	}
	
	

	/// <summary>
	/// This method only does anything in the main menu scene. The hats are added and cloud-saved
	/// inside the animation's completion callback, so the count changes only when the stars finish
	/// flying.
	/// </summary>
	public static void AddRewardedMagicHats(int numHat)
	{
		if (SceneManager.GetActiveScene().name == VersionConfig.SCENE_MAIN_MENU_NAME)
		{
			GameData gameData = GameData.GetSharedGamedata();
			var prefab = Resources.Load("Prefab/CanvasClaimReward") as GameObject;
			GameObject effect = GameObject.Instantiate(prefab);
			effect.GetComponent<Canvas>().worldCamera = Camera.main;
			JALBEVIK.PanelReward panelReward = effect.GetComponentInChildren<JALBEVIK.PanelReward>();
			panelReward.SetValue(numHat, null, false);
			// The stars start from the last share button while it exists, else from the middle of
			// the screen (free gift, rewarded video).
			panelReward.PlayAnimationShowReward(SoundMusicToogle.currentSocialButton != null ? SoundMusicToogle.currentSocialButton.transform.position : Vector3.zero, () =>
			{
				gameData.numMagicHat += numHat;
				GPG_CloudSaveSystem.Instance.SaveToCloud();
			});
		}
	}

	/// <summary>
	/// Adds the hats at once, with no animation and no scene check, then saves to the cloud.
	/// </summary>
	public void AddMagicHats(int numHat)
	{
		GameData gameData = GameData.GetSharedGamedata();
		gameData.numMagicHat += numHat;

		// Save again
		GPG_CloudSaveSystem.Instance.SaveToCloud();
	}

	/// <summary>
	/// Subtracts the hats, but never lets the stored count go below zero. For example, 3 hats minus
	/// 5 leaves 0, not -2.
	/// </summary>
	public void SubtractMagicHats(int numHat)
	{
		GameData gameData = GameData.GetSharedGamedata();
		gameData.numMagicHat -= numHat;
		if (gameData.numMagicHat <= 0)
		{
			gameData.numMagicHat = 0;
		}

		// Save again
		GPG_CloudSaveSystem.Instance.SaveToCloud();
	}

	void OnApplicationQuit()
	{
		SaveLoad.SaveGame();
	}

	/// <summary>
	/// Maps a score onto a layer from 0 to 10 using integer division against the mode's maximum.
	/// For example, 40000 in classic mode gives 400000 / 80000 = 5. Any score at or above the
	/// maximum gives 10.
	/// </summary>
	public int GetScoresLayer(bool isHex, GameController.GameMode gameMode, int scores)
	{
		int max = GetMaxScore(isHex, gameMode);
		int layer = (int) Mathf.Floor(scores * 10 / max);
		if (layer > 10)
		{
			layer = 10;
		}

		return layer;
	}
	
	/// <summary>
	/// Returns the score used as the top of the scale in GetScoresLayer. Hex has its own values
	/// only for Bomb and CanRotate, so Hard, DoubleCross and the other hex modes fall back to
	/// 20000.
	/// </summary>
	public int GetMaxScore(bool isHex, GameController.GameMode gameMode)
	{
		if (!isHex)
		{
			switch (gameMode)
			{
				case GameController.GameMode.Bomb:
					return 12000;
				case GameController.GameMode.CanRotate:
					return 300000;
				case GameController.GameMode.Hard:
					return 5000;
				case GameController.GameMode.DoubleCross:
					return 300000;
				
				default:
					return 80000;
				
			}
		}
		else
		{
			switch (gameMode)
			{
				case GameController.GameMode.Bomb:
					return 6000;
				case GameController.GameMode.CanRotate:
					return 150000;
				
				default:
					return 20000;
				
			}
		}
	}

	/// <summary>
	/// Always returns true; the key written by UnlockDailyMode is not consulted.
	/// </summary>
	public static bool DailyModeUnlocked()
	{
		return true;
	}
	
	public static void UnlockDailyMode()
	{
		PlayerPrefs.SetInt(KEY_DAILY_MODE_UNLOCKED, 1);
	}

	public void DestroyGameObject(GameObject gameObject)
	{
		Destroy(gameObject);
	}

	public void LogPlayOneGame(bool isHex, GameController.GameMode gameMode)
	{
		LogGameEvent("play_game", isHex, gameMode);
	}
	
	public void LogFinishOneGame(bool isHex, GameController.GameMode gameMode)
	{
		LogGameEvent("finished_game", isHex, gameMode);
	}

	/// <summary>
	/// Modes that are not listed, CanRotate among them, are named "classic".
	/// </summary>
	string GetGameModeName(GameController.GameMode gameMode)
	{
		if (gameMode == GameController.GameMode.Hard)
		{
			return "hard";
		}

		if (gameMode == GameController.GameMode.Rotate)
		{
			return "rotate";
		}

		if (gameMode == GameController.GameMode.Bomb)
		{
			return "bomb";
		}
		
		if (gameMode == GameController.GameMode.DoubleCross)
		{
			return "double_cross";
		}

		if (gameMode == GameController.GameMode.DailyMode)
		{
			return "daily_mode";
		}

		return "classic";
	}
	
	/// <summary>
	/// Only content reaches the counter; isHex and gameMode do not change the event.
	/// </summary>
	public void LogGameEvent(string content, bool isHex, GameController.GameMode gameMode)
	{
		LogOnePlayEvent(content);
	}
	
	
	
	/// <summary>
	/// Keeps a separate PlayerPrefs counter for each event name and logs milestones only. With
	/// content "play_game", the counts 10, 20, up to 90 log "play_game_10_times" and so on. After
	/// that, 100, 200, up to 500 are logged. Counts above 500 still increase but are never logged.
	/// </summary>
	public void LogOnePlayEvent(string content)
	{
		//Save play time to Player Prefs
		
		var times = 0;
		var keyTimes = "key_" + content;
		if (PlayerPrefs.HasKey(keyTimes))
		{
			times = PlayerPrefs.GetInt(keyTimes);
		}
		times += 1;
		PlayerPrefs.SetInt(keyTimes, times);
		
		if (times < 100)
		{
			if (times % 10 == 0)
			{
				Firebase.Analytics.FirebaseAnalytics.LogEvent(content+"_"+times+"_times");
			}
		}
		else if (times <= 500)
		{
			if (times % 100 == 0)
			{
				Firebase.Analytics.FirebaseAnalytics.LogEvent(content+"_"+times+"_times");
			}
		}
	}

	/// <summary>
	/// Asks for a rating only after at least 5 games, when the player has not already rated, and
	/// once per session. The roll uses a strict less-than, so a ratePercent of 30 passes for rolls
	/// 1 to 29, which is 29%.
	/// </summary>
	public bool ShowRateUs()
	{
		if (GetNumGames() < 5)
		{
			return false;
		}
		
		if (!PlayerPrefs.HasKey(KEY_DID_RATE_US))
		{
			if (!didShowRateUs)
			{
                if(UnityEngine.Random.Range(1, 101) < FirebaseRemoteConfig.ratePercent)
                {
    		        didShowRateUs = true;
				    rateManager.RateGame();
                    return true;
                }
			}
		}
		return false;
	}

	public static int GetNumGames()
	{
		return PlayerPrefs.GetInt(KEY_NUM_GAMES);
	}

	/// <summary>
	/// A missing key reads as 0, so the first call stores num.
	/// </summary>
	public static void AddNumGames(int num)
	{
		int numGames = PlayerPrefs.GetInt(KEY_NUM_GAMES) + num;
		PlayerPrefs.SetInt(KEY_NUM_GAMES, numGames);
	}

	/// <summary>
	/// Opens the quest-completed panel for a newly unlocked block shape and hands it the callback.
	/// It also logs an analytics event built from the shape index and the count.
	/// </summary>
	public void ShowPanelQuestCompleted(int shapeIdx, int sCount, Action action)
	{
		CanvasQuestCompleted panel = Instantiate(canvasQuestCompleted).GetComponent<CanvasQuestCompleted>();
		panel.ShowNewBlock(shapeIdx, sCount);
		panel.callBack = action;
		Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + $"quest1_{shapeIdx}_{sCount}_unlocked");
	}

	public void ShowPanelQuestCompleted(QuestData.QuestType questType, int questIdx)
	{
		CanvasQuestCompleted panel = Instantiate(canvasQuestCompleted).GetComponent<CanvasQuestCompleted>();
		panel.ShowNewBlock(questType, questIdx);
		Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + $"quest2_{questType.ToString()}_{questIdx}_unlocked");
	}

	/// <summary>
	/// CheckGameOver's result chooses the path. If it returns an object, the level-completed panel
	/// opens and the callback is not invoked here. If it returns null, a random reward is added
	/// directly, the bar is cleared at once, and the callback runs.
	/// </summary>
	public void ShowPanelLevelCompleted(Action callback)
	{
		GameObject anyCanFillBlock = GameController.instance.GetBoardMono().CheckGameOver();
		if (anyCanFillBlock != null)
		{
			GameController.instance.isRunningAddMagicHatEffect = true;
			JALBEVIK.ProgressBarManager.instance.progressBar.FadeOutImgFiller(2.4f);
			CanvasLevelCompleted panel = Instantiate(canvasLevelCompleted).GetComponent<CanvasLevelCompleted>();
			Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "panel_level_completed");
		}
		else
		{
			JALBEVIK.ProgressBarManager.instance.progressBar.FadeOutImgFiller(0f);
			GameData.GetSharedGamedata().numMagicHat += CanvasLevelCompleted.GetRandomReward();
			GameController.instance.UpdateNumMagicHatText(true);
			callback.Invoke();
		}
	}
	
	/// <summary>
	/// Works the same as ShowPanelLevelCompleted after waiting delay seconds, so it must be started
	/// as a coroutine.
	/// </summary>
	public IEnumerator ShowPanelLevelCompletedWithDelay(float delay, Action callback)
	{
		yield return new WaitForSeconds(delay);
		GameObject anyCanFillBlock = GameController.instance.GetBoardMono().CheckGameOver();
		if (anyCanFillBlock != null)
		{
			GameController.instance.isRunningAddMagicHatEffect = true;
			JALBEVIK.ProgressBarManager.instance.progressBar.FadeOutImgFiller(2.4f);
			CanvasLevelCompleted panel = Instantiate(canvasLevelCompleted).GetComponent<CanvasLevelCompleted>();
			Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "panel_level_completed");
		}
		else
		{
			JALBEVIK.ProgressBarManager.instance.progressBar.FadeOutImgFiller(0f);
			GameData.GetSharedGamedata().numMagicHat += CanvasLevelCompleted.GetRandomReward();
			GameController.instance.UpdateNumMagicHatText(true);
			callback.Invoke();
		}
	}

	public void ShowInterstitial()
    {
		Utilities.Log("GlobalService.ShowInterstitial");
        admob.ShowInterstitial();
    }

	/// <summary>
	/// Each statistic is rounded down to its step (50, 100 or 250) and matched against milestone
	/// values. For example, a best score of 1620 rounds to 1500, which is quest 3. Counts between
	/// milestones round to values with no case, so no quest is chosen. The IsUnlocked check means a
	/// quest is unlocked and shown only once, even though it is checked many times while the count
	/// stays in the same step.
	/// </summary>
	public void CheckUnlockNewQuest(QuestData.QuestType questType)
	{
		if (!VersionConfig.QUEST)
		{
			return;
		}

		int questIdx = -1;
		switch (questType)
		{
			case QuestData.QuestType.DeleteBlock:
				int numDelete = Statistics.GetNumDelete(); //50, 100, 300
				// With 130 deletes, the remainder is 30 and the switch sees 100, so quest 28 is
				// chosen. With 230 deletes it sees 200, which has no case.
				int deleteRemainder = numDelete % 50;
				switch (numDelete - deleteRemainder)
				{
					case 50:
						questIdx = 27;
						break;
					case 100:
						questIdx = 28;
						break;
					case 300:
						questIdx = 29;
						break;
				}
				break;
			case QuestData.QuestType.ChangeBlock:
				int numChangeBlock = Statistics.GetNumChangeBlock();
				int changeBlockRemainder = numChangeBlock % 50;
				switch (numChangeBlock - changeBlockRemainder)
				{
					case 50:
						questIdx = 30;
						break;
					case 100:
						questIdx = 31;
						break;
					case 300:
						questIdx = 32;
						break;
					case 500:
						questIdx = 33;
						break;
					case 1000:
						questIdx = 34;
						break;
				}
				break;
			case QuestData.QuestType.RotateBlock:
				int numRotate = Statistics.GetNumRotate();
				int rotateRemainder = numRotate % 50;
				switch (numRotate - rotateRemainder)
				{
					case 50:
						questIdx = 24;
						break;
					case 100:
						questIdx = 25;
						break;
					case 300:
						questIdx = 26;
						break;
				}
				break;
			case QuestData.QuestType.Point:
				int bestScore = GameData.GetSharedGamedata().bestScored;
				int pointRemainder = bestScore % 250;
				switch (bestScore - pointRemainder)
				{
					case 500:
						questIdx = 0;
						break;
					case 750:
						questIdx = 1;
						break;
					case 1000:
						questIdx = 2;
						break;
					case 1500:
						questIdx = 3;
						break;
					case 2000:
						questIdx = 4;
						break;
					case 3000:
						questIdx = 5;
						break;
					case 5000:
						questIdx = 6;
						break;
					case 7000:
						questIdx = 7;
						break;
					case 10000:
						questIdx = 8;
						break;
					case 15000:
						questIdx = 9;
						break;
					case 20000:
						questIdx = 10;
						break;
					case 30000:
						questIdx = 11;
						break;
					case 50000:
						questIdx = 12;
						break;
					case 70000:
						questIdx = 13;
						break;
					case 1000000:
						questIdx = 14;
						break;
				}
				break;
			case QuestData.QuestType.Star:
				int numStar = Statistics.GetNumStarCollected();
				int starRemainder = numStar % 100;
				switch (numStar - starRemainder)
				{
					case 100:
						questIdx = 15;
						break;
					case 300:
						questIdx = 16;
						break;
					case 500:
						questIdx = 17;
						break;
					case 1000:
						questIdx = 18;
						break;
					case 1500:
						questIdx = 19;
						break;
					case 3000:
						questIdx = 20;
						break;
					case 5000:
						questIdx = 21;
						break;
					case 10000:
						questIdx = 22;
						break;
					case 15000:
						questIdx = 23;
						break;
				}
				break;
		}

		if (questIdx >= 0)
		{
			Quest2DataList listQuest2 = Quest2DataList.getSharedInstance();
			// Data is reloaded before the check so the unlock test sees the saved state.
			listQuest2.LoadData();

			if (!listQuest2.IsUnlocked(questIdx))
			{
				listQuest2.UnlockQuest(questIdx);
				// The quest is unlocked and put into use before the panel is shown, so the panel
				// reflects the new state.
				listQuest2.UseQuest(questIdx);
				ShowPanelQuestCompleted(questType, questIdx);
			}
		}
	}

	/// <summary>
	/// true means battery saving is on, so it hides the background particles; false shows them.
	/// </summary>
	public void SetActiveParticle(bool isEnable)
	{
		if (isEnable)
		{
			particleBackground.SetActive(false);
		}
		else
		{
			particleBackground.SetActive(true);
		}
	}

	public static void ShowLoading()
	{
		GameObject prefabLoading = Utilities.LoadPrefab("Prefab/CanvasLoading");
		Instantiate(prefabLoading);
	}
	
	/// <summary>
	/// A finished iOS share gives a reward only if it started from a share button, and then the
	/// next reward time is set. The share flag is cleared in every case.
	/// </summary>
	public void DidShareSocialIOSDone()
	{
		if (SoundMusicToogle.currentSocialButton != null)
		{
			AddRewardedMagicHats(FirebaseRemoteConfig.shareSocialReward);
			SoundMusicToogle.instance.SetNextShareSocialRewardTimeIOS();
		}
		SoundMusicToogle.didShareSocial = false;
	}
    
    public void DidShareSocialIOSCancelled()
    {
        SoundMusicToogle.didShareSocial = false;
    }
}
