using JALBEVIK;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu scene (its camera, the "background" that the menu hides, CanvasMainMenu) and the
/// prefabs that the menu opens: the mode picker, skins, settings, shop, reward and daily-mode
/// canvases, the loading canvas and the fade overlay.
/// </summary>
public static partial class Views
{
    static partial void RegisterMenu()
    {
        MenuViews.Register();
    }

    /// <summary>
    /// The builders of the menu views. Screen Space-Overlay canvases are laid out in screen pixels
    /// (the engine puts the root at the screen centre); Screen Space-Camera canvases in world units
    /// of the orthographic camera.
    /// </summary>
    static class MenuViews
    {
        const string Menu = VersionConfig.SCENE_MAIN_MENU_NAME;

        // Number of skins offered by CanvasSelectSkin; each button shows one of the shape colours.
        const int SkinCount = 3;
        // Slots of the more-games panel, one per entry of FirebaseRemoteConfig.moreGamesData (its
        // default, an empty list, reads back as one empty entry); MoreGamesContainer fills only that many.
        const int MoreGamesSlots = 1;

        public static void Register()
        {
            SceneRoot(Menu, "Main Camera", BuildMenuCamera);
            SceneRoot(Menu, "background", BuildBackground);
            SceneRoot(Menu, "CanvasMainMenu", BuildCanvasMainMenu);

            Prefab("Prefab/CanvasNewGame", BuildCanvasNewGame);
            Prefab("Prefab/CanvasSelectSkin", BuildCanvasSelectSkin);
            Prefab("Prefab/CanvasSetting", BuildCanvasSetting);
            Prefab("Prefab/MessageDailyModeLocked", BuildMessageDailyModeLocked);
            Prefab("Prefab/MessageDailyModeUnlocked", BuildMessageDailyModeUnlocked);
            Prefab("Prefab/CanvasLoading", BuildCanvasLoading);
            Prefab("Prefab/CanvasClaimReward", BuildCanvasClaimReward);
            Prefab("Prefab/Game Objects/ImageOverlay", BuildImageOverlay);
            Prefab("Prefab/CanvasShop", BuildCanvasShop);
            Prefab("Prefab/CanvasGameOverDailyModeIntro", BuildCanvasDailyIntro);
            Prefab("Prefab/CanvasGameOverDailyMode", BuildCanvasDailyGameOver);
            Prefab("Prefab/CanvasGameOverDailyModeWon", BuildCanvasDailyWon);
        }

        // ----------------------------------------
        // Pieces
        // ----------------------------------------

        /// <summary>
        /// A Screen Space-Camera canvas (the root has the Canvas; the code sets its worldCamera).
        /// </summary>
        static GameObject CameraCanvas(string name, int sortingOrder)
        {
            return ViewKit.NewCanvas(name, RenderMode.ScreenSpaceCamera, sortingOrder).gameObject;
        }

        /// <summary>
        /// The hat counter the reward stars fly to: a Text with TextMagicHat and the star target.
        /// </summary>
        static GameObject AddHatCounter(GameObject parent, string name, float x, float y)
        {
            var bar = ViewKit.Panel(parent, name, 5f, 1f, x, y);
            ViewKit.AddImage(bar, "ImageMagicHat");
            var text = ViewKit.At(ViewKit.AddText(bar, "TextMagicHat", "0"), 0.8f, 0f);
            ViewKit.Add<TextMagicHat>(text.gameObject);
            return bar;
        }

        // ----------------------------------------
        // Menu scene
        // ----------------------------------------

        static GameObject BuildMenuCamera()
        {
            var go = ViewKit.Child(null, "Main Camera");
            ViewKit.AddCamera(go);
            return go;
        }

