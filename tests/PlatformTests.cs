using System.IO;
using Example;
using GoogleMobileAds.Api;
using GooglePlayGames;
using TheNextFlow.UnityPlugins;
using UnityEngine;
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

        /// <summary>The button hides after use (CanvasMainMenu.ButtonWatchAds), so this is its own launch.</summary>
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

        [Fact]
        public void ShopPurchaseAnswersUnpaidAndGrantsNothing()
        {
            var host = Menu();
            host.Click("ButtonShop");
            host.Wait(1f);
            Assert.NotNull(CanvasShop.instance);
            int hats = Data.numMagicHat;
            host.Click("ButtonBuy3MagicHats");
            host.Wait(1f);
            Assert.Null(CanvasLoading.instance);
            Assert.Equal(hats, Data.numMagicHat);
            Assert.False(CanvasShop.instance.panelReward.gameObject.activeSelf);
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
        public void GameOverSavesTheGameToTheCloudSlotOnlyWhenSignedIn()
        {
            string dir = Directory.CreateTempSubdirectory("game-test-").FullName;
            var host = Menu(dir);
            Assert.False(Social.localUser.authenticated);
            GameOverInClassic(host);
            Assert.Null(PlayGamesPlatform.CloudSlot.Read());
            host.Quit();

            // The next launch signs in by itself, as a player who signed in before.
            host = Menu(dir, "KEY_LOGGED_LEADERBOARD");
            Assert.True(Social.localUser.authenticated);
            Data.numMagicHat = 42;
            GameOverInClassic(host);
            byte[] slot = PlayGamesPlatform.CloudSlot.Read();
            Assert.NotNull(slot);
            Assert.Equal(42, new GameData(slot).numMagicHat);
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
