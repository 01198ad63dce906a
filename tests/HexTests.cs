/*
 * Drives the hex game from the main menu through a Host. StartHex can seed the shared progress
 * data with a saved board and tray, then clicks into the hex scene and mode. Tests drag, tap and
 * click at screen points computed from world positions. They read results back from
 * GameControllerHex.instance, the board's fill matrix, the tray list and the score label. The
 * helpers share one coordinate scheme: cube hex cells of a radius-4 board, stored in 9x9 matrices
 * with offset 4 and compared as "q,r" strings. Inputs are followed by Waits so animations and
 * popups settle before state is read.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = GameController.GameMode;

namespace Tests
{
    /// <summary>The hex game's jobs (issue 7), played from the menu through the start's host.</summary>
    public class HexTests : GameTests
    {
        /// <summary>
        /// StartHex clicks the menu button mapped to the mode. A mode missing from this map makes
        /// StartHex throw KeyNotFoundException before any click.
        /// </summary>
        static readonly Dictionary<Mode, string> ModeButtons = new Dictionary<Mode, string>
        {
            { Mode.Classic, "ButtonClassic" }, { Mode.Bomb, "ButtonBombMode" },
            { Mode.Hard, "ButtonHardMode" }, { Mode.Rotate, "ButtonRotateMode" },
        };

        static GameControllerHex Game => GameControllerHex.instance;
        static BoardHex Board => Game.board.GetComponent<BoardHex>();
        /// <summary>
        /// The tray is read fresh on every access, so Tray[0] means whatever the block list holds
        /// at that moment, not a block captured earlier.
        /// </summary>
        static List<GameObject> Tray => Game.blockList.GetComponent<BlockListHex>().listBlocks.Cast<GameObject>().ToList();
        /// <summary>
        /// The score is parsed from the label, so tests check what the player sees. A label that is
        /// not a plain integer makes int.Parse throw.
        /// </summary>
        static int Score => int.Parse(Game.textPointsScored.text);

        /// <summary>A returning player (the square tutorial seen) picks hex and a mode in the menu.
        /// <paramref name="saved"/> is a game of that mode left in the save data, <paramref name="before"/>
        /// anything else left by earlier play.</summary>
        static Host StartHex(Mode mode, string dir = null, GameProgressHex saved = null, System.Action before = null)
        {
            var host = TestHost.OnMenu(dir: dir);
            // The save is written before the hex button is clicked, so the hex scene starts from
            // it. Through the else branch, Hard shares the progressClassicHex slot with Classic.
            if (saved != null)
            {
                var data = ProgressData.GetSharedProgressData();
                if (mode == Mode.Bomb) data.progressBombHex = saved;
                else if (mode == Mode.Rotate) data.progressRotateHex = saved;
                else data.progressClassicHex = saved;
            }
            // This runs after the save is seeded but before the hex scene loads, so a test can
            // change shared data or PlayerPrefs that the scene then reads.
            before?.Invoke();
            host.Click("ButtonPlayHex");
            host.Wait(1);
            host.Click(ModeButtons[mode]);
            host.Wait(1.5f);
            // Both asserts fail the test before any of its own steps if the menu clicks did not
            // reach the hex scene in the chosen mode.
            Assert.Equal(VersionConfig.SCENE_GAME_HEX_NAME, host.SceneName);
            Assert.Equal(mode, GameControllerHex.gameMode);
            return host;
        }

        /// <summary>
        /// Host input takes screen pixels, so every world position goes through the current scene's
        /// main camera.
        /// </summary>
        static Vector3 ScreenAt(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        /// <summary>
        /// The 4 matches the radius used by Cells and the 9x9 matrices built in Saved, so cube
        /// coordinates from -4 to 4 are passed unchanged.
        /// </summary>
        static Vector3 CellPos(Hex h) => Utilities.GetHexMatrixValue(Board.hexMatrix, 4, h).transform.position;

        /// <summary>Drags the block by its centre cell so that cell ends on <paramref name="target"/>
        /// (the block rides realBlockHeight/2 + tileHeight above the finger).</summary>
        static void DragTo(Host host, GameObject block, Vector3 target, bool byCentre = true)
        {
            var bh = block.GetComponent<BlockHex>();
            // With byCentre false the block is grabbed at its transform position instead. The
            // magic-hat tests use this when the drop target is the hat rather than a cell.
            var from = ScreenAt(byCentre ? bh.getCenter() : block.transform.position);
            // The finger is released below the target by half the block's height plus one tile.
            // With realBlockHeight 2 and tileHeight 0.5, the release point sits 1.5 units below
            // the target.
            var to = ScreenAt(target - new Vector3(0, bh.realBlockHeight * 0.5f + BoardHex.tileHeight));
            host.Drag(from.x, from.y, to.x, to.y);
            // One second lets the placement or snap-back finish before callers read the board,
            // tray or score.
            host.Wait(1);
        }

        static IEnumerable<Hex> Cells()
        {
            // Cells satisfy q + r + s = 0, and r is clamped so that s also stays within -4..4.
            // Rows then hold 5, 6, 7, 8, 9, 8, 7, 6 and 5 cells, 61 in all.
            for (int q = -4; q <= 4; q++)
                for (int r = Mathf.Max(-4, -q - 4); r <= Mathf.Min(4, -q + 4); r++)
                    yield return new Hex(q, r, -q - r);
        }

        static HashSet<string> Filled() =>
            Cells().Where(h => Utilities.GetHexMatrixValue(Board.hexMatrixFill, 4, h)).Select(Key).ToHashSet();

        /// <summary>
        /// s is left out because it is always -q - r. String keys let sets of cells from different
        /// sources be compared directly.
        /// </summary>
        static string Key(Hex h) => h.q + "," + h.r;

        /// <summary>
        /// Block points are offsets from the centre cell, so adding the drop cell gives board
        /// cells. Bar dropped on (0,0,0) gives "-1,0", "0,0" and "1,0".
        /// </summary>
        static HashSet<string> CellsOf(Hex centre, IEnumerable<Hex> points) => points.Select(p => Key(Hex.Add(centre, p))).ToHashSet();

        /// <summary>Places some tray block where it fits; returns the cells it was dropped on.</summary>
        static HashSet<string> PlaceAny(Host host)
        {
            // Blocks are tried in tray order and cells in Cells order, and the first pair the
            // board accepts is used. The choice is therefore repeatable for a given board and
            // tray.
            foreach (var block in Tray)
                foreach (var h in Cells())
                    if (Board.CheckBlockCanFillInBoardWithIndex(block, h))
                    {
                        // Cells are computed before the drag because a placed block is destroyed;
                        // afterwards block == null holds through Unity's destroyed-object
                        // comparison. Line clears may empty some of these cells again.
                        var cells = CellsOf(h, block.GetComponent<BlockHex>().blockInfo.points);
                        DragTo(host, block, CellPos(h));
                        Assert.True(block == null, "the block was placed");
                        return cells;
                    }
            // If nothing fits anywhere, this fails the calling test with a readable message.
            throw new Xunit.Sdk.XunitException("no block fits");
        }

        /// <summary>A saved game: the given cells filled, the tray given as point lists.</summary>
        static GameProgressHex Saved(IEnumerable<Hex> filled, int points, params Hex[][] tray)
        {
            // The 9x9 matrix covers coordinates -4..4 with offset 4. Only the listed cells get a
            // TileData; the rest stay null.
            var p = new GameProgressHex { matrix = new TileData[9, 9], pointsScored = points };
            foreach (var h in filled)
                Utilities.SetHexMatrixValue(p.matrix, 4, h, new TileData(1));
            // Only the point lists vary between tests; every tray entry gets the same other
            // fields.
            p.blockList = tray.Select(pts => new BlockDataHex { N = 2, points = pts, blockColor = 2 }).ToArray();
            return p;
        }

        /// <summary>
        /// A single-cell block fits any free cell.
        /// </summary>
        static readonly Hex[] One = { new Hex(0, 0, 0) };
        /// <summary>
        /// Three cells in a row along r = 0, so this block needs three free cells in that
        /// direction.
        /// </summary>
        static readonly Hex[] Bar = { new Hex(-1, 0, 1), new Hex(0, 0, 0), new Hex(1, 0, -1) };

        /// <summary>The first <paramref name="axes"/> of the three lines through the centre, the centre left empty.</summary>
        static IEnumerable<Hex> CrossLines(int axes = 3) =>
            Cells().Where(h => (h.q == 0 || axes > 1 && h.r == 0 || axes > 2 && h.s == 0) && !(h.q == 0 && h.r == 0));

        /// <summary>
        /// This returns null when no object of that type is loaded, which is how the tests tell
        /// whether a popup is open.
        /// </summary>
        static T Open<T>() where T : Object => Object.FindObjectOfType<T>();

        // ---------------------------------------------------------------- the seven jobs

        [Fact]
        public void Classic_DropSnapsToCellsAndScores_InvalidDropReturns()
        {
            var host = StartHex(Mode.Classic);
            var block = Tray[0];
            // The expected cells come from the block's own points before the move, so the test
            // works with whatever first block the tray holds.
            var expected = CellsOf(new Hex(0, 0, 0), block.GetComponent<BlockHex>().blockInfo.points);
            DragTo(host, block, CellPos(new Hex(0, 0, 0)));
            Assert.Equal(expected, Filled());
            // The score equals the number of cells filled, one point per placed tile.
            Assert.Equal(expected.Count, Score);
            // The tray is expected to hold three entries again right after a placement.
            Assert.Equal(3, Tray.Count);

            var next = Tray[0];
            var home = next.GetComponent<BlockHex>().posInBlockList;
            // The first block already covers (0,0,0), so this drop must be refused. The block
            // survives, returns exactly to posInBlockList, and the board and score are unchanged.
            DragTo(host, next, CellPos(new Hex(0, 0, 0))); // on top of the placed block
            Assert.True(next != null);
            Assert.Equal(home, next.transform.position);
            Assert.Equal(expected, Filled());
            Assert.Equal(expected.Count, Score);
        }

        [Fact]
        public void Bomb_PlantedEveryFifthPlacementAndTicks()
        {
            var host = StartHex(Mode.Bomb);
            // Five placements from a fresh board are expected to plant exactly one bomb at 9, and
            // the sixth lowers it to 8.
            for (int i = 0; i < 5; i++)
                PlaceAny(host);
            // Empty entries are null or destroyed, so the truthiness filter runs before
            // GetComponent.
            List<TileHex> Bombs() => Board.hexMatrixFill.Cast<GameObject>().Where(t => t).Select(t => t.GetComponent<TileHex>()).Where(t => t.isHaveBomb).ToList();
            var bomb = Assert.Single(Bombs());
            Assert.Equal(9, bomb.bombCount);
            PlaceAny(host);
            Assert.Equal(8, Assert.Single(Bombs()).bombCount);
        }

        [Fact]
        public void Hard_TrayHoldsTwoBlocks()
        {
            var host = StartHex(Mode.Hard);
            Assert.Equal(2, Tray.Count);
            PlaceAny(host);
            Assert.Equal(2, Tray.Count);
        }

        [Fact]
        public void Rotate_TapTurns60AndTheTurnedBlockLandsOnTheCellsItShows()
        {
            var host = StartHex(Mode.Rotate);
            // A one-cell block looks the same after a turn, so a block with several points is
            // chosen.
            var block = Tray.First(b => b.GetComponent<BlockHex>().blockInfo.points.Length > 1);
            var bh = block.GetComponent<BlockHex>();
            // The expected points are computed before the tap, so the assert proves the block's
            // data changed to the turned set.
            var turned = BlockInfo.GetRotate60Points(bh.blockInfo.points).Select(Key).ToHashSet();
            var at = ScreenAt(block.transform.position);
            host.Tap(at.x, at.y);
            host.Wait(0.5f);
            Assert.Equal(turned, bh.blockInfo.points.Select(Key).ToHashSet());
            // eulerAngles reports 0..360, so a turn of -60 degrees reads as about 300. The
            // 299..301 range allows for float error.
            Assert.InRange(block.transform.eulerAngles.z, 299f, 301f);

            // Where the tiles are shown: each tile's offset from the centre cell, scaled to the board.
            var tiles = bh.blockInfo.points.Select(p => Utilities.GetHexMatrixValue(bh.hexMatrix, bh.blockInfo.N, p).transform.position).ToList();
            // step is the smallest non-zero gap between tiles, the block's own cell spacing. The
            // 1e-3 cutoff drops each tile's zero distance to itself.
            float step = tiles.SelectMany(a => tiles.Select(b => Vector3.Distance(a, b))).Where(d => d > 1e-3f).Min();
            // (0,0,0) and (1,-1,0) are neighbours, so this is the board's cell spacing.
            float boardStep = Vector3.Distance(CellPos(new Hex(0, 0, 0)), CellPos(new Hex(1, -1, 0)));
            // Each tile's offset from the block centre is scaled by boardStep / step onto the
            // board around (0,0,0), then snapped to the nearest cell. With step 0.5 and boardStep
            // 1, every offset doubles.
            var shown = tiles.Select(t => Key(Cells().OrderBy(h => Vector3.Distance(CellPos(h), CellPos(new Hex(0, 0, 0)) + (t - bh.getCenter()) * (boardStep / step))).First())).ToHashSet();

            DragTo(host, block, CellPos(new Hex(0, 0, 0)));
            Assert.True(block == null);
            // The board must fill exactly where the turned tiles were drawn, tying the rotated
            // data to what the player saw.
            Assert.Equal(shown, Filled());
            // The last argument compares to two decimal places, so placed tiles must end upright
            // whatever turn their block had.
            Assert.All(Board.hexMatrixFill.Cast<GameObject>().Where(t => t), t => Assert.Equal(0f, t.transform.eulerAngles.z, 2)); // placed tiles stand straight
        }

        /// <summary>Idle in Rotate, the rotate hint spins the buttons; touching a block hides it and stops the spin.</summary>
        [Fact]
        public void Rotate_IdleHintStopsWhenABlockIsTouched()
        {
            var host = StartHex(Mode.Rotate);
            // Eleven idle seconds give the rotate hint time to appear before it is checked.
            host.Wait(11);
            var button = Game.buttonRotates[0];
            Assert.True(button.gameObject.activeSelf);
            var at = ScreenAt(Tray[1].transform.position);
            host.Tap(at.x, at.y);
            host.Wait(1);
            // The angle is sampled twice, one second apart; any remaining spin would change it
            // between the samples.
            float z = button.transform.eulerAngles.z;
            host.Wait(1);
            Assert.Equal(z, button.transform.eulerAngles.z);
        }

        [Fact]
        public void MagicHat_MakesOneCellAndSpendsAHat_NoHatsOpensTheShop()
        {
            var host = StartHex(Mode.Classic);
            var data = GameData.GetSharedGamedata();
            int hats = data.numMagicHat;
            var block = Tray.First(b => b.GetComponent<BlockHex>().blockInfo.points.Length > 1);
            int slot = Tray.IndexOf(block);
            DragTo(host, block, Game.magicHat.transform.position, byCentre: false);
            // The slot index is kept because the tray is read again. The block in that slot must
            // now have a single point.
            Assert.Single(Tray[slot].GetComponent<BlockHex>().blockInfo.points);
            Assert.Equal(hats - 1, data.numMagicHat);
            Assert.Equal((hats - 1).ToString(), Game.textNumMagicHat.text);

            // With no hats left, the same drag must be refused. The block stays in slot 0 within
            // 0.05 units of home, and the buy popup opens.
            data.numMagicHat = 0;
            block = Tray[0];
            DragTo(host, block, Game.magicHat.transform.position, byCentre: false);
            Assert.Equal(block, Tray[0]);
            Assert.True(Vector3.Distance(block.GetComponent<BlockHex>().posInBlockList, block.transform.position) < 0.05f);
            Assert.NotNull(Open<CanvasBuyMagicHat>());
        }

        [Fact]
        public void NoMoves_ContinueOfferThenGameOverShowsScoreAndBest_RestartClears()
        {
            // Only the centre is free and every tray block needs three cells.
            var full = Cells().Where(h => !(h.q == 0 && h.r == 0));
            // The saved 120 points become the final score and, on a fresh save, the best score
            // too.
            var host = StartHex(Mode.Classic, saved: Saved(full, 120, Bar, Bar, Bar));
            host.Wait(2);
            var offer = Open<CanvasGameOverContinue>();
            Assert.NotNull(offer);
            Assert.True(offer.useHat);
            // The square game's price sits on its use-stars button, hidden in hex.
            Assert.False(offer.txtNumStar.gameObject.activeInHierarchy);
            host.Click("ButtonNo");
            host.Wait(2);
            // FindObjectsOfType<CanvasGameOver> also returns the continue canvas, which derives
            // from it, so that canvas is excluded before Single.
            var over = Object.FindObjectsOfType<CanvasGameOver>().Single(c => !(c is CanvasGameOverContinue));
            Assert.Equal(GameController.GameState.GameOver, GameControllerHex.gameState);
            Assert.Equal("120", over.textFinalPoints.text);
            // Trim allows for padding around the best-score text.
            Assert.Equal("120", over.textBest.text.Trim());

            host.Click("ButtonRestart");
            host.Wait(2);
            Assert.Empty(Filled());
            Assert.Equal(0, Score);
            Assert.Equal(GameController.GameState.Playing, GameControllerHex.gameState);
        }

        [Fact]
        public void PauseResumeRestart_AndQuitRestoresTheBoard()
        {
            // One directory is shared by both StartHex calls, so the second session reads what the
            // first one left on quit.
            var dir = TestHost.NewDir();
            var host = StartHex(Mode.Bomb, dir);
            host.Click("ButtonPause");
            host.Wait(1);
            Assert.NotNull(Open<CanvasPause>());
            Assert.Equal(GameController.GameState.Pause, GameControllerHex.gameState);
            host.Click("ButtonClose");
            host.Wait(1);
            Assert.Equal(GameController.GameState.Playing, GameControllerHex.gameState);

            PlaceAny(host);
            host.Click("ButtonPause");
            host.Wait(1);
            host.Click("ButtonRestart");
            host.Wait(1);
            Assert.Empty(Filled());
            Assert.Equal(0, Score);

            // Five placements bring a bomb onto the board so the stored game has one to restore.
            for (int i = 0; i < 5; i++)
                PlaceAny(host);
            var board = Filled();
            // Each bombed cell is listed as "q,r=count" in Cells order, so the string also checks
            // that the counts survive the restart.
            string Bombs() => string.Join(" ", Cells().Select(h => (h, t: Utilities.GetHexMatrixValue(Board.hexMatrixFill, 4, h)?.GetComponent<TileHex>()))
                .Where(x => x.t && x.t.isHaveBomb).Select(x => Key(x.h) + "=" + x.t.bombCount));
            // Each slot's point list is joined in order, so both the slot order and each block's
            // shape are compared.
            string TrayShapes() => string.Join("|", Tray.Select(b => string.Join(" ", b.GetComponent<BlockHex>().blockInfo.points.Select(Key))));
            // The snapshot is taken just before quitting. The second StartHex passes no saved
            // game, so every later comparison comes from what the game itself stored.
            var (bombs, tray, score) = (Bombs(), TrayShapes(), Score);
            Assert.NotEmpty(bombs);
            // This fails early if any exception was collected during play, so the restore checks
            // never run on a broken session.
            Assert.Empty(StandIn.Exceptions);
            host.Quit();

            StartHex(Mode.Bomb, dir);
            Assert.Equal(board, Filled());
            Assert.Equal(bombs, Bombs());
            Assert.Equal(tray, TrayShapes());
            Assert.Equal(score, Score);
        }
    
        [Fact]
        public void GameOverHomeAndPauseHome_GoBackToTheMenu()
        {
            // This is the same no-move board as the game-over test. ButtonNo declines the offer,
            // so ButtonHome is clicked on the game-over screen.
            var full = Cells().Where(h => !(h.q == 0 && h.r == 0));
            var host = StartHex(Mode.Classic, saved: Saved(full, 120, Bar, Bar, Bar));
            host.Wait(2);
            host.Click("ButtonNo");
            host.Wait(2);
            host.Click("ButtonHome");
            host.Wait(1);
            Assert.Equal(VersionConfig.SCENE_MAIN_MENU_NAME, host.SceneName);
            // The second round reaches Classic through the menu without a save, then leaves from
            // the pause screen.
            host.Click("ButtonPlayHex");
            host.Wait(1);
            host.Click("ButtonClassic");
            host.Wait(1.5f);
            host.Click("ButtonPause");
            host.Wait(1);
            host.Click("ButtonHome");
            host.Wait(1);
            Assert.Equal(VersionConfig.SCENE_MAIN_MENU_NAME, host.SceneName);
        }

        // ---------------------------------------------------------------- rules and branches

        /// <summary>One tile closes one line (10 points) or all three axes (60 points and the combo banner).</summary>
        [Theory]
        [InlineData(1, 1 + 10, false)]
        [InlineData(3, ClearScore, true)]
        public void FullLinesOnAnyAxisClear_TwoOrMoreShowTheCombo_AClearedBoardWinsAHat(int axes, int score, bool combo)
        {
            // With axes 1, the centre tile scores 1 and closes the q = 0 line for 10, making 11.
            // With axes 3 it closes three lines for 61 with the banner. Either way the board ends
            // empty, which wins a hat.
            var host = StartHex(Mode.Classic, saved: Saved(CrossLines(axes), 0, One, One, One));
            int hats = GameData.GetSharedGamedata().numMagicHat;
            DragTo(host, Tray[0], CellPos(new Hex(0, 0, 0)));
            Assert.Empty(Filled());
            Assert.Equal(score, Score);
            Assert.Equal(combo, Game.comboMessage.gameObject.activeSelf);
            // Three seconds let the hat reward finish before the count and its label are checked.
            host.Wait(3);
            Assert.Equal(hats + 1, GameData.GetSharedGamedata().numMagicHat);
            Assert.Equal((hats + 1).ToString(), Game.textNumMagicHat.text);
        }

        /// <summary>
        /// The InlineData above uses this, and attribute arguments must be compile-time constants.
        /// </summary>
        const int ClearScore = 1 + 60; // one tile, three lines

        [Fact]
        public void AThousandPointsWinAHat()
        {
            // 999 points on an empty board means the one-point tile reaches exactly 1000. A lone
            // tile closes no line, so nothing else is added.
            var host = StartHex(Mode.Classic, saved: Saved(new Hex[0], 999, One, One, One));
            int hats = GameData.GetSharedGamedata().numMagicHat;
            PlaceAny(host);
            // The reward popup is expected right after the drop, before any wait.
            Assert.NotNull(Open<MagicHatAdd>());
            host.Wait(3);
            Assert.Equal(hats + 1, GameData.GetSharedGamedata().numMagicHat);
            Assert.Equal((hats + 1).ToString(), Game.textNumMagicHat.text);
        }

        [Fact]
        public void ClearingTheBoardPastAThousandWinsTwoHats_BothPopupsLand()
        {
            // 940 plus 61 for the full clear is 1001. One placement therefore both crosses 1000
            // and clears the board, each worth a hat.
            var host = StartHex(Mode.Classic, saved: Saved(CrossLines(), 940, One, One, One));
            int hats = GameData.GetSharedGamedata().numMagicHat;
            DragTo(host, Tray[0], CellPos(new Hex(0, 0, 0)));
            host.Wait(5);
            Assert.Equal(hats + 2, GameData.GetSharedGamedata().numMagicHat);
            // After five seconds both popups must be gone, so neither was left on screen.
            Assert.Null(Open<MagicHatAdd>());
        }

        [Fact]
        public void Bomb_FifthPlacementClearingTheBoardPlantsNone_AClearedBombScoresItsCount()
        {
            var saved = Saved(CrossLines(), 0, One, One, One);
            // A stored count of 4 makes this drop the fifth placement, the one that would plant a
            // bomb.
            saved.bombGenerateCount = 4;
            // (0,2,-2) lies on the q = 0 line, so this cell is cleared with the rest and its bomb
            // count is scored.
            Utilities.GetHexMatrixValue(saved.matrix, 4, new Hex(0, 2, -2)).bombCount = 5;
            var host = StartHex(Mode.Bomb, saved: saved);
            DragTo(host, Tray[0], CellPos(new Hex(0, 0, 0)));
            Assert.Empty(Filled());
            // The count restarts at 0 after the fifth placement, and with the board empty nothing
            // is planted.
            Assert.Equal(0, Board.bombGenerateCount);
            // 61 for the clear plus 10 for each unit of the cleared bomb's count of 5 gives 111.
            Assert.Equal(ClearScore + 5 * 10, Score);
            Assert.Equal(GameController.GameState.Playing, GameControllerHex.gameState);
        }

        [Fact]
        public void Bomb_ReachingZeroExplodesAndEndsTheGame()
        {
            var saved = Saved(new[] { new Hex(-4, 0, 4) }, 30, One, One, One);
            // A count of 1 goes to zero at the next placement, since each placement lowers it by
            // one, as the first bomb test shows.
            saved.matrix[0, 4].bombCount = 1;
            var host = StartHex(Mode.Bomb, saved: saved);
            PlaceAny(host);
            // Three seconds cover the explosion before game over is checked.
            host.Wait(3);
            Assert.Equal(GameController.GameState.GameOver, GameControllerHex.gameState);
            Assert.True(Open<CanvasGameOver>().isBombExplode);
        }

        /// <summary>Only (0,0,0) and (1,0,-1) are free; the tray pair lies the other way, so it fits
        /// only when turned: Classic has no move, Rotate has one.</summary>
        [Theory]
        [InlineData(Mode.Classic, true)]
        [InlineData(Mode.Rotate, false)]
        public void NoMoveDetection_CountsTurnsOnlyInRotate(Mode mode, bool offer)
        {
            Hex[] pair = { new Hex(0, 0, 0), new Hex(0, 1, -1) };
            // Every other cell is filled, 59 in all. The free pair lies along r = 0, while the
            // tray pair lies along q = 0.
            var free = new[] { "0,0", "1,0" };
            var host = StartHex(mode, saved: Saved(Cells().Where(h => !free.Contains(Key(h))), 10, pair, pair, pair));
            host.Wait(2);
            Assert.Equal(offer, Open<CanvasGameOverContinue>() != null);
        }

        /// <summary>The continue offer's ways on: a hat, the free first continue, a rewarded video;
        /// each turns the biggest block into one cell and play goes on.</summary>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, true)]
        [InlineData(false, false)]
        public void ContinueReplacesTheBiggestBlock(bool withHats, bool firstContinue)
        {
            var full = Cells().Where(h => !(h.q == 0 && h.r == 0));
            // Both changes are in place before the scene loads, so the game sees them when it
            // decides which way on to offer.
            var host = StartHex(Mode.Classic, saved: Saved(full, 50, Bar, Bar, Bar), before: () =>
            {
                if (!withHats) GameData.GetSharedGamedata().numMagicHat = 0;
                if (!firstContinue) PlayerPrefs.SetInt("KEY_FIRST_TIME_CONTINUE", 1);
            });
            var data = GameData.GetSharedGamedata();
            // This is read after before has run, so hats is 0 in the no-hat cases.
            int hats = data.numMagicHat;
            host.Wait(2);
            Assert.Equal(withHats, Open<CanvasGameOverContinue>().useHat);
            host.Click("ButtonContinue");
            host.Wait(4);
            // One of the three Bars must have become a single-cell block.
            Assert.Contains(Tray, b => b.GetComponent<BlockHex>().blockInfo.points.Length == 1);
            // A hat is spent only when there were any: 3 hats leave 2, while 0 stays 0 for the
            // free continue and the video.
            Assert.Equal(System.Math.Max(0, hats - 1), data.numMagicHat);
            // Null here also covers the continue canvas, which derives from CanvasGameOver, so the
            // offer must be closed too.
            Assert.Null(Open<CanvasGameOver>());
            Assert.Equal(GameController.GameState.Playing, GameControllerHex.gameState);
        }
}
}
