/*
 * Panel that offers a rewarded ad to remove ads for a while, and shows either a watch button or a
 * countdown message. Start registers UpdateTime and StopUpdateTime as delegates on the ad script's
 * static instance, and that instance then drives the countdown and its end. OnDestroy clears both
 * delegates so the ad script holds no callback into a destroyed panel. UpdateUI keeps the button
 * and the message mutually exclusive.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Firebase.Analytics;
using System;

public class PanelRemoveAdsTemp : MonoBehaviour {
	public GameObject textMessageBgr;
	public Text textMessage;
	public Button buttonWatchAds;
	public static bool viewAdsReward = false;

	public static PanelRemoveAdsTemp instance;

	void Awake() {
		instance = this;
	}
	void Start(){

		// The button is usable only if a rewarded ad is already loaded; StopUpdateTime checks this
		// again when the countdown ends.
		buttonWatchAds.interactable = GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded();

		// Each assignment replaces any callbacks that an earlier panel registered.
		GoogleMobileAdsDemoScript.instance.myUpdateRATempTimeDelegate = new GoogleMobileAdsDemoScript.UpdateRATempTimeDelegate (UpdateTime);
		GoogleMobileAdsDemoScript.instance.myStopUpdateRATempTimeDelegate = new GoogleMobileAdsDemoScript.StopUpdateRATempTimeDelegate (StopUpdateTime);

		//		If admob enable, not done yet okay ==> Update temp status
		//		Else okay, disable panel

		if (GameData.GetSharedGamedata().isAdmobEnable) {
			// When the temporary flag is clear, the countdown is shown at once from the ad
			// script's current time span.
			if (!GameData.GetSharedGamedata().isAdmobEnableTemp) {
				UpdateTime(GoogleMobileAdsDemoScript.instance.currentTimeSpan);
			}
		} else {
			DisablePanel();
		}
	}

	public void DisablePanel(){
		textMessage.text = "Ads removed!";
		UpdateUI(true);
	}

	private void UpdateUI(bool showTextMessage){
		if (showTextMessage) { // Show TextMessage
			buttonWatchAds.gameObject.SetActive(false);
			textMessageBgr.SetActive(true);
			textMessage.gameObject.SetActive(true);
		} else { // Show Button
			buttonWatchAds.gameObject.SetActive(true);
			textMessageBgr.SetActive(false);
			textMessage.gameObject.SetActive(false);
		}
	}

	public void WatchAds() {
		// Sets the static flag before the ad is requested.
		viewAdsReward = true;
		GoogleMobileAdsDemoScript.instance.ShowRewardAds(0);
		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "shop_watch_ads_temp_remove");
	}

	void UpdateTime(TimeSpan timeSpan) {
		// Switches to the message only on the first tick after the button was showing; later ticks
		// just rewrite the text.
		if (buttonWatchAds.gameObject.activeSelf) {
			UpdateUI(true);
		}
		
		// Only the minute and second components are shown, so a span of 1h 02m 05s reads as 02m
		// 05s.
		textMessage.text = string.Format("Ads will appear in {0:D2}m {1:D2}s", timeSpan.Minutes, timeSpan.Seconds);
	}
	
	void StopUpdateTime() {
		UpdateUI(false);
		buttonWatchAds.interactable = GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded();
	}
	
	public void UpdateStatus() {
	}
	
	void OnDestroy() {
		GoogleMobileAdsDemoScript.instance.myUpdateRATempTimeDelegate = null;
		GoogleMobileAdsDemoScript.instance.myStopUpdateRATempTimeDelegate = null;
	}
}
