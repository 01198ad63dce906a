/*
 * Runs the level-completed reward screen. Awake keeps a single static instance, makes every visual
 * transparent and picks a random magic hat reward. Showing the panel pauses the game and plays a
 * DOTween timeline that flies the gift in, opens it and reveals the reward, then the claim
 * buttons. A claim adds currentReward to the shared numMagicHat, or double it on the free first x2
 * claim. AnimCloseGift then closes the gift, and its callback fades the panel out and resumes the
 * game in DidHidePanelMain. Start and AnimOpenGift check the same x2 condition, so the two must
 * stay in step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALBEVIK;
using Firebase.Analytics;
using ExtensionMethods;

public class CanvasLevelCompleted : CanvasGame
{
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own gameObject.
	/// </summary>
	public static CanvasLevelCompleted instance;

	// Reward
	public Image imgLevelUp;
	public Image imgGlow;
	public Image imgYourReward;
	public Image imgStars;
	public Text txtNumStar;

	public Button btnClaim;
	public Button btnClaimX2;

	// Bouncing circle
	public Image imgSmallCircle;
	public Image imgBigCircle;
	public Transform middlePos;

	// Gift
	public GameObject giftGO;
	public Image giftFront;
	public Image giftBack;
	public Image giftLight;

	/// <summary>
	/// Overwritten in Awake by GetRandomReward, so 10 only holds until then.
	/// </summary>
	public int currentReward = 10;

	public Text txtLevel;

	// Particle
	public GameObject particleStar;
	public ParticleSystem particleCongrat;

	public Sprite spriteClaimX2Video;
	public Sprite spriteClaimX2VideoHover;
	public Sprite spriteClaimX2NoVideo;
	public Sprite spriteClaimX2NoVideoHover;

	// Other
	private Canvas _canvas;
	public GameObject panelText;
	private GoogleMobileAdsDemoScript admob;

	/// <summary>
	/// Handed to GameController.ShowEffectStar whenever the panel hides.
	/// </summary>
	public Transform[] listPosition;

	private void Awake()
	{
		// Singleton
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}

		this._canvas = this.GetComponent<Canvas>();

		// ButtonClaim later swaps this for GlobalServices.shareInstance.admob, and ButtonClaimX2
		// then uses that object.
		admob = GoogleMobileAdsDemoScript.instance;

		// Deactive particle
		particleCongrat.gameObject.SetActive(false);
		particleStar.SetActive(false);

		// Hide UI
		imgLevelUp.color = Board.transparentColor;
		// Everything starts transparent so nothing shows before AnimPanelLevelUp and AnimOpenGift
		// fade or scale it in.
		imgGlow.color = Board.transparentColor;
		txtLevel.color = Board.transparentColor;
		imgYourReward.color = Board.transparentColor;
		imgStars.color = Board.transparentColor;
		txtNumStar.color = Board.transparentColor;
		btnClaim.image.color = Board.transparentColor;
		btnClaimX2.image.color = Board.transparentColor;
		imgBigCircle.color = Board.transparentColor;
		imgSmallCircle.color = Board.transparentColor;

		// Gift
		giftFront.color = Board.transparentColor;
		giftBack.color = Board.transparentColor;
		giftLight.color = Board.transparentColor;

		GameController.instance.ReturnBlockToOriginal();

		// Get random reward
		currentReward = GetRandomReward();
	}

	/// <summary>
	/// Random.Range with ints excludes its upper bound, so every entry is equally likely. At level
	/// 4 the reward is 10 to 30 with a chance of 1 in 5 each. From level 10 on it is 10 to 50 with
	/// a chance of 1 in 9 each.
	/// </summary>
	public static int GetRandomReward()
	{
		int level = ProgressBarManager.instance.GetCurrentLevel();
		if (level < 10)
		{
			int[] listReward = { 10, 15, 20, 25, 30 };
			return listReward[Random.Range(0, listReward.Length)];
		}
		else
		{
			int[] listReward = { 10, 15, 20, 25, 30, 35, 40, 45, 50 };
			return listReward[Random.Range(0, listReward.Length)];
		}
	}

	public override void Start()
	{
		_canvas.worldCamera = Camera.main;
		panelMain.transform.position = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
		base.Start();
		int currentLevel = ProgressBarManager.instance.GetCurrentLevel();
		txtLevel.text = "" + currentLevel;
		txtNumStar.text = "" + currentReward;
		AudioManager.PlaySound(AudioManager.Instance().levelCompleted);

		// The first x2 claim is free and uses the no-video sprites. After that the button appears
		// only while a rewarded ad is loaded.
		if(Utilities.IsFirstTimeClaimX2())
		{
			btnClaimX2.gameObject.SetActive(true);
			// SpriteState is a struct, so a copy is edited and then assigned back.
			SpriteState spriteState = btnClaimX2.spriteState;
			btnClaimX2.image.sprite = spriteClaimX2NoVideo;
			spriteState.pressedSprite = spriteClaimX2NoVideoHover;
			btnClaimX2.spriteState = spriteState;
		}
		else{
			btnClaimX2.gameObject.SetActive(admob.IsRewardAdsLoaded());
		}
	}

	public override void ShowPanelMain()
	{
		// This is paired with ResumeGame in DidHidePanelMain.
		PauseGame();
		Vector3 anchorPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
		anchorPos.z = 0;
		panelMain.transform.position = anchorPos;
		Sequence s = DOTween.Sequence();
		// The callback runs when DOTween updates the sequence, not inside this call.
		s.AppendCallback(() => { DidShowPanelMain(); });
		s.Play();
	}

	public override void DidShowPanelMain()
	{
		base.DidShowPanelMain();
		AnimPanelLevelUp();
	}

	public override void HidePanelMain()
	{
		ProgressBarManager.instance.SetLevelPassed(false);

		// Animate text fade out
		imgLevelUp.DOFade(0f, transitionDurationTime);
		imgGlow.DOFade(0f, transitionDurationTime);
		txtLevel.DOFade(0f, transitionDurationTime);
		imgYourReward.DOFade(0f, transitionDurationTime);
		imgStars.DOFade(0f, transitionDurationTime);
		txtNumStar.DOFade(0f, transitionDurationTime);

		// Animate button
		btnClaim.image.DOFade(0f, transitionDurationTime);
		btnClaimX2.image.DOFade(0f, transitionDurationTime);

		// Animate gift
		giftFront.DOFade(0f, transitionDurationTime);
		giftBack.DOFade(0f, transitionDurationTime);
		giftLight.DOFade(0f, transitionDurationTime);

		GameController.instance.ShowEffectStar(listPosition);

		// Animate panelBgr
		Sequence s = DOTween.Sequence();
		// Only the background fade sits in the sequence, so DidHidePanelMain waits for it alone.
		// The other fades run alongside it with the same duration.
		s.Append(panelBgr.GetComponent<Image>().DOFade(0f, transitionDurationTime).OnStart(() =>
		{
			GameController.instance.isRunningAddMagicHatEffect = false;
		}));
		s.AppendCallback(() => { DidHidePanelMain(); });
	}

	/// <summary>
	/// Does the same as HidePanelMain and also disables both buttons. All of the work sits in the
	/// background fade's OnStart, so the sequence delay postpones every fade and the level-passed
	/// reset.
	/// </summary>
	public void HidePanelMainAfterDelay(float delay)
	{
		// Animate panelBgr
		Sequence s = DOTween.Sequence();
		s.Append(panelBgr.GetComponent<Image>().DOFade(0f, transitionDurationTime).OnStart(() =>
		{
			GameController.instance.isRunningAddMagicHatEffect = false;
		ProgressBarManager.instance.SetLevelPassed(false);

		btnClaim.interactable = false;
		btnClaimX2.interactable = false;
		// Animate text fade out
		imgLevelUp.DOFade(0f, transitionDurationTime);
		imgGlow.DOFade(0f, transitionDurationTime);
		txtLevel.DOFade(0f, transitionDurationTime);
		imgYourReward.DOFade(0f, transitionDurationTime);
		imgStars.DOFade(0f, transitionDurationTime);
		txtNumStar.DOFade(0f, transitionDurationTime);

		// Animate button
		btnClaim.image.DOFade(0f, transitionDurationTime);
		btnClaimX2.image.DOFade(0f, transitionDurationTime);

		// Animate gift
		giftFront.DOFade(0f, transitionDurationTime);
		giftBack.DOFade(0f, transitionDurationTime);
		giftLight.DOFade(0f, transitionDurationTime);

		GameController.instance.ShowEffectStar(listPosition);
		}));
		s.AppendCallback(() => { DidHidePanelMain(); });
		s.SetDelay(delay);
	}

	public override void DidHidePanelMain()
	{
		ResumeGame();
		base.DidHidePanelMain();
	}

	/// <summary>
	/// Must be started with StartCoroutine. It waits until the congratulation particles are no
	/// longer alive, then runs the callback and hides the panel.
	/// </summary>
	public IEnumerator WaitForParticleStop(System.Action callback)
	{
		if (GlobalServices.isSavingBattery)
		{
			particleCongrat.transform.GetChild(1).gameObject.SetActive(false);
		}
		yield return new WaitUntil(() => !particleCongrat.IsAlive());
		callback();
		HidePanelMain();
	}

	/// <summary>
	/// Timeline: a 1 s punch rotation while the gift grows to 0.3, then a 0.7 s curved flight to
	/// its layout position at scale 1 while the background dims to 0.9. Next the reward group
	/// scales in over 0.7 s, starting the particles and calling AnimOpenGift when it completes.
	/// After a 1.6 s pause the group moves to middlePos, and the level text and claim button pop in
	/// 1.5 s later.
	/// </summary>
	public void AnimPanelLevelUp()
	{
		imgLevelUp.transform.localScale = Vector3.zero;
		txtLevel.transform.localScale = Vector3.zero;
		imgStars.transform.localScale = Vector3.zero;
		txtNumStar.transform.localScale = Vector3.zero;
		
		// Magic Hat
		txtNumStar.transform.parent.localScale = Vector3.zero;
		
		btnClaim.transform.localScale = Vector3.zero;
		btnClaimX2.transform.localScale = Vector3.zero;
		imgBigCircle.transform.localScale = Vector3.zero;
		imgSmallCircle.transform.localScale = Vector3.zero;
		imgLevelUp.color = Color.white;
		btnClaim.image.color = Color.white;
		btnClaimX2.image.color = Color.white;

		// Gift
		giftFront.color = Color.white;
		giftBack.color = Color.white;
		// Paired with DoScale(1f) in AnimCloseGift.
		AnimGift.instance.DoScale(0f);

		// Animate gift boxx
		Vector3 giftBoxDes = AnimGift.instance.transform.position;
		giftBoxDes.z = 0;

		txtNumStar.transform.parent.localScale = Vector3.one;
		// This waypoint sits at world x 0, level with the gift box.
		Vector3 middleCoin = new Vector3(0, giftBoxDes.y, 0);
		// The destination is read from giftGO before the next line moves it onto the box. Swapping
		// the two lines would make the path end where it starts.
		var path = new Vector3[] { giftBoxDes, middleCoin, giftGO.transform.position };
		
		giftGO.transform.position = giftBoxDes;	

		Sequence s = DOTween.Sequence();

		giftGO.transform.localScale = Vector3.one * 0.2f;
		s.Append(giftGO.transform.DOPunchRotation(Vector3.forward * 14f, 1f, 7, 1f).OnStart(() =>
		{
			giftGO.transform.DOScale(0.3f, 1f);
		}));
		
		s.Append(giftGO.transform.DOPath(path, 0.7f, PathType.CatmullRom).OnStart(() =>
		{
			giftGO.transform.DOScale(1f, 0.7f).SetEase(Ease.OutBack);
			panelBgr.GetComponent<Image>().DOFade(0.9f, 0.7f);
			
		}));
		s.Append(
			// Magic Hat num
			txtNumStar.transform.parent.DOScale(1f, 0.7f)
				.SetEase(Ease.OutBack)
				.OnStart(() =>
		{
			particleCongrat.gameObject.SetActive(true);
			imgYourReward.DOFade(1f, 0.3f);
			imgGlow.DOFade(0.5f, 0.3f);

			// Play sound effect
			AudioManager.PlaySound(AudioManager.Instance().clearAllBoard);
		}).OnComplete(() => AnimOpenGift()));

		s.AppendInterval(1.6f);

		s.AppendCallback(() =>
		{
			Vector3 middlePosition = middlePos.position;

			txtLevel.DOFade(1f, 0.3f);
			imgYourReward.DOFade(0f, 0.3f).SetDelay(0.5f);

			// Magic Hat
			txtNumStar.transform.parent.DOMoveY(middlePosition.y, 0.5f);

			imgGlow.transform.DOMoveY(middlePosition.y, 0.5f);
			
			imgLevelUp.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack).SetDelay(1.5f);
			txtLevel.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack).SetDelay(1.5f);

			btnClaim.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack).SetDelay(1.5f).OnComplete(() =>
			{
				btnClaim.gameObject.AddComponent<CustomEventTrigger>();
			});
			// The button is interactable at once, although it only scales in after 1.5 s.
			btnClaim.interactable = true;
		});
	}

	/// <summary>
	/// Lifts the lid and drops the base over 0.3 s and reveals the stars and count. Those elements
	/// then bob and pulse in endless yoyo loops, which AnimCloseGift kills.
	/// </summary>
	public void AnimOpenGift()
	{
		giftLight.DOFade(1f, 0.5f);
		giftLight.DOFade(0.5f, 2f).SetLoops(-1, LoopType.Yoyo).SetDelay(0.5f);
		particleStar.SetActive(true);

		// Magic Hat
		imgYourReward.transform.DOLocalMoveY(300f, 0.3f);

		giftFront.transform.DOLocalMoveY(135f, 0.3f);
		giftBack.transform.DOLocalMoveY(-50f, 0.3f);
		imgStars.transform.DOScale(1f, 0.3f);
		txtNumStar.transform.DOScale(1f, 0.3f);
		imgStars.transform.DOLocalMoveY(70f, 0.3f);
		txtNumStar.transform.DOLocalMoveY(-10f, 0.3f);

		imgStars.DOFade(1f, 0.15f);
		txtNumStar.DOFade(1f, 0.15f);

		float t = 0.8f;
		float delay = 0.3f;
		// With t = 0.8 the lid swings between 135 and 150 every 0.72 s and the base between -50
		// and -58 every 0.8 s, so the two drift out of phase. The 0.3 s delay lets the opening
		// moves finish first.
		giftFront.transform.DOLocalMoveY(150f, t * 0.9f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(delay);
		giftBack.transform.DOLocalMoveY(-58f, t).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(delay);

		imgStars.transform.DOScale(1.05f, t).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(delay);
		txtNumStar.transform.DOScale(1.05f, t).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(delay);

		// The x2 button is scaled in when Start offered it: on the free first claim, or when a
		// rewarded ad is loaded.
		if (Utilities.IsFirstTimeClaimX2() || admob.IsRewardAdsLoaded())
		{
			// Show btnClaimX2
			btnClaimX2.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack).OnComplete(() =>
			{
				btnClaimX2.gameObject.AddComponent<CustomEventTrigger>();
			});
			btnClaimX2.interactable = true;
		}
	}

	/// <summary>
	/// The callback fires when the base returns to 0, at delay + 0.3 s. For example, ButtonClaim's
	/// 0.6 s delay fires it 0.9 s after the click.
	/// </summary>
	public void AnimCloseGift(System.Action callBack, float delay = 0)
	{
		//Disable butotn claim
		btnClaim.interactable = false;
		btnClaimX2.interactable = false;

		//Stop light effect
		particleStar.GetComponent<ParticleSystem>().Stop();

		// Kills the loops from AnimOpenGift so they don't fight the closing tweens.
		giftFront.transform.DOKill(true);
		giftBack.transform.DOKill(true);
		imgStars.transform.DOKill(true);
		txtNumStar.transform.DOKill(true);
		giftLight.DOKill(true);

		imgStars.transform.DOScale(0f, 0.3f).SetDelay(delay);
		txtNumStar.transform.DOScale(0f, 0.3f).SetDelay(delay);
		imgStars.DOFade(0f, 0.2f).SetDelay(delay);
		txtNumStar.DOFade(0f, 0.2f).SetDelay(delay);
		giftLight.DOFade(0f, 0.2f).SetDelay(delay);

		// Close gifts
		giftFront.transform.DOLocalMoveY(0f, 0.3f).SetDelay(delay);
		imgStars.transform.DOLocalMoveY(-50f, 0.3f).SetDelay(delay).OnComplete(() =>
		{
			// Left transparent at full scale.
			imgStars.color = Board.transparentColor;
			imgStars.transform.localScale = Vector3.one;
		});
		txtNumStar.transform.DOLocalMoveY(-50f, 0.3f).SetDelay(delay);
		giftBack.transform.DOLocalMoveY(0f, 0.3f).SetDelay(delay).OnComplete(() =>
		{
			// Return gift box back
			AnimGift.instance.DoScale(1f);

			// Claim reward
			callBack();
		});
	}

	/// <summary>
	/// Starts the level text fully transparent, then fades it in over 0.2 s while punch-scaling it
	/// for 0.3 s.
	/// </summary>
	public void AnimateText()
	{
		txtLevel.color = new Color(1f, 1f, 1f, 0f);
		txtLevel.transform.DOPunchScale(Vector3.one * 1.05f, 0.3f, 5, 1f);
		txtLevel.DOFade(1f, 0.2f);
	}

	public void ResetTextDescription()
	{
		txtLevel.color = new Color(1f, 1f, 1f, 0f);
	}

	public void ButtonClaim()
	{
		// Admob
		admob = GlobalServices.shareInstance.admob;
		// Random.Range(1, 101) yields 1 to 100. A remote percent of 30 shows the interstitial on
		// rolls 1 to 30, which is 30% of the time, and only from level 2 with both admob flags on.
		bool isShowInter = GameData.GetSharedGamedata().isAdmobEnable &&
						   GameData.GetSharedGamedata().isAdmobEnableTemp &&
						   (Random.Range(1, 101) <= FirebaseRemoteConfig.intersSplashAdsPercent);
		if (admob.IsInterstitialLoaded() && isShowInter && ProgressBarManager._GetCurrentLevel() >= 2)
		{
			// The reward is added on both branches. The ad branch closes the gift after 0.6 s
			// instead of 0.1 s.
			admob.ShowInterstitial();
			GameData.GetSharedGamedata().numMagicHat += currentReward;
			AnimCloseGift(() => HidePanelMain(), 0.6f);
		}
		else
		{
			GameData.GetSharedGamedata().numMagicHat += currentReward;
			AnimCloseGift(() => HidePanelMain(), 0.1f);
		}

		// Analytics
		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "level_up_click_claim");
	}

	public void ButtonClaimX2()
	{
		//Admob
		if(Utilities.IsFirstTimeClaimX2())
		{
			// Records the free x2 claim in PlayerPrefs, which persist between sessions.
			PlayerPrefs.SetInt("KEY_FIRST_TIME_CLAIM_X2", 1);
			btnClaim.interactable = false;
			btnClaimX2.interactable = false;
			btnClaim.gameObject.SetActive(false);
			btnClaimX2.gameObject.SetActive(false);
			GameData.GetSharedGamedata().numMagicHat += currentReward * 2;
			AnimRunScore();
			FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "level_up_click_claim_x2_first_time");
		}
		else{
			// This branch adds nothing to numMagicHat here.
			if (admob.IsRewardAdsLoaded())
			{
				admob.ShowRewardAds();
			}
			FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "level_up_click_claim_x2");
		}
	}

    /// <summary>
    /// Counts txtNumStar from the reward to double its value over 0.7 s, so 20 becomes 40. At 0.8
    /// s, just after the count ends, it closes the gift. Invoke calls the method by name, so
    /// renaming CallCloseGiftWithDelay would break it silently.
    /// </summary>
    public void AnimRunScore()
    {
        StartCoroutine(Utilities.CoroutineIncreasePoint(
			txtNumStar, 
			.7f, 
			currentReward, 
			currentReward * 2));
        Invoke("CallCloseGiftWithDelay", .8f);
    }

	/// <summary>
	/// The gift closes between 0.4 and 0.7 s after this call, and the panel starts hiding 0.2 s
	/// after that.
	/// </summary>
	public void CallCloseGiftWithDelay()
	{
		AnimCloseGift(() =>
		{
			HidePanelMainAfterDelay(.2f);
		}, .4f);
	}

	public void FadeOutAllUI()
	{
	}
}
