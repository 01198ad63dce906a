using System.Collections.Generic;
using JALBEVIK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The feature screens: quests (CanvasQuest and its rows, CanvasQuestCompleted), the spin wheel
/// (CanvasSpinWheel with Spinner, Pieces, Needle, LEDs and PanelReward), the item overlay
/// (CanvasUseItem), the level reward (CanvasLevelCompleted), the ranking notices (CanvasShowNoti,
/// CanvasYourRanking, CanvasShowRanking and their light effect), the exit dialog, the share
/// screenshot (GameOverShareSocial) and the new-best-score effect with its point lights.
/// </summary>
public static partial class Views
{
    public const string CanvasQuestPath = "Prefab/CanvasQuest";
    public const string CanvasSpinWheelPath = "Prefab/CanvasSpinWheel";
    public const string CanvasQuestCompletedPath = "Prefab/CanvasQuestCompleted";
    public const string CanvasUseItemPath = "Prefab/CanvasUseItem";
    public const string CanvasLevelCompletedPath = "Prefab/CanvasLevelCompleted";
    public const string CanvasRankingNotificationPath = "Prefab/CanvasRankingNotification";
    public const string CanvasShowRankingPath = "Prefab/CanvasShowRanking";
    public const string CanvasYourRankingPath = "Prefab/CanvasYourRanking";
    public const string LightEffectPath = "Prefab/LightEffect";
    public const string GameOverShareSocialPath = "Prefab/GameOverShareSocial";
    public const string NewBestEffectPath = "Prefab/NewBestEffect";
    public const string PointLightPath = "Prefab/PointLight";

    static partial void RegisterScreens()
    {
        ScreenViews.Register();
    }

    /// <summary>
    /// The builders of the feature screens. Screen Space-Overlay canvases are laid out in screen
    /// pixels; Screen Space-Camera canvases (the ones whose code sets worldCamera and moves
    /// panelMain to ScreenToWorldPoint) in world units of the orthographic camera.
    /// </summary>
    static class ScreenViews
    {
        // The ranking bands of FirebaseRemoteConfig.rankingsInfo give medals 0..6.
        const int MedalCount = 7;
        // Slices of the wheel: Spinner reads one value per child, 45 degrees each.
        const int WheelPieces = 8;
        const int WheelLeds = 16;

        public static void Register()
        {
            // GlobalServices slots (ViewsLoader loads "Prefab/FieldNameInPascal").
            Prefab(CanvasQuestPath, BuildCanvasQuest);
            Prefab(CanvasSpinWheelPath, BuildCanvasSpinWheel);
            Prefab(CanvasQuestCompletedPath, BuildCanvasQuestCompleted);
            Prefab(CanvasUseItemPath, BuildCanvasUseItem);
            Prefab(CanvasLevelCompletedPath, BuildCanvasLevelCompleted);
            Prefab(CanvasRankingNotificationPath, BuildCanvasShowNoti);

            // CanvasMainGame slots, CanvasShowNoti.prefabPanelYourRanking and
            // ButtonShareScreenshot.shareSocialPrefab.
            Prefab(CanvasShowRankingPath, BuildCanvasShowRanking);
            Prefab(CanvasYourRankingPath, BuildCanvasYourRanking);
            Prefab(LightEffectPath, BuildLightEffect);
            Prefab(GameOverShareSocialPath, BuildGameOverShareSocial);

            // Loaded by path (CanvasGameOver, EffectNewBestScore).
            Prefab(NewBestEffectPath, BuildNewBestEffect);
            Prefab(PointLightPath, BuildPointLight);
        }

        // ----------------------------------------
        // Pieces
        // ----------------------------------------

        /// <summary>
        /// A UnityEvent whose persistent listener calls target.method (the inspector's wiring).
        /// </summary>
        static UnityEvent Event(Object target, string method)
        {
            var e = new UnityEvent();
            e.AddPersistentListener(target, method);
            return e;
        }

        /// <summary>
        /// A small bar with a filled foreground and a percent label (MiniProgressBar).
        /// </summary>
        static MiniProgressBar MiniBar(GameObject parent, string name, float x, float y)
        {
            var go = ViewKit.Panel(parent, name, 300f, 40f, x, y);
            var bar = ViewKit.Add<MiniProgressBar>(go);
            bar.imgBackground = ViewKit.AddImage(go, "ImgBackground");
            bar.imgForeground = ViewKit.AddImage(go, "ImgForeground");
            bar.imgForeground.type = Image.Type.Filled;
            bar.txtPercent = ViewKit.AddText(go, "TextPercent", "0%");
            return bar;
        }

