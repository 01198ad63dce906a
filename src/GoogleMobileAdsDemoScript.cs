/*
 * Manages AdMob banner, interstitial and rewarded video ads from one object that survives scene
 * loads, reached through the static instance set in Start. Banner and interstitial are requested
 * when both GameData.isAdmobEnable (the permanent switch) and isAdmobEnableTemp (the temporary
 * one) are true. DisableAds clears the temporary switch and stores a deadline ten minutes ahead in
 * PlayerPrefs. UpdateCountdown then runs every second, reporting the remaining time through the
 * delegates until the deadline passes and EnableAds restarts ads. Rewarded video uses the shared
 * RewardBasedVideoAd instance, whose callbacks set the reward flags and request the next video.
 */
using UnityEngine;
using System;
using System.Collections;
using GoogleMobileAds.Api;

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
	BannerView bannerView;
	InterstitialAd interstitial;
	private RewardBasedVideoAd rewardAds;
	/// <summary>
	/// Prevents the handlers from being subscribed twice on the shared rewarded video instance,
	/// which would run each handler more than once per event.
	/// </summary>
	private bool rewardBasedEventHandlersSet = false;
	public static GoogleMobileAdsDemoScript instance;
	public TypeOfRewardAds typeOfRewardAds;

	/// <summary>
	/// Set by the rewarded video callbacks. Opening sets didViewRewardAd and clears
	/// didReceiveReward, and the reward event sets didReceiveReward.
	/// </summary>
	public bool didViewRewardAd;
	public bool didReceiveReward;
	/// <summary>
	/// Hat count stored by ShowRewardAds(int) just before a loaded video is shown.
	/// </summary>
	public int numHatsRewarded;

	public Action callBackInterstitial;

	/// <summary>
	/// Length of a temporary pause in minutes. It is also the furthest ahead a stored deadline may
	/// lie before it is treated as expired.
	/// </summary>
	private int disableAdsMinutes = 10;
	/// <summary>
	/// PlayerPrefs key holding the pause deadline as DateTime.ToBinary, written as a decimal
	/// string.
	/// </summary>
	public static String keyAdsAppearTime = "ads_appear_time_next";

	/// <summary>
	/// Called each second of a pause with the remaining time. The stop delegate below is called
	/// once when the pause ends.
	/// </summary>
	public delegate void UpdateRATempTimeDelegate (TimeSpan timeSpan);
	public UpdateRATempTimeDelegate myUpdateRATempTimeDelegate;

	public delegate void StopUpdateRATempTimeDelegate ();
	public StopUpdateRATempTimeDelegate myStopUpdateRATempTimeDelegate;
	public TimeSpan currentTimeSpan;
	/// <summary>
	/// True from a rewarded load request until its loaded or failed callback, so repeated requests
	/// in between are ignored.
	/// </summary>
	bool isRewardAdsLoading = false;
	void Awake ()
	{
		// Keeps the ad objects and any running countdown alive across scene changes.
		DontDestroyOnLoad (this);
	}
	// Use this for initialization
	void Start ()
	{
		instance = this;

		MobileAds.SetiOSAppPauseOnBackground (true);
		RequestRewardAds ();

		// Registers for game data update notifications, then applies the current data at once so
		// ads and any unfinished pause resume at launch.
		NotificationCenter.DefaultCenter.AddObserver (this, GlobalServices.UpdateNotificationID);
		UpdateWithNewGameData ();
	}

	public void StartAdmob ()
	{
		GameData gameData = GameData.GetSharedGamedata ();
		Utilities.Log ("StartAdmob");
		RequestBanner ();
		RequestInterstitial ();

	}

	public void RemoveAd (bool saveCloud)
	{
		Utilities.Log ("RemoveAd");
		GameData gameData = GameData.GetSharedGamedata ();

		// Clearing both switches stops UpdateWithNewGameData from starting ads or resuming the
		// countdown.
		gameData.isAdmobEnable = false;
		gameData.isAdmobEnableTemp = false;
		if (IsInvoking ("UpdateCountdown")) {
			CancelInvoke ("UpdateCountdown");
		}
		RemoveAllBanners ();

		//Save and push to cloud
		if (saveCloud)
			GPG_CloudSaveSystem.Instance.SaveToCloud ();
	}

	public void RemoveAllBanners ()
	{

		//Destroy Banner Ad
		if (bannerView != null) {
			bannerView.Destroy ();
			// Nulling the banner lets RequestBanner build a new one instead of returning early.
			bannerView = null;
		}

		if (interstitial != null) {
			interstitial.Destroy ();
		}
	}

	public void AutoRequestBanner ()
	{
		Utilities.Log ("____AutoRequestBanner");
		// Does nothing offline or when either ad switch is off. An existing banner is reloaded in
		// place; otherwise a new one is created.
		if (!Utilities.IsConnected ())
			return;
		GameData gameData = GameData.GetSharedGamedata ();
		if (gameData.isAdmobEnable && gameData.isAdmobEnableTemp) {
			Utilities.Log ("Request banner AutoRequestBanner");
			if (bannerView != null)
				bannerView.LoadAd (createAdRequest ());
			else
				RequestBanner ();
		}
	}

	/// <summary>
	/// Whether ads are temporarily disabled
	/// </summary>
	public bool IsAdsDisableTemp ()
	{
		return !GameData.GetSharedGamedata ().isAdmobEnableTemp;

	}

	/// <summary>
	/// Returns false only while the deadline is strictly in the future and at most
	/// disableAdsMinutes away. A missing key (zero span), a passed deadline, or one more than
	/// disableAdsMinutes ahead, as after the device clock moves back, all count as expired.
	/// </summary>
	public bool IsAdsDisableExpired ()
	{
		TimeSpan timeSpan = GetAdsAppearCountdown ();
		if (timeSpan.TotalMinutes > 0 && timeSpan.TotalMinutes <= disableAdsMinutes * 1f)
			return false;
		return true;
	}


	public TimeSpan GetAdsAppearCountdown ()
	{
		// Returns the stored deadline minus the current local time, or a zero span when no pause
		// was stored. For example, four minutes after DisableAds it returns about six minutes;
		// after the deadline the span is negative.
		if (!PlayerPrefs.HasKey (keyAdsAppearTime))
			return new TimeSpan (0);

		long temp = Convert.ToInt64 (PlayerPrefs.GetString (keyAdsAppearTime));

		DateTime valueDate = DateTime.FromBinary (temp);
		return valueDate - DateTime.Now;
	}

	//Disable Ads temporarily for a time
	public void DisableAds ()
	{
		// The deadline is saved before the countdown starts below, so its first tick (run
		// immediately, with a 0 s delay) can read it.
		DateTime d = DateTime.Now.Add (new TimeSpan (0, disableAdsMinutes, 0));
		PlayerPrefs.SetString (keyAdsAppearTime, d.ToBinary ().ToString ());

		var gameData = GameData.GetSharedGamedata ();
		gameData.isAdmobEnableTemp = false;
		RemoveAllBanners ();

		if (!IsInvoking ("UpdateCountdown"))
			InvokeRepeating ("UpdateCountdown", 0, 1);

	}

	public void EnableAds ()
	{
		Utilities.Log ("EnableAds");
		var gameData = GameData.GetSharedGamedata ();
		gameData.isAdmobEnableTemp = true;
		// Deleting the key makes later expiry checks see a zero span.
		PlayerPrefs.DeleteKey (keyAdsAppearTime);
		StartAdmob ();

	}

	/// <summary>
	/// Runs every second during a pause. While the deadline is within (0, disableAdsMinutes * 60] s it
	/// stores and broadcasts the remaining time. Otherwise it re-enables ads, notifies the stop
	/// listener and cancels its own repeat. For example, 600 s left reports 10:00, and at 0 s ads
	/// return.
	/// </summary>
	void UpdateCountdown ()
	{
		TimeSpan timeSpan = instance.GetAdsAppearCountdown ();

		if (timeSpan.TotalSeconds > 0 && timeSpan.TotalSeconds <= disableAdsMinutes * 60) {
			currentTimeSpan = timeSpan;
			if (myUpdateRATempTimeDelegate != null)
				myUpdateRATempTimeDelegate (timeSpan);
		} else {
			EnableAds ();
			if (myStopUpdateRATempTimeDelegate != null)
				myStopUpdateRATempTimeDelegate ();
			if (IsInvoking ("UpdateCountdown"))
				CancelInvoke ("UpdateCountdown");
		}

	}

	public void UpdateWithNewGameData ()
	{
		Utilities.Log ("UpdateWithNewGameData ");
		var gameData = GameData.GetSharedGamedata ();

		// Starts ads when both switches are on.
		if (gameData.isAdmobEnable && gameData.isAdmobEnableTemp) {
			StartAdmob ();
			Utilities.Log ("StartAdmob");
		}

		// When only the temporary switch is off, an unexpired deadline resumes the countdown. An
		// expired or missing deadline turns ads back on without waiting.
		if (IsAdsDisableTemp () && gameData.isAdmobEnable) {
			//if ads disable temporary
			if (!IsAdsDisableExpired ()) {
				if (!IsInvoking ("UpdateCountdown"))
					InvokeRepeating ("UpdateCountdown", 0, 1);
			} else {
				//ads expired   -> Enable Back
				gameData.isAdmobEnableTemp = true;
				StartAdmob ();
			}
		}
	}

	void OnGUI ()
	{

	}


	public void RequestBanner (bool forceRequest = false)
	{
		// Without forceRequest an existing banner is kept. With it, the old view is destroyed and
		// replaced.
		if (bannerView != null && !forceRequest) {
			Debug.Log ("bannerView!= null");
			return;
		}

		string adUnitId = VersionConfig.KEY_ADS_BANNER;
		if (bannerView != null)
			bannerView.Destroy ();

		// Tablets get a full-width SmartBanner and other devices the standard banner size; both
		// sit at the bottom.
		if (Utilities.IsTablet ()) {
			bannerView = new BannerView (adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
		} else {
			bannerView = new BannerView (adUnitId, AdSize.Banner, AdPosition.Bottom);
		}

		// Called when an ad request has successfully loaded.
		bannerView.OnAdLoaded += HandleAdLoaded;
		// Called when an ad request failed to load.
		bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;

		bannerView.OnAdClosed += HandleAdClosed;

		// Load a banner ad.
		bannerView.LoadAd (createAdRequest ());
	}

	private void RequestInterstitial ()
	{
		string adUnitId = VersionConfig.KEY_ADS_INTERSTITIAL;
		// Create an interstitial.
		if (interstitial != null)
			interstitial.Destroy ();
		// Each request builds a new ad after destroying the previous one. HandleInterstitialClosed
		// calls this again, so a new ad loads after every showing.
		interstitial = new InterstitialAd (adUnitId);
		// Register for ad events.
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		// Load an interstitial ad.
		interstitial.LoadAd (createAdRequest ());
	}

	public void RequestRewardAds ()
	{
		// Skips while a load is pending; the loaded and failed handlers clear the flag.
		if (isRewardAdsLoading)
			return;
		isRewardAdsLoading = true;
		string adUnitId = VersionConfig.KEY_ADS_REWARD_NO_MOVES;
		// The rewarded video object is a shared singleton, so handlers are attached only on the
		// first request.
		RewardBasedVideoAd rewardAds = RewardBasedVideoAd.Instance;
		// Create an empty ad request.
		AdRequest request = new AdRequest.Builder ().Build ();
		// Load the rewarded video ad with the request.
		rewardAds.LoadAd (request, adUnitId);
		// Called when an ad request has successfully loaded.
		if (!rewardBasedEventHandlersSet) {
			rewardAds.OnAdLoaded += HandleRewardBasedVideoLoaded;
			// Called when an ad request failed to load.
			rewardAds.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			// Called when an ad is shown.
			rewardAds.OnAdOpening += HandleRewardBasedVideoOpened;
			// Called when the ad starts to play.
			rewardAds.OnAdStarted += HandleRewardBasedVideoStarted;
			// Called when the user should be rewarded for watching a video.
			rewardAds.OnAdRewarded += HandleRewardBasedVideoRewarded;
			// Called when the ad is closed.
			rewardAds.OnAdClosed += HandleRewardBasedVideoClosed;
			// Called when the ad click caused the user to leave the application.
			rewardAds.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

			rewardBasedEventHandlersSet = true;
		}
		CanvasDebug.LogMessage ("RequestBanner");
	}

	public void ShowRewardAds (int numHat)
	{
		RewardBasedVideoAd rewardAds = RewardBasedVideoAd.Instance;
		// Records the hat count only when a video is ready. Unlike the parameterless overload, it
		// starts no new load when none is ready.
		if (rewardAds.IsLoaded ()) {
			numHatsRewarded = numHat;


			rewardAds.Show ();
		}
	}

	public void ShowRewardAds ()
	{
		RewardBasedVideoAd rewardAds = RewardBasedVideoAd.Instance;
		if (rewardAds.IsLoaded ()) {

			rewardAds.Show ();
		} else
			RequestRewardAds ();

	}

	public void ShowRewardAdsQuest (TypeOfRewardAds _typeOfReward)
	{
		RewardBasedVideoAd rewardAds = RewardBasedVideoAd.Instance;
		// The reward type is stored only when a video is shown. Otherwise a load is started and
		// the previous type remains.
		if (rewardAds.IsLoaded ()) {
			typeOfRewardAds = _typeOfReward;

			rewardAds.Show ();
		} else
			RequestRewardAds ();
	}

	public bool IsRewardAdsLoaded ()
	{
		RewardBasedVideoAd rewardAds = RewardBasedVideoAd.Instance;

		// Checking also starts a load when no video is ready, so polling this method keeps one
		// requested.
		bool isLoaded = rewardAds.IsLoaded ();
		if (!isLoaded)
			RequestRewardAds ();
		return isLoaded;
	}



	public IEnumerator WaitForNextvideoAds (Action callback)
	{
		var rewardBasedVideo = RewardBasedVideoAd.Instance;
		// Polls each frame until a video is loaded, with no timeout; the callback runs only after
		// that.
		yield return new WaitUntil (() => rewardBasedVideo.IsLoaded ());

		callback ();
	}

	private AdRequest createAdRequest ()
	{
		return new AdRequest.Builder ().Build ();
	}

	public void ShowInterstitial ()
	{
		if (interstitial != null && interstitial.IsLoaded ()) {
			interstitial.Show ();

		} else {
			RequestInterstitial ();
		}
	}

	public void ShowInterstitialWithDelay (float delay)
	{
		// Calls ShowInterstitial by method name after the given delay in seconds.
		Invoke ("ShowInterstitial", delay);
	}

	public bool IsInterstitialLoaded ()
	{
		if (interstitial != null && interstitial.IsLoaded ()) {
			return true;
		} else
			return false;
	}

	void OnDestroy ()
	{
		// The Unity object test skips removal when the notification center has already been
		// destroyed.
		if (NotificationCenter.DefaultCenter) {
			NotificationCenter.DefaultCenter.RemoveObserver (this, GlobalServices.UpdateNotificationID);
		}
	}

	#region Banner callback handlers

	public void HandleAdLoaded (object sender, EventArgs args)
	{
		Utilities.Log ("HandleAdLoaded event received.");
	}

	public void HandleAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		Utilities.Log ("HandleFailedToReceiveAd event received with message: " + args.Message);
	}

	public void HandleAdOpened (object sender, EventArgs args)
	{

		Utilities.Log ("HandleAdOpened event received");

	}

	void HandleAdClosing (object sender, EventArgs args)
	{

		Utilities.Log ("HandleAdClosing event received");

	}

	public void HandleAdClosed (object sender, EventArgs args)
	{
		Utilities.Log ("HandleAdClosed event received");
	}

	public void HandleAdLeftApplication (object sender, EventArgs args)
	{
		Utilities.Log ("HandleAdLeftApplication event received");

	}

	#endregion

	#region Interstitial callback handlers

	public void HandleInterstitialLoaded (object sender, EventArgs args)
	{
		print ("HandleInterstitialLoaded event received.");
	}

	public void HandleInterstitialFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{

		Utilities.Log ("HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}

	public void HandleInterstitialOpened (object sender, EventArgs args)
	{
		print ("HandleInterstitialOpened event received");
	}

	void HandleInterstitialClosing (object sender, EventArgs args)
	{
		print ("HandleInterstitialClosing event received");
	}

	public void HandleInterstitialClosed (object sender, EventArgs args)
	{
		// Loads the next interstitial as soon as one closes, so ShowInterstitial usually finds one
		// ready.
		RequestInterstitial ();
		Utilities.Log ("HandleInterstitialClosed event received");
	}

	public void HandleInterstitialLeftApplication (object sender, EventArgs args)
	{
		Utilities.Log ("HandleInterstitialLeftApplication event received");
	}

	#endregion



	#region RewardBasedVideo callback handlers

	public void HandleRewardBasedVideoLoaded (object sender, EventArgs eventArgs)
	{
		// The flag is cleared on both load and failure so the next RequestRewardAds can run.
		isRewardAdsLoading = false;
		Utilities.Log ("HandleRewardBasedVideoLoaded");
	}

	public void HandleRewardBasedVideoFailedToLoad (object sender, AdFailedToLoadEventArgs eventArgs)
	{
		isRewardAdsLoading = false;
		Utilities.Log ("HandleRewardBasedVideoFailedToLoad");
		Utilities.Log (eventArgs.Message);
	}

	public void HandleRewardBasedVideoOpened (object sender, EventArgs eventArgs)
	{
		// Clearing didReceiveReward here keeps a reward from an earlier video from counting for
		// this one.
		didViewRewardAd = true;
		didReceiveReward = false;
		Utilities.Log ("HandleRewardBasedVideoOpened");
	}

	public void HandleRewardBasedVideoStarted (object sender, EventArgs eventArgs)
	{
	}

	public void HandleRewardBasedVideoClosed (object sender, EventArgs eventArgs)
	{
		// Requests the next video after each close, whether or not a reward was granted.
		RequestRewardAds ();
	}

	public void HandleRewardBasedVideoLeftApplication (object sender, EventArgs eventArgs)
	{
		Utilities.Log ("HandleRewardBasedVideoLeftApplication");
	}

	public void HandleRewardBasedVideoRewarded (object sender, Reward args)
	{
		didReceiveReward = true;
	}

	#endregion
}
