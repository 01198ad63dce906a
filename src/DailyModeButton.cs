/*
 * Drives the main-menu daily-mode button from two PlayerPrefs keys. One key marks the mode
 * unlocked, and the other holds the next allowed play time as a DateTime binary string. Start
 * either shows the locked look, or loads that time and starts a once-per-second countdown that
 * enables the button and stops itself once play is allowed. The static UnlockDailyMode sets the
 * unlock key once and slides a notice in and out. ButtonDailyMode sends taps to the locked message
 * or to the daily intro canvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyModeButton : MonoBehaviour
{
    
    public Button button;
    public GameObject textDailyCountDownBgr;
    public Text textDailyCountDown;
    public GameObject halo;
    
    /// <summary>
    /// Loaded from keyTime in Start and compared against DateTime.Now on each countdown tick.
    /// </summary>
    private DateTime timeToPlayDailyAgain;
    
    public static string keyTime = "dailly_mode_time_next4";
    public static string keyUnlocked = "daily_mode_unlocked";

    public Sprite spriteLocked;
    
    void Start () {

        if (PlayerPrefs.HasKey(keyUnlocked))
        {
            if (PlayerPrefs.HasKey(keyTime))
            {
                // PlayerPrefs has no long setter, so the binary DateTime is stored and read back
                // as a string.
                long nextTimeBinary = Convert.ToInt64(PlayerPrefs.GetString(keyTime));
                timeToPlayDailyAgain = DateTime.FromBinary(nextTimeBinary);
            }
            else
            {
                DateTime now = DateTime.Now;
                // With no stored time, midnight today is saved; that moment has already passed, so
                // the first tick enables the button.
                timeToPlayDailyAgain = new DateTime(now.Year, now.Month, now.Day);
                PlayerPrefs.SetString(keyTime, timeToPlayDailyAgain.ToBinary().ToString());
            }
            // Ticks start at once and repeat every second until UpdateDailyModeCountDown cancels
            // them.
            InvokeRepeating("UpdateDailyModeCountDown", 0.0f, 1.0f);
        }
        else
        {
            textDailyCountDownBgr.gameObject.SetActive(false);
            GetComponent<Image>().sprite = spriteLocked;
            if (halo)
            {
                halo.gameObject.SetActive(false);
            }
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // The countdown cancels itself once play is allowed, so on resume it is restarted to
            // recompute the button against the current clock; while locked, each tick returns
            // early.
            if (!IsInvoking("UpdateDailyModeCountDown"))
            {
                InvokeRepeating("UpdateDailyModeCountDown", 0.0f, 1.0f);
            }
        }
    }

    void Update()
    {
        
    }

    public static void UnlockDailyMode()
    {
        // The key check makes unlocking happen once; later calls do nothing.
        if (!PlayerPrefs.HasKey(keyUnlocked))
        {
            AudioManager.PlaySound(AudioManager.Instance().newBonus);
            PlayerPrefs.SetInt(keyUnlocked, 1);
            GameObject messageBox = Resources.Load("Prefab/MessageDailyModeUnlocked") as GameObject;
            GameObject goMsg = Instantiate(messageBox);
            Bounds orthoBounds = Utilities.OrthographicBounds();
            RectTransform rectTransform = goMsg.GetComponent<RectTransform>();
            // The notice starts just above the visible area, measured from y 0: with bounds height
            // 10 and notice height 2 it starts at y 6 and slides to y 4.
            Vector3 posInit = new Vector3(0, (orthoBounds.size.y + rectTransform.rect.size.y) / 2);
            goMsg.transform.position = posInit;
            Vector3 target = new Vector3(0, (orthoBounds.size.y - rectTransform.rect.size.y) / 2);
            iTween.MoveTo(goMsg, iTween.Hash("position", target, "time", 0.5f));
            // After a 3 s delay it slides back out, and on completion GlobalServices' object
            // receives "DestroyGameObject" with the notice as its argument.
            iTween.MoveTo(goMsg, iTween.Hash("position", posInit, "delay", 3.0f, "time", 0.5f, "oncompletetarget", GlobalServices.shareInstance.gameObject,
                "oncomplete", "DestroyGameObject", "oncompleteparams", goMsg));
        }
    }

    void DestroyObject(GameObject gameObj)
    {
        Destroy(gameObj);
    }

    public void ButtonDailyMode()
    {
        if (!PlayerPrefs.HasKey(keyUnlocked))
        {
            CanvasMainMenu.instance.ShowMessageDailyModeLocked();
        }
        else
        {
            Instantiate(GlobalServices.shareInstance.canvasDailyIntroPrefab);
        }

    }

    void UpdateDailyModeCountDown()
    {
        if (!PlayerPrefs.HasKey(keyUnlocked))
        {
            return;
        }
        DateTime now = DateTime.Now;
        TimeSpan t = timeToPlayDailyAgain - now;
        // Play is allowed when the stored time is past (negative span) or more than 24 h ahead.
        // For example, a stored midnight today checked at 15:00 gives -15 h and enables the
        // button, while a span of 1.5 h disables it and shows "01:30:00".
        if (t.TotalHours > 24 || t.TotalHours < 0)
        {
            button.interactable = true;
            if (halo)
            {
                halo.SetActive(true);
            }
            if (textDailyCountDownBgr)
            {
                textDailyCountDownBgr.gameObject.SetActive(false);
            }
            textDailyCountDown.gameObject.SetActive(false);
            if (IsInvoking("UpdateDailyModeCountDown"))
            {
                CancelInvoke("UpdateDailyModeCountDown");
            }
        }
        else
        {
            button.interactable = false;
            if (halo)
            {
                halo.SetActive(false);
            }
            if (textDailyCountDownBgr)
            {
                textDailyCountDownBgr.gameObject.SetActive(true);
            }
            textDailyCountDown.gameObject.SetActive(true);
            // Only the Hours, Minutes and Seconds parts of the span are shown; spans reaching this
            // branch lie between 0 and 24 h.
            textDailyCountDown.text = String.Format("{0:D2}:{1:D2}:{2:D2}",t.Hours, t.Minutes, t.Seconds);
        }
    }
}