        // ----------------------------------------
        // Quests
        // ----------------------------------------

        /// <summary>
        /// GlobalServices.canvasQuest, opened from the pause menu (Screen Space-Camera). The rows
        /// are built into Content by CanvasQuest.ShowAllItem from the four row prefabs; Back is
        /// enabled once the last row is there.
        /// </summary>
        static GameObject BuildCanvasQuest()
        {
            var quest = ViewKit.Popup<CanvasQuest>("CanvasQuest", RenderMode.ScreenSpaceCamera, 30, 1000f, 1700f, GameCameraSize);
            var panelMain = quest.panelMain;
            quest.particleTitle = ViewKit.AddParticles(panelMain, "ParticleTitle").gameObject;
            ViewKit.At(ViewKit.AddText(panelMain, "TextTitle", "Quests"), 0f, 780f);
            quest.imgLight = ViewKit.At(ViewKit.AddImage(panelMain, "ImgLight"), 0f, 780f);
            quest.content = ViewKit.Panel(panelMain, "Content", 1000f, 1500f, 0f, -50f).transform;
            ViewKit.Add<VerticalLayoutGroup>(quest.content.gameObject).spacing = 10f;
            quest.btnBack = ViewKit.At(ViewKit.AddButton(panelMain, "ButtonBack", quest, "ButtonCloseQuest", "Back"), -420f, 780f);
            quest.btnBack.interactable = false;

            quest.sprBGActive = ViewKit.Blank("quest_bg_active");
            quest.sprBGDeactive = ViewKit.Blank("quest_bg_deactive");
            quest.prefabBlock = Utilities.LoadPrefab(SquareBlockPrefabPath);
            quest.prefabItemVideo = BuildItemQuestVideo();
            quest.prefabItemUpgradeBlock = BuildItemQuestUpgradeStar();
            quest.prefabItemNormal = BuildItemQuestNormal();
            quest.prefabItemSeprate = BuildItemSeparator();
            quest.listItems = new List<ItemQuest>();
            return quest.gameObject;
        }

        /// <summary>
        /// The common part of a quest row: its background (img), the description and the place
        /// of the block (imgBlock).
        /// </summary>
        static GameObject QuestRow(string name, out Image img, out Text description, out Image imgBlock)
        {
            var go = ViewKit.Child(null, name, true);
            ((RectTransform)go.transform).sizeDelta = new Vector2(950f, 220f);
            img = ViewKit.AddImage(go, "ImgBackground");
            ((RectTransform)img.transform).sizeDelta = new Vector2(950f, 220f);
            imgBlock = ViewKit.At(ViewKit.AddImage(go, "ImgBlock"), -330f, 0f);
            description = ViewKit.At(ViewKit.AddText(go, "TextDescription", ""), 0f, 40f);
            return go;
        }

        /// <summary>
        /// A video quest row: the watch button (OnButtonClicked shows the reward video), its title
        /// ("Try!" or "X n"), and the timer panel shown while the quest is unlocked.
        /// </summary>
        static GameObject BuildItemQuestVideo()
        {
            Image img, imgBlock;
            Text description;
            var go = QuestRow("ItemQuestVideo", out img, out description, out imgBlock);
            var item = ViewKit.Add<ItemQuestVideo>(go);
            item.img = img;
            item.imgBlock = imgBlock;
            item.txtDescription = description;
            item.btnWatchAds = ViewKit.At(ViewKit.AddButton(go, "ButtonWatchAds", item, "OnButtonClicked"), 330f, 0f);
            item.txtTitleOfButton = ViewKit.AddText(item.btnWatchAds.gameObject, "TextTitle", "Try!");
            item.panelTimer = ViewKit.Panel(go, "PanelTimer", 250f, 80f, 330f, 0f);
            item.txtTime = ViewKit.AddText(item.panelTimer, "TextTime", "00:00:00");
            item.panelTimer.SetActive(false);
            return go;
        }

        /// <summary>
        /// A level milestone row: "Reach level N" with its bar, or "Completed".
        /// </summary>
        static GameObject BuildItemQuestUpgradeStar()
        {
            Image img, imgBlock;
            Text description;
            var go = QuestRow("ItemQuestUpgradeStar", out img, out description, out imgBlock);
            var item = ViewKit.Add<ItemQuestUpgradeStar>(go);
            item.img = img;
            item.imgBlock = imgBlock;
            item.txtDescription = description;
            item.progressBar = MiniBar(go, "MiniProgressBar", 150f, -50f);
            item.sprCompletedProgressbarBg = ViewKit.Blank("progressbar_completed_bg");
            item.sprCompletedProgressbarFg = ViewKit.Blank("progressbar_completed_fg");
            return go;
        }

