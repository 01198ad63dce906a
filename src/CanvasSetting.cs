/*
 * Settings panel that slides in from the show anchor and slides out to the hide anchor, fading a
 * dimmed background with it. Awake publishes the instance and Start sets a shorter 0.5 second
 * transition. The Escape key closes the panel unless a reward panel exists. isBackButtonClicked
 * makes hiding happen only once, so repeated Escape presses or taps cannot queue several
 * slide-outs. The title particle is turned off while battery saving is on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasSetting : CanvasGame
{
    /// <summary>
    /// Assigned in Awake, so other code can reach it before Start runs.
    /// </summary>
    public static CanvasSetting instance;
    public GameObject particleTitle;
    Canvas _canvas;
    /// <summary>
    /// Set on the first hide and never cleared here, so the panel can close only once in its
    /// lifetime.
    /// </summary>
    bool isBackButtonClicked;

    void Awake()
    {
        instance = this;
        _canvas = GetComponent<Canvas>();
    }

    public override void Start()
    {
        // Set before base.Start, so any transition that base.Start begins already uses 0.5
        // seconds.
        transitionDurationTime = 0.5f;
        _canvas.worldCamera = Camera.main;
        panelMain.transform.position = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
        base.Start();

        SetActiveParticleTitle(GlobalServices.isSavingBattery);
    }

    void Update()
    {
        if (!isBackButtonClicked && Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape is ignored while a PanelReward instance exists, so the reward panel can
            // handle the key first.
            JALBEVIK.PanelReward p = JALBEVIK.PanelReward.instance;

            if (!p)
            {
                if (!GameData.GetSharedGamedata().isSoundOff)
                {
                    AudioManager.PlaySound(AudioManager.Instance().buttonClicked, 1f);
                }
                HidePanelMain();
            }
        }
    }

    public override void ShowPanelMain()
    {
        Vector3 startPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
        Vector3 endPos = Camera.main.ScreenToWorldPoint(originalPos);
        startPos.z = endPos.z = 0.0f;
        panelMain.transform.position = startPos;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(panelMain.transform.DOMove(endPos, transitionDurationTime)
            .SetEase(easeOutType)
            .OnStart(() =>
            {
                panelBgr.GetComponent<Image>().DOFade(0.9f, transitionDurationTime);
            }));

        mySequence.AppendCallback(() =>
        {
            DidShowPanelMain();
        });

        mySequence.Play();
    }

    public override void HidePanelMain()
    {
        // A second Escape press or button tap that arrives during the slide-out is dropped here.
        if(isBackButtonClicked)
        {
            return;
        }

        isBackButtonClicked = true;

        Vector3 targetPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(hideAnchor));
        targetPos.z = 0.0f;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(panelMain.transform.DOMove(targetPos, transitionDurationTime)
            .SetEase(easeInType)
            .OnStart(() =>
            {
                panelBgr.GetComponent<Image>().DOFade(0.0f, transitionDurationTime)
                    .SetEase(easeInType);
            }));

        mySequence.AppendCallback(() =>
        {
            DidHidePanelMain();
        });
    }

    public override void SetActiveParticleTitle(bool isSavingBattery)
    {
        // The particle is shown only when battery saving is off.
        particleTitle.SetActive(!isSavingBattery);
    }
}
