/*
 * Runs a hexagonal puzzle board of radius N in cube coordinates (q + r + s = 0). It lays out
 * background tiles, keeps placed tiles in a parallel grid, and checks, places, highlights and
 * scores dragged blocks. A drop flows from SetSelectedBlock through CheckBlockCanFillInBoard and
 * PlaceSelectedBlockInPosition into CheckFillRowsAndColumns, which finds full lines, starts
 * removing their tiles via RemoveTile or RemoveTileWoodFall and then picks sounds with
 * PlayFillLineSoundWithNumLines. The fields numLines and isHaveBomb carry state between those
 * steps. InitBoard must run before the methods that read the grids or the highlight list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BoardHex : MonoBehaviour
{
    /***** TILE TRANSFORM *****/
    private int N = 4;

    public GameController.GameMode gameMode;
    public float boardWidth;
    public float boardHeight;
    private Bounds cameraBounds;

    /// <summary>
    /// Placements counted since the last bomb was planted in Bomb mode; SetSelectedBlock resets it
    /// at 5 and Reset sets it back to 0.
    /// </summary>
    public int bombGenerateCount;
    /// <summary>
    /// Base duration for the clear animation; RemoveTile splits it into sixths, one per step of
    /// distance.
    /// </summary>
    public static float timeScale = 0.8f;
    public static float tileWidth;
    public static float tileHeight;
    public static float padding;
    public static float colorScale = 1.15f;
    public GameObject tilePrefab;
    public GameObject testTile;
    /// <summary>
    /// Background tiles recoloured by HighlightForSelectedBlock; ClearHighlightedTiles restores
    /// their theme look and empties the list.
    /// </summary>
    public ArrayList highlightedTiles;
    public RectTransform rtBgr;

    private AudioSource audioSourceFill1;
    private AudioSource audioSourceFill2;

    public Layout hexLayout;
    /// <summary>
    /// Background tile per board cell, addressed by Hex through Utilities with radius N. The (2N+1)
    /// by (2N+1) array has 81 slots for 61 cells, so the corners outside the hexagon stay null.
    /// </summary>
    public GameObject[,] hexMatrix;
    /// <summary>
    /// Placed tile per cell, or null when the cell is empty; every validity, line and game-over
    /// check reads this grid rather than the scene.
    /// </summary>
    public GameObject[,] hexMatrixFill;

    /// <summary>
    /// Scale that makes the tile prefab tileWidth wide; shared statically and applied to every
    /// background, fill and placed tile.
    /// </summary>
    public static float tileScale;

    /// <summary>
    /// Count of full lines found by the latest CheckFillRowsAndColumns, read afterwards by
    /// PlayFillLineSoundWithNumLines.
    /// </summary>
    private int numLines;
    /// <summary>
    /// Set when a cleared tile held a bomb so the bomb-cancel sound plays; reset at the start of
    /// each line check.
    /// </summary>
    private bool isHaveBomb;
    private AudioClip clipWoodFall;

    void Start()
    {
        audioSourceFill1 = gameObject.AddComponent<AudioSource>();
        audioSourceFill1.playOnAwake = false;

        audioSourceFill2 = gameObject.AddComponent<AudioSource>();
        audioSourceFill2.playOnAwake = false;
    }

    /// <summary>
    /// Sizes tiles from the board's RectTransform height, creates one background tile per cell and,
    /// when initMatrix is given, recreates the saved filled tiles on top, restoring their bomb
    /// counts in Bomb mode.
    /// </summary>
    public void InitBoard(float expectedBoardHeight, TileData[,] initMatrix)
    {
        Utilities.Log("width height :" + Screen.width + " " + Screen.height);
        highlightedTiles = new ArrayList();
        RectTransform rectTransform = GetComponent<RectTransform>();
        cameraBounds = Utilities.OrthographicBounds();
        boardHeight = rectTransform.rect.size.y;

        // Pointy-top rows overlap, so each of the 2N + 1 rows adds three quarters of a tile
        // height: a 675-unit board gives 675 / 6.75 = 100 per tile.
        tileHeight = boardHeight / ((2 * N + 1) * 0.75f);
        // A regular pointy-top hexagon is sqrt(3)/2 as wide as it is tall, so the 100 above
        // becomes about 86.6.
        tileWidth = Mathf.Sqrt(3) * tileHeight / 2;


        float width = tileWidth * 0.5f;
        // Factor that turns the prefab's rendered width into tileWidth: a 1-unit-wide sprite and a
        // width of 86.6 give 86.6.
        tileScale = tileWidth / tilePrefab.GetComponent<Renderer>().bounds.size.x;

        //init
        hexMatrix = new GameObject[2 * N + 1, 2 * N + 1];
        hexMatrixFill = new GameObject[2 * N + 1, 2 * N + 1];

        hexLayout = new Layout(Layout.pointy, new Vector3(width, width), new Vector3(0, 0));

        GameObject bgrParent = new GameObject("T Bgr Parent");
        bgrParent.transform.SetParent(gameObject.transform);
        bgrParent.transform.localPosition = Vector3.zero;

        // Walks every cell of the hexagon: for each q the r range is clipped so s = -q - r also
        // stays within [-N, N]. With N = 4, q = -4 gives r from 0 to 4 (5 cells) and q = 0 gives r
        // from -4 to 4 (9 cells). The same loop shape recurs in Reset, UpdateSkin and the fade
        // methods.
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex h = new Hex(q, r, s);
                Vector3 pos = Layout.HexToPixel(hexLayout, h);

                GameObject go = Instantiate(tilePrefab);
                go.transform.SetParent(this.transform);
                go.transform.localPosition = pos;
                go.name = "Tile Bgr " + h.q + "\t" + h.r + "\t" + h.s;

                SpriteRenderer sp = go.GetComponent<SpriteRenderer>();

                sp.sortingLayerName = "Board";

                ThemeModeController.GetTileBgrObject(go);
                
                // Background tiles sit under their own parent, so they are not direct children of
                // the board and CheckIsAllCleared never sees them.
                go.transform.parent = bgrParent.transform;
                go.transform.localScale = Vector3.one * tileScale;

                Utilities.SetHexMatrixValue(hexMatrix, N, h, go);

                // Without saved data only the empty board is built; a null entry in initMatrix
                // leaves that cell empty.
                if (initMatrix != null)
                {
                    TileData tileData = Utilities.GetHexMatrixValue(initMatrix, N, h);
                    if (tileData != null)
                    {
                        go = Instantiate(tilePrefab);
                        ThemeModeController.GetTileObject(go, tileData.shapeColorName);

                        go.transform.SetParent(this.transform);
                        go.transform.localPosition = pos;
                        go.name = "Tile Fill " + h.q + "\t" + h.r + "\t" + h.s;
                        // A tag starting with "Tile" is what CheckIsAllCleared counts as a tile
                        // still on the board.
                        go.tag = "Tile" + tileData.shapeColorName;

                        sp = go.GetComponent<SpriteRenderer>();
                        sp.sortingLayerName = "BoardFill";
                        // Filled tiles are direct children of the board, unlike the backgrounds.
                        go.transform.parent = gameObject.transform;
                        go.transform.localScale = Vector3.one * tileScale;

                        TileHex tileHex = go.GetComponent<TileHex>();
                        tileHex.shapeIndex = tileData.shapeColorName;

                        // SetHaveBomb ignores a count of 0, so only saved tiles with a running
                        // countdown get a bomb back, and without the opening effect.
                        if (gameMode == GameController.GameMode.Bomb)
                        {
                            tileHex.SetHaveBomb(tileData.bombCount, false);
                        }
                        Utilities.SetHexMatrixValue(hexMatrixFill, N, h, go);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties the fill grid and removes every placed tile, either by physics fall or at once. It
    /// then starts a fresh game state: no highlights, reshuffled shape colours and a zeroed bomb
    /// counter.
    /// </summary>
    public void Reset()
    {
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex h = new Hex(q, r, s);
                GameObject go = Utilities.GetHexMatrixValue(hexMatrixFill, N, h);
                if (go == null)
                {
                    continue;
                }
                // The cell is cleared before removal so the grid is empty even while fallen tiles
                // are still animating.
                Utilities.SetHexMatrixValue(hexMatrixFill, N, h, null);

                if (VersionConfig.WOOD_FALL)
                {
                    RemoveTileWoodFall(go, 0);
                }
                else
                {
                    Destroy(go);
                }
            }
        }

        if (VersionConfig.WOOD_FALL)
        {
            // One fall sound for the whole board rather than one per tile.
            AudioManager.PlaySound(RandomClipWoodFallen(), 1.0f);
        }

        highlightedTiles.Clear();
        HexBlockRandomData.RandomShapeColors();
        bombGenerateCount = 0;
    }

    /// <summary>
    /// Reapplies the current theme to every background tile and to every placed tile, keeping each
    /// placed tile's stored shape index.
    /// </summary>
    public void UpdateSkin()
    {
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex h = new Hex(q, r, s);
                GameObject go = Utilities.GetHexMatrixValue(hexMatrix, N, h);
                if (go)
                {
                    ThemeModeController.GetTileBgrObject(go);
                }

                GameObject goFill = Utilities.GetHexMatrixValue(hexMatrixFill, N, h);
                if (goFill)
                {
                    ThemeModeController.GetTileObject(goFill, goFill.GetComponent<TileHex>().shapeIndex);
                }
            }
        }
    }

    /// <summary>
    /// Commits one block tile to a board cell: records it in the fill grid, moves it under the
    /// board into the BoardFill layer and snaps it onto the background tile of that cell.
    /// </summary>
    public void SetTileSelected(GameObject tile, Hex hex)
    {
        Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, tile);
        tile.transform.parent = this.transform;

        SpriteRenderer sp = tile.GetComponent<SpriteRenderer>();
        sp.sortingLayerName = "BoardFill";
        sp.sortingOrder = 0;
        tile.name = "Tile Fill " + hex.q + " - " + hex.r + " - " + hex.s;
        GameObject shadow = Utilities.GetHexMatrixValue(hexMatrix, N, hex);
        // World positions are copied, so the tile lands exactly on the cell even though it came
        // from a block with another parent and scale.
        tile.transform.position = shadow.transform.position;

        // Only Rotate lets pieces rotate, so placed tiles are straightened back.
        if (gameMode == GameController.GameMode.Rotate)
        {
            tile.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        // The block tile grows or shrinks to board size over 0.2 seconds.
        iTween.ScaleTo(tile, Vector3.one * tileScale, 0.2f);
    }

    /// <summary>
    /// Converts the block's centre from world space to board space and rounds it to the nearest
    /// cell; every check and placement offsets the block's points from this cell.
    /// </summary>
    public Hex GetCenterHexOfBlock(GameObject block)
    {
        Vector3 blockCenterPosition = block.GetComponent<BlockHex>().getCenter();

        Vector3 localBlockCenterPosition = this.transform.InverseTransformPoint(blockCenterPosition);
        FractionalHex fh = Layout.PixelToHex(hexLayout, localBlockCenterPosition);

        return FractionalHex.HexRound(fh);
    }

    /// <summary>
    /// With highlight set, the previous preview is always cleared and a new one is drawn only when
    /// the drop would be valid.
    /// </summary>
    public bool CheckBlockIsValid(GameObject block, bool highlight)
    {
        bool isValid = CheckBlockCanFillInBoard(block);

        if (highlight)
        {
            ClearHighlightedTiles();
            if (isValid)
            {
                HighlightForSelectedBlock(block);
            }
        }

        return isValid;
    }

    public bool CheckBlockCanFillInBoard(GameObject block)
    {
        if (block == null)
        {
            return false;
        }

        Hex blockCenterHex = GetCenterHexOfBlock(block);

        return CheckBlockCanFillInBoardWithIndex(block, blockCenterHex);
    }

    /// <summary>
    /// A block fits when every one of its points, offset from hexCenter, lies inside the hexagon on
    /// an empty cell; the first point that fails returns false. A null block never fits.
    /// </summary>
    public bool CheckBlockCanFillInBoardWithIndex(GameObject block, Hex hexCenter)
    {
        if (block == null)
        {
            return false;
        }

        BlockHex blockHex = block.GetComponent<BlockHex>();
        foreach (Hex point in blockHex.blockInfo.points)
        {
            Hex newIndexHex = Hex.Add(hexCenter, point);

            // A cell is on the board only when all three cube coordinates are within [-N, N]; with
            // N = 4, (3, 2, -5) is outside because of s.
            if (newIndexHex.q < -N || newIndexHex.q > N ||
                newIndexHex.r < -N || newIndexHex.r > N ||
                newIndexHex.s < -N || newIndexHex.s > N)
            {
                return false;
            }

            GameObject tile = Utilities.GetHexMatrixValue(hexMatrixFill, N, newIndexHex);

            if (tile) //if exists tile -> invalid
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Moves each tile of the block onto the cell it covers, using the block's own rounded centre;
    /// callers check validity first, as SetSelectedBlock does.
    /// </summary>
    public void PlaceSelectedBlockInPosition(GameObject block)
    {
        BlockHex blockHex = block.GetComponent<BlockHex>();

        Hex hexCenter = GetCenterHexOfBlock(block);
        // This local N is the block's radius and shadows the board's N, so the block's own grid is
        // read with its own size.
        int N = blockHex.blockInfo.N;
        foreach (Hex point in blockHex.blockInfo.points)
        {
            Hex newIndexHex = Hex.Add(hexCenter, point);

            GameObject tile = Utilities.GetHexMatrixValue(blockHex.hexMatrix, N, point);

            if (tile)
            {
                SetTileSelected(tile, newIndexHex);
                // Tags the placed tile with the block's shape index under the "Tile" prefix that
                // CheckIsAllCleared counts.
                tile.tag = "Tile" + blockHex.shapeIndex;
            }
        }
    }

    /// <summary>
    /// Drops the block if it fits and returns the points earned: the block's own points plus the
    /// line score, with the line score alone also given through clearedPoints. An invalid drop
    /// returns 0 for both and changes nothing but the highlight.
    /// </summary>
    public int SetSelectedBlock(GameObject block, out int clearedPoints)
    {
        ClearHighlightedTiles();

        int points = 0;
        clearedPoints = 0;

        bool isValid = CheckBlockCanFillInBoard(block);
        if (isValid)
        {
            PlaceSelectedBlockInPosition(block);

            BlockHex blockHex = block.GetComponent<BlockHex>();
            points += blockHex.getPointScored();

            clearedPoints = CheckFillRowsAndColumns(block);
            points += clearedPoints;

            if (gameMode == GameController.GameMode.Bomb)
            {
                // Bombs count down after the cleared tiles were marked removed, so bombs just
                // cleared neither tick nor explode.
                NotificationCenter.DefaultCenter.PostNotification(this, "DecreaseBombCount");
            }

            if (gameMode == GameController.GameMode.Bomb)
            {
                bombGenerateCount++;
                // Every fifth placement plants a new bomb, starting at 9, on a random filled tile
                // without one; with no such tile none is planted.
                if (bombGenerateCount == 5)
                {
                    bombGenerateCount = 0;
                    // Runs after the cleared cells were nulled, so a bomb is never planted on a
                    // tile being removed, and after the countdown notification, so the new bomb
                    // starts this turn at 9.
                    GameObject tile = RandomOneFilledTile();
                    if (tile)
                    {
                        tile.GetComponent<TileHex>().SetHaveBomb();
                    }
                }
            }
        }

        return points;
    }

    /// <summary>
    /// Picks a random filled tile without a bomb, or returns null when there is none (for example
    /// after the whole board was cleared, or when every tile left holds a bomb).
    /// </summary>
    public GameObject RandomOneFilledTile()
    {
        List<GameObject> candidates = new List<GameObject>();
        // Enumerates every slot of the 2D array, including the null corners outside the hexagon,
        // which the check skips.
        foreach (GameObject go in hexMatrixFill)
        {
            if (go && !go.GetComponent<TileHex>().isHaveBomb)
            {
                candidates.Add(go);
            }
        }
        return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
    }

    /*return the block can fill in board, if not exists return null*/
    public GameObject CheckGameOver()
    {
        // Every block in the list is tested and marked through UpdateCanFillStatus; res ends as
        // the last block in list order that fits somewhere, or null when none does.
        GameObject res = null;
        ArrayList blocks = GameControllerHex.instance.blockList.GetComponent<BlockListHex>().listBlocks;

        foreach (GameObject _block in blocks)
        {
            Utilities.Log("Check " + _block.name);
            BlockHex _blockHex = _block.GetComponent<BlockHex>();

            // Centres are tried beyond the board edge by half the block's radius, because a block
            // whose centre is off the board can still have all its points on it; a block radius of
            // 2 widens the search from 4 to 5.
            int tempN = N + _blockHex.blockInfo.N / 2;
            bool canFillIn = true; //Check block rotation
            for (int q = -tempN; q <= tempN; q++)
            {
                int r1 = Mathf.Max(-tempN, -q - tempN);
                int r2 = Mathf.Min(tempN, -q + tempN);
                for (int r = r1; r <= r2; r++)
                {
                    int s = -q - r;
                    Hex hexCenter = new Hex(q, r, s);

                    // Rotate tries all six 60-degree rotations (0 to 5); other modes only the
                    // shape as given.
                    int numRotate = GameControllerHex.gameMode == GameController.GameMode.Rotate ? 5 : 0;
                    Hex[] points = _blockHex.blockInfo.points;
                    for (int i = 0; i <= numRotate; i++)
                    {
                        if (i > 0)
                        {
                            // Each pass rotates the previous pass's points, so pass i tests the
                            // shape turned by i times 60 degrees.
                            points = BlockInfo.GetRotate60Points(points);
                        }

                        canFillIn = true;
                        foreach (Hex point in points)
                        {
                            Hex newIndexHex = Hex.Add(hexCenter, point);

                            if (newIndexHex.q < -N || newIndexHex.q > N ||
                            newIndexHex.r < -N || newIndexHex.r > N ||
                            newIndexHex.s < -N || newIndexHex.s > N)
                            {
                                canFillIn = false;
                                break;
                            }

                            GameObject tile = Utilities.GetHexMatrixValue(hexMatrixFill, N, newIndexHex);
                            if (tile) //if exists tile -> invalid
                            {
                                canFillIn = false;
                                break;
                            }
                        }

                        if (canFillIn)
                        {
                            res = _block;
                            break;
                        }
                    }

                    if (canFillIn)
                    {
                        break;
                    }
                }

                if (canFillIn)
                {
                    break;
                }
            }

            // canFillIn holds the outcome of the last attempt, which is true only when a fit broke
            // out of the loops.
            _blockHex.UpdateCanFillStatus(canFillIn);
        }

        return res;
    }

    /*
    Ham tra ve so diem cong them do clear duoc dong hay cot
    */
    public int CheckFillRowsAndColumns(GameObject block)
    {
        // For each placed cell it tests the three lines through it (constant q, constant r,
        // constant s), starts removing the tiles of each full line, and returns the line score
        // plus ten times the summed countdowns of cleared bombs.
        BlockHex blockHex = block.GetComponent<BlockHex>();

        //trả về số điểm score bonus sau khi check destroy dòng và cột
        int bonus = 0;
        int score = 0;
        // Shared with RemoveTile, RemoveTileWoodFall and the sound choice, so they are reset for
        // each placement.
        numLines = 0;
        isHaveBomb = false;

        Hex hexCenter = GetCenterHexOfBlock(block);

        // Cells of each full line, kept so the grid is cleared only after all lines have been
        // checked.
        ArrayList listBreakR = new ArrayList();
        ArrayList listBreakQ = new ArrayList();
        ArrayList listBreakS = new ArrayList();

        // Line keys already found full (q for the constant-q lines, r and s for the others), so a
        // line crossed by several placed cells is counted and removed once.
        List<int> breakIndexR = new List<int>();
        List<int> breakIndexQ = new List<int>();
        List<int> breakIndexS = new List<int>();

        foreach (Hex point in blockHex.blockInfo.points)
        {
            Hex newIndexHex = Hex.Add(hexCenter, point);

            bool breakR = true;
            bool breakQ = true;
            bool breakS = true;

            // Set once the loop visits any cell, so a line is counted as full only if at least one
            // cell was checked.
            bool isDataInLine = false;

            ArrayList breakCellsR = new ArrayList();
            ArrayList breakCellsQ = new ArrayList();
            ArrayList breakCellsS = new ArrayList();
            //check cho kiem tra dong break
            int q = newIndexHex.q;
            int r;
            int s;
            if (!breakIndexR.Contains(q))
            {
                int r1 = Mathf.Max(-N, -q - N);
                int r2 = Mathf.Min(N, -q + N);

                for (r = r1; r <= r2; r++)
                {
                    isDataInLine = true;
                    s = -q - r;
                    Hex hex = new Hex(q, r, s);
                    GameObject tile = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
                    if (tile) //if exists tile -> valid
                    {
                        breakCellsR.Add(hex);
                    }
                    else
                    {
                        breakR = false;
                        break;
                    }
                }

                if (breakR && isDataInLine)
                {

                    breakIndexR.Add(q);
                    numLines++;

                    listBreakR.Add(breakCellsR);

                    foreach (Hex destroyHex in breakCellsR)
                    {
                        // The removal time grows with distance along the line from the placed
                        // cell: with that cell at r = 0, a tile at r = 3 gets d = 3 and shrinks
                        // over 4 steps of 0.8 / 6, about 0.53 seconds, so the clear ripples
                        // outwards.
                        int distanceToCenter = Mathf.Abs(newIndexHex.r - destroyHex.r);

                        GameObject tileBreak = Utilities.GetHexMatrixValue(hexMatrixFill, N, destroyHex);
                        if (VersionConfig.WOOD_FALL)
                        {
                            bonus += RemoveTileWoodFall(tileBreak, distanceToCenter);
                        }
                        else
                        {
                            bonus += RemoveTile(tileBreak, distanceToCenter);
                        }
                    }
                }
            }

            isDataInLine = false;

            r = newIndexHex.r;
            // Second direction: cells sharing r, walked by q.
            if (!breakIndexQ.Contains(r))
            {
                int q1 = Mathf.Max(-N, -r - N);
                int q2 = Mathf.Min(N, -r + N);
                for (q = q1; q <= q2; q++)
                {
                    isDataInLine = true;
                    s = -q - r;
                    Hex hex = new Hex(q, r, s);
                    GameObject tile = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
                    if (tile) //if exists tile -> valid
                    {
                        breakCellsQ.Add(hex);
                    }
                    else
                    {
                        breakQ = false;
                        break;
                    }
                }

                if (breakQ && isDataInLine)
                {
                    breakIndexQ.Add(r);
                    numLines++;

                    listBreakQ.Add(breakCellsQ);

                    foreach (Hex destroyHex in breakCellsQ)
                    {
                        int distanceToCenter = Mathf.Abs(newIndexHex.q - destroyHex.q);

                        GameObject tileBreak = Utilities.GetHexMatrixValue(hexMatrixFill, N, destroyHex);
                        if (VersionConfig.WOOD_FALL)
                        {
                            bonus += RemoveTileWoodFall(tileBreak, distanceToCenter);
                        }
                        else
                        {
                            bonus += RemoveTile(tileBreak, distanceToCenter);
                        }
                    }
                }
            }

            isDataInLine = false;
            s = newIndexHex.s;
            // Third direction: cells sharing s, walked by q with r = -s - q.
            if (!breakIndexS.Contains(s))
            {
                int q1 = Mathf.Max(-N, -s - N);
                int q2 = Mathf.Min(N, -s + N);
                for (q = q1; q <= q2; q++)
                {
                    isDataInLine = true;
                    r = -s - q;
                    Hex hex = new Hex(q, r, s);
                    GameObject tile = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
                    if (tile) //if exists tile -> valid
                    {
                        breakCellsS.Add(hex);
                    }
                    else
                    {
                        breakS = false;
                        break;
                    }
                }

                if (breakS && isDataInLine)
                {
                    breakIndexS.Add(s);
                    numLines++;

                    listBreakS.Add(breakCellsS);

                    foreach (Hex destroyHex in breakCellsS)
                    {
                        int distanceToCenter = Mathf.Abs(newIndexHex.r - destroyHex.r);

                        GameObject tileBreak = Utilities.GetHexMatrixValue(hexMatrixFill, N, destroyHex);
                        if (VersionConfig.WOOD_FALL)
                        {
                            bonus += RemoveTileWoodFall(tileBreak, distanceToCenter);
                        }
                        else
                        {
                            bonus += RemoveTile(tileBreak, distanceToCenter);
                        }
                    }
                }
            }
        }

        // Nulling is deferred so that a cell where two full lines cross still reads as filled when
        // the second line is checked, and both lines count.
        foreach (ArrayList cells in listBreakR)
        {
            foreach (Hex hex in cells)
            {
                Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }

        foreach (ArrayList cells in listBreakQ)
        {
            foreach (Hex hex in cells)
            {
                Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }

        foreach (ArrayList cells in listBreakS)
        {
            foreach (Hex hex in cells)
            {
                Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }

        // Reports the number of lines cleared at once to the controller as the combo count.
        GameControllerHex.instance.numCombo = numLines;

        // Score grows with lines cleared at once: 1 gives 10, 2 give 30, 3 give 60, 4 give 100, 5
        // give 150, 6 or more give 210. Two lines plus a cleared bomb showing 4 on only one of
        // them give 30 + 4 * 10 = 70.
        switch (numLines)
        {
            case 0:
                score = 0;
                break;
            case 1:
                score = 10;
                break;
            case 2:
                score = 30;
                break;
            case 3:
                score = 60;
                break;
            case 4:
                score = 100;
                break;
            case 5:
                score = 150;
                break;
            default:
                score = 210;
                break;
        }

        if (numLines >= 2 && VersionConfig.VIBRATE && !GameData.GetSharedGamedata().isVibrationOff)
        {
            Handheld.Vibrate();
        }

        score += bonus * 10;

        PlayFillLineSoundWithNumLines();

        return score;
    }

    /// <summary>
    /// Starts the shrink-away of one cleared tile and returns its bomb countdown, which is 0 for a
    /// tile that never got a bomb. The tile is retagged "Destroyed" at once so CheckIsAllCleared
    /// stops counting it, and TileScaleToComplete destroys it when the tween ends.
    /// </summary>
    public int RemoveTile(GameObject tile, int d)
    {
        int bombCount = 0;
        Hashtable param = new Hashtable();
        param.Add("Tile", tile);
        tile.tag = "Destroyed";
        TileHex tileHex = tile.GetComponent<TileHex>();
        bombCount += tileHex.bombCount;

        // Marked removed first so its countdown ignores later notifications while it is still
        // animating.
        tileHex.SetRemoved();

        if (tileHex.isHaveBomb)
        {
            isHaveBomb = true;
        }
        // Step length scales with timeScale: 0.8 / 6 is about 0.133 seconds, and a tile d cells
        // away runs d + 1 steps.
        float stepTime = BoardHex.timeScale / 6;
        iTween.ScaleTo(tile, iTween.Hash("scale", Vector3.zero, "time", (d + 1) * stepTime, "onComplete", "TileScaleToComplete", "onCompleteParams", param, "onCompleteTarget", this.gameObject, "easeType", iTween.EaseType.easeInOutBounce));

        return bombCount;
    }

    /// <summary>
    /// Physics variant of RemoveTile: the tile is thrown upward and spun, drawn above everything
    /// else and, unless it holds a bomb, faded out and destroyed after a second. It returns the
    /// bomb countdown the same way.
    /// </summary>
    public int RemoveTileWoodFall(GameObject tile, int d)
    {
        int bombCount = 0;
        Hashtable param = new Hashtable();
        param.Add("Tile", tile);
        tile.tag = "Destroyed";
        TileHex tileHex = tile.GetComponent<TileHex>();
        bombCount += tileHex.bombCount;

        // Stops any running tween, such as the placement scale, so it cannot fight the physics.
        iTween.Stop(tile);
        tileHex.SetRemoved();
        tileHex.UpdateSortingLayerName("TopMost");
        tileHex.UpdateSortingOrder(99);

        if (tileHex.isHaveBomb)
        {
            isHaveBomb = true;
        }

        Rigidbody2D rigidbody = tile.GetComponent<Rigidbody2D>();
        // A tile already falling is not thrown again, for example when it lies on two cleared
        // lines.
        if (!rigidbody.simulated)
        {
            rigidbody.simulated = true;
            // Integer ranges exclude the upper bound: x in -50..49 and y in 150..249, both times
            // 12.
            rigidbody.AddForce(new Vector2(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(150, 250)) * 12);
            rigidbody.AddTorque(UnityEngine.Random.Range(80.0f, 100.0f));
            if (false == tileHex.isHaveBomb)
            {
                // The fade starts after 0.5 seconds and lasts 0.5 seconds; its completion destroys
                // the tile.
                iTween.FadeTo(tile, iTween.Hash("alpha", 0, "delay", 0.5f, "time", 0.5f, "onComplete", "TileScaleToComplete", "onCompleteParams", param, "onCompleteTarget", this.gameObject));
            }
        }

        return bombCount;
    }

    /// <summary>
    /// Plays the sounds for the last line check: a bomb-cancel cue when a bomb was cleared, then,
    /// if any line was cleared, either a random wood-fall clip or one random clip from each of two
    /// sets chosen by line count. Nothing plays with sound off.
    /// </summary>
    private void PlayFillLineSoundWithNumLines()
    {
        if (GameData.GetSharedGamedata().isSoundOff)
        {
            return;
        }

        if (isHaveBomb)
        {
            AudioManager.PlaySound(AudioManager.Instance().bombCancel, 1.0f);
        }

        if (numLines == 0)
        {
            return;
        }

        if (VersionConfig.WOOD_FALL)
        {
            clipWoodFall = RandomClipWoodFallen();
            AudioManager.PlaySound(clipWoodFall, 1.0f);
            return;
        }

        AudioClip[] clips = null;
        AudioClip[] clips2 = null;
        // Sets are chosen for 1 line, 2 lines, or 3 and more; case 0 is never reached because of
        // the earlier return.
        switch (numLines)
        {
            case 0:
                break;
            case 1:
                clips = AudioManager.Instance().collapseLevel1_1;
                clips2 = AudioManager.Instance().collapseLevel1_2;
                break;
            case 2:
                clips = AudioManager.Instance().collapseLevel2_1;
                clips2 = AudioManager.Instance().collapseLevel2_2;
                break;

            default:
                clips = AudioManager.Instance().collapseLevel3_1;
                clips2 = AudioManager.Instance().collapseLevel3_2;
                break;
        }

        AudioClip clip = clips[UnityEngine.Random.Range(0, clips.Length)];
        AudioClip clip2 = clips2[UnityEngine.Random.Range(0, clips2.Length)];

        AudioManager.PlaySound(clip, 1.0f);
        AudioManager.PlaySound(clip2, 1.0f);
    }

    private AudioClip RandomClipWoodFallen()
    {
        int randomIndex = UnityEngine.Random.Range(0, AudioManager.Instance().woodFallen.Length);
        return AudioManager.Instance().woodFallen[randomIndex];
    }

    /// <summary>
    /// Invoked by name by iTween on the board object when a removal tween ends; it destroys the
    /// tile passed in the Hashtable.
    /// </summary>
    private void TileScaleToComplete(Hashtable param)
    {
        Destroy((GameObject)param["Tile"]);
    }

    /// <summary>
    /// Previews a drop: each background tile under the block takes the block tile's sprite and one
    /// lighter colour, taken from the first block tile, and is remembered for
    /// ClearHighlightedTiles.
    /// </summary>
    public void HighlightForSelectedBlock(GameObject block)
    {
        Hex hexCenter = GetCenterHexOfBlock(block);
        BlockHex blockHex = block.GetComponent<BlockHex>();

        Color c = Color.white;
        bool isGetColor = false;

        foreach (Hex point in blockHex.blockInfo.points)
        {
            Hex newIndexHex = Hex.Add(hexCenter, point);

            GameObject tile = Utilities.GetHexMatrixValue(hexMatrix, N, newIndexHex);

            if (tile)
            {
                SpriteRenderer sp = tile.GetComponent<SpriteRenderer>();

                GameObject blockTile = Utilities.GetHexMatrixValue(blockHex.hexMatrix, blockHex.blockInfo.N, point);
                SpriteRenderer spBlock = blockTile.GetComponent<SpriteRenderer>();

                if (!isGetColor)
                {
                    c = Utilities.getLighterColor(spBlock.color);
                    isGetColor = true;
                }
                sp.color = c;
                sp.sprite = spBlock.sprite;

                highlightedTiles.Add(tile);
            }
        }
    }

    /// <summary>
    /// Restores each highlighted background tile to the theme's background look.
    /// </summary>
    public void ClearHighlightedTiles()
    {
        foreach (GameObject tile in highlightedTiles)
        {
            ThemeModeController.GetTileBgrObject(tile);
        }

        highlightedTiles.Clear();
    }

    /// <summary>
    /// Plays the explosion sound and shakes the board for 1.5 seconds; iTween then calls
    /// GameOverByBombExplode by name.
    /// </summary>
    public void Explode()
    {
        AudioManager.PlaySound(AudioManager.Instance().bombExploded, 1.0f);
        iTween.ShakePosition(this.gameObject, iTween.Hash("amount", new Vector3(1f, 1f), "time", 1.5f, "onComplete", "GameOverByBombExplode", "onCompleteTarget", this.gameObject));
    }

    public void GameOverByBombExplode()
    {
        GameControllerHex.instance.GameOver(true, true, true);
    }

    void Update()
    {

    }

    /// <summary>
    /// True when no direct child of the board has a tag starting with "Tile"; placed tiles keep
    /// such a tag until cleared, backgrounds live under their own parent, and cleared tiles are
    /// retagged "Destroyed".
    /// </summary>
    public bool CheckIsAllCleared()
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.tag.StartsWith("Tile"))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Dims every placed tile in a sweep by q column and returns the delay of the last column.
    /// </summary>
    public float FadeOutAllBoard()
    {
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex h = new Hex(q, r, s);
                GameObject go = Utilities.GetHexMatrixValue(hexMatrixFill, N, h);
                if (go)
                {
                    SpriteRenderer spGO = go.GetComponent<SpriteRenderer>();
                    // Column q = -4 starts at once and q = 4 after 8 * 0.07 = 0.56 seconds; each
                    // fade lasts 0.1 seconds.
                    spGO.DOFade(0.5882353f, 0.1f).SetDelay((q + N) * 0.07f);
                }
            }
        }

        // Returns 0.56 for N = 4, the start of the last column's fade, not including its
        // 0.1-second length.
        return 2 * N * 0.07f;
    }

    /// <summary>
    /// Sets every placed tile back to opaque white at once, undoing FadeOutAllBoard without a
    /// tween.
    /// </summary>
    public void FadeInAllBoard()
    {
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex h = new Hex(q, r, s);
                GameObject go = Utilities.GetHexMatrixValue(hexMatrixFill, N, h);
                if (go)
                {
                    SpriteRenderer spGO = go.GetComponent<SpriteRenderer>();
                    spGO.color = new Color(1.0f, 1.0f, 1.0f);
                }
            }
        }
    }
}
