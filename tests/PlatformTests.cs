using System.IO;
using Example;
using GoogleMobileAds.Api;
using GooglePlayGames;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs that rest on the engine stand-in, the tween replacements, the service stand-ins and the game's support
    /// classes, driven from the start's host: launches, panels, ads, purchases, alerts, cloud save, sound.
    /// </summary>
    public class PlatformTests
    {
        static GameData Data => GameData.GetSharedGamedata();

        /// <summary>A launch on that data directory past the first tutorial, on the main menu.</summary>
        static Host Menu(string dir = null, params string[] keys)
        {
            var host = new Host(dir ?? Directory.CreateTempSubdirectory("game-test-").FullName, 1);
            PlayerPrefs.SetInt("ShowTutorial", 1);
            foreach (var key in keys) PlayerPrefs.SetInt(key, 1);
            host.Frames(10);
            host.Wait(1f);
            Assert.Empty(StandIn.Exceptions);
            Assert.Equal(VersionConfig.SCENE_MAIN_MENU_NAME, host.SceneName);
            return host;
        }

        [Fact]
        public void TutorialKeyWrittenByTheGameMakesTheNextLaunchOpenTheMenu()
        {
            string dir = Directory.CreateTempSubdirectory("game-test-").FullName;
            var host = new Host(dir, 1);
            host.Frames(10);
            Assert.Equal(VersionConfig.SCENE_GAME_1010_NAME, host.SceneName);
            // The overlay's two pages, then the four guided exercises; the last one writes "ShowTutorial".
            host.Click("ButtonNext");
            host.Wait(0.5f);
            host.Click("ButtonNext");
            host.Wait(1f);
            PlayTutorial(host);
            Assert.True(PlayerPrefs.HasKey("ShowTutorial"));
            host.Quit();

            var second = new Host(dir, 1);
            second.Frames(10);
            Assert.Equal(VersionConfig.SCENE_MAIN_MENU_NAME, second.SceneName);
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>Each exercise: the item it asks for (rotate, make smaller) on the block, then the block onto its cell; a
        /// drag that misses is tried again.</summary>
        static void PlayTutorial(Host host)
        {
            var gc = GameController.instance;
            for (int guard = 0; guard < 8 && !PlayerPrefs.HasKey("ShowTutorial"); guard++)
            {
                var block = gc.tutorialBlock;
                Assert.NotNull(block);
                if (gc.stepTutorial == 2 || gc.stepTutorial == 3)
                {
                    host.Click(gc.stepTutorial == 2 ? "ButtonItemRotate" : "ButtonItemMakeSmall");
                    var p = Camera.main.WorldToScreenPoint(block.transform.position);
                    host.Tap(p.x, p.y);
                    host.Wait(1f);
                }
                var target = gc.stepTutorial == 1 ? new Vector2(3, 4) : gc.stepTutorial == 2 ? new Vector2(3, 3) : new Vector2(4, 4);
                DragTo(host, gc.tutorialBlock, (int)target.x, (int)target.y);
                host.Wait(Board.waitTime + 2f);
            }
        }

        /// <summary>Drags a tray block so that its top-left tile lands on board cell (i, j).</summary>
        static void DragTo(Host host, GameObject block, int i, int j)
        {
            var b = block.GetComponent<Block>();
            var board = GameController.instance.GetBoardMono();
            Vector3 cell = board.matrix[i, j].transform.position;
            var centre = cell + new Vector3(b.blockWidth / 2 - Board.tileWidth / 2, -(b.blockHeight / 2 - Board.tileHeight / 2));
            var lift = new Vector3(0, b.blockHeight * 0.5f + Board.tileHeight);
            var from = Camera.main.WorldToScreenPoint(b.posInBlockList);
            var to = Camera.main.WorldToScreenPoint(centre - lift);
            host.Drag(from.x, from.y, to.x, to.y);
        }

        [Fact]
        public void SettingsPanelSlidesInAndItsCloseTweenDestroysIt()
        {
            var host = Menu();
            host.Click("ButtonMoreSettings");
            var settings = CanvasSetting.instance;
            Assert.NotNull(settings);
            host.Wait(0.6f);
            // Shown: PanelMain has reached the screen's centre and the backdrop has faded in.
            Vector3 centre = Camera.main.WorldToScreenPoint(settings.panelMain.transform.position);
            Assert.Equal(540f, centre.x, 1f);
            Assert.Equal(960f, centre.y, 1f);
            Assert.Equal(0.9f, settings.panelBgr.GetComponent<Image>().color.a, 2);
            host.Click("ButtonCloseSetting");
            host.Wait(0.6f);
            // The hide sequence's callback destroys the canvas.
            Assert.True(settings == null);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void RewardedVideoFromTheMenuGrantsHatsOnResume()
        {
            var host = Menu();
            int hats = Data.numMagicHat;
            var ads = GoogleMobileAdsDemoScript.instance;
            host.Click("ButtonWatchAds");
            host.Frames(2);
            // GlobalServices took the reward on resume and cleared the flags.
            Assert.False(ads.didViewRewardAd);
            Assert.False(ads.didReceiveReward);
            int reward = ads.numHatsRewarded;
            Assert.InRange(reward, FirebaseRemoteConfig.magicHatMinReward, FirebaseRemoteConfig.magicHatMaxReward);
            host.Wait(4f);
            Assert.Equal(hats + reward, Data.numMagicHat);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void RewardedVideoClosedEarlyGrantsNothing()
        {
            var host = Menu();
            int hats = Data.numMagicHat;
            AdsStandIn.CloseWithoutReward = true;
            try
            {
                host.Click("ButtonWatchAds");
                host.Wait(4f);
            }
            finally { AdsStandIn.CloseWithoutReward = false; }
            Assert.Equal(hats, Data.numMagicHat);
            Assert.False(GoogleMobileAdsDemoScript.instance.didViewRewardAd);
        }

        static int BuyHatsInShop(Host host)
        {
            host.Click("ButtonShop");
            host.Wait(1f);
            Assert.NotNull(CanvasShop.instance);
            int hats = Data.numMagicHat;
            host.Click("ButtonBuy3MagicHats");
            host.Wait(1f);
            Assert.Null(CanvasLoading.instance);
            return hats;
        }

        [Fact]
        public void ShopPurchaseAnswersUnpaidAndGrantsNothing()
        {
            var host = Menu();
            int hats = BuyHatsInShop(host);
            Assert.Equal(hats, Data.numMagicHat);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ShopPurchaseGrantsHatsWhenBillingPays()
        {
            var host = Menu();
            BillingStandIn.PayForTests = true;
            int hats;
            try { hats = BuyHatsInShop(host); }
            finally { BillingStandIn.PayForTests = false; }
            Assert.Equal(hats + 3, Data.numMagicHat);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void RateWithoutInternetShowsTheAlertAndOpensNothing()
        {
            var host = Menu();
            StandIn.InternetReachable = false;
            host.Click("ButtonRate");
            Assert.Equal("No Internet Connection", MobileNativePopups.OpenDialog?.Title);
            host.Answer("OK");
            Assert.Null(MobileNativePopups.OpenDialog);
            Assert.Empty(StandIn.OpenedUrls);
            Assert.False(PlayerPrefs.HasKey(GlobalServices.KEY_DID_RATE_US));
        }

        static void GameOverInClassic(Host host)
        {
            host.Click("ButtonPlay1010");
            host.Wait(0.7f);
            host.Click("ButtonClassic");
            host.Wait(2f);
            Assert.Equal(VersionConfig.SCENE_GAME_1010_NAME, host.SceneName);
            GameController.instance.GameOver(false);
            host.Wait(1f);
        }

        [Fact]
        public void GameOverSavesTheGameToTheCloudSlotWhenSignedIn()
        {
            var host = Menu(null, "KEY_LOGGED_LEADERBOARD");
            Assert.True(Social.localUser.authenticated);
            Data.numMagicHat = 42;
            GameOverInClassic(host);
            byte[] slot = PlayGamesPlatform.CloudSlot.Read();
            Assert.NotNull(slot);
            Assert.Equal(42, new GameData(slot).numMagicHat);
        }

        [Fact]
        public void GameOverSavesNothingWhenSignedOut()
        {
            var host = Menu();
            Assert.False(Social.localUser.authenticated);
            GameOverInClassic(host);
            Assert.Null(PlayGamesPlatform.CloudSlot.Read());
        }

        [Fact]
        public void SoundToggleInSettingsMutesAndIsKeptForTheNextLaunch()
        {
            string dir = Directory.CreateTempSubdirectory("game-test-").FullName;
            var host = Menu(dir);
            host.Click("ButtonMoreSettings");
            host.Wait(0.6f);
            var sound = GameObject.Find("ButtonSound").GetComponent<Button>();
            Assert.Equal("sound_on", sound.image.sprite.name);
            host.Click("ButtonSound");
            Assert.True(Data.isSoundOff);
            Assert.False(AudioManager.AudioSource().enabled);
            Assert.Equal("sound_off", sound.image.sprite.name);
            host.Click("ButtonMusic");
            Assert.True(Data.isMusicOff);
            Assert.False(AudioManager.AudioSourceBackground().enabled);
            host.Pause(); // the game saves on pause
            host.Quit();

            Menu(dir);
            Assert.True(Data.isSoundOff);
            Assert.True(Data.isMusicOff);
            Assert.False(AudioManager.AudioSource().enabled);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
