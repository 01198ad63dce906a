using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Mode = GameController.GameMode;

namespace Tests
{
    public class SquareTests : GameTests
    {
        // Job 1: drag, hover highlight, snap, rows+cols clear, score (the tiles placed plus 10/30/60/100 for
        // 1/2/3/4 lines cleared at once), invalid drop returns, tray refill.
        [Fact]
        public void ClassicDragHighlightClearScoreAndRefill()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Classic, Sq.Rows("..########/#/#/#/#/#/#/#/#/#"), 0, Sq.Bar2, Sq.One, Sq.One);
            Sq.Play(host);
            Assert.Equal(Mode.Classic, GameController.gameMode);
            Assert.Equal(17, Sq.Filled());

            // Invalid: onto filled cells; the block goes back to its slot.
            var bar = Sq.Tray(0);
            Sq.DragTo(host, bar, 5, 0);
            host.Wait(0.5f);
            Assert.Equal(3, Sq.TrayCount);
            Assert.Equal(bar.GetComponent<Block>().posInBlockList, bar.transform.position);

            // Hover over the gap: row 0 and column 0 would clear, their tiles are marked.
            Sq.Hover(bar, 0, 0);
            Assert.True(Sq.B.matrixFill[5, 0].GetComponentInChildren<SmileFace>() != null);
            Sq.Hover(bar, 0, 0, true);
            host.Wait(2f);
            Assert.Equal(0, Sq.Filled());
            Assert.Equal(2 + 30, Sq.GC.pointsScored);