        static GameObject BuildCanvasMainMenu()
        {
            var go = ViewKit.ScreenCanvas("CanvasMainMenu", RenderMode.ScreenSpaceOverlay, 0);
            var menu = ViewKit.Add<CanvasMainMenu>(go);

            ViewKit.AddText(go, "TextTitle", "Block Puzzle").transform.localPosition = new Vector3(0f, 750f);

            // Play.
            menu.buttonPlay = ViewKit.At(ViewKit.AddButton(go, "ButtonPlayNow", menu, "ButtonPlayNow", "Play Now"), 0f, 450f);
            ViewKit.At(ViewKit.AddButton(go, "ButtonPlayHex", menu, "ButtonPlayHex", "Play Hex"), -250f, 250f);
            ViewKit.At(ViewKit.AddButtonArg(go, "ButtonPlay1010", menu, "ButtonPlay1010WithSize", VersionConfig.DELTA_SIZE, "Play 1010"), 250f, 250f);
            ViewKit.At(ViewKit.AddButtonArg(go, "ButtonPlay1010Size8", menu, "ButtonPlay1010WithSize", 8, "Play 1010 8x8"), 250f, 100f);
            ViewKit.At(ViewKit.AddButtonArg(go, "ButtonPlay1010Size9", menu, "ButtonPlay1010WithSize", 9, "Play 1010 9x9"), 350f, -50f);
            ViewKit.At(ViewKit.AddButton(go, "ButtonPlayDoubleCross", menu, "ButtonPlayDoubleCross", "Double Cross"), -250f, 100f);

            menu.buttonDailyMode = AddDailyModeButton(go);
            AddGiftButton(go);

            menu.buttonWatchAd = ViewKit.At(ViewKit.AddButton(go, "ButtonWatchAds", menu, "ButtonWatchAds", "Watch a video for hats"), 0f, -300f);

            // The wheel; its icon spins forever (SpinInfinity), the extra-spin panel shows only in the
            // cooldown (LoadTimeData).
            var wheel = ViewKit.At(ViewKit.AddButton(go, "ButtonWheel", menu, "ButtonWheel"), 350f, -300f);
            menu.buttonSpinWheel = wheel;
            menu.spinWheelIcon = ViewKit.AddImage(wheel.gameObject, "SpinWheelIcon").gameObject;
            menu.panelMoreSpin = ViewKit.AddImage(wheel.gameObject, "PanelMoreSpin").gameObject;
            menu.panelMoreSpin.SetActive(false);

            ViewKit.At(ViewKit.AddButton(go, "ButtonShop", menu, "ButtonShop", "Shop"), -350f, -300f);

            // Bottom row. "ButtonSettings" is found by name: the more-settings popup opens at its height.
            ViewKit.At(ViewKit.AddButton(go, "ButtonLeaderboard", menu, "ButtonLeader", "Leaderboard"), -400f, -750f);
            ViewKit.At(ViewKit.AddButton(go, "ButtonRate", menu, "ButtonRate", "Rate"), -240f, -750f);
            ViewKit.At(ViewKit.AddButton(go, "ButtonNoAds", menu, "ButtonNoAds", "No Ads"), -80f, -750f);
            ViewKit.At(ViewKit.AddButton(go, "ButtonSettings", menu, "ButtonSettings", "Skins"), 80f, -750f);
            ViewKit.At(ViewKit.AddButton(go, "ButtonMoreSettings", menu, "ButtonMoreSettings", "Settings"), 240f, -750f);
            ViewKit.At(ViewKit.AddButton(go, "ButtonDayNight", menu, "ButtonToogleDayNight", "Day/Night"), 400f, -750f);
            ViewKit.At(ViewKit.AddButton(go, "ButtonTutorial", menu, "ButtonShowTutorial", "Tutorial"), 400f, 750f);

            AddMoreGames(go);

            // Opened by ButtonMoreSettings (the popup prefab is only its fallback).
            menu.canvasMoreSettings = Utilities.LoadPrefab("Prefab/CanvasSetting").GetComponent<Canvas>();

            // Blocks the menu while the hat tutorial runs (TutorialNewController).
            var disable = ViewKit.Backdrop(go, "PanelDisable", 0.5f);
            disable.gameObject.SetActive(false);
            menu.panelDisable = disable.gameObject;
            return go;
        }

