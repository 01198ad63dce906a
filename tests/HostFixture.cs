using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Mode = GameController.GameMode;

// The engine stand-in is static (one world at a time), so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Every test class: at its end, each job has run without an exception thrown by the game.</summary>
    public abstract class GameTests : System.IDisposable
    {
        public void Dispose() => Assert.Empty(StandIn.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + e.StackTrace));
    }

    public static class TestHost
    {
        /// <summary>A fresh, empty data directory.</summary>
        public static string NewDir()
        {
            return Directory.CreateTempSubdirectory("game-test-").FullName;
        }

        /// <summary>A host on a fresh, empty data directory (a first launch), seed 1 unless given.</summary>
        public static Host New(int seed = 1)
        {
            return new Host(NewDir(), seed);
        }

        /// <summary>
        /// A later launch, after the first tutorial has ended (it writes "ShowTutorial"), so the
        /// loader opens the main menu; <paramref name="prefs"/> may store more of what earlier
        /// runs left in PlayerPrefs. On <paramref name="dir"/> (a fresh one unless given). Runs
        /// until the menu has started, and checks that it has, with nothing thrown.
        /// </summary>
        public static Host OnMenu(System.Action prefs = null, int seed = 1, string dir = null)
        {
            dir = dir ?? NewDir();
            StandIn.Reset(dir, seed);
            PlayerPrefs.SetInt("ShowTutorial", 1);
            prefs?.Invoke();
            var host = new Host(dir, seed);
            host.Frames(10);
            host.Wait(1f);
            Assert.Empty(StandIn.Exceptions);
            Assert.Equal(VersionConfig.SCENE_MAIN_MENU_NAME, host.SceneName);
            return host;
        }

        /// <summary>OnMenu with these PlayerPrefs ints left by earlier runs.</summary>
        public static Host Menu(params (string key, int value)[] prefs)
        {
            return OnMenu(() =>
            {
                foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
            });
        }
    }

    // Drives the square game through the host: menu buttons, drags of tray blocks onto board cells.
    static class Sq
    {
        public static GameController GC => GameController.instance;
        public static Board B => GC.GetBoardMono();
        public static GameData Data => GameData.GetSharedGamedata();

        // Menu → size button → mode button of CanvasNewGame → the square game.
        public static void Play(Host host, string mode = "ButtonClassic", string size = "ButtonPlay1010")
        {
            host.Click(size);
            host.Wait(0.7f);
            host.Click(mode);
            host.Wait(2f);
            Assert.Equal(VersionConfig.SCENE_GAME_1010_NAME, host.SceneName);
        }

        // Saves a game of that mode, as a quit would ('#' tile, '*' tile with star, digit: bomb count).
        public static void Save(Mode mode, string[] rows, int points, params int[][,] tray)
        {
            var p = new GameProgress1010 { matrix = new TileData[10, 10], pointsScored = points };
            for (int j = 0; j < 10; j++)
                for (int i = 0; i < 10; i++)
                    if (rows[j][i] != '.')
                        p.matrix[i, j] = new TileData(1) { isHaveStar = rows[j][i] == '*', bombCount = char.IsDigit(rows[j][i]) ? rows[j][i] - '0' : 0 };
            p.blockList = tray.Select(m => new BlockData { matrix = m, blockColor = 2, matrixStar = new int[m.GetLength(0), m.GetLength(1)] }).ToArray();
            var old = GameController.gameMode;
            GameController.gameMode = mode;
            ProgressData.SaveGameProgress1010(p);
            GameController.gameMode = old;
        }

        public static string[] Rows(string pattern) => pattern.Split('/').Concat(Enumerable.Repeat("", 10)).Take(10).Select(r => r.PadRight(10, '.')).ToArray();

        public static string Cells() => string.Join("/", Enumerable.Range(0, B.matrixFill.GetLength(1)).Select(j =>
            new string(Enumerable.Range(0, B.matrixFill.GetLength(0)).Select(i => B.matrixFill[i, j] ? '#' : '.').ToArray())));

        public static int Filled() => Cells().Count(c => c == '#');
        public static GameObject Tray(int k) => (GameObject)GC.blockListMono.listBlocks[k];
        public static int TrayCount => GC.blockListMono.listBlocks.Count;
        public static Vector3 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        // Screen points of a drag that lands the block's top-left tile on cell (i, j).
        public static (Vector3 from, Vector3 to) DragPoints(GameObject block, int i, int j)
        {
            // The drag lifts the block by half its height plus a tile (GameController.TouchBegan).
            var b = block.GetComponent<Block>();
            var centre = B.matrix[i, j].transform.position + new Vector3(b.blockWidth / 2 - Board.tileWidth / 2, Board.tileHeight / 2 - b.blockHeight / 2);
            return (Screen(b.posInBlockList), Screen(centre - new Vector3(0, b.blockHeight * 0.5f + Board.tileHeight)));
        }

        public static void DragTo(Host host, GameObject block, int i, int j)
        {
            var (a, b) = DragPoints(block, i, j);
            host.Drag(a.x, a.y, b.x, b.y);
        }

        // Touches the block and moves it over cell (i, j); released by the next call with release.
        public static void Hover(GameObject block, int i, int j, bool release = false)
        {
            var (a, b) = DragPoints(block, i, j);
            if (release) { StandIn.SetTouch(0, b, TouchPhase.Ended); StandIn.Frame(); StandIn.ClearTouches(); return; }
            StandIn.SetTouch(0, a, TouchPhase.Began); StandIn.Frame();
            for (int k = 1; k <= 5; k++) { StandIn.SetTouch(0, Vector3.Lerp(a, b, k / 5f), TouchPhase.Moved); StandIn.Frame(); }
        }

        public static void TapBlock(Host host, GameObject block)
        {
            var p = Screen(block.transform.position);
            host.Tap(p.x, p.y);
        }

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        public static readonly int[,] One = { { 1 } };
        public static readonly int[,] Bar2 = { { 1 }, { 1 } };      // two wide
        public static readonly int[,] Big = { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } };
    }
}