            // The whole board is clear: a bonus hat is awarded first (input waits for it).
            host.Wait(3f);
            Sq.DragTo(host, Sq.Tray(0), 5, 5);
            host.Wait(0.5f);
            Assert.Equal(1, Sq.TrayCount);
            Sq.DragTo(host, Sq.Tray(0), 7, 7);
            host.Wait(1f);
            Assert.Equal(3, Sq.TrayCount);
            Assert.Equal(34, Sq.GC.pointsScored);
        }

        static readonly string NoMoveBoard = "..########/#..#######/##..######/###..#####/####..####/#####..###/######..##/#######..#/########../.#########";

        static int Bombs() => Enumerable.Range(0, 100).Select(k => Sq.B.matrixFill[k % 10, k / 10]).Where(t => t && t.GetComponent<Tile>().isHaveBomb).Select(t => t.GetComponent<Tile>().bombCount).Sum();

        static int IceTiles() => Sq.B.matrixFill.Cast<GameObject>().Count(t => t && t.tag == "TileIce");

        // Drags the first tray block that fits somewhere to the first cell where it fits; false if none fits.
        static bool PlaceAnywhere(Host host)
        {
            int w = Sq.B.matrixFill.GetLength(0);
            var moves = from GameObject b in Sq.GC.blockListMono.listBlocks from k in Enumerable.Range(0, w * w)
                        let v = new Vector2(k % w, k / w) where Sq.B.CheckBlockCanFillInBoardWithIndex(b.GetComponent<Block>().matrix, v) select (b, v);
            if (!moves.Any()) return false;
            var (block, cell) = moves.First();
            Sq.DragTo(host, block, (int)cell.x, (int)cell.y);
            host.Wait(1.2f);
            return true;
        }

        // Places blocks with no thought for lines until the game leaves Playing.
        static void PlayBadly(Host host, int maxMoves)
        {
            for (int m = 0; m < maxMoves && GameController.gameState == GameController.GameState.Playing; m++)
                if (!PlaceAnywhere(host)) host.Wait(1f);
        }

        // Job 1 (end): no move left → continue offer → No → game over, best score kept.
        [Fact]
        public void ClassicNoMoveOffersContinueThenGameOverKeepsBest()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Classic, NoMoveBoard.Split('/'), 500, Sq.One, Sq.Big, Sq.Big);
            Sq.Play(host);
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            host.Wait(3f);
            var offer = Sq.Find<CanvasGameOverContinue>();
            Assert.NotNull(offer);
            host.Click("ButtonNo");
            host.Wait(3f);
            Assert.Equal(GameController.GameState.GameOver, GameController.gameState);
            Assert.NotNull(CanvasGameOver.instance);
            Assert.Equal(501, Sq.Data.bestScored);
            Assert.Null(ProgressData.GetSharedProgressData().progressClassic);
        }

        // Job 2: bombs tick down on each move; every fifth move brings a new bomb.
        [Fact]
        public void BombTicksDownAndNewBombEveryFifthMove()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Bomb, Sq.Rows("9#"), 0, Sq.One, Sq.One, Sq.One);
            Sq.Play(host, "ButtonBombMode");
            Assert.True(Sq.GC.bombCanvas.activeSelf);
            Assert.Equal(9, Bombs());
            for (int k = 0; k < 5; k++)
                Assert.True(PlaceAnywhere(host));
            Assert.Equal(0, Sq.B.bombGenerateCount);
            Assert.Equal(2, Sq.B.matrixFill.Cast<GameObject>().Count(t => t && t.GetComponent<Tile>().isHaveBomb));
            Assert.Equal(4 + 9, Bombs());
        }

        // Job 2: a fifth move that empties the board leaves no tile to hold the new bomb; none is planted and play goes on.
        [Fact]
        public void BombFifthMoveClearingTheBoardPlantsNone()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Bomb, Sq.Rows(".#########"), 0, Sq.One, Sq.One, Sq.One);
            ProgressData.GetSharedProgressData().progressBomb.bombGenerateCount = 4;
            Sq.Play(host, "ButtonBombMode");
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            host.Wait(1f);
            Assert.Equal(0, Sq.Filled());
            Assert.Equal(0, Sq.B.bombGenerateCount);
        }

        // Job 3: Hard tops the tray up after every move.
        [Fact]
        public void HardRefillsTrayAfterEachMove()
        {
            var host = TestHost.Menu();
            Sq.Play(host, "ButtonHardMode");
            Assert.Equal(Mode.Hard, GameController.gameMode);
            var first = Sq.Tray(0);
            Sq.DragTo(host, first, 0, 0);
            host.Wait(1f);
            Assert.Equal(3, Sq.TrayCount);
            Assert.DoesNotContain(first, Sq.GC.blockListMono.listBlocks.Cast<GameObject>());
        }

        // Job 4: Rotate mode, a tap turns the block 90 degrees; a drag still places it.
        [Fact]
        public void RotateTapTurnsBlock()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Rotate, Sq.Rows(""), 0, new int[,] { { 1, 1, 1 } }, Sq.One, Sq.One);
            Sq.Play(host, "ButtonRotateMode");
            var block = Sq.Tray(0).GetComponent<Block>();
            Assert.Equal(1, block.matrix.GetLength(0));
            Sq.TapBlock(host, block.gameObject);
            host.Wait(0.5f);
            Assert.Equal(3, block.matrix.GetLength(0));
            Assert.Equal(1, block.matrix.GetLength(1));
            Sq.DragTo(host, block.gameObject, 0, 0);
            host.Wait(0.5f);
            Assert.Equal("###.......", Sq.Cells().Split('/')[0]);
        }

        // Job 6: Daily mode from its intro: 17 ice tiles; no move left ends it with CanvasGameOverDailyMode.
        [Fact]
        public void DailyModeIceAndNoMoveEnds()
        {
            var host = TestHost.Menu(("daily_mode_unlocked", 1));
            host.Click("ButtonDailyMode");
            host.Wait(1f);
            host.Click("ButtonOKDailyIntro");
            host.Wait(2f);
            Assert.Equal(Mode.DailyMode, GameController.gameMode);
            Assert.Equal(17, IceTiles());
            PlayBadly(host, 80);
            host.Wait(3f);
            Assert.True(Sq.Find<CanvasGameOverDailyMode>() != null, Sq.Cells() + GameController.gameState + Sq.TrayCount + string.Join(",", StandIn.Exceptions.Select(e => e.Message)));
            Assert.Null(Sq.Find<CanvasGameOverContinue>());
        }

        // Job 7: a star in a cleared line flies to the counter and adds a hat (the board is not all cleared, no bonus hat);
        // a star where a cleared row meets a cleared column counts once.
        [Fact]
        public void StarInClearedLineAddsHat()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Classic, Sq.Rows("........#./##*#####*./........../........#./........#./........#./........#./........#./........#./........#."),
                0, new[,] { { 0, 1 }, { 1, 1 } }, Sq.One, Sq.One);
            Sq.Play(host);
            int hats = Sq.Data.numMagicHat;
            Assert.True(Sq.B.matrixFill[8, 1].GetComponent<Tile>().isHaveStar);
            Sq.DragTo(host, Sq.Tray(0), 8, 1);
            host.Wait(3f);
            Assert.Equal(1, Sq.Filled());
            Assert.Equal(hats + 2, Sq.Data.numMagicHat);
            Assert.Equal(2, Statistics.GetNumStarCollected());
            Assert.Equal((hats + 2).ToString(), Sq.GC.textNumMagicHat.text);
        }

        // Job 7: a move that clears the whole board and passes a thousand points wins a hat for each; both popups land.
        [Fact]
        public void BoardClearedPastAThousandAddsTwoHats()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Classic, Sq.Rows("..########/#/#/#/#/#/#/#/#/#"), 970, Sq.Bar2, Sq.One, Sq.One);
            Sq.Play(host);
            int hats = Sq.Data.numMagicHat;
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            host.Wait(6f);
            Assert.Equal(hats + 2, Sq.Data.numMagicHat);
            Assert.Null(Sq.Find<MagicHatAdd>());
        }

        // Job 8: items for their price; pressing again cancels; too few hats opens the shop.
        [Fact]
        public void ItemsDeleteMakeSmallRotate()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Classic, Sq.Rows(""), 0, Sq.Big, Sq.Big, new int[,] { { 1, 1, 1 } });
            Sq.Play(host);
            int hats = Sq.Data.numMagicHat = 100;

            host.Click("ButtonItemDelete");
            host.Click("ButtonItemDelete");
            host.Wait(0.5f);
            Assert.False(Sq.GC.canDeleteBlock);
            host.Click("ButtonItemDelete");
            host.Wait(0.5f);
            Sq.TapBlock(host, Sq.Tray(0));
            host.Wait(1.5f);
            Assert.Equal(2, Sq.TrayCount);
            Assert.Equal(hats - 5, Sq.Data.numMagicHat);

            host.Click("ButtonItemMakeSmall");
            host.Wait(0.5f);
            Sq.TapBlock(host, Sq.Tray(0));
            host.Wait(1.5f);
            Assert.True(Sq.Tray(0).GetComponent<Block>().IsSmallBlock() || Sq.Tray(1).GetComponent<Block>().IsSmallBlock());
            Assert.Equal(hats - 35, Sq.Data.numMagicHat);

            var bar = Sq.GC.blockListMono.listBlocks.Cast<GameObject>().First(b => b.GetComponent<Block>().matrix.Length == 3);
            int w = bar.GetComponent<Block>().matrix.GetLength(0);
            host.Click("ButtonItemRotate");
            host.Wait(0.5f);
            Sq.TapBlock(host, bar);
            host.Wait(0.5f);
            Assert.True(w != bar.GetComponent<Block>().matrix.GetLength(0));
            host.Click("ButtonItemRotate");
            host.Wait(0.5f);
            Assert.Equal(hats - 55, Sq.Data.numMagicHat);

            Sq.Data.numMagicHat = 3;
            host.Click("ButtonItemMakeSmall");
            host.Wait(1f);
            Assert.NotNull(CanvasBuyMagicHat.instance);
        }

        // Job 9: the free first continue, a rewarded video once it is used, or 50 hats clear a 4x4 area and play goes on.
        [Theory]
        [InlineData(false, "ButtonContinue", 60)]
        [InlineData(true, "ButtonContinue", 60)]
        [InlineData(true, "ButtonUseStar", 10)]
        public void ContinueClearsFourByFour(bool freeContinueUsed, string button, int hatsLeft)
        {
            // Utilities.IsFirstTimeContinue: the free continue is there while the key is unset.
            var host = freeContinueUsed ? TestHost.Menu(("KEY_FIRST_TIME_CONTINUE", 1)) : TestHost.Menu();
            Sq.Save(Mode.Classic, NoMoveBoard.Split('/'), 0, Sq.One, Sq.Big, Sq.Big);
            Sq.Play(host);
            Sq.Data.numMagicHat = 60;
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            host.Wait(3f);
            int before = Sq.Filled();
            host.Click(button);
            host.Wait(5f);
            Assert.Equal(hatsLeft, Sq.Data.numMagicHat);
            Assert.Null(Sq.Find<CanvasGameOverContinue>());
            Assert.True(before - Sq.Filled() >= 14);
            Assert.False(Sq.GC.isRunningEffect);
            Assert.Equal(GameController.GameState.Playing, GameController.gameState);
            Assert.True(PlaceAnywhere(host));
            Assert.Equal(1, Sq.TrayCount);
        }

        // Job 10: the first-launch tutorial, four guided steps; then "ShowTutorial" is written and the next start opens the menu.
        [Fact]
        public void FirstLaunchTutorialThenMenu()
        {
            var host = TestHost.New();
            string dir = Application.persistentDataPath;
            host.Frames(10);
            host.Wait(1f);
            host.Click("ButtonNext");
            host.Wait(1f);
            host.Click("ButtonPlay");
            host.Wait(1.5f);
            int[][] targets = { new[] { 4, 4 }, new[] { 3, 4 }, new[] { 3, 3 }, new[] { 4, 4 } };
            for (int step = 0; step < 4; step++)
            {
                Assert.Equal(step, Sq.GC.stepTutorial);
                if (step == 2 || step == 3)
                {
                    host.Click(step == 2 ? "ButtonItemRotate" : "ButtonItemMakeSmall");
                    host.Wait(0.5f);
                    Sq.TapBlock(host, Sq.GC.tutorialBlock);
                    host.Wait(1.5f);
                }
                Sq.DragTo(host, Sq.GC.tutorialBlock, targets[step][0], targets[step][1]);
                host.Wait(4f);
            }
            Assert.False(Sq.GC.isTutorial);
            Assert.True(PlayerPrefs.HasKey("ShowTutorial"));
            Assert.Equal(3, Sq.TrayCount);
            host.Quit();
            host = new Host(dir, 1);
            host.Frames(10);
            host.Wait(1f);
            Assert.Equal(VersionConfig.SCENE_MAIN_MENU_NAME, host.SceneName);
        }

        // Job 12: pause → restart clears the game; pause → home goes to the menu.
        [Fact]
        public void PauseRestartAndHome()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Classic, Sq.Rows("#####"), 120, Sq.One, Sq.One, Sq.One);
            Sq.Play(host);
            host.Click("ButtonPause");
            host.Wait(1f);
            Assert.Equal(GameController.GameState.Pause, GameController.gameState);
            host.Click("ButtonRestart");
            host.Wait(3f);
            Assert.Equal(0, Sq.Filled());
            Assert.Equal(0, Sq.GC.pointsScored);
            Assert.Equal(GameController.GameState.Playing, GameController.gameState);
            host.Click("ButtonPause");
            host.Wait(1f);
            host.Click("ButtonHome");
            host.Wait(3f);
            Assert.Equal(VersionConfig.SCENE_MAIN_MENU_NAME, host.SceneName);
        }

        // Job 12: quit and start again with the same data: board, tray, score, level bar and bombs of that mode come back.
        [Fact]
        public void QuitAndRestartRestoresBombGame()
        {
            var host = TestHost.Menu();
            string dir = Application.persistentDataPath;
            Sq.Save(Mode.Bomb, Sq.Rows("7#"), 0, Sq.Bar2, Sq.One, Sq.Big);
            Sq.Play(host, "ButtonBombMode");
            Sq.DragTo(host, Sq.Tray(0), 4, 4);
            host.Wait(1f);
            string cells = Sq.Cells();
            int points = Sq.GC.pointsScored;
            int toNextLevel = JALBEVIK.ProgressBarManager.instance.GetValueToReachNextLevel();
            var tray = Sq.GC.blockListMono.listBlocks.Cast<GameObject>().Select(b => b.GetComponent<Block>().matrix.Length).ToArray();
            host.Quit();

            host = new Host(dir, 1);
            host.Frames(10);
            host.Wait(1f);
            Sq.Play(host, "ButtonBombMode");
            Assert.Equal(cells, Sq.Cells());
            Assert.Equal(points, Sq.GC.pointsScored);
            Assert.Equal(toNextLevel, JALBEVIK.ProgressBarManager.instance.GetValueToReachNextLevel());
            Assert.Equal(6, Bombs());
            Assert.Equal(tray, Sq.GC.blockListMono.listBlocks.Cast<GameObject>().Select(b => b.GetComponent<Block>().matrix.Length).ToArray());
        }

        // The placement that clears the most ice, then most lines, then lies most on lines with ice.
        static bool PlaceForIce(Host host)
        {
            var f = Sq.B.matrixFill;
            int w = f.GetLength(0);
            System.Func<int, int, bool> ice = (i, j) => f[i, j] && f[i, j].tag == "TileIce";
            var moves = from GameObject b in Sq.GC.blockListMono.listBlocks let m = b.GetComponent<Block>().matrix
                        from k in Enumerable.Range(0, w * w) let x = k % w let y = k / w
                        where Sq.B.CheckBlockCanFillInBoardWithIndex(m, new Vector2(x, y))
                        let full = new System.Func<int, int, bool>((i, j) => f[i, j] || (i >= x && j >= y && i - x < m.GetLength(0) && j - y < m.GetLength(1) && m[i - x, j - y]))
                        select (b, x, y, score: Enumerable.Range(0, w).Sum(n =>
                        {
                            int iceRow = Enumerable.Range(0, w).Count(i => ice(i, n)), iceCol = Enumerable.Range(0, w).Count(j => ice(n, j));
                            int row = Enumerable.Range(0, w).Count(i => full(i, n)), col = Enumerable.Range(0, w).Count(j => full(n, j));
                            return (row == w ? 1000 * iceRow + 50 : 0) + (col == w ? 1000 * iceCol + 50 : 0) + (iceRow > 0 ? row : 0) + (iceCol > 0 ? col : 0);
                        }));
            if (!moves.Any()) return false;
            var best = moves.OrderByDescending(mv => mv.score).First();
            Sq.DragTo(host, best.b, best.x, best.y);
            host.Wait(1.5f);
            return true;
        }

        // Job 6 (win): clearing every ice tile wins; a gift is picked and hats are added. The blocks are
        // random and a daily game is played once a day, so a lost one is followed by another player's
        // (another seed).
        [Fact]
        public void DailyModeClearingIceWinsGift()
        {
            Host host = null;
            for (int seed = 1; seed <= 12 && (host == null || Sq.Find<CanvasGameOverWonDailyMode>() == null); seed++)
            {
                host = TestHost.OnMenu(() => PlayerPrefs.SetInt("daily_mode_unlocked", 1), seed);
                host.Click("ButtonDailyMode");
                host.Wait(1f);
                host.Click("ButtonOKDailyIntro");
                host.Wait(2f);
                for (int m = 0; m < 200 && GameController.gameState == GameController.GameState.Playing; m++)
                    if (!PlaceForIce(host)) break;
                host.Wait(3f);
            }
            Assert.Equal(0, IceTiles());
            Assert.NotNull(Sq.Find<CanvasGameOverWonDailyMode>());
            int hats = Sq.Data.numMagicHat;
            host.Click("ButtonGift1");
            host.Wait(5f);
            Assert.True(Sq.Data.numMagicHat > hats);
        }

        // Rules: a drop hanging over the board's edge returns the block; a block that still fits keeps the game going.
        [Fact]
        public void OffBoardDropReturnsAndGameOverOnlyWhenNothingFits()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Classic, NoMoveBoard.Split('/'), 0, Sq.One, Sq.One, Sq.Big);
            Sq.Play(host);
            string cells = Sq.Cells();
            Sq.DragTo(host, Sq.Tray(2), 8, 8);
            host.Wait(1f);
            Assert.Equal(cells, Sq.Cells());
            Assert.Equal(3, Sq.TrayCount);
            Sq.DragTo(host, Sq.Tray(0), 0, 0);
            host.Wait(3f);
            Assert.Null(Sq.Find<CanvasGameOverContinue>());
            Sq.DragTo(host, Sq.Tray(0), 1, 0);
            host.Wait(3f);
            Assert.NotNull(Sq.Find<CanvasGameOverContinue>());
        }

        // Rules: a bomb that reaches 0 explodes and ends the game (no continue offer).
        [Fact]
        public void BombExplosionEndsGame()
        {
            var host = TestHost.Menu();
            Sq.Save(Mode.Bomb, Sq.Rows("1#"), 0, Sq.One, Sq.One, Sq.One);
            Sq.Play(host, "ButtonBombMode");
            Sq.DragTo(host, Sq.Tray(0), 5, 5);
            host.Wait(4f);
            Assert.Equal(GameController.GameState.GameOver, GameController.gameState);
            Assert.True(CanvasGameOver.instance.isBombExplode);
            Assert.Null(Sq.Find<CanvasGameOverContinue>());
        }
    }
}