        /// <summary>
        /// DailyModeButton on its Button (and the Image whose sprite turns to spriteLocked), with the
        /// halo and the countdown on its background.
        /// </summary>
        static Button AddDailyModeButton(GameObject menu)
        {
            var button = ViewKit.At(ViewKit.AddButton(menu, "ButtonDailyMode", null, null, "Daily"), 0f, -50f);
            var daily = ViewKit.Add<DailyModeButton>(button.gameObject);
            button.onClick.AddPersistentListener(daily, "ButtonDailyMode");
            daily.button = button;
            daily.spriteLocked = ViewKit.Blank("daily_mode_locked");
            daily.halo = ViewKit.AddImage(button.gameObject, "Halo").gameObject;
            var countdownBgr = ViewKit.At(ViewKit.AddImage(button.gameObject, "TextDailyCountDownBgr"), 0f, -80f);
            daily.textDailyCountDownBgr = countdownBgr.gameObject;
            daily.textDailyCountDown = ViewKit.AddText(countdownBgr.gameObject, "TextDailyCountDown", "");
            daily.textDailyCountDown.gameObject.SetActive(false);
            return button;
        }

        /// <summary>
        /// ButtonGift on its Button, as it looks while the gift is ready: the gift image and the
        /// notice on, the countdown and the watch-video image off (a tap with the latter on plays a
        /// video instead of giving the gift).
        /// </summary>
        static void AddGiftButton(GameObject menu)
        {
            var button = ViewKit.At(ViewKit.AddButton(menu, "ButtonGift", null, null), -350f, -50f);
            var gift = ViewKit.Add<ButtonGift>(button.gameObject);
            button.onClick.AddPersistentListener(gift, "ReceiveGift");
            gift.button = button;
            gift.spriteButtonGiftNormal = ViewKit.Blank("gift_normal");
            gift.spriteButtonGiftNormalHover = ViewKit.Blank("gift_normal_hover");
            gift.spriteButtonGiftDisable = ViewKit.Blank("gift_disable");
            button.image.sprite = gift.spriteButtonGiftNormal;
            button.transition = Selectable.Transition.SpriteSwap;
            var pressed = button.spriteState;
            pressed.pressedSprite = gift.spriteButtonGiftNormalHover;
            button.spriteState = pressed;
            gift.imageGift = ViewKit.AddImage(button.gameObject, "ImageGift");
            gift.textCountdown = ViewKit.At(ViewKit.AddText(button.gameObject, "TextCountdown", ""), 0f, -80f);
            gift.textCountdown.gameObject.SetActive(false);
            gift.imageWatchVideo = ViewKit.AddImage(button.gameObject, "ImageWatchVideo");
            gift.imageWatchVideo.gameObject.SetActive(false);
            gift.imageHaveGiftNoti = ViewKit.At(ViewKit.AddImage(button.gameObject, "ImageHaveGiftNoti"), 50f, 50f);
        }

        /// <summary>
        /// MoreGamesContainer with its ButtonMoreGames slots; each shows the game's icon (WWWImage on
        /// a RawImage) and opens its store page (ShowGame).
        /// </summary>
        static void AddMoreGames(GameObject menu)
        {
            var go = ViewKit.Panel(menu, "MoreGamesContainer", 900f, 200f, 0f, -550f);
            var container = ViewKit.Add<MoreGamesContainer>(go);
            container.buttons = new ButtonMoreGames[MoreGamesSlots];
            for (int i = 0; i < MoreGamesSlots; i++)
            {
                var button = ViewKit.At(ViewKit.AddButton(go, "ButtonMoreGames" + i, null, null), (i - (MoreGamesSlots - 1) / 2f) * 250f, 0f);
                var more = ViewKit.Add<ButtonMoreGames>(button.gameObject);
                button.onClick.AddPersistentListener(more, "ShowGame");
                more.button = button;
                var icon = ViewKit.Child(button.gameObject, "Icon", true);
                ViewKit.Add<RawImage>(icon);
                more.wwwImage = ViewKit.Add<WWWImage>(icon);
                container.buttons[i] = more;
            }
        }

        // ----------------------------------------
        // Prefabs the menu opens
        // ----------------------------------------

