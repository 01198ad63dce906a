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

        [Fact]
        public void SettingsPanelSlidesInAndItsCloseTweenDestroysIt()
        {
            var host = TestHost.OnMenu();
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

        /// <summary>The button hides after use (CanvasMainMenu.ButtonWatchAds), so this is its own launch.</summary>
        [Fact]
        public void RewardedVideoClosedEarlyGrantsNothing()
        {
            var host = TestHost.OnMenu();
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
        public void RateWithoutInternetShowsTheAlertAndOpensNothing()
        {
            var host = TestHost.OnMenu();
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
            Sq.Play(host);
            GameController.instance.GameOver(false);
            host.Wait(1f);
        }

        [Fact]
        public void GameOverSavesTheGameToTheCloudSlotOnlyWhenSignedIn()
        {
            string dir = TestHost.NewDir();
            var host = TestHost.OnMenu(dir: dir);
            Assert.False(Social.localUser.authenticated);
            GameOverInClassic(host);
            Assert.Null(PlayGamesPlatform.CloudSlot.Read());
            host.Quit();

            // The next launch signs in by itself, as a player who signed in before.
            host = TestHost.OnMenu(() => PlayerPrefs.SetInt("KEY_LOGGED_LEADERBOARD", 1), dir: dir);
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
            string dir = TestHost.NewDir();
            var host = TestHost.OnMenu(dir: dir);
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

            TestHost.OnMenu(dir: dir);
            Assert.True(Data.isSoundOff);
            Assert.True(Data.isMusicOff);
            Assert.False(AudioManager.AudioSource().enabled);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
