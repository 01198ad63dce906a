/*
 * A popup of extra home buttons. On Start its panel is moved to the height the home menu saved
 * from its settings button, then scaled to full size in 0.2 s. Closing scales it to zero and then
 * destroys the whole popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TheNextFlow.UnityPlugins;
using Firebase.Analytics;

public class CanvasMainMenuPopUp : MonoBehaviour {
	
	public GameObject panelButtonsObj;
	public static float yPanel = 0;
	
	void Start () {
		Vector3 pos = panelButtonsObj.transform.position;
		pos.y = yPanel;
		panelButtonsObj.transform.position = pos;
		
		iTween.ScaleTo(panelButtonsObj, iTween.Hash("scale", Vector3.one, "time", 0.2f, "easetype", iTween.EaseType.linear));
	}
	
	void Update () {
		
	}
	
	public void ButtonRemoveAds () {
		GameData gamedata = GameData.GetSharedGamedata();
		if (gamedata.isAdmobEnable) {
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
	
	public void ButtonFacebook () {
		
	}
	
	public void ButtonTwitter () {
		
	}
	
	public void ButtonFreeTips () {
		
	}
	
	public void ButtonClose() {
		// iTween calls DestroyMe by name on this object after the shrink, so that method name must
		// not change.
		iTween.ScaleTo(panelButtonsObj, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "DestroyMe"));
	}
	
	void DestroyMe () {
		Destroy(this.gameObject);
	}
	
}