        /// <summary>
        /// The mode picker; it slides in from the right. Closing it without a mode loads nothing.
        /// </summary>
        static GameObject BuildCanvasNewGame()
        {
            var canvas = ViewKit.Popup<CanvasNewGame>("CanvasNewGame", RenderMode.ScreenSpaceOverlay, 10, 900f, 1200f);
            var main = canvas.panelMain;
            ViewKit.AddText(main, "TextTitle", "Choose a mode").transform.localPosition = new Vector3(0f, 450f);
            ViewKit.At(ViewKit.AddButton(main, "ButtonClassic", canvas, "ButtonClassic", "Classic"), 0f, 250f);
            ViewKit.At(ViewKit.AddButton(main, "ButtonBombMode", canvas, "ButtonBombMode", "Bomb"), 0f, 100f);
            canvas.buttonHard = ViewKit.At(ViewKit.AddButton(main, "ButtonHardMode", canvas, "ButtonHardMode", "Hard"), 0f, -50f);
            ViewKit.At(ViewKit.AddButton(main, "ButtonRotateMode", canvas, "ButtonRotateMode", "Rotate"), 0f, -200f);
            ViewKit.At(ViewKit.AddButton(main, "ButtonCloseNewGame", canvas, "HidePanelMain", "X"), 380f, 530f);
            return canvas.gameObject;
        }

        /// <summary>
        /// The skin picker: each skin button's own Image is its frame and its child Image the colour
        /// swatch (the order CanvasSelectSkin reads them in); button i selects skin i.
        /// </summary>
        static GameObject BuildCanvasSelectSkin()
        {
            var go = ViewKit.ScreenCanvas("CanvasSelectSkin", RenderMode.ScreenSpaceOverlay, 10);
            var canvas = ViewKit.Add<CanvasSelectSkin>(go);
            var main = ViewKit.AddImage(go, "MainPanel");
            main.rectTransform.sizeDelta = new Vector2(900f, 1200f);
            canvas.mainPanel = main.gameObject;
            ViewKit.AddText(main.gameObject, "TextTitle", "Skins").transform.localPosition = new Vector3(0f, 450f);
            canvas.buttons = new Button[SkinCount];
            for (int i = 0; i < SkinCount; i++)
            {
                var button = ViewKit.At(ViewKit.AddButtonArg(main.gameObject, "ButtonSkin" + i, canvas, "ButtonSelect", i), (i - 1) * 250f, 100f);
                ViewKit.AddImage(button.gameObject, "Color");
                canvas.buttons[i] = button;
            }
            ViewKit.At(ViewKit.AddButton(main.gameObject, "ButtonBack", canvas, "ButtonBack", "Back"), 0f, -450f);
            return go;
        }

        /// <summary>
        /// The settings (CanvasMainMenu.canvasMoreSettings): sound and music (SoundMusicToogle),
        /// vibration, battery saving, leaderboard, rate, remove ads and a rewarded video for hats.
        /// Screen Space-Camera; back or the close button slides it out.
        /// </summary>
        static GameObject BuildCanvasSetting()
        {
            var canvas = ViewKit.Popup<CanvasSetting>("CanvasSetting", RenderMode.ScreenSpaceCamera, 10, 900f, 1300f);
            var main = canvas.panelMain;
            canvas.particleTitle = ViewKit.AddParticles(main, "ParticleTitle").gameObject;
            ViewKit.AddText(main, "TextTitle", "Settings").transform.localPosition = new Vector3(0f, 4f);

            var soundMusic = ViewKit.Child(main, "PanelSoundMusic", true);
            var toggle = ViewKit.Add<SoundMusicToogle>(soundMusic);
            toggle.spriteSoundOn = ViewKit.Blank("sound_on");
            toggle.spriteSoundOff = ViewKit.Blank("sound_off");
            toggle.spriteMusicOn = ViewKit.Blank("music_on");
            toggle.spriteMusicOff = ViewKit.Blank("music_off");
            toggle.buttonSound = ViewKit.At(ViewKit.AddButton(soundMusic, "ButtonSound", toggle, "ToggleSound", "Sound"), -1.2f, 2.5f);
            toggle.buttonMusic = ViewKit.At(ViewKit.AddButton(soundMusic, "ButtonMusic", toggle, "ToggleMusic", "Music"), 0f, 2.5f);

            var vibration = ViewKit.At(ViewKit.AddButton(main, "ButtonVibration", null, null, "Vibration"), 1.2f, 2.5f);
            var vibrate = ViewKit.Add<ButtonVibration>(vibration.gameObject);
            vibration.onClick.AddPersistentListener(vibrate, "OnClick");
            vibrate.firebaseEventKey = "settings_click_vibration";
            vibrate.spriteOn = ViewKit.Blank("vibration_on");
            vibrate.spriteOnHover = ViewKit.Blank("vibration_on_hover");
            vibrate.spriteOff = ViewKit.Blank("vibration_off");
            vibrate.spriteOffHover = ViewKit.Blank("vibration_off_hover");

            var battery = AddFunctionButton<ButtonSaveBattery>(main, "ButtonSaveBattery", "Battery saving", "settings_click_save_battery", 0f, -2f);
            battery.spriteOn = ViewKit.Blank("battery_saving_off");
            battery.spriteOnHover = ViewKit.Blank("battery_saving_off_hover");
            battery.spriteOff = ViewKit.Blank("battery_saving_on");
            battery.spriteOffHover = ViewKit.Blank("battery_saving_on_hover");

            AddFunctionButton<ButtonLeaderboard>(main, "ButtonLeaderboardSettings", "Leaderboard", "settings_click_leaderboard", -1.2f, 1f);
            AddFunctionButton<ButtonRate>(main, "ButtonRateSettings", "Rate", "settings_click_rate", 0f, 1f);
            AddFunctionButton<ButtonRemoveAds>(main, "ButtonRemoveAdsSettings", "Remove Ads", "settings_click_remove_ads", 1.2f, 1f);
            var watch = AddFunctionButton<ButtonWatchRewardAds>(main, "ButtonWatchRewardAds", "Watch a video", "settings_click_reward_ads", 0f, -0.5f);
            watch.textNumHat = ViewKit.At(ViewKit.AddText(watch.gameObject, "TextNumHat", ""), 0.6f, 0f);

            ViewKit.At(ViewKit.AddButton(main, "ButtonCloseSetting", canvas, "HidePanelMain", "X"), 2f, 4f);
            return canvas.gameObject;
        }

