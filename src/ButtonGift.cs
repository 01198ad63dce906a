/*
 * Drives a free-gift button on a timer. The next gift time is saved in PlayerPrefs as a DateTime
 * binary string. A countdown invoked once a second shows either the gift as ready or the time
 * left, and while waiting it offers a rewarded ad instead if one is loaded. Taking the gift moves
 * the next time forward by the configured hours and grants magic hats.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public class ButtonGift: MonoBehaviour
{
    public static string keyTime = "gift_time_next";
    public Button button;
    public Image imageGift;
    public Text textCountdown;
    public Image imageWatchVideo;
    public Image imageHaveGiftNoti;

    public Sprite spriteButtonGiftNormal;
    public Sprite spriteButtonGiftNormalHover;
    public Sprite spriteButtonGiftDisable;

    private System.DateTime nextGiftTime;

    void Start()
    {
        if (PlayerPrefs.HasKey(keyTime))
        {
            long baseTime = System.Convert.ToInt64(PlayerPrefs.GetString(keyTime));
            nextGiftTime = System.DateTime.FromBinary(baseTime);
            InvokeRepeating("UpdateDailyModeCountDown", 0f, 1f);
        }
        else
        {
            // On first run the current time is stored, which makes the gift due at once, but no
            // countdown is started here.
            nextGiftTime = System.DateTime.Now;
            PlayerPrefs.SetString(keyTime, nextGiftTime.ToBinary().ToString());
        }
    }

    public void ReceiveGift()
    {
        if (imageWatchVideo.gameObject.activeSelf)
        {
            imageWatchVideo.gameObject.SetActive(false);
            // Integer Random.Range excludes its upper bound, so the +1 makes the maximum reward
            // reachable.
            GoogleMobileAdsDemoScript.instance.ShowRewardAds(UnityEngine.Random.Range(FirebaseRemoteConfig.magicHatMinReward, FirebaseRemoteConfig.magicHatMaxReward + 1));
        }
        else
        {
            // Without the ad offer showing, the free gift is taken: the next one is due
            // freeGiftTime hours from now and is saved so it survives restarts.
            nextGiftTime = System.DateTime.Now;
            nextGiftTime = nextGiftTime.AddHours(FirebaseRemoteConfig.freeGiftTime);
            PlayerPrefs.SetString(keyTime, nextGiftTime.ToBinary().ToString());
            InvokeRepeating("UpdateDailyModeCountDown", 0f, 1f);
            GlobalServices.AddRewardedMagicHats(FirebaseRemoteConfig.freeGiftValue);
            FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_free_gift");
        }
    }

    private void UpdateDailyModeCountDown()
    {
        System.DateTime currentTime = System.DateTime.Now;
        System.TimeSpan diffTime = nextGiftTime - currentTime;
        // Ready when the time has passed, or when more than a full period is left, for example 5 h
        // left with freeGiftTime at 4, as happens if the device clock was set back.
        if (diffTime.TotalHours >= FirebaseRemoteConfig.freeGiftTime || diffTime.TotalHours < 0)
        {
            button.interactable = true;
            imageGift.gameObject.SetActive(true);
            textCountdown.gameObject.SetActive(false);

            // Once ready there is nothing left to count, so polling stops until a gift is taken or
            // the app resumes.
            if (IsInvoking("UpdateDailyModeCountDown"))
            {
                CancelInvoke("UpdateDailyModeCountDown");
            }

            imageHaveGiftNoti.gameObject.SetActive(true);
            imageWatchVideo.gameObject.SetActive(false);
            // Styles are set only when the transition changes, so the once-a-second calls don't
            // reassign sprites on every tick.
            if (button.transition != Selectable.Transition.SpriteSwap)
            {
                button.image.sprite = spriteButtonGiftNormal;
                button.transition = Selectable.Transition.SpriteSwap;
                var temp = button.spriteState;
                temp.pressedSprite = spriteButtonGiftNormalHover;
                button.spriteState = temp;
            }
        }
        else
        {
            imageGift.gameObject.SetActive(false);
            textCountdown.gameObject.SetActive(true);
            // Uses the TimeSpan components, so 1 h 2 min 3 s left shows as 01:02:03.
            textCountdown.text = string.Format("{0:D2}:{1:D2}:{2:D2}", diffTime.Hours, diffTime.Minutes, diffTime.Seconds);
            if (GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded())
            {
                button.interactable = true;
                imageHaveGiftNoti.gameObject.SetActive(false);
                imageWatchVideo.gameObject.SetActive(true);
            }
            else
            {
                button.interactable = false;
                imageHaveGiftNoti.gameObject.SetActive(false);
                imageWatchVideo.gameObject.SetActive(false);
            }

            if (button.transition != Selectable.Transition.ColorTint)
            {
                button.image.sprite = spriteButtonGiftDisable;
                button.transition = Selectable.Transition.ColorTint;
                var temp = button.colors;
                // Setting the disabled color to the normal color keeps the button from dimming
                // while it waits without an ad.
                temp.disabledColor = temp.normalColor;
                button.colors = temp;
            }
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // Polling restarts on resume if it had stopped, so the display catches up with the
            // time that passed while paused.
            if(!IsInvoking("UpdateDailyModeCountDown"))
                InvokeRepeating("UpdateDailyModeCountDown", 0f, 1f);
        }
    }

    void Update()
    {

    }
}
