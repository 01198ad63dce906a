using System.IO;
using System.Linq;
using Example;
using JALBEVIK;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ScreensTests
    {
        static GameData Data => GameData.GetSharedGamedata();

        static Host Menu()
        {
            var host = TestHost.New();
            PlayerPrefs.SetInt("ShowTutorial", 1);
            host.Frames(10);
            host.Wait(1f);
            Assert.Equal(VersionConfig.SCENE_MAIN_MENU_NAME, host.SceneName);
            return host;
        }

        /// <summary>Runs frames until the object is active (at most max seconds), then clicks it.</summary>
        static void Tap(Host host, string name, float max = 10f)
        {
            for (float t = 0f; !Shown(host, name); t += 0.1f)
            {
                if (t >= max) File.WriteAllText("/tmp/scr/fail.txt", host.Dump());
                Assert.True(t < max, name + " never shown");
                host.Wait(0.1f);
            }
            host.Wait(0.4f); // its show tween ends, it turns interactable
            host.Click(name);
        }

        static bool Shown(Host host, string name)
        {
            try { host.Dump(name); return true; } catch (System.Exception) { return false; }
        }

        static string Text(Host host, string path) => host.Dump(path).Split('\n')[0];

        /// <summary>A spin from the opened wheel: Stop once the button shows, then the prize lands.</summary>
        static int Spin(Host host)
        {
            Tap(host, "ButtonStop");
            for (int i = 0; i < 600 && CanvasSpinWheel.instance.spinner.isRotating; i++) host.Frames(1);
            host.Wait(2f);
            return int.Parse(Text(host, "PanelReward/CanvasStar/TextNumStar").Split('"')[1]);
        }

        [Fact]
        public void SpinWheel_FreeSpinGrantsPrize_ThenCountdown_ThenSpinAgainByVideo()
        {
            var host = Menu();
            var log = new StringWriter(); System.Console.SetOut(log); host.Out = log;
            try {
            int hats = Data.numMagicHat;
            host.Click("ButtonWheel");
            int prize = Spin(host);
            Assert.Equal(hats + prize, Data.numMagicHat);
            Assert.True(PlayerPrefs.HasKey(Constants.KEY_LAST_TIME_SPIN));
            host.Click("ButtonClaim");
            // The first spin again is free; the second goes through a rewarded video.
            Tap(host, "ButtonSpinAgain");
            hats = Data.numMagicHat;
            prize = Spin(host);
            Assert.Equal(hats + prize, Data.numMagicHat);
            host.Click("ButtonClaim");
            Tap(host, "ButtonSpinAgain");
            hats = Data.numMagicHat;
            prize = Spin(host);
            Assert.Equal(hats + prize, Data.numMagicHat);
            host.Click("ButtonClaim");
            Tap(host, "ButtonNoThanks");
            host.Wait(1f);
            Assert.Null(Object.FindObjectOfType<CanvasSpinWheel>());
            // Reopened within NEXT_SPIN: no free spin, the countdown runs.
            host.Click("ButtonWheel");
            host.Wait(2f);
            Assert.Contains("Next Turn:  00:59:5", Text(host, "TextTimeToNextFreeSpin"));
            Assert.False(CanvasSpinWheel.instance.spinner.isRotating);
            Assert.Empty(StandIn.Exceptions);
            } finally { File.WriteAllText("/tmp/scr/log.txt", log.ToString()); }
        }

        /// <summary>Drags tray block k so that its top-left tile lands on board cell (i, j).</summary>
        static void Place(Host host, int k, int i, int j)
        {
            var b = ((GameObject)GameController.instance.blockListMono.listBlocks[k]).GetComponent<Block>();
            Vector3 cell = GameController.instance.GetBoardMono().matrix[i, j].transform.position;
            var to = cell + new Vector3(b.blockWidth / 2 - Board.tileWidth / 2, -(b.blockHeight / 2 - Board.tileHeight / 2) - b.blockHeight * 0.5f - Board.tileHeight);
            Vector3 a = Camera.main.WorldToScreenPoint(b.posInBlockList), c = Camera.main.WorldToScreenPoint(to);
            host.Drag(a.x, a.y, c.x, c.y);
        }

        /// <summary>A saved classic game with that score and an empty board (continued by Play).</summary>
        static void SaveGame(int points)
        {
            var one = new int[,] { { 1 }, { 1 } };
            var p = new GameProgress1010 { matrix = new TileData[10, 10], pointsScored = points };
            p.blockList = new[] { one, one, one }.Select(m => new BlockData { matrix = m, blockColor = 2, matrixStar = new int[2, 1] }).ToArray();
            var old = GameController.gameMode;
            GameController.gameMode = GameController.GameMode.Classic;
            ProgressData.SaveGameProgress1010(p);
            GameController.gameMode = old;
        }

        static void Play(Host host)
        {
            host.Click("ButtonPlay1010");
            host.Wait(0.7f);
            host.Click("ButtonClassic");
            host.Wait(2f);
            Assert.Equal(VersionConfig.SCENE_GAME_1010_NAME, host.SceneName);
        }

        [Fact]
        public void Explore()
        {
            var host = Menu();
            var log = new StringWriter(); System.Console.SetOut(log); host.Out = log;
            try {
            SaveGame(249);
            Play(host);
            Place(host, 0, 0, 0);
            host.Wait(3f);
            log.WriteLine("PTS " + GameController.instance.pointsScored); log.WriteLine(host.Dump("CanvasMainGame"));
            host.Click("ButtonOk");
            host.Wait(2f);
            log.WriteLine(host.Dump("CanvasShowNoti(Clone)"));
            host.Click("ButtonCheckItNow");
            host.Wait(4f);
            log.WriteLine("BEST " + Data.bestScored);
            log.WriteLine(host.Dump("CanvasYourRanking(Clone)"));
            host.Click("ButtonOk");
            host.Wait(2f);
            log.WriteLine(host.Dump());
            } finally { File.WriteAllText("/tmp/scr/x.txt", log.ToString()); }
        }
    }
}