        /// <summary>
        /// A button with a ButtonFunction subclass whose OnClick the button calls.
        /// </summary>
        static T AddFunctionButton<T>(GameObject parent, string name, string label, string eventKey, float x, float y) where T : ButtonFunction
        {
            var button = ViewKit.At(ViewKit.AddButton(parent, name, null, null, label), x, y);
            var function = ViewKit.Add<T>(button.gameObject);
            function.firebaseEventKey = eventKey;
            button.onClick.AddPersistentListener(function, "OnClick");
            return function;
        }

        /// <summary>
        /// The banner that slides in at the top of the menu (parented to it, in screen pixels).
        /// </summary>
        static GameObject BuildMessageDailyModeLocked()
        {
            var image = ViewKit.AddImage(null, "MessageDailyModeLocked");
            image.rectTransform.sizeDelta = new Vector2(Screen.width, 200f);
            ViewKit.AddText(image.gameObject, "TextMessage", "Score 1100 points in a hex game to unlock the daily challenge");
            return image.gameObject;
        }

        /// <summary>
        /// The banner shown in the game when the daily mode unlocks; DailyModeButton moves it in world
        /// units from its rect size, so it is a World Space canvas.
        /// </summary>
        static GameObject BuildMessageDailyModeUnlocked()
        {
            var go = ViewKit.NewCanvas("MessageDailyModeUnlocked", RenderMode.WorldSpace, 30).gameObject;
            ((RectTransform)go.transform).sizeDelta = new Vector2(5.6f, 1.2f);
            ViewKit.Add<Image>(go).sprite = ViewKit.Blank("MessageDailyModeUnlocked");
            ViewKit.AddText(go, "TextMessage", "Daily challenge unlocked!");
            return go;
        }

        /// <summary>
        /// Covers the screen while a sign-in, purchase or restore runs (CanvasLoading.SelfDestroy).
        /// </summary>
        static GameObject BuildCanvasLoading()
        {
            var go = ViewKit.ScreenCanvas("CanvasLoading", RenderMode.ScreenSpaceOverlay, 80);
            ViewKit.Add<CanvasLoading>(go);
            ViewKit.Backdrop(go, "ImageBgr", 0.6f);
            ViewKit.AddText(go, "TextLoading", "Loading...");
            return go;
        }

