/*
 * Rewards a won daily challenge with magic hats. Once the panel is shown it may show an
 * interstitial; the player then picks one gift button, and an iTween hop on that button ends in
 * ShowReward. ShowReward draws a random hat count, adds it to the saved data and saves it to the
 * cloud. The hat icon then flies from the button back to its own place and shrinks, after which
 * UpdateNumHatCurrent refreshes and pulses the total. OK returns to the main menu.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CanvasGameOverWonDailyMode : CanvasGame
{

    public Text textMessage;
    public GameObject hatGift;
    public Text textNumHat;
    public Text textNumHatCurrent;
    public Button[] giftButtons;
    public Button buttonOK;

    private Button selectedButton;
    private int nHat;
    private int oldNumHat;

    public override void Start()
    {
        base.Start();
        // Holds the count from before the reward, so the total first shows the old value.
        oldNumHat = GameData.GetSharedGamedata().numMagicHat;
        textNumHatCurrent.text = " x " + oldNumHat;
    }

    public override void DidShowPanelMain()
    {
        base.DidShowPanelMain();
        GameData gameData = GameData.GetSharedGamedata();

        // Same 1..100 roll against intersEndPercent that the game-over canvas uses.
        if (gameData.isAdmobEnable && GameData.GetSharedGamedata().isAdmobEnableTemp && Random.Range(1, 101) <= FirebaseRemoteConfig.intersEndPercent )
        {
            GoogleMobileAdsDemoScript ggInstance = GlobalServices.shareInstance.admob;
            ggInstance.ShowInterstitial();
        }
    }

    public void ButtonClickReward(int i)
    {
        // The first pick locks the choice; any later click returns at once.
        if (selectedButton != null)
            return;
        for (int j = 0; j < giftButtons.Length; ++j)
        {
            if (j != i)
            {
                Button button = giftButtons[j];
                Color color = button.image.color;
                // Every button except the picked one is dimmed to the fixed alpha.
                color.a = 0.39215687f;
                button.image.color = color;
            }
        }
        this.selectedButton = this.giftButtons[i];
        Vector3 position1 = this.selectedButton.transform.position;
        position1.y = position1.y + 25f;
        Vector3 position2 = this.selectedButton.transform.position;
        position2.y = position2.y - 50f;
        // The picked button hops 25 units up in 0.2 s, then drops to 50 units below its start.
        // iTween calls ShowReward by name on this object when the drop ends.
        iTween.MoveTo(this.selectedButton.gameObject, iTween.Hash(new object[6]
        {
      "position",
      position1,
      "time",
      0.2f,
      "easeType",
      iTween.EaseType.easeOutBack
        }));
        iTween.MoveTo(this.selectedButton.gameObject, iTween.Hash(new object[12]
        {
      "position",
      position2,
      "delay",
      0.2f,
      "time",
      0.3f,
      "easeType",
      iTween.EaseType.easeOutBack,
      "oncompletetarget",
      this.gameObject,
      "oncomplete",
      "ShowReward"
        }));
    }

    private void ShowReward()
    {
        AudioManager.PlaySound(AudioManager.Instance().newMagicHat);
        this.buttonOK.gameObject.SetActive(true);
        // The integer Random.Range excludes its maximum, hence the +1: with min 1 and max 3 the
        // reward is 1, 2 or 3 hats.
        nHat = UnityEngine.Random.Range(FirebaseRemoteConfig.magicHatMinRewardDaily, FirebaseRemoteConfig.magicHatMaxRewardDaily + 1);
        GameData gameData = GameData.GetSharedGamedata();
        gameData.numMagicHat += nHat;
        this.textNumHat.text = " x " + nHat;
        this.textMessage.text = "Congratulations! You earned " + nHat + " hat(s)";
        this.selectedButton.interactable = false;
        // Remembers the icon's resting place before moving it onto the picked button.
        Vector3 position = this.hatGift.transform.position;
        this.hatGift.SetActive(true);
        this.hatGift.transform.position = this.selectedButton.transform.position;
        iTween.ScaleFrom(this.hatGift, Vector3.zero, 0.8f);
        // The icon grows from zero over 0.8 s, then at 1.2 s moves back over 0.4 s while shrinking
        // to zero.
        iTween.MoveTo(this.hatGift.gameObject, iTween.Hash(new object[8]
        {
      "position",
      position,
      "delay",
      1.2f,
      "time",
      0.4f,
      "easeType",
      iTween.EaseType.easeOutBack
        }));
        iTween.ScaleTo(this.hatGift.gameObject, iTween.Hash(new object[12]
        {
      "scale",
      Vector3.zero,
      "delay",
      1.2f,
      "time",
      0.4f,
      "easeType",
      iTween.EaseType.linear,
      "oncompletetarget",
      this.gameObject,
      "oncomplete",
      "UpdateNumHatCurrent"
        }));

        // The save runs at once, while the icon animation is still playing.
        GPG_CloudSaveSystem.Instance.SaveToCloud();
    }

    private void UpdateNumHatCurrent()
    {
        GameData gameData = GameData.GetSharedGamedata();
        textNumHatCurrent.text = " x " + gameData.numMagicHat;
        iTween.ScaleFrom(textNumHatCurrent.gameObject, iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f), "delay", 0.0f, "time", 1.5f, "easeType", iTween.EaseType.easeOutElastic));
    }

    public void ButtonOK()
    {
        SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
    }
}