        /// <summary>
        /// A stat milestone row: its bar until reached, then the use toggle (ButtonUseBlock).
        /// </summary>
        static GameObject BuildItemQuestNormal()
        {
            Image img, imgBlock;
            Text description;
            var go = QuestRow("ItemQuestNormal", out img, out description, out imgBlock);
            var item = ViewKit.Add<ItemQuestNormal>(go);
            item.img = img;
            item.imgBlock = imgBlock;
            item.txtDescription = description;
            item.progressBar = MiniBar(go, "MiniProgressBar", 150f, -50f);

            var useButton = ViewKit.At(ViewKit.AddButton(go, "ButtonUse", null, null), 330f, 0f);
            var use = ViewKit.Add<ButtonUseBlock>(useButton.gameObject);
            useButton.onClick.AddPersistentListener(use, "OnClick");
            use.spriteOn = ViewKit.Blank("use_on");
            use.spriteOnHover = ViewKit.Blank("use_on_hover");
            use.spriteOff = ViewKit.Blank("use_off");
            use.spriteOffHover = ViewKit.Blank("use_off_hover");
            item.btnUse = use;
            useButton.gameObject.SetActive(false);
            return go;
        }

        static GameObject BuildItemSeparator()
        {
            var go = ViewKit.Child(null, "ItemSeparate", true);
            ((RectTransform)go.transform).sizeDelta = new Vector2(950f, 20f);
            ViewKit.AddImage(go, "Line");
            return go;
        }

        /// <summary>
        /// GlobalServices.canvasQuestCompleted: the unlocked block with its text (Screen
        /// Space-Camera, pauses the game); OK slides it away.
        /// </summary>
        static GameObject BuildCanvasQuestCompleted()
        {
            var completed = ViewKit.Popup<CanvasQuestCompleted>("CanvasQuestCompleted", RenderMode.ScreenSpaceCamera, 35, 900f, 1000f, GameCameraSize);
            var panelMain = completed.panelMain;
            ViewKit.At(ViewKit.AddText(panelMain, "TextTitle", "Quest completed!"), 0f, 400f);
            completed.txtDescription = ViewKit.At(ViewKit.AddText(panelMain, "TextDescription", ""), 0f, 250f);
            completed.blockPos = ViewKit.Panel(panelMain, "BlockPos", 300f, 300f, 0f, 0f).transform;
            completed.prefabBlock = Utilities.LoadPrefab(SquareBlockPrefabPath);
            ViewKit.At(ViewKit.AddButton(panelMain, "ButtonOK", completed, "HidePanelMain", "OK"), 0f, -380f);
            return completed.gameObject;
        }

        // ----------------------------------------
        // Spin wheel
        // ----------------------------------------

