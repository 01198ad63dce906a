/*
 * A popup built on the shared slide-in panel base that offers buying magic hats or removing ads.
 * It pauses the game once shown and resumes it once hidden. Each button logs an analytics event
 * named with the version prefix. The help button spawns a tutorial prefab from the hex or square
 * controller, as the shared game data flag selects. The static instance is set in Awake, so the
 * newest popup replaces any earlier reference.
 */
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

public class CanvasBuyMagicHat : CanvasGame
{
    public static CanvasBuyMagicHat instance;
    void Awake()
    {
        instance = this;
    }

    public override void Start()
    {
        base.Start();
        // Passing true includes inactive buttons, so every button image is resized to its sprite's
        // native size even if it is hidden now.
        Button[] buttons = GetComponentsInChildren<Button>(true);
        foreach (var item in buttons)
        {
            item.GetComponent<Image>().SetNativeSize();
        }
    }

    public override void DidShowPanelMain()
    {
        base.DidShowPanelMain();
        PauseGame();
    }

    public override void DidHidePanelMain()
    {
        base.DidHidePanelMain();
        ResumeGame();
    }

    public void ButtonBuyMagicHat()
    {
        GlobalServices.shareInstance.inAppPurchaser.Buy3MagicHats();
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_buy");
    }

    public void ButtonNoAds()
    {
        var gameData = GameData.GetSharedGamedata();
        // When ads are already disabled, only an alert is shown; no purchase starts and no event
        // is logged.
        if (gameData.isAdmobEnable)
        {
            GlobalServices.shareInstance.inAppPurchaser.BuyRemoveAds();
            Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_remove_ads");
        }
        else
        {
            MobileNativePopups.OpenAlertDialog(Application.productName, "All ads removed!", "OK", () => {});    
        }
    }

    public void ButtonBack()
    {
        HidePanelMain();
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_back");
    }

    public void ButtonQuestion()
    {
        if (GameData.GetSharedGamedata().isHex)
        {
            Instantiate(GameControllerHex.instance.canvasMagicHatTutorialPrefab);
        }
        else
        {
            Instantiate(GameController.instance.canvasMagicHatTutorialPrefab);
        }
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_tutorial");
    }
}
