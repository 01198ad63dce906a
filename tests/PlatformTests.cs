using Example;
using GooglePlayGames;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs that rest on the engine stand-in, the tween replacements, the service stand-ins and the game's support
    /// classes, driven from the start's host: alerts, cloud save.
    /// </summary>
    public class PlatformTests : GameTests
    {
        static GameData Data => GameData.GetSharedGamedata();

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

        [Fact]
        public void GameOverSavesTheGameToTheCloudSlotOnlyWhenSignedIn()
        {
            string dir = TestHost.NewDir();
            var host = TestHost.OnMenu(dir: dir);
            Assert.False(Social.localUser.authenticated);
            ScreensTests.GameOverAfter(host, 10);
            Assert.Null(PlayGamesPlatform.CloudSlot.Read());
            host.Quit();

            // The next launch signs in by itself, as a player who signed in before.
            host = TestHost.OnMenu(() => PlayerPrefs.SetInt("KEY_LOGGED_LEADERBOARD", 1), dir: dir);
            Assert.True(Social.localUser.authenticated);
            Data.numMagicHat = 42;
            ScreensTests.GameOverAfter(host, 10);
            byte[] slot = PlayGamesPlatform.CloudSlot.Read();
            Assert.NotNull(slot);
            Assert.Equal(42, new GameData(slot).numMagicHat);
        }
    }
}
