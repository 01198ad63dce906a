/*
 * Shop screen for in-app purchases: four hat packs, a remove-ads item and, on Apple platforms, a
 * restore-purchases button. Start configures the buttons, and ShowPanelMain places the panel at
 * once with no tween. HidePanelMain clears the reward stars and moves the panel away under a fade
 * overlay, then resumes the game. It is blocked while either its own isBackButtonClicked or
 * GameController's flag is set, and DidShowPanelMain clears the GameController flag.
 * ShowPanelReward plays the reward animation starting from the button of the pack that was bought.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasShop : CanvasGame
{
    public static CanvasShop instance;
    /// <summary>
    /// The position in this array is also the index that ShowPanelReward uses for starSprites.
    /// </summary>
    public ButtonShop[] buyHatButtons;
    public Sprite[] starSprites;
    public ButtonShop removeAdsButton;
    public GameObject messageAdsRemoved;

    public JALBEVIK.PanelReward panelReward;
    public Transform transformStar;
    public ParticleSystem particleStarHolder;
    public UnityEngine.UI.Button btnRestorePurchase;

    Canvas _canvas;
    bool isBackButtonClicked;

    int currentReward;

    void Awake()
    {
        _canvas = GetComponent<Canvas>();
    }

    public override void Start()
    {
        // Apple platforms
        if (Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.OSXPlayer
        )
        {
            // Restore purchases is offered only on iPhone and macOS players and is hidden
            // everywhere else.
            btnRestorePurchase.gameObject.SetActive(true);
        }
        else
        {
            btnRestorePurchase.gameObject.SetActive(false);
        }

        // instance is set in Start rather than Awake, so it is null until the shop's first frame.
        instance = this;
        _canvas.worldCamera = Camera.main;
        panelMain.transform.position = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
        base.Start();

        buyHatButtons[0].LoadData(VersionConfig.KEY_IP_3_MAGIC_HATS, 0);
        buyHatButtons[1].LoadData(VersionConfig.KEY_IP_15_MAGIC_HATS, 1);
        buyHatButtons[2].LoadData(VersionConfig.KEY_IP_30_MAGIC_HATS, 2);
        buyHatButtons[3].LoadData(VersionConfig.KEY_IP_50_MAGIC_HATS, 3);
        
        // The remove-ads item is offered only while ads are enabled. Otherwise the already-removed
        // message is shown.
        if(GameData.GetSharedGamedata().isAdmobEnable)
        {
            removeAdsButton.LoadData(VersionConfig.KEY_IP_REMOVE_ADS, 4);
            messageAdsRemoved.gameObject.SetActive(false);
        }
        else
        {
            removeAdsButton.gameObject.SetActive(false);
            messageAdsRemoved.gameObject.SetActive(true);
        }
    }

    public void Update()
    {
        // Escape is ignored while the reward panel is visible, so the reward cannot be skipped
        // mid-animation.
        if (!isBackButtonClicked && Input.GetKeyUp(KeyCode.Escape) && !panelReward.gameObject.activeSelf)
        {
            if(!GameData.GetSharedGamedata().isSoundOff)
            {
                AudioManager.PlaySound(AudioManager.Instance().buttonClicked, 1f);
            }
            HidePanelMain();
        }
    }

    public void UpdateAdsRemoved()
    {
        removeAdsButton.gameObject.SetActive(false);
        messageAdsRemoved.gameObject.SetActive(true);
        // The separate remove-ads panel is also disabled, so both places reflect the purchase.
        PanelRemoveAdsTemp.instance.DisablePanel();
    }

    public override void ShowPanelMain()
    {
        Vector3 startPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
        Vector3 endPos = Camera.main.ScreenToWorldPoint(originalPos);
        startPos.z = endPos.z = 0.0f;
        // The shop appears immediately at endPos; startPos is worked out but no slide uses it.
        panelMain.transform.position = endPos;

        DidShowPanelMain();
    }

    public override void DidShowPanelMain()
    {
        if(GameController.instance)
        {
            // Clearing GameController's flag here lets HidePanelMain's second guard pass once the
            // shop is open.
            GameController.instance.isBackButtonClicked = false;
        }
    }

    public override void HidePanelMain()
    {
        if(isBackButtonClicked)
        {
            return;
        }

        // Hiding waits while GameController is handling its own back action.
        if(GameController.instance && GameController.instance.isBackButtonClicked)
        {
            return;
        }

        isBackButtonClicked = true;

        Vector3 targetPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(hideAnchor));
        targetPos.z = 0.0f;

        // The reward stars are destroyed before the transition, so none remain on screen while the
        // overlay fades.
        DestroyAllStar(panelReward.listStars);
        FadeInOutOverlay.StartTransition(() =>
        {
            // The panel is moved inside the transition callback, so the jump happens behind the
            // overlay.
            panelMain.transform.position = targetPos;
            DidHidePanelMain();
        }, 0.3f, true);

    }

    public override void DidHidePanelMain()
    {
        ResumeGame();
        base.DidHidePanelMain();
    }

    public void DestroyAllStar(GameObject[] listStars)
    {
        if (listStars != null && listStars.Length > 0)
        {
            foreach (GameObject star in listStars)
            {
                Destroy(star);
            }
        }
    }

    public void ShowPanelReward(int value, int spriteIdx = 0)
    {
        currentReward = value;

        panelReward.gameObject.SetActive(true);
        // spriteIdx picks the star sprite, and the same value picks the button the animation
        // starts from; for example, 2 uses starSprites[2] and starts at buyHatButtons[2].
        panelReward.SetValue(value, starSprites[spriteIdx], false);
        panelReward.PlayAnimationShowReward(buyHatButtons[spriteIdx].transform.position, null);
    }

    public void ButtonRestorePurchase()
    {
        // The flag is set before the restore call so that Purchaser can tell a button tap apart
        // from other restore calls.
        Purchaser.isHumanClickedButton = true;

        // A loading canvas is created before the restore begins, so it is on screen while the
        // restore runs.
        GameObject go1 = Utilities.LoadPrefab("Prefab/CanvasLoading");
        Instantiate(go1);
        GlobalServices.shareInstance.inAppPurchaser.RestorePurchases();
    }
}