        /// <summary>
        /// GlobalServices.canvasSpinWheel, opened from the menu (Screen Space-Camera). The wheel
        /// (Spinner) has eight Pieces as its only children; its events go to the canvas. Stop,
        /// Claim, Spin again and No thanks start hidden and are shown by the canvas.
        /// </summary>
        static GameObject BuildCanvasSpinWheel()
        {
            var wheel = ViewKit.Popup<CanvasSpinWheel>("CanvasSpinWheel", RenderMode.ScreenSpaceCamera, 30, 1000f, 1800f, GameCameraSize);
            var panelMain = wheel.panelMain;

            var audio = ViewKit.Add<AudioSource>(wheel.gameObject);
            audio.playOnAwake = false;
            audio.loop = true;
            wheel.audioSourceSpin = audio;

            // The hat counter the reward stars fly to.
            var counter = ViewKit.Panel(panelMain, "StarCounter", 300f, 100f, 300f, 800f);
            wheel.transformStar = ViewKit.AddImage(counter, "ImgStar").transform;
            wheel.txtNumStar = ViewKit.At(ViewKit.AddText(counter, "TextNumStar", "0"), 80f, 0f);
            wheel.particleStarHolder = ViewKit.AddParticles(counter, "ParticleStarHolder", false);
            wheel.listStarSprites = new[] { ViewKit.Blank("star_1"), ViewKit.Blank("star_2"), ViewKit.Blank("star_3") };

            wheel.txtTimeToNextFreeSpin = ViewKit.At(ViewKit.AddText(panelMain, "TextTimeToNextFreeSpin", ""), 0f, -650f);
            wheel.txtTimeToNextFreeSpin.gameObject.SetActive(false);

            // The wheel and its rim of lights.
            var wheelHolder = ViewKit.Panel(panelMain, "WheelHolder", 900f, 900f, 0f, 100f);
            ViewKit.AddImage(wheelHolder, "WheelBgr");
            var leds = ViewKit.Child(wheelHolder, "Leds", true);
            var ledList = new List<Led>();
            for (int i = 0; i < WheelLeds; i++)
            {
                var ledGo = ViewKit.Child(leds, "Led" + i);
                float a = i * Mathf.PI * 2f / WheelLeds;
                ledGo.transform.localPosition = new Vector3(Mathf.Sin(a) * 440f, Mathf.Cos(a) * 440f);
                var led = ViewKit.Add<Led>(ledGo);
                led.spriteRenderer = ViewKit.AddSprite(ledGo, "led_off");
                led.spriteOn = ViewKit.Blank("led_on");
                led.spriteOff = ViewKit.Blank("led_off");
                ledList.Add(led);
            }
            ViewKit.SetSerialized(wheel, "leds", ledList);

            var spinnerGo = ViewKit.Child(wheelHolder, "Spinner", true);
            var spinner = ViewKit.Add<Spinner>(spinnerGo);
            ViewKit.SetSerialized(spinner, "sprite1Star", ViewKit.Blank("piece_1star"));
            ViewKit.SetSerialized(spinner, "sprite2Stars", ViewKit.Blank("piece_2stars"));
            ViewKit.SetSerialized(spinner, "sprite3Stars", ViewKit.Blank("piece_3stars"));
            for (int i = 0; i < WheelPieces; i++)
            {
                var pieceGo = ViewKit.Child(spinnerGo, "Piece" + i);
                // Spinner.StopStep leaves the wheel at 22.5° + 45° times the prize's child index, so
                // a piece centred at -45° * i - 22.5° stops with its centre under the needle.
                pieceGo.transform.localEulerAngles = new Vector3(0f, 0f, -45f * i - 22.5f);
                var piece = ViewKit.Add<Piece>(pieceGo);
                var starGo = ViewKit.Child(pieceGo, "Star");
                starGo.transform.localPosition = new Vector3(0f, 300f);
                ViewKit.SetSerialized(piece, "_spriteRenderer", ViewKit.AddSprite(starGo, "piece_star"));
                var number = ViewKit.Child(pieceGo, "Number");
                number.transform.localPosition = new Vector3(0f, 220f);
                ViewKit.SetSerialized(piece, "_textMeshNumber", ViewKit.Add<TextMesh>(number));
                var lost = ViewKit.Child(pieceGo, "LostTurn");
                lost.transform.localPosition = new Vector3(0f, 260f);
                var lostText = ViewKit.Add<TextMesh>(lost);
                lostText.text = "Lost";
                ViewKit.SetSerialized(piece, "_textMeshLostTurn", lostText);
                lost.SetActive(false);
            }
            wheel.spinner = spinner;

            var needleGo = ViewKit.At(ViewKit.AddImage(wheelHolder, "Needle"), 0f, 470f).gameObject;
            wheel.needle = ViewKit.Add<Needle>(needleGo);

            // Buttons.
            var stop = ViewKit.At(ViewKit.AddButton(panelMain, "ButtonStop", spinner, "ButtonStop", "Stop", clickSound: false), 0f, -500f);
            stop.gameObject.SetActive(false);
            var claim = ViewKit.At(ViewKit.AddButton(panelMain, "ButtonClaim", wheel, "ClaimReward", "Claim", clickSound: false), 0f, -500f);
            claim.gameObject.SetActive(false);
            var spinAgain = ViewKit.At(ViewKit.AddButton(panelMain, "ButtonSpinAgain", wheel, "ShowRewardAds", "Spin again", clickSound: false), 0f, -500f);
            spinAgain.gameObject.SetActive(false);
            var noThanks = ViewKit.At(ViewKit.AddButton(panelMain, "ButtonNoThanks", wheel, "HidePanelMain", "No thanks", clickSound: false), 0f, -700f);
            noThanks.gameObject.SetActive(false);
            var back = ViewKit.At(ViewKit.AddButton(panelMain, "ButtonBack", wheel, "HidePanelMain", "Back"), -400f, 800f);
            ViewKit.At(ViewKit.AddButton(panelMain, "ButtonShop", wheel, "ButtonShop", "Shop"), 400f, 650f);
            ViewKit.SetSerialized(wheel, "btnStop", stop);
            ViewKit.SetSerialized(wheel, "btnClaim", claim);
            ViewKit.SetSerialized(wheel, "btnWatchAds", spinAgain);
            ViewKit.SetSerialized(wheel, "btnNoThanks", noThanks);
            ViewKit.SetSerialized(wheel, "btnBack", back);
            ViewKit.SetSerialized(spinner, "btnStop", stop);
            ViewKit.SetSerialized(spinner, "btnWatchAds", spinAgain);
            ViewKit.SetSerialized(spinner, "btnNoThanks", noThanks);

            wheel.spriteSpinAgain = ViewKit.Blank("spin_again");
            wheel.spriteSpinAgainHover = ViewKit.Blank("spin_again_hover");
            wheel.spriteSpinAgainNoVideo = ViewKit.Blank("spin_again_no_video");
            wheel.spriteSpinAgainNoVideoHover = ViewKit.Blank("spin_again_no_video_hover");
            wheel.spriteSpinNow = ViewKit.Blank("spin_now");
            wheel.spriteSpinNowHover = ViewKit.Blank("spin_now_hover");

            spinner.OnSpinStart = Event(wheel, "OnSpinStart");
            spinner.OnSpinComplete = Event(wheel, "OnSpinComplete");
            spinner.OnStopSpin = Event(wheel, "OnButtonStopPressed");
            spinner.OnSpinRotateInfinity = new UnityEvent();

            // The prize: shown over the wheel when the spin ends (hidden until then). The wheel's
            // own Claim button is used. Laid out in world units: the canvas's pixel scale is undone.
            wheel.panelReward = ViewKit.AddPanelReward(panelMain, counter, false, false);
            wheel.panelReward.transform.localScale = Vector3.one / wheel.transform.localScale.x;
            wheel.panelReward.gameObject.SetActive(false);
            return wheel.gameObject;
        }