        /// <summary>
        /// The reward that GlobalServices.AddRewardedMagicHats grants (Screen Space-Camera, world
        /// units). The panel's parent is the root, whose first child is the Image that fades out
        /// after the claim; the stars fly to the hat counter, which slides up before the root is
        /// destroyed.
        /// </summary>
        static GameObject BuildCanvasClaimReward()
        {
            var go = CameraCanvas("CanvasClaimReward", 20);
            ViewKit.Backdrop(go, "ImageBgr", 0.8f);
            var counter = AddHatCounter(go, "PanelMagicHat", 0f, 4.2f);
            var holder = ViewKit.Child(counter, "StarHolder", true);
            ViewKit.AddPanelReward(go, holder, true, true);
            return go;
        }

        /// <summary>
        /// The full-screen overlay that FadeInOutOverlay fades in and out (an Image on the root).
        /// </summary>
        static GameObject BuildImageOverlay()
        {
            var go = ViewKit.ScreenCanvas("ImageOverlay", RenderMode.ScreenSpaceOverlay, 90);
            var image = ViewKit.Add<Image>(go);
            image.sprite = ViewKit.Blank("ImageOverlay");
            image.color = new Color(0f, 0f, 0f, 0f);
            return go;
        }

        /// <summary>
        /// The shop (GlobalServices.canvasShop; Screen Space-Camera). The four hat packs and the
        /// remove-ads button are ButtonShop (their price Text is the first child; ButtonShop wires its
        /// own click); the watch-a-video offer that removes ads for a while is PanelRemoveAdsTemp; the
        /// reward panel waits hidden until a purchase shows it.
        /// </summary>
        static GameObject BuildCanvasShop()
        {
            var shop = ViewKit.Popup<CanvasShop>("CanvasShop", RenderMode.ScreenSpaceCamera, 15, 900f, 1600f);
            shop.panelBgr.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.9f);
            var main = shop.panelMain;

            var counter = AddHatCounter(main, "PanelMagicHat", 0f, 4.2f);
            var star = ViewKit.Child(counter, "TransformStar", true);
            shop.transformStar = star.transform;
            shop.particleStarHolder = ViewKit.AddParticles(star, "ParticleStarHolder");

            string[] packs = { "3", "15", "30", "50" };
            shop.buyHatButtons = new ButtonShop[packs.Length];
            shop.starSprites = ViewKit.Blanks("shop_star", packs.Length);
            for (int i = 0; i < packs.Length; i++)
            {
                var button = ViewKit.At(ViewKit.AddButton(main, "ButtonBuy" + packs[i] + "MagicHats", null, null, "$" + VersionConfig.listPrices[i]), 0f, 3f - i * 1.1f);
                ViewKit.AddText(button.gameObject, "TextNumHats", packs[i] + " Magic Hats").transform.localPosition = new Vector3(-1.5f, 0f);
                shop.buyHatButtons[i] = ViewKit.Add<ButtonShop>(button.gameObject);
            }

            var removeAds = ViewKit.At(ViewKit.AddButton(main, "ButtonBuyRemoveAds", null, null, "$" + VersionConfig.removeAdsPrice), 0f, -1.5f);
            ViewKit.AddText(removeAds.gameObject, "TextRemoveAds", "Remove Ads").transform.localPosition = new Vector3(-1.5f, 0f);
            shop.removeAdsButton = ViewKit.Add<ButtonShop>(removeAds.gameObject);
            shop.messageAdsRemoved = ViewKit.At(ViewKit.AddText(main, "MessageAdsRemoved", "Ads removed!"), 0f, -1.5f).gameObject;

            var temp = ViewKit.Panel(main, "PanelRemoveAdsTemp", 800f, 150f, 0f, -2.6f);
            var removeTemp = ViewKit.Add<PanelRemoveAdsTemp>(temp);
            removeTemp.buttonWatchAds = ViewKit.AddButton(temp, "ButtonWatchAdsRemoveAds", removeTemp, "WatchAds", "Watch a video: no ads for a while");
            var messageBgr = ViewKit.AddImage(temp, "TextMessageBgr");
            messageBgr.gameObject.SetActive(false);
            removeTemp.textMessageBgr = messageBgr.gameObject;
            removeTemp.textMessage = ViewKit.AddText(temp, "TextMessage", "");
            removeTemp.textMessage.gameObject.SetActive(false);

