using System.Globalization;
using System.IO;
using System.Linq;
using Example;
using JALBEVIK;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Issue 10 through the host: quests, spin wheel, level reward, ranking notices, new best, share, debug.</summary>
    public class ScreensTests : GameTests
    {
        static GameData Data => GameData.GetSharedGamedata();

        static bool Shown(Host host, string name)
        {
            try { host.Dump(name); return true; } catch (System.Exception) { return false; }
        }

        /// <summary>Runs frames until the object shows (at most max s), lets its show tween end, then clicks it.</summary>
        static void Tap(Host host, string name, float max = 10f)
        {
            WaitShown(host, name, max);
            host.Wait(0.4f);
            host.Click(name);
        }

        static void WaitShown(Host host, string name, float max = 10f)
        {
            for (float t = 0f; !Shown(host, name); t += 0.1f)
            {
                Assert.True(t < max, name + " never shown");
                host.Wait(0.1f);
            }
        }

        static string Text(Host host, string path) => host.Dump(path).Split('\n')[0];

        static int Number(Host host, string path) => int.Parse(Text(host, path).Split('"')[1]);

        /// <summary>The device's locale (the thread's culture) until disposed.</summary>
        sealed class Locale : System.IDisposable
        {
            readonly CultureInfo was = CultureInfo.CurrentCulture;
            public Locale(string name) { CultureInfo.CurrentCulture = new CultureInfo(name); }
            public void Dispose() { CultureInfo.CurrentCulture = was; }
        }

        /// <summary>The n-th row (from 1) of the open quest panel made from T's prefab, in list order.</summary>
        static Transform Row<T>(int n) where T : ItemQuest => CanvasQuest.instance.listItems.OfType<T>().ElementAt(n - 1).transform;

        /// <summary>The texts of a row's child and of what lies under it, as dump prints them.</summary>
        static string RowText(Transform row, string child) => string.Concat(row.Find(child).GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => "\"" + t.text.Replace("\n", "\\n") + "\""));

        /// <summary>Taps a row's button, as a click on it does.</summary>
        static void RowClick(Host host, Transform row, string button)
        {
            Assert.True(StandIn.Click(row.Find(button).gameObject));
            host.Frames(1);
        }

        /// <summary>From the menu: a classic game, Pause, Quests; the rows built.</summary>
        static void OpenQuests(Host host)
        {
            host.Click("ButtonPlayNow");
            host.Wait(2f);
            host.Click("ButtonPause");
            host.Wait(1f);
            host.Click("ButtonQuest");
            host.Wait(3f);
        }

        /// <summary>A classic game saved with that score, the board given as rows ('#' a tile), and three 2-wide bars.</summary>
        static void SaveGame(int points, string rows = "") => Sq.Save(GameController.GameMode.Classic, Sq.Rows(rows), points, Sq.Bar2, Sq.Bar2, Sq.Bar2);

        // A full board but for one 2-wide gap at (0,0)-(1,0) and singles that keep every line open.
        const string LastMove = "..###.####/##########/##########/##########/##########/.#########/##########/#.########/##########/##########";

        /// <summary>From the menu: a saved game whose last move (+2 points) ends it; "No thanks" to the continue offer.</summary>
        internal static void GameOverAfter(Host host, int points)
        {
            SaveGame(points, LastMove);
            Sq.Play(host);
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            Tap(host, "ButtonNo");
            host.Wait(2f);
            Assert.Equal(GameController.GameState.GameOver, GameController.gameState);
        }

        /// <summary>A spin of the open wheel: Stop once it shows, then the prize lands under the needle; returns the prize shown.</summary>
        static int Spin(Host host)
        {
            Tap(host, "ButtonStop");
            for (int i = 0; i < 600 && CanvasSpinWheel.instance.spinner.isRotating; i++) host.Frames(1);
            host.Wait(2f);
            // The prize piece's centre stops under the needle (straight up).
            float z = (CanvasSpinWheel.instance.spinner.resultPiece.transform.eulerAngles.z % 360f + 360f) % 360f;
            Assert.True(z < 1f || z > 359f, "prize piece at " + z + "°");
            return Number(host, "PanelReward/CanvasStar/TextNumStar");
        }

        // Job 1
        [Fact]
        public void Quests_MilestoneUnlocksWithPopup_PanelListsProgress_VideoRunsTimer()
        {
            var host = TestHost.Menu(("KEY_ITEM_NUM_DELETE", 49), ("KEY_NUM_STAR", 120));
            host.Click("ButtonPlayNow");
            host.Wait(2f);
            // The 50th delete: the milestone unlocks with CanvasQuestCompleted.
            host.Click("ButtonItemDelete");
            host.Wait(1f);
            host.Tap(540, 365);
            host.Wait(2f);
            Assert.Contains("You have deleted <color=white>50</color> blocks", Text(host, "CanvasQuestCompleted(Clone)/PanelMain/TextDescription"));
            host.Click("ButtonOK");
            host.Wait(1f);

            host.Click("ButtonPause");
            host.Wait(1f);
            host.Click("ButtonQuest");
            host.Wait(3f);
            Assert.Contains("Reach level\\n<color=white>30</color>", RowText(Row<ItemQuestUpgradeStar>(1), "TextDescription"));
            Assert.Contains("\"3.3%\"", RowText(Row<ItemQuestUpgradeStar>(1), "MiniProgressBar"));
            Assert.Contains("\"0%\"", RowText(Row<ItemQuestNormal>(1), "MiniProgressBar"));
            // Unlocked by the popup, the delete-50 block (row 28) is in use; the toggle takes it out.
            RowClick(host, Row<ItemQuestNormal>(28), "ButtonUse");
            Assert.False(Quest2DataList.getSharedInstance().IsUsing(27));
            // 120 stars reach "collect 100" (row 16): claimed, its block comes into use; 300 is not reached.
            Assert.False(Row<ItemQuestNormal>(17).Find("ButtonUse").gameObject.activeInHierarchy);
            Assert.Contains("\"40%\"", RowText(Row<ItemQuestNormal>(17), "MiniProgressBar"));
            RowClick(host, Row<ItemQuestNormal>(16), "ButtonUse");
            Assert.True(Quest2DataList.getSharedInstance().IsUsing(15));

            // Video quests: one video opens quest 1 for its time, quest 2 needs two.
            RowClick(host, Row<ItemQuestVideo>(1), "ButtonWatchAds");
            host.Wait(1f); // the next video loads
            RowClick(host, Row<ItemQuestVideo>(2), "ButtonWatchAds");
            host.Wait(2f);
            Assert.True(QuestTimeManager.instance.isQuest1Unlocked);
            Assert.Equal(2, PlayerPrefs.GetInt("KEY_UNLOCK_LIMIT"));
            Assert.Contains("\"02:59:5", RowText(Row<ItemQuestVideo>(1), "PanelTimer"));
            Assert.Contains("\"X1\"", RowText(Row<ItemQuestVideo>(2), "ButtonWatchAds"));
            Assert.False(QuestTimeManager.instance.isQuest2Unlocked);
        }

        // Job 1 in the modes whose quest rows are themed apart from Classic's (tile colours by quest
        // index), and in the hex game: Pause → Quests lists every row, Back closes it, play goes on.
        [Theory]
        [InlineData("ButtonPlay1010", "ButtonBombMode")]
        [InlineData("ButtonPlayHex", "ButtonClassic")]
        public void Quests_PanelListsEveryRowAndBackClosesIt(string play, string mode)
        {
            var host = TestHost.Menu();
            host.Click(play);
            host.Wait(0.7f);
            host.Click(mode);
            host.Wait(2f);
            host.Click("ButtonPause");
            host.Wait(1f);
            host.Click("ButtonQuest");
            host.Wait(2f);
            string panel = host.Dump("CanvasQuest(Clone)");
            Assert.Equal(35, panel.Split("[ItemQuestNormal]").Length - 1);
            // A quest video watched here counts for its quest, in either game.
            RowClick(host, Row<ItemQuestVideo>(1), "ButtonWatchAds");
            host.Wait(2f);
            Assert.Equal(1, PlayerPrefs.GetInt("KEY_QUEST1_CURRENT_PROGRESS"));
            host.Click("CanvasQuest(Clone)/PanelMain/ButtonBack");
            host.Wait(1f);
            Assert.False(Shown(host, "CanvasQuest(Clone)"));
            host.Click("ButtonClose");
            host.Wait(1f);
            Assert.Equal(GameController.GameState.Playing, play == "ButtonPlayHex" ? GameControllerHex.gameState : GameController.gameState);
        }

        // Video quests: the stars offered are ones the shape can still gain (every shape that could
        // take a fourth is full, so quest 3 has nothing to offer).
        [Fact]
        public void Quests_VideoRowsOfferNoMoreStarsThanTheShapeHasTiles()
        {
            var host = TestHost.Menu(("KEY_LIMIT_STAR_COUNT_SHAPE4", 4), ("KEY_LIMIT_STAR_COUNT_SHAPE5", 5), ("KEY_LIMIT_STAR_COUNT_SHAPE7", 5),
                ("KEY_LIMIT_STAR_COUNT_SHAPE8", 9), ("KEY_LIMIT_STAR_COUNT_SHAPE9", 4), ("KEY_LIMIT_STAR_COUNT_SHAPE10", 4));
            OpenQuests(host);
            Assert.All(CanvasQuest.instance.listItems.OfType<ItemQuestVideo>(),
                r => Assert.True(r.block.starCount <= r.block.renderMatrix.Cast<int>().Count(c => c >= 1), r.questType + ": " + r.block.starCount + " stars"));
        }

        // Every shape has two stars: quest 1, running, has no row; its timer goes on, and the next
        // row's video counts for that row's quest.
        [Fact]
        public void Quests_RunningQuestWithoutARow_NextRowsVideoCountsForItsQuest()
        {
            var host = TestHost.OnMenu(() =>
            {
                for (int i = 1; i <= 10; i++) PlayerPrefs.SetInt("KEY_LIMIT_STAR_COUNT_SHAPE" + i, i == 1 ? 1 : 2);
                PlayerPrefs.SetInt("KEY_QUEST1_CURRENT_PROGRESS", 1);
                PlayerPrefs.SetString("KEY_QUEST1_START_TIME", System.DateTime.Now.ToBinary().ToString());
            });
            OpenQuests(host);
            Assert.Empty(StandIn.Exceptions);
            Assert.Equal(QuestData.Quest.Quest2, CanvasQuest.instance.listItems.OfType<ItemQuestVideo>().First().questType);
            RowClick(host, Row<ItemQuestVideo>(1), "ButtonWatchAds");
            host.Wait(2f);
            Assert.Equal(1, PlayerPrefs.GetInt("KEY_QUEST2_CURRENT_PROGRESS"));
            Assert.Equal(0, PlayerPrefs.GetInt("KEY_QUEST3_CURRENT_PROGRESS"));
        }

        // A video quest whose time ran out while the app was in the background ends on resume.
        [Fact]
        public void Quests_TimeRunOutInTheBackgroundEndsTheQuestOnResume()
        {
            var host = TestHost.OnMenu(() =>
            {
                PlayerPrefs.SetInt("KEY_QUEST1_CURRENT_PROGRESS", 1);
                PlayerPrefs.SetString("KEY_QUEST1_START_TIME", System.DateTime.Now.AddHours(-2).ToBinary().ToString());
            });
            Assert.True(QuestTimeManager.instance.isQuest1Unlocked);
            host.Pause();
            // Two more hours pass: the start time lies three hours and more back.
            PlayerPrefs.SetString("KEY_QUEST1_START_TIME", System.DateTime.Now.AddHours(-4).ToBinary().ToString());
            host.Resume();
            host.Frames(1);
            Assert.False(QuestTimeManager.instance.isQuest1Unlocked);
        }

        // Game over: one continue offer and one game-over screen, whatever is tapped while they open or after a
        // popup over them (the 750-points milestone, whose OK resumes the game) is closed.
        [Fact]
        public void GameOver_TapsWhileItsScreensOpenStartNoSecondOne()
        {
            var host = TestHost.Menu();
            SaveGame(748, LastMove);
            Sq.Play(host);
            var left = Sq.Tray(1);
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            for (int i = 0; i < 40; i++) Sq.TapBlock(host, left);
            Tap(host, "ButtonNo");
            Tap(host, "CanvasQuestCompleted(Clone)/PanelMain/ButtonOK");
            for (int i = 0; i < 5; i++) Sq.TapBlock(host, left);
            host.Wait(10f);
            var roots = host.Dump().Split('\n');
            Assert.Single(roots, l => l.StartsWith("CanvasGameOver(Clone)"));
            Assert.DoesNotContain(roots, l => l.StartsWith("CanvasGameOverContinue"));
        }

        // Job 2, and its rule: within NEXT_SPIN a reopened wheel does not spin free.
        [Fact]
        public void SpinWheel_FreeSpinGrantsPrize_SpinAgainByVideo_ThenCountdown()
        {
            var host = TestHost.Menu();
            int hats = Data.numMagicHat;
            host.Click("ButtonWheel");
            int prize = Spin(host);
            Assert.True(prize > 0);
            Assert.Equal(CanvasSpinWheel.instance.spinner.resultPiece.value, prize);
            Assert.Equal(hats + prize, Data.numMagicHat);
            host.Click("ButtonClaim");
            // The first spin again is free, the next one is by video.
            for (int k = 0; k < 2; k++)
            {
                Tap(host, "ButtonSpinAgain");
                hats = Data.numMagicHat;
                prize = Spin(host);
                Assert.Equal(hats + prize, Data.numMagicHat);
                host.Click("ButtonClaim");
            }
            Tap(host, "ButtonNoThanks");
            host.Wait(1f);
            Assert.False(Shown(host, "CanvasSpinWheel(Clone)"));

            host.Click("ButtonWheel");
            host.Wait(2f);
            Assert.Contains("Next Turn:  00:59:5", Text(host, "TextTimeToNextFreeSpin"));
            Assert.False(CanvasSpinWheel.instance.spinner.isRotating);
            Assert.False(Shown(host, "ButtonStop"));
        }

        // Job 3: points raise the level; the level reward's x2 goes through a rewarded video (the free first x2 used).
        [Fact]
        public void LevelUp_ClaimX2ByVideoAddsTwiceTheReward()
        {
            var host = TestHost.Menu(("KEY_CURRENT_VALUE", 199), ("KEY_FIRST_TIME_CLAIM_X2", 1));
            SaveGame(0);
            Sq.Play(host);
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            int hats = Data.numMagicHat;
            GoogleMobileAds.Api.AdsStandIn.CloseWithoutReward = true;
            Tap(host, "ButtonClaimX2");
            GoogleMobileAds.Api.AdsStandIn.CloseWithoutReward = false;
            host.Wait(2f);
            Assert.Equal(hats, Data.numMagicHat);
            host.Click("ButtonClaimX2");
            host.Wait(3f);
            Assert.Equal(2, PlayerPrefs.GetInt("KEY_CURRENT_LEVEL"));
            Assert.Contains("Level 2", Text(host, "ProgressBarManager/ProgressBar/TextCurrentLevel"));
            int gained = Data.numMagicHat - hats;
            Assert.True(gained >= 20 && gained <= 60 && gained % 10 == 0, "gained " + gained);
        }

        // Job 3: the first x2 is free, so it is offered (scaled in) with no rewarded video loaded, and doubles the reward.
        [Fact]
        public void LevelUp_FreeFirstClaimX2ShowsWithNoVideoLoaded()
        {
            var host = TestHost.Menu(("KEY_CURRENT_VALUE", 199));
            SaveGame(0);
            Sq.Play(host);
            GoogleMobileAds.Api.RewardBasedVideoAd.Instance.Destroy(); // no video loads
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            host.Wait(4f);
            var level = CanvasLevelCompleted.instance;
            Assert.Equal(Vector3.one, level.btnClaimX2.transform.localScale);
            int hats = Data.numMagicHat;
            host.Click("ButtonClaimX2");
            Assert.Equal(hats + 2 * level.currentReward, Data.numMagicHat);
        }

        // Job 4: a best score in a higher ranking band: the notice, then the ranking with the player's medal. On a device
        // whose locale writes decimal commas, the top band's percent "0.1" of the remote config still reads as 0.1.
        [Fact]
        public void Ranking_NewBandBestShowsNoticeThenYourRanking()
        {
            using var locale = new Locale("de-DE");
            var host = TestHost.Menu();
            SaveGame(202999, LastMove);
            Sq.Play(host);
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            // 203001 points pass the top band's threshold (203000) in play: the congratulation.
            WaitShown(host, "CanvasShowRanking(Clone)");
            host.Wait(0.5f);
            Assert.Contains("You are in top 0,1%", host.Dump("CanvasShowRanking(Clone)"));
            Tap(host, "CanvasShowRanking(Clone)/PanelMain/ButtonOk");
            host.Wait(1f);
            Tap(host, "ButtonNo");
            host.Wait(2f);
            Assert.Equal(203001, Data.bestScored);
            Tap(host, "ButtonCheckItNow");
            host.Wait(3f);
            Assert.Contains("You are in top 0,1%", Text(host, "CanvasYourRanking(Clone)/PanelMain/TextDescription"));
            host.Click("CanvasYourRanking(Clone)/PanelMain/ButtonOk");
            host.Wait(1f);
            Assert.False(Shown(host, "CanvasYourRanking(Clone)"));
        }

        // Job 5: the new-best effect plays on the game-over screen and ends (FinishEffect).
        [Fact]
        public void NewBest_EffectPlaysAndFinishes()
        {
            var host = TestHost.Menu();
            GameOverAfter(host, 10);
            Assert.True(GameController.instance.isBeatHighScore);
            Assert.False(Shown(host, "CanvasShowNoti(Clone)")); // a new best in the same band: no notice
            Assert.True(Shown(host, "NewBestEffect(Clone)"));
            Assert.True(Shown(host, "CanvasGameOver(Clone)/PanelDark"));
            // The clip's event FinishEffect shows "new" and takes the dark panel away.
            WaitShown(host, "NewBestEffect(Clone)/TextNew");
            host.Wait(0.5f);
            Assert.False(Shown(host, "CanvasGameOver(Clone)/PanelDark"));
        }

        // Game over: while the review button is held the panel hides and the board shows; let go, it comes back.
        [Fact]
        public void GameOver_HeldReviewButtonShowsTheBoard()
        {
            var host = TestHost.Menu();
            GameOverAfter(host, 10);
            host.Press(540, 960);
            host.Wait(0.5f);
            Assert.False(Shown(host, "CanvasGameOver(Clone)/PanelMain"));
            Assert.Contains("| ##########", host.Dump("Game1010/Board"));
            host.Release();
            Assert.True(Shown(host, "CanvasGameOver(Clone)/PanelMain/ButtonReview"));
        }

        // Job 6: the game-over share buttons: a screenshot to the share sheet; the Facebook share earns its hats once.
        [Fact]
        public void Share_ScreenshotAndSocialReward()
        {
            var host = TestHost.Menu();
            GameOverAfter(host, 10);
            int shared = NativeShare.Shared.Count;
            host.Click("ButtonShare");
            host.Wait(1f);
            Assert.Equal(shared + 1, NativeShare.Shared.Count);
            Assert.True(File.Exists(NativeShare.Shared.Last().Files[0].Key));
            int hats = Data.numMagicHat;
            host.Click("ButtonShareFacebook");
            host.Pause();
            host.Resume();
            Assert.Equal(hats + FirebaseRemoteConfig.shareSocialReward, Data.numMagicHat);
            Assert.Equal(Data.numMagicHat.ToString(), Sq.GC.textNumMagicHat.text);
            // Not due again within a day.
            host.Click("ButtonShareFacebook");
            host.Pause();
            host.Resume();
            Assert.Equal(hats + FirebaseRemoteConfig.shareSocialReward, Data.numMagicHat);
        }

        // Job 7
        [Fact]
        public void Debug_LogLinesInCanvasDebug_LunarActionsRegistered()
        {
            var host = TestHost.Menu();
            CanvasDebug.LogMessage("hello from a test");
            Assert.Contains("hello from a test", Text(host, "CanvasDebug/TextDebug"));
            Assert.Contains("Close debug canvas", LunarConsolePlugin.LunarConsole.Actions);
            host.Click("CanvasDebug/ButtonClose");
            Assert.False(Shown(host, "CanvasDebug"));
            Assert.DoesNotContain("Close debug canvas", LunarConsolePlugin.LunarConsole.Actions);
        }
    }
}