        // ----------------------------------------
        // Square game popups
        // ----------------------------------------

        /// <summary>
        /// GlobalServices.canvasUseItem, the overlay while an item is in use (Screen Space-Camera):
        /// PanelMain's child 0 ("Content") holds the icon, title and description and is shown
        /// and hidden with it; "Overlay" is moved over the board. listAnimPrefab and listSprites
        /// follow the item order Destroy, MakeBlockSmall, RotateBlock.
        /// </summary>
        static GameObject BuildCanvasUseItem()
        {
            var useItem = ViewKit.Popup<CanvasUseItem>("CanvasUseItem", RenderMode.ScreenSpaceCamera, 15, 1000f, 500f, GameCameraSize);
            var panelMain = useItem.panelMain;
            var content = ViewKit.Child(panelMain, "Content", true);
            useItem.imgTitle = ViewKit.At(ViewKit.AddImage(content, "ImgTitle"), 0f, 150f);
            useItem.imgItemIcon = ViewKit.At(ViewKit.AddImage(content, "ImgItemIcon"), -350f, 0f);
            useItem.txtDescription = ViewKit.At(ViewKit.AddText(content, "TextDescription", ""), 80f, 0f);
            useItem.particleStar = ViewKit.AddParticles(content, "ParticleStar").gameObject;
            useItem.overlay = ViewKit.AddImage(useItem.gameObject, "Overlay").gameObject;

            var names = new[] { "delete", "make_small", "rotate" };
            useItem.listAnimPrefab = new GameObject[names.Length];
            useItem.listSprites = new Sprite[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // The item's hint animation, played under Content at the icon.
                var anim = ViewKit.Child(null, "AnimItem_" + names[i], true);
                anim.AddComponent<Image>().sprite = ViewKit.Blank("anim_item_" + names[i]);
                ViewKit.AddAnimator(anim, "AnimItem_" + names[i], 1f, true).clips[0].loop = true;
                useItem.listAnimPrefab[i] = anim;
                useItem.listSprites[i] = ViewKit.Blank("title_" + names[i]);
            }
            return useItem.gameObject;
        }

