/*
 * Rewarded-ad button. At Start it is enabled only if a rewarded ad is loaded, and it picks a hat
 * reward. A click passes that reward to the ad call, disables the button and logs the click.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonWatchRewardAds : ButtonFunction {
    public Text textNumHat;

    private int numHat;

    // Use this for initialization
    protected override void Start () {
        base.Start();
        if (GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded())
        {
            button.interactable = true;
            // The int overload of Random.Range excludes the upper bound, hence the +1; with the
            // defaults 1 and 3 the reward is 1, 2 or 3.
            numHat = Random.Range(FirebaseRemoteConfig.magicHatMinReward, FirebaseRemoteConfig.magicHatMaxReward+1);
            if (textNumHat)
            {
                textNumHat.text = "+" + numHat;
            }
        }
        else
        {
            button.interactable = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
	}

    public override void OnClick()
    {
        GoogleMobileAdsDemoScript.instance.ShowRewardAds(numHat);
        button.interactable = false;
        base.OnClick();
    }
}