            shop.btnRestorePurchase = ViewKit.At(ViewKit.AddButton(main, "ButtonRestorePurchase", shop, "ButtonRestorePurchase", "Restore"), -1.5f, -3.7f);
            ViewKit.At(ViewKit.AddButton(main, "ButtonCloseShop", shop, "HidePanelMain", "X"), 2.3f, 4.2f);

            var reward = ViewKit.AddPanelReward(main, star, false, true);
            reward.gameObject.SetActive(false);
            shop.panelReward = reward;
            return shop.gameObject;
        }

        /// <summary>
        /// GlobalServices.canvasDailyIntroPrefab, opened by the daily-mode button: OK starts the daily
        /// game on the square board; X slides it away.
        /// </summary>
        static GameObject BuildCanvasDailyIntro()
        {
            var canvas = ViewKit.Popup<CanvasGameOverDailyModeIntro>("CanvasGameOverDailyModeIntro", RenderMode.ScreenSpaceOverlay, 20, 900f, 1000f);
            var main = canvas.panelMain;
            ViewKit.AddText(main, "TextTitle", "Daily Challenge").transform.localPosition = new Vector3(0f, 350f);
            ViewKit.AddText(main, "TextMessage", "Finish today's board to win magic hats!");
            ViewKit.At(ViewKit.AddButton(main, "ButtonOKDailyIntro", canvas, "ButtonOK", "Play"), 0f, -300f);
            ViewKit.At(ViewKit.AddButton(main, "ButtonCloseDailyIntro", canvas, "HidePanelMain", "X"), 380f, 430f);
            return canvas.gameObject;
        }

        /// <summary>
        /// GlobalServices.canvasDailyGameOverPrefab: the daily game is lost ("TIME UP!" when the time
        /// ran out); OK goes back to the menu.
        /// </summary>
        static GameObject BuildCanvasDailyGameOver()
        {
            var canvas = ViewKit.Popup<CanvasGameOverDailyMode>("CanvasGameOverDailyMode", RenderMode.ScreenSpaceOverlay, 20, 900f, 800f);
            var main = canvas.panelMain;
            canvas.textMessage = ViewKit.AddText(main, "TextMessage", "GAME OVER");
            ViewKit.At(ViewKit.AddButton(main, "ButtonOKDailyGameOver", canvas, "ButtonOK", "OK"), 0f, -250f);
            return canvas.gameObject;
        }

        /// <summary>
        /// GlobalServices.canvasDailyWonPrefab: pick one of three gifts (ButtonClickReward(i)); the
        /// hat pops out of it and flies to the counter, then OK (hidden until then) goes back to the
        /// menu.
        /// </summary>
        static GameObject BuildCanvasDailyWon()
        {
            var canvas = ViewKit.Popup<CanvasGameOverWonDailyMode>("CanvasGameOverDailyModeWon", RenderMode.ScreenSpaceOverlay, 20, 900f, 1200f);
            var main = canvas.panelMain;
            canvas.textMessage = ViewKit.At(ViewKit.AddText(main, "TextMessage", "You won! Pick a gift"), 0f, 350f);

            var counter = ViewKit.Panel(main, "PanelMagicHat", 400f, 100f, 0f, 500f);
            ViewKit.AddImage(counter, "ImageMagicHat");
            canvas.textNumHatCurrent = ViewKit.At(ViewKit.AddText(counter, "TextNumHatCurrent", ""), 120f, 0f);

            canvas.giftButtons = new Button[3];
            for (int i = 0; i < canvas.giftButtons.Length; i++)
            {
                canvas.giftButtons[i] = ViewKit.At(ViewKit.AddButtonArg(main, "ButtonGift" + i, canvas, "ButtonClickReward", i), (i - 1) * 280f, 0f);
            }

            var hat = ViewKit.At(ViewKit.AddImage(main, "HatGift"), 0f, 500f);
            canvas.textNumHat = ViewKit.At(ViewKit.AddText(hat.gameObject, "TextNumHat", ""), 100f, 0f);
            hat.gameObject.SetActive(false);
            canvas.hatGift = hat.gameObject;

            canvas.buttonOK = ViewKit.At(ViewKit.AddButton(main, "ButtonOKDailyWon", canvas, "ButtonOK", "OK"), 0f, -400f);
            canvas.buttonOK.gameObject.SetActive(false);
            return canvas.gameObject;
        }
    }
}