        /// <summary>
        /// GlobalServices.canvasLevelCompleted (Screen Space-Camera): the gift flies out of the
        /// gift box (AnimGift) and opens on the reward; Claim adds it, Claim x2 doubles it (free
        /// the first time, then by reward video). Stars fly from listPosition to the hat counter.
        /// </summary>
        static GameObject BuildCanvasLevelCompleted()
        {
            var level = ViewKit.Popup<CanvasLevelCompleted>("CanvasLevelCompleted", RenderMode.ScreenSpaceCamera, 25, 900f, 1400f, GameCameraSize);
            var panelMain = level.panelMain;
            // ShowPanelMain only places the panel at the show anchor: it stays in the middle.
            level.showAnchor = CanvasGame.PopUpAnchor.None;
            level.hideAnchor = CanvasGame.PopUpAnchor.None;

            // The gift box the gift comes out of and goes back to.
            var giftBox = ViewKit.At(ViewKit.AddImage(level.gameObject, "GiftBox"), 0f, -700f);
            ViewKit.Add<AnimGift>(giftBox.gameObject);

            level.imgGlow = ViewKit.AddImage(panelMain, "ImgGlow");
            level.imgLevelUp = ViewKit.At(ViewKit.AddImage(panelMain, "ImgLevelUp"), 0f, 500f);
            level.txtLevel = ViewKit.At(ViewKit.AddText(panelMain, "TextLevel", ""), 0f, 400f);
            level.imgYourReward = ViewKit.At(ViewKit.AddImage(panelMain, "ImgYourReward"), 0f, 250f);
            level.imgBigCircle = ViewKit.AddImage(panelMain, "ImgBigCircle");
            level.imgSmallCircle = ViewKit.AddImage(panelMain, "ImgSmallCircle");
            level.middlePos = ViewKit.Panel(panelMain, "MiddlePos", 10f, 10f, 0f, 100f).transform;
            level.panelText = ViewKit.Panel(panelMain, "PanelText", 800f, 200f, 0f, 400f);

            var gift = ViewKit.Panel(panelMain, "Gift", 400f, 400f, 0f, -50f);
            level.giftGO = gift;
            level.giftBack = ViewKit.AddImage(gift, "GiftBack");
            level.giftLight = ViewKit.AddImage(gift, "GiftLight");
            // The hat count and its star scale in through their parent.
            var reward = ViewKit.Child(gift, "MagicHat", true);
            level.imgStars = ViewKit.AddImage(reward, "ImgStars");
            level.txtNumStar = ViewKit.AddText(reward, "TextNumStar", "");
            level.giftFront = ViewKit.AddImage(gift, "GiftFront");
            level.listPosition = new Transform[3];
            for (int i = 0; i < level.listPosition.Length; i++)
            {
                level.listPosition[i] = ViewKit.Panel(reward, "StarPosition" + i, 10f, 10f, (i - 1) * 60f, 0f).transform;
            }

            level.particleStar = ViewKit.AddParticles(gift, "ParticleStar").gameObject;
            // Child 1 is hidden in battery-saving mode.
            level.particleCongrat = ViewKit.AddParticles(panelMain, "ParticleCongrat");
            ViewKit.AddParticles(level.particleCongrat.gameObject, "Confetti");
            ViewKit.AddParticles(level.particleCongrat.gameObject, "Sparkles");

            level.spriteClaimX2Video = ViewKit.Blank("claim_x2_video");
            level.spriteClaimX2VideoHover = ViewKit.Blank("claim_x2_video_hover");
            level.spriteClaimX2NoVideo = ViewKit.Blank("claim_x2_no_video");
            level.spriteClaimX2NoVideoHover = ViewKit.Blank("claim_x2_no_video_hover");
            level.btnClaim = ViewKit.At(ViewKit.AddButton(panelMain, "ButtonClaim", level, "ButtonClaim", "Claim", clickSound: false), -200f, -500f);
            level.btnClaimX2 = ViewKit.At(ViewKit.AddButton(panelMain, "ButtonClaimX2", level, "ButtonClaimX2", "Claim x2", clickSound: false), 200f, -500f);
            level.btnClaimX2.image.sprite = level.spriteClaimX2Video;
            return level.gameObject;
        }

        // ----------------------------------------
        // Ranking notices
        // ----------------------------------------

        /// <summary>
        /// The light behind a medal just reached (CanvasMainGame.lighEffectPrefab and the ranking
        /// panels' lightEffectPrefab): a UI image.
        /// </summary>
        static GameObject BuildLightEffect()
        {
            var go = ViewKit.Child(null, "LightEffect", true);
            ((RectTransform)go.transform).sizeDelta = new Vector2(300f, 300f);
            go.AddComponent<Image>().sprite = ViewKit.Blank("LightEffect");
            return go;
        }

