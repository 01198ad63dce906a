using System;
using System.Linq;
using Example;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main menu (issue 9): one test per job, from a launch that lands on the menu, then the
    /// rules those jobs rest on.
    /// </summary>
    public class MenuTests : GameTests
    {
        /// <summary>
        /// The in-memory GameData the game itself reads and writes, so asserts see a change as soon
        /// as the code under test makes it.
        /// </summary>
        static GameData Data => GameData.GetSharedGamedata();

        /// <summary>
        /// GameObject.Find only finds active objects, so false covers both a destroyed clone and
        /// one that is hidden.
        /// </summary>
        static bool Active(string name) => GameObject.Find(name) != null;

        /// <summary>
        /// Fails the test with an exception if the parent is inactive or has no such child, instead
        /// of returning an empty text.
        /// </summary>
        static string TextIn(string parent, string child) => GameObject.Find(parent).transform.Find(child).GetComponent<Text>().text;

        static void AssertMenu(Host host)
        {
            Assert.Equal(VersionConfig.SCENE_MAIN_MENU_NAME, host.SceneName);
        }

        /// <summary>Grants through the claim panel: the stars fly in, Claim, the hats land.</summary>
        static void Claim(Host host)
        {
            // The first wait lets the star animation finish before Claim is pressed, and the
            // second lets the hats land; afterwards the claim canvas must be gone.
            host.Wait(3f);
            host.Click("ButtonClaim");
            host.Wait(4f);
            Assert.False(Active("CanvasClaimReward(Clone)"));
        }

        // ---------- Jobs ----------

        [Theory]
        [InlineData("ButtonPlayHex", "ButtonBombMode", true, 10, GameController.GameMode.Bomb)]
        [InlineData("ButtonPlay1010Size8", "ButtonRotateMode", false, 8, GameController.GameMode.Rotate)]
        [InlineData("ButtonPlayNow", null, false, 10, GameController.GameMode.Classic)]
        [InlineData("ButtonPlayDoubleCross", null, false, 7, GameController.GameMode.DoubleCross)]
        public void Job1_PlayButtonsLoadTheirGame(string button, string mode, bool hex, int size, GameController.GameMode expected)
        {
            var host = TestHost.OnMenu();
            host.Click(button);
            host.Wait(1f);
            // A null mode means the button starts its game directly; otherwise it first opens
            // CanvasNewGame, where the mode is picked.
            if (mode != null)
            {
                Assert.True(Active("CanvasNewGame(Clone)"));
                host.Click(mode);
                host.Wait(1f);
            }
            Assert.Equal(hex ? VersionConfig.SCENE_GAME_HEX_NAME : VersionConfig.SCENE_GAME_1010_NAME, host.SceneName);
            Assert.Equal(hex, Data.isHex);
            // The hex and square games keep their mode on separate static controllers, so the one
            // to read depends on the game.
            Assert.Equal(expected, hex ? GameControllerHex.gameMode : GameController.gameMode);
            // The square helpers in Sq only address the square Board, so for hex the scene and
            // mode checks are all that can be made.
            if (hex)
                return;
            // A square board of that size takes a drop; Double Cross tops the tray up after each move.
            Assert.Equal(new[] { size, size }, new[] { Sq.B.matrix.GetLength(0), Sq.B.matrix.GetLength(1) });
            // Drops the first tray block with its top-left tile on cell (0, 0), a cell any fresh
            // board of sizes 7, 8 or 10 has free.
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            host.Wait(1f);
            Assert.True(Sq.Filled() > 0);
            Assert.Equal(expected == GameController.GameMode.DoubleCross ? 3 : 2, Sq.TrayCount);
        }

        [Fact]
        public void Job2_SettingsAreStoredAndObeyed()
        {
            // The directory is kept so that the relaunch at the end of the test reads the settings
            // this run saved.
            string dir = TestHost.NewDir();
            var host = TestHost.OnMenu(dir: dir);
            host.Click("ButtonDayNight");
            // A single click switches to day mode, whose camera background is plain white.
            Assert.Equal(Color.white, Camera.main.backgroundColor);
            // With the sound on a click plays the click sound; off (below), none.
            host.Click("ButtonMoreSettings");
            // While sound is on, the click spawns a child AudioSource named after the sound, which
            // is what this check looks for.
            Assert.Contains(AudioManager.Instance().GetComponentsInChildren<AudioSource>(), a => a.name == "buttonClicked_AudioSource");
            host.Wait(1f);
            var sound = GameObject.Find("ButtonSound").GetComponent<Button>();
            Assert.Equal("sound_on", sound.image.sprite.name);
            host.Click("ButtonSound");
            Assert.Equal("sound_off", sound.image.sprite.name);
            host.Click("ButtonMusic");
            host.Click("ButtonVibration");
            host.Click("ButtonSaveBattery");
            // Each of the three buttons flips exactly one GameData flag; battery saving is checked
            // separately below.
            Assert.True(Data.isSoundOff && Data.isMusicOff && Data.isVibrationOff);
            Assert.False(AudioManager.AudioSourceBackground().enabled);
            // Playing a sound while muted must spawn no "_AudioSource" child, even after a frame
            // has run.
            AudioManager.PlaySound(AudioManager.Instance().newBonus);
            host.Frames(1);
            Assert.DoesNotContain(AudioManager.Instance().GetComponentsInChildren<AudioSource>(), a => a.name.EndsWith("_AudioSource"));
            // Battery saving hides the background particles and the settings' title particles.
            Assert.True(GlobalServices.isSavingBattery);
            Assert.False(GlobalServices.shareInstance.particleBackground.activeSelf);
            Assert.False(Active("ParticleTitle"));
            // The prefs are read only after a pause, since that is when the settings are written;
            // each key must hold 1.
            host.Pause(); // the game saves on pause
            host.Resume();
            foreach (var key in new[] { "isSoundOff", "isMusicOff", "isVibrationOff", "KEY_SAVE_BATTERY", "key_is_day_mode" })
                Assert.Equal(1, PlayerPrefs.GetInt(key));
            host.Quit();

            TestHost.OnMenu(dir: dir);
            // On the second launch the stored flags are loaded again and keep both audio sources
            // disabled from the start.
            Assert.True(Data.isSoundOff && Data.isMusicOff);
            Assert.False(AudioManager.AudioSource().enabled);
            Assert.False(AudioManager.AudioSourceBackground().enabled);
        }

        [Fact]
        public void Job2_ChosenHexSkinIsStoredAndDrawn()
        {
            var host = TestHost.OnMenu();
            // After a hex game the menu's skin picker chooses the hex skin.
            host.Click("ButtonPlayHex");
            host.Click("ButtonClassic");
            host.Wait(1f);
            host.Click("ButtonPause");
            host.Wait(1f);
            host.Click("ButtonHome");
            host.Wait(2f);
            AssertMenu(host);
            host.Click("ButtonSettings");
            host.Click("ButtonSkin2");
            host.Click("ButtonBack");
            // Opened again, the picker keeps the hex skin (it selects the stored one on start).
            host.Click("ButtonSettings");
            host.Click("ButtonBack");
            // ButtonSkin2 stores index 2 under the hex key, and reopening the picker must leave
            // that value alone.
            Assert.Equal(2, PlayerPrefs.GetInt("key_skin_index_hex"));
            host.Click("ButtonPlayHex");
            host.Click("ButtonClassic");
            host.Wait(1f);
            // Placeholder sprites are named after their file: "Skin Shape/Hex/2_3" is "2_3".
            var sprites = UnityEngine.Object.FindObjectsOfType<TileHex>().Select(t => t.GetComponent<SpriteRenderer>().sprite.name).ToList();
            Assert.NotEmpty(sprites);
            // Every hex tile in the new game must use a skin-2 sprite, whose name begins "2_".
            Assert.All(sprites, n => Assert.StartsWith("2_", n));
        }

        [Fact]
        public void Job3_ShopIsUnpaidAndTheVideoRemovesAdsForAWhile()
        {
            var host = TestHost.OnMenu();
            // Unpaid purchases must change nothing: the hat count stays the same, ads stay on, and
            // neither the loading overlay nor the reward panel is left open.
            int hats = Data.numMagicHat;
            host.Click("ButtonShop");
            host.Wait(1f);
            // Restore is offered on Apple platforms only; Google Play restores on its own.
            Assert.False(Active("ButtonRestorePurchase"));
            host.Click("ButtonBuy3MagicHats");
            host.Wait(1f);
            host.Click("ButtonBuyRemoveAds");
            host.Wait(1f);
            Assert.Equal(hats, Data.numMagicHat);
            Assert.True(Data.isAdmobEnable);
            Assert.False(Active("CanvasLoading(Clone)"));
            Assert.False(CanvasShop.instance.panelReward.gameObject.activeSelf);

            host.Click("ButtonWatchAdsRemoveAds");
            host.Wait(2f);
            // The rewarded video switches ads off through the temporary flag only, and the panel
            // shows the countdown message.
            Assert.False(Data.isAdmobEnableTemp);
            Assert.StartsWith("Ads will appear in", TextIn("PanelRemoveAdsTemp", "TextMessage"));
        }

        /// <summary>The button hides after use (CanvasMainMenu.ButtonWatchAds), so a video closed early is its own launch.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Job4_WatchAVideoForHats(bool watchedToTheEnd)
        {
            var host = TestHost.OnMenu();
            int hats = Data.numMagicHat;
            var ads = GoogleMobileAdsDemoScript.instance;
            // This is a static switch; the finally turns it off again so that later tests get
            // rewarded videos even if an assert here fails.
            AdsStandIn.CloseWithoutReward = !watchedToTheEnd;
            try
            {
                host.Click("ButtonWatchAds");
                // The button hides as soon as it is clicked, before the video has run.
                Assert.False(Active("ButtonWatchAds"));
                host.Frames(2);
            }
            finally { AdsStandIn.CloseWithoutReward = false; }
            // GlobalServices took the reward on resume and cleared the flags.
            Assert.False(ads.didViewRewardAd);
            Assert.False(ads.didReceiveReward);
            if (!watchedToTheEnd)
            {
                host.Wait(4f);
                Assert.Equal(hats, Data.numMagicHat);
                return;
            }
            Claim(host);
            int won = Data.numMagicHat - hats;
            // The win has to lie within the remote-config range and match what the ads script says
            // it rewarded; for example, with a range of 2 to 5 and 4 recorded, 4 hats must have
            // been added.
            Assert.InRange(won, FirebaseRemoteConfig.magicHatMinReward, FirebaseRemoteConfig.magicHatMaxReward);
            Assert.Equal(ads.numHatsRewarded, won);
        }

        [Fact]
        public void Job5_FreeGiftIsGrantedAndTheCountdownStarts()
        {
            var host = TestHost.OnMenu();
            int hats = Data.numMagicHat;
            host.Click("ButtonGift");
            Claim(host);
            Assert.Equal(hats + FirebaseRemoteConfig.freeGiftValue, Data.numMagicHat);
            // The next gift time is stored as DateTime.ToBinary text; it must fall no more than
            // 0.1 h (six minutes) short of freeGiftTime hours from now.
            var next = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(ButtonGift.keyTime)));
            Assert.InRange((next - DateTime.Now).TotalHours, FirebaseRemoteConfig.freeGiftTime - 0.1, FirebaseRemoteConfig.freeGiftTime);
            // With freeGiftTime 3, the expected countdown prefix is "0" + "2" + ":59:", that is
            // "02:59:".
            Assert.StartsWith("0" + (FirebaseRemoteConfig.freeGiftTime - 1) + ":59:", TextIn("ButtonGift", "TextCountdown"));
        }

        [Fact]
        public void Job6_DailyModeUnlockedOpensTheIntroAndItsGame()
        {
            var host = TestHost.OnMenu();
            host.Click("ButtonPlayHex");
            host.Click("ButtonClassic");
            host.Wait(1f);
            // A hex score of 1100 unlocks it (GameControllerHex); the banner slides in and out.
            DailyModeButton.UnlockDailyMode();
            host.Frames(1);
            Assert.True(Active("MessageDailyModeUnlocked(Clone)"));
            host.Wait(4.5f);
            Assert.False(Active("MessageDailyModeUnlocked(Clone)"));
            host.Click("ButtonPause");
            host.Wait(1f);
            host.Click("ButtonHome");
            host.Wait(2f);
            host.Click("ButtonDailyMode");
            host.Wait(1f);
            // OK on the daily intro loads the square scene in DailyMode.
            host.Click("ButtonOKDailyIntro");
            host.Wait(1f);
            Assert.Equal(VersionConfig.SCENE_GAME_1010_NAME, host.SceneName);
            Assert.Equal(GameController.GameMode.DailyMode, GameController.gameMode);
        }

        [Fact]
        public void Job7_LeaderboardRateAndMoreGames()
        {
            var host = TestHost.OnMenu(() =>
            {
                // A saved GameData (its marker is the hat count) with a hex best of 1500.
                PlayerPrefs.SetInt("numMagicHat", 50);
                PlayerPrefs.SetInt("bestScoredHex", 1500);
            });
            host.Click("ButtonLeaderboard");
            host.Wait(1f);
            // The button signs the player in and posts the stored hex best to the hex classic
            // leaderboard, without leaving the loading overlay up.
            Assert.True(Social.localUser.authenticated);
            Assert.Equal(1500, Social.Scores[VersionConfig.KEYS_LEADERBOARD_HEX_CLASSIC]);
            Assert.False(Active("CanvasLoading(Clone)"));

            host.Click("ButtonRate");
            Assert.Contains(RateManager.GetCurrentPlatformStoreURL(), StandIn.OpenedUrls);
            // Rating opens the store URL for the platform and records 1 under the rated-us key.
            Assert.Equal(1, PlayerPrefs.GetInt(GlobalServices.KEY_DID_RATE_US));

            // The more-games entries come from Remote Config ("iconUrl&appId"); menu opened again.
            FirebaseRemoteConfig.moreGamesData = new[] { "https://example.com/icon.png&com.example.other" };
            // The menu scene is reloaded so that the more-games slots are built again from the new
            // remote data.
            UnityEngine.SceneManagement.SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
            host.Frames(3);
            host.Click("ButtonMoreGames0");
            Assert.Contains("market://details?id=com.example.other", StandIn.OpenedUrls);
        }

        [Fact]
        public void Job8_TutorialButtonLoadsTheSquareTutorial()
        {
            var host = TestHost.OnMenu();
            host.Click("ButtonTutorial");
            host.Wait(1f);
            Assert.Equal(VersionConfig.SCENE_GAME_1010_NAME, host.SceneName);
            // The tutorial runs inside the square scene, marked by the controller's flag and a
            // tutorial controller clone.
            Assert.True(GameController.instance.isTutorial);
            Assert.True(Active("TutorialNewController(Clone)"));
        }

        [Fact]
        public void Job9_BackKeyAsksAndYesQuits()
        {
            var host = TestHost.OnMenu();
            host.Key("escape");
            // "No" closes the exit dialog and the app carries on; only "Yes" followed by a couple
            // of frames requests the quit.
            host.Answer("No");
            Assert.False(StandIn.QuitRequested);
            host.Key("escape");
            host.Answer("Yes");
            host.Frames(2);
            Assert.True(StandIn.QuitRequested);
        }

        // ---------- Rules and branches ----------

        [Fact]
        public void GiftBeforeItsTimeShowsTheCountdownAndGrantsNothing()
        {
            // A next-gift time two hours ahead makes the countdown start at "01:59:" and gives the
            // button its disabled sprite.
            var host = TestHost.OnMenu(() => PlayerPrefs.SetString(ButtonGift.keyTime, DateTime.Now.AddHours(2).ToBinary().ToString()));
            string next = PlayerPrefs.GetString(ButtonGift.keyTime);
            int hats = Data.numMagicHat;
            Assert.StartsWith("01:59:", TextIn("ButtonGift", "TextCountdown"));
            Assert.Equal("gift_disable", GameObject.Find("ButtonGift").GetComponent<Button>().image.sprite.name);
            // With a video loaded the tap offers it instead; unrewarded, it grants nothing.
            AdsStandIn.CloseWithoutReward = true;
            host.Click("ButtonGift");
            host.Wait(3f);
            Assert.Equal(hats, Data.numMagicHat);
            Assert.False(Active("CanvasClaimReward(Clone)"));
            // An unrewarded video must neither grant hats, open the claim canvas, nor restart the
            // gift timer.
            Assert.Equal(next, PlayerPrefs.GetString(ButtonGift.keyTime));
        }

        [Fact]
        public void DailyModeLockedShowsTheMessageThatGoesAway()
        {
            var host = TestHost.OnMenu();
            host.Click("ButtonDailyMode");
            // While Daily Mode is locked, a tap shows only the locked message; the intro canvas
            // does not open.
            Assert.True(Active("MessageDailyModeLocked(Clone)"));
            Assert.False(Active("CanvasGameOverDailyModeIntro(Clone)"));
            host.Wait(4.5f);
            Assert.False(Active("MessageDailyModeLocked(Clone)"));
            AssertMenu(host);
        }

        [Fact]
        public void PaidPurchaseGrantsTheHatsThroughTheShopReward()
        {
            var host = TestHost.OnMenu();
            int hats = Data.numMagicHat;
            UnityEngine.Purchasing.BillingStandIn.PayForTests = true;
            host.Click("ButtonShop");
            host.Wait(1f);
            host.Click("ButtonBuy3MagicHats");
            host.Wait(1f);
            Assert.True(CanvasShop.instance.panelReward.gameObject.activeSelf);
            host.Wait(3f);
            host.Click("ButtonClaim");
            host.Wait(3f);
            Assert.Equal(hats + 3, Data.numMagicHat);
        }

        [Fact]
        public void BackKeyClosesTheSettingsBeforeAskingToExit()
        {
            var host = TestHost.OnMenu();
            host.Click("ButtonMoreSettings");
            host.Wait(1f);
            host.Key("escape");
            host.Wait(1f);
            // With settings open, escape closes them first: the settings instance is gone, no exit
            // dialog is open and no quit was requested.
            Assert.True(CanvasSetting.instance == null);
            Assert.Null(TheNextFlow.UnityPlugins.MobileNativePopups.OpenDialog);
            Assert.False(StandIn.QuitRequested);
        }

        [Fact]
        public void MoreGamesWithoutDataAreHidden()
        {
            TestHost.OnMenu();
            // Remote Config's default gives no game: no slot of the panel shows.
            Assert.Empty(GameObject.Find("MoreGamesContainer").GetComponentsInChildren<ButtonMoreGames>());
        }
    }
}