        /// <summary>
        /// CanvasMainGame.canvasCongratulationsPrefab (Screen Space-Overlay): the previous, current
        /// and next medals and the top-percent text, when the highest medal is passed. OK closes it.
        /// </summary>
        static GameObject BuildCanvasShowRanking()
        {
            var ranking = ViewKit.Popup<CanvasShowRanking>("CanvasShowRanking", RenderMode.ScreenSpaceOverlay, 40, 900f, 1100f);
            var panelMain = ranking.panelMain;
            ranking.txtCongrat = ViewKit.At(ViewKit.AddText(panelMain, "TextCongrat", ""), 0f, 450f);
            ranking.txtBastOnBest = ViewKit.At(ViewKit.AddText(panelMain, "TextBasedOnBest", ""), 0f, 370f);
            // Child 0 of Medals is its background, so the light goes in at index 1, behind the medals.
            var medals = ViewKit.Panel(panelMain, "Medals", 900f, 400f, 0f, 50f);
            ViewKit.AddImage(medals, "MedalsBgr");
            ranking.imgPreviousMedal = ViewKit.At(ViewKit.AddImage(medals, "ImgPreviousMedal"), -280f, 0f);
            ranking.imgCurrentMedal = ViewKit.AddImage(medals, "ImgCurrentMedal");
            ranking.imgNextMedal = ViewKit.At(ViewKit.AddImage(medals, "ImgNextMedal"), 280f, 0f);
            ranking.txtDescription = ViewKit.At(ViewKit.AddText(panelMain, "TextDescription", ""), 0f, -250f);
            ranking.lightEffectPrefab = Utilities.LoadPrefab(LightEffectPath);
            ViewKit.At(ViewKit.AddButton(panelMain, "ButtonOk", ranking, "ButtonOk", "OK"), 0f, -430f);
            return ranking.gameObject;
        }

        /// <summary>
        /// GlobalServices.canvasRankingNotification (CanvasShowNoti, Screen Space-Overlay): "Check
        /// it now" slides it away and opens CanvasYourRanking with the medal of the best score.
        /// </summary>
        static GameObject BuildCanvasShowNoti()
        {
            var noti = ViewKit.Popup<CanvasShowNoti>("CanvasShowNoti", RenderMode.ScreenSpaceOverlay, 40, 900f, 1000f);
            var panelMain = noti.panelMain;
            noti.txtDescription = ViewKit.At(ViewKit.AddText(panelMain, "TextDescription", "See where your best score ranks among all players!"), 0f, 200f);
            noti.txtThanks = ViewKit.At(ViewKit.AddText(panelMain, "TextThanks", "Thank you for playing!"), 0f, 0f);
            noti.txtTeamName = ViewKit.At(ViewKit.AddText(panelMain, "TextTeamName", ""), 0f, -100f);
            noti.listMedalEnable = new List<Sprite>(ViewKit.Blanks("medal_enable", MedalCount));
            noti.listMedalDisable = new List<Sprite>(ViewKit.Blanks("medal_disable", MedalCount));
            noti.prefabPanelYourRanking = Utilities.LoadPrefab(CanvasYourRankingPath);
            ViewKit.At(ViewKit.AddButton(panelMain, "ButtonCheckItNow", noti, "ButtonCheckItNow", "Check it now"), 0f, -350f);
            return noti.gameObject;
        }

        /// <summary>
        /// CanvasShowNoti.prefabPanelYourRanking (Screen Space-Overlay): the medals in a strip
        /// (ScrollViewController) that scrolls up to the medal earned; OK closes it.
        /// </summary>
        static GameObject BuildCanvasYourRanking()
        {
            var ranking = ViewKit.Popup<CanvasYourRanking>("CanvasYourRanking", RenderMode.ScreenSpaceOverlay, 41, 900f, 1100f);
            var panelMain = ranking.panelMain;
            ranking.txtCongrat = ViewKit.At(ViewKit.AddText(panelMain, "TextCongrat", ""), 0f, 450f);
            ranking.txtBastOnBest = ViewKit.At(ViewKit.AddText(panelMain, "TextBasedOnBest", ""), 0f, 370f);
            ranking.txtDescription = ViewKit.At(ViewKit.AddText(panelMain, "TextDescription", ""), 0f, -250f);
            ranking.listMedalEnable = new List<Sprite>(ViewKit.Blanks("medal_enable", MedalCount));
            ranking.listMedalDisable = new List<Sprite>(ViewKit.Blanks("medal_disable", MedalCount));
            ranking.lightEffectPrefab = Utilities.LoadPrefab(LightEffectPath);

            // The light is put under the center's parent, behind the strip.
            var viewport = ViewKit.Panel(panelMain, "ScrollView", 900f, 400f, 0f, 50f);
            var scroll = ViewKit.Add<ScrollViewController>(viewport);
            scroll.center = ViewKit.Panel(viewport, "Center", 250f, 250f);
            scroll.content = ViewKit.Panel(viewport, "Content", 900f, 300f).transform;
            var item = ViewKit.Child(null, "MedalItem", true);
            ((RectTransform)item.transform).sizeDelta = new Vector2(250f, 250f);
            item.AddComponent<Image>().sprite = ViewKit.Blank("medal");
            scroll.itemPrefab = item;
            ranking.scrollView = scroll;

            ViewKit.At(ViewKit.AddButton(panelMain, "ButtonOk", ranking, "ButtonOk", "OK"), 0f, -430f);
            return ranking.gameObject;
        }

        // ----------------------------------------
        // Share, new best score
        // ----------------------------------------

        /// <summary>
        /// ButtonShareScreenshot.shareSocialPrefab (GameOverShareSocial): a share layout with the
        /// score, the places of the three tray blocks and of the board, and its own camera (off,
        /// rendered on demand into the RenderTexture that the RawImage shows).
        /// </summary>
        static GameObject BuildGameOverShareSocial()
        {
            var go = ViewKit.Child(null, "GameOverShareSocial");
            var share = ViewKit.Add<GameOverShareSocial>(go);

            var texture = new RenderTexture(1280, 720, 24);
            var cameraGo = ViewKit.Child(go, "ShareCamera");
            cameraGo.transform.position = new Vector3(0f, 0f, -10f);
            var camera = ViewKit.Add<Camera>(cameraGo);
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            // Off, so that it is never Camera.main; Capture renders it by hand.
            camera.enabled = false;
            share.myCamera = camera;

            var canvas = ViewKit.NewCanvas("CanvasShare", RenderMode.ScreenSpaceCamera, 50).gameObject;
            canvas.transform.SetParent(go.transform, false);
            share.rawImage = ViewKit.Child(canvas, "RawImage", true).AddComponent<RawImage>();
            share.rawImage.texture = texture;
            share.textScore = ViewKit.AddText(canvas, "TextScore", "0");
            share.textHashtag = ViewKit.AddText(canvas, "TextHashtag", "#blockpuzzle");

            // World places of the board and the three tray blocks in the share picture.
            share.posBoard = ViewKit.Child(go, "PosBoard");
            share.posBoard.transform.localPosition = new Vector3(-1.5f, 0f, 0f);
            share.posBlocks = new GameObject[3];
            for (int i = 0; i < share.posBlocks.Length; i++)
            {
                share.posBlocks[i] = ViewKit.Child(go, "PosBlock" + i);
                share.posBlocks[i].transform.localPosition = new Vector3(2.5f, 1.5f - 1.5f * i, 0f);
            }
            return go;
        }

        /// <summary>
        /// "Prefab/NewBestEffect" (EffectNewBestScore), shown on the game-over screen for a new best
        /// score: two point lights fly along the path markers, then the Animator plays
        /// "NewBestEffect", whose event FinishEffect flies the "new" label to the best score.
        /// </summary>
        static GameObject BuildNewBestEffect()
        {
            var go = ViewKit.Child(null, "NewBestEffect");
            var effect = ViewKit.Add<EffectNewBestScore>(go);

            // 0 start, 1 and 2 the two midpoints, 3 the shared end.
            var positions = new[] { new Vector3(0f, 0f), new Vector3(-1.5f, 1f), new Vector3(1.5f, 1f), new Vector3(0f, 2f) };
            effect.listPathPosUI = new GameObject[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                var pos = ViewKit.Child(go, "PathPos" + i);
                pos.transform.localPosition = positions[i];
                effect.listPathPosUI[i] = pos;
            }

            effect.mainGeo = ViewKit.Child(go, "MainGeo");
            ViewKit.AddSprite(effect.mainGeo, "new_best_glow");
            effect.textNew = ViewKit.Child(go, "TextNew");
            ViewKit.AddSprite(effect.textNew, "text_new");
            effect.textNew.SetActive(false);
            effect.particle = ViewKit.AddParticles(go, "Particle", false);

            var finish = new AnimationEvent();
            finish.time = 1f;
            finish.functionName = "FinishEffect";
            effect.animator = ViewKit.AddAnimator(go, "NewBestEffect", 1f, false, finish);
            return go;
        }

        /// <summary>
        /// "Prefab/PointLight", the light EffectNewBestScore flies (a SpriteRenderer it fades).
        /// </summary>
        static GameObject BuildPointLight()
        {
            var go = ViewKit.Child(null, "PointLight");
            ViewKit.AddSprite(go, "point_light");
            return go;
        }
    }
}
