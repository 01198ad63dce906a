/*
 * Runs the play grid as two parallel GameObject arrays indexed [i, j]. matrix holds the background
 * cells built on the first InitBoard, and matrixFill holds placed tiles, with null meaning an
 * empty cell. A drag goes through CheckBlockIsValid, which tests the fit and paints a preview.
 * PlaceSelectedBlockInPosition then moves the block's tiles into matrixFill, and SetSelectedBlock
 * runs CheckFillRowsAndColumns, which finds full lines, starts the removal effects, nulls the
 * cells and turns the line count into points. Every fit test anchors a block's [0, 0] cell at a
 * topLeftIndex and checks each occupied cell with CheckTileIsEmpty. InitBoard has to run before
 * the grid methods, because it creates matrixFill and the line-marker arrays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using JALBEVIK;

public class Board : MonoBehaviour
{
    /// <summary>
    /// Static, so the grid size is shared by every Board. matrix, matrixFill and both marker arrays
    /// are sized from these two values, and the tutorial branches of InitBoard set both to
    /// VersionConfig.DELTA_SIZE.
    /// </summary>
    public static int matrixWidth = VersionConfig.DELTA_SIZE;
    public static  int matrixHeight = VersionConfig.DELTA_SIZE;
    public GameController gameController;
    /// <summary>
    /// Instance copy of the mode, read by SetTileSelected, SetSelectedBlock,
    /// CalculatePointsAndPlaySound and RunWoodFallTileEffect. InitBoard and the fit checks read the
    /// static GameController.gameMode instead.
    /// </summary>
    public GameController.GameMode gameMode;

    /// <summary>
    /// Background cells. The first index steps right by tileWidth and the second steps down by
    /// tileHeight, as laid out by InitBoard. They are created once and reused by later InitBoard
    /// calls and by every highlight.
    /// </summary>
    public GameObject[,] matrix;
    /// <summary>
    /// Placed tiles at the same indices as matrix, where null means empty. Clearing a line nulls
    /// the entries here straight away, while the tile GameObjects finish their own fade or fall and
    /// destroy themselves.
    /// </summary>
    public GameObject[,] matrixFill;
    public float boardWidth;
    public float boardHeight;
    public RectTransform rectBoardBgr;
    private Bounds cameraBounds;
    /// <summary>
    /// Placements since the last bomb was planted in Bomb mode. SetSelectedBlock sets it back to 0
    /// when it reaches 5, and Reset also zeroes it.
    /// </summary>
    public int bombGenerateCount;
    public GameObject tilePrefab;
    public GameObject tileIcePrefab;
    public GameObject testTile;
    /// <summary>
    /// Background cells repainted by HighlightForSelectedBlock. ClearHighlightedTiles re-themes
    /// them and empties the list.
    /// </summary>
    public ArrayList highlightedTiles;
    private AudioSource audioSourceFill1;
    private AudioSource audioSourceFill2;
    /// <summary>
    /// Set in InitBoard to the board width divided by matrixWidth. tileHeight is always given the
    /// same value, so cells are square.
    /// </summary>
    static public float tileWidth;
    static public float tileHeight;
    static public float padding;

    public GameObject lineHozPrefab;
    public GameObject lineVerPrefab;
    /// <summary>
    /// One slot per index for the markers of HighlightRowsAndColsCanClear. A non-null slot means
    /// its marker is on screen, which is how repeated calls avoid creating duplicates.
    /// </summary>
    private GameObject[] listLineVerFlag;
    private GameObject[] listLineHozFlag;

    public GameObject multilinesNotificationsPrefab;
    public Sprite spriteHint;
    static public float tileScale;
    /// <summary>
    /// Delay unit per step of distance in a clear wave: 0.7 s divided by the number of first-index
    /// entries in matrixFill, set on the first InitBoard. Example: 8 entries give 0.0875 s.
    /// </summary>
    private float deltaTime;
    /// <summary>
    /// White with zero alpha; tutorial tiles start at this colour and fade to opaque.
    /// </summary>
    public static Color transparentColor = new Color(1f, 1f, 1f, 0f);
    /// <summary>
    /// Written by CheckFillRowsAndColumns as maxTime × deltaTime, the span of the latest clear
    /// wave; it is 0 while nothing is cleared.
    /// </summary>
    public static float waitTime = 0;
    /// <summary>
    /// Null until the first InitBoard. Its presence selects the branch that reuses matrix instead
    /// of creating new background cells.
    /// </summary>
    private GameObject tileBgrParent;
    public UnityEngine.UI.Image imgBoard;
    /// <summary>
    /// Counts placements that cleared at least one line in modes other than DoubleCross.
    /// PlayFillLineSoundWithNumLines uses it as an index into the streak clips, and Reset zeroes
    /// it.
    /// </summary>
    public int streak;

    private bool isTutorial;
    private int stepTutorial;
    private SortingGroup sortingGroup;

    private GameObject particleIceExplosionPrefab;
    /// <summary>
    /// Both are filled by CheckFillRowsAndColumns. maxStarClearedInRow holds the highest star count
    /// reached in a cleared column pass and counts up. maxStarClearedInColumn holds the most stars
    /// in one cleared row, stored as a negative number until one of the two getters makes it
    /// positive.
    /// </summary>
    public int maxStarClearedInRow;
    public int maxStarClearedInColumn;

    private AudioClip clipWoodFall;
    /// <summary>
    /// Copies of the lines last passed to HighlightByColorRowsAndCols or
    /// AddSmileFacesToRowsAndCols. Both share these arrays, so the most recent call decides which
    /// lines either Remove method walks. They start empty, so calling a Remove method first does
    /// nothing.
    /// </summary>
    private int[] clearedRows = new int[] { };
    private int[] clearedCols = new int[] { };
    /// <summary>
    /// Tiles currently enlarged by ScaleUp. Each ScaleUp call shrinks the tiles that fall outside
    /// its new square and keeps only the tiles inside it.
    /// </summary>
    List<GameObject> listScaledTiles = new List<GameObject>();

    private void Awake()
    {
        // Cached for SetBoardOnTop, which only toggles it on or off.
        sortingGroup = GetComponent<SortingGroup>();
    }

    protected virtual void Start()
    {
        // InitBoard reads the tutorial flags through this reference, so Start must have run before
        // the first InitBoard.
        gameController = GameController.instance;

        audioSourceFill1 = gameObject.AddComponent<AudioSource>();
        audioSourceFill1.playOnAwake = false;

        audioSourceFill2 = gameObject.AddComponent<AudioSource>();
        audioSourceFill2.playOnAwake = false;
    }

    /// <summary>
    /// Gives the shape colour index for a tutorial cell from row r and column c alone; rows other
    /// than 3 to 5 give 0. Example: (4, 1) gives 2, (5, 7) gives 5 and (5, 4) gives 0, since column
    /// 4 of row 5 matches neither range.
    /// </summary>
    public int GenerateColorTut3(int r, int c)
    {
        if (r == 3)
        {
            if (c >= 0 && c <= 3)
                return 0;
            else if (c > 4 && c <= 6)
                return 6;
            else if (c == 7)
                return 6;
            else
                return 6;
        }
        else if (r == 4)
        {
            if (c >= 0 && c <= 2)
                return 2;
            else if (c == 3)
                return 0;
            else if (c > 4 && c <= 6)
                return 6;
            else
                return 6;
        }
        else if (r == 5)
        {
            if (c >= 0 && c <= 3)
                return 3;
            else if (c >= 5 && c <= 9)
                return 5;
            else
                return 0;
        }

        return 0;
    }

    /// <summary>
    /// Colours a plus shape. Cells in rows 0–1 or 6–7 with a column from 3 to 5, and cells in
    /// columns 0–1 or 6–7 with a row from 3 to 5, get 5; every other cell gets 7. Example: (0, 4)
    /// gives 5 and (4, 4) gives 7.
    /// </summary>
    public int GenerateColorTut4(int r, int c)
    {
        // Row 3
        if ((r >= 0 && r < 2) || (r >= 6 && r <= 7))
        {
            if (c > 2 && c < 6)
                return 5;
        }

        // Col 3
        if ((c >= 0 && c < 2) || (c >= 6 && c <= 7))
        {
            if (r > 2 && r < 6)
                return 5;
        }

        return 7;
    }

    /// <summary>
    /// Builds the grid, or refills it, from initMatrix. initMatrix is a TileData grid indexed like
    /// matrixFill, and its null entries stay empty. It is used only when its dimensions equal those
    /// of matrix, so a null or wrongly sized argument leaves the board empty. The first call
    /// creates the background cells and the sizes; later calls keep both and only lay new fill
    /// tiles over the cells.
    /// </summary>
    public void InitBoard(TileData[,] initMatrix)
    {
        isTutorial = gameController.isTutorial;
        stepTutorial = gameController.stepTutorial;
        // In tutorial mode steps 0 to 3 discard the argument and build a fixed DELTA_SIZE layout.
        // Any other step keeps the initMatrix that was passed in.
        if (isTutorial)
        {
            if (stepTutorial == 0)
            {
                matrixWidth = VersionConfig.DELTA_SIZE;
                matrixHeight = VersionConfig.DELTA_SIZE;
                initMatrix = new TileData[matrixWidth, matrixHeight];
                // Only entries whose second index is 4 get tiles. First indices 0–3 get colour 0,
                // 6 and above get colour 1, and 4 and 5 stay empty.
                for (int x = 3; x < 5; x++)
                {
                    for (int y = 0; y < initMatrix.GetLength(0); y++)
                    {
                        if (y == 5 || y == 4)
                            continue;
                        if (x == 4)
                        {
                            if (y <= 5)
                            {
                                initMatrix[y, x] = new TileData(0);
                            }
                            else
                            {
                                initMatrix[y, x] = new TileData(1);
                            }
                        }
                    }
                }
            }
            else if (stepTutorial == 1)
            {
                matrixWidth = VersionConfig.DELTA_SIZE;
                matrixHeight = VersionConfig.DELTA_SIZE;
                initMatrix = new TileData[matrixWidth, matrixHeight];
                // Fills first indices 3 to 5 across every second index except 4, coloured by
                // GenerateColorTut3(first, second).
                for (int x = 0; x < initMatrix.GetLength(1); x++)
                {
                    for (int y = 3; y < 6; y++)
                    {
                        if (x == 4)
                            continue;
                        initMatrix[y, x] = new TileData(GenerateColorTut3(y, x));
                    }
                }
            }
            else if (stepTutorial == 3)
            {
                matrixWidth = VersionConfig.DELTA_SIZE;
                matrixHeight = VersionConfig.DELTA_SIZE;
                initMatrix = new TileData[matrixWidth, matrixHeight];
                for (int x = 0; x < initMatrix.GetLength(1); x++)
                {
                    for (int y = 0; y < initMatrix.GetLength(0); y++)
                    {
                        // Fills the cross where either index is 4, leaves the centre [4, 4] empty,
                        // and colours it with GenerateColorTut3.
                        if (x == 4 || y == 4)
                        {
                            if (x == y)
                                continue;
                            initMatrix[y, x] = new TileData(GenerateColorTut3(y, x));
                        }
                    }
                }
            }
            else if (stepTutorial == 2)
            {
                matrixWidth = VersionConfig.DELTA_SIZE;
                matrixHeight = VersionConfig.DELTA_SIZE;
                initMatrix = new TileData[matrixWidth, matrixHeight];
                for (int x = 0; x < initMatrix.GetLength(1); x++)
                {
                    for (int y = 0; y < initMatrix.GetLength(0); y++)
                    {
                        // Fills the double cross where either index is 3 or 4, coloured by
                        // GenerateColorTut4. It skips [3, 4] and the equal-index cells [3, 3] and
                        // [4, 4].
                        if (y == 3 && x == 4)
                        {
                            continue;
                        }

                        if (x == 4 || y == 4)
                        {
                            if (x == y)
                                continue;
                            initMatrix[y, x] = new TileData(GenerateColorTut4(y, x));
                        }

                        if (x == 3 || y == 3)
                        {
                            if (x == y)
                                continue;
                            initMatrix[y, x] = new TileData(GenerateColorTut4(y, x));
                        }
                    }
                }
            }
        }

        // Created fresh on every call. Tile objects from a previous board are not touched here;
        // Reset is where they are faded and their cells nulled.
        matrixFill = new GameObject[matrixWidth, matrixHeight];

        // Fresh arrays, so markers from a previous board are no longer tracked by the show and
        // hide methods.
        listLineVerFlag = new GameObject[matrixWidth];
        listLineHozFlag = new GameObject[matrixHeight];

        highlightedTiles = new ArrayList();

        if (tileBgrParent == null)
        {
            //Init tile background
            matrix = new GameObject[matrixWidth, matrixHeight];
            deltaTime = 0.7f / (matrixFill.GetLength(0));
            // The width of the background rect is used for both sides, so the grid is square in
            // world units.
            boardWidth = boardHeight = rectBoardBgr.rect.size.x;

            tileWidth = tileHeight = boardWidth / (matrixWidth * 1f);
            var tileMeshRenderer = tilePrefab.GetComponent<Renderer>();
            var tileRendWidth = tileMeshRenderer.bounds.size.x;
            // scaleRatio fits the prefab's rendered width to one cell, and tileScale is 93% of
            // that. Example: a cell 1.0 wide and a renderer 2.0 wide give 0.5 × 0.93 = 0.465.
            var scaleRatio = tileWidth / tileRendWidth;
            tileScale = scaleRatio * 0.93f;

            //Create parent
            tileBgrParent = new GameObject("T Bgr Parent");
            tileBgrParent.transform.SetParent(gameObject.transform);
            tileBgrParent.transform.localPosition = rectBoardBgr.transform.localPosition;
            // Cell centres: origY starts half a tile below the top edge and drops one tileHeight
            // per j. origX restarts at the left edge on each row, and each centre sits half a tile
            // to the right of it. Example: a board 8 wide with 1-unit tiles puts the first centre
            // at (-3.5, 3.5).
            var origY = boardHeight / 2 - tileHeight / 2;
            for (int j = 0; j < matrixHeight; j++)
            {
                var origX = -boardWidth / 2;
                for (int i = 0; i < matrixWidth; i++)
                {
                    var position = new Vector3(origX + tileWidth / 2, origY);
                    var obj = Instantiate(tilePrefab);
                    var spRend = obj.GetComponent<SpriteRenderer>();

                    obj.name = "Tile Bgr " + i + " - " + j;
                    spRend.sortingLayerName = "Board";
                    ThemeModeController.GetTileBgrObject(obj);

                    obj.transform.parent = tileBgrParent.transform;
                    obj.transform.localPosition = position;
                    obj.transform.localScale = Vector3.one * tileScale;

                    // Background cells sit under tileBgrParent and are not direct children of the
                    // board, so CheckIsAllCleared never sees them.
                    matrix[i, j] = obj;

                    //---------------Load Fill Matrix-------------------------------------------
                    if (initMatrix != null && initMatrix.GetLength(0) == matrix.GetLength(0) &&
                        initMatrix.GetLength(1) == matrix.GetLength(1))
                    {
                        var tileData = initMatrix[i, j];
                        if (tileData != null)
                        {
                            obj = Instantiate(tilePrefab);
                            spRend = obj.GetComponent<SpriteRenderer>();
                            obj.name = "Tile Fill " + i + " - " + j;
                            // The Tile0 tag marks a live fill tile. CheckIsAllCleared counts
                            // direct children whose tag starts with Tile, and removal retags tiles
                            // Destroyed so they stop counting.
                            obj.tag = "Tile0";
                            spRend.sortingLayerName = "BoardFill";

                            // Fill tiles are direct children of the board, at the same local
                            // position value their background cell has under tileBgrParent.
                            obj.transform.parent = gameObject.transform;
                            obj.transform.localPosition = position;
                            obj.transform.localScale = Vector3.one * tileScale;

                            ThemeModeController.GetTileObject(obj, tileData.shapeColorName);
                            var tileMono = obj.GetComponent<Tile>();
                            tileMono.AddDots(tileData.dotCount);
                            tileMono.shapeIndex = tileData.shapeColorName;
                            // Bomb counters from the data are applied only in Bomb mode; in other
                            // modes the tile keeps whatever the prefab has.
                            if (GameController.gameMode == GameController.GameMode.Bomb)
                            {
                                tileMono.SetHaveBomb(tileData.bombCount, false);
                            }

                            tileMono.isHaveStar = tileData.isHaveStar;

                            matrixFill[i, j] = obj;
                            if (tileMono.isHaveStar)
                            {
                                tileMono.AddStar();
                            }

                            // In tutorials each new tile starts transparent and fades in over 0.15
                            // s.
                            if (gameController.isTutorial)
                            {
                                tileMono.sp.color = transparentColor;
                                tileMono.sp.DOFade(1f, 0.15f);
                            }
                        }
                    }


                    origX += tileWidth;
                }

                origY -= tileHeight;
            }
        }
        else
        {
            // Rebuild path: the background cells and sizes from the first call are reused. Each
            // new fill tile takes the world position of its existing background cell.
            var origY = boardHeight / 2 - tileHeight / 2;
            for (int j = 0; j < matrixHeight; j++)
            {
                var origX = -boardWidth / 2;
                for (int i = 0; i < matrixWidth; i++)
                {
                    var position = new Vector3(origX + tileWidth / 2, origY - tileHeight / 2);

                    //---------------Load Fill Matrix-------------------------------------------
                    GameObject lastTileObj = matrix[i, j];
                    var lastSpRend = lastTileObj.GetComponent<SpriteRenderer>();

                    if (initMatrix != null && initMatrix.GetLength(0) == matrix.GetLength(0) &&
                        initMatrix.GetLength(1) == matrix.GetLength(1))
                    {
                        var tileData = initMatrix[i, j];
                        if (tileData != null)
                        {
                            var obj = Instantiate(tilePrefab);
                            var spRend = obj.GetComponent<SpriteRenderer>();
                            obj.name = "Tile Fill " + i + " - " + j;
                            obj.tag = "Tile0";
                            spRend.sortingLayerName = "BoardFill";

                            obj.transform.parent = gameObject.transform;
                            obj.transform.position = lastTileObj.transform.position;
                            obj.transform.localScale = Vector3.one * tileScale;

                            ThemeModeController.GetTileObject(obj, tileData.shapeColorName);
                            var tileMono = obj.GetComponent<Tile>();
                            tileMono.AddDots(tileData.dotCount);
                            tileMono.shapeIndex = tileData.shapeColorName;
                            if (GameController.gameMode == GameController.GameMode.Bomb)
                            {
                                tileMono.SetHaveBomb(tileData.bombCount, false);
                            }

                            tileMono.isHaveStar = tileData.isHaveStar;

                            matrixFill[i, j] = obj;
                            if (tileMono.isHaveStar)
                            {
                                tileMono.AddStar();
                            }

                            if (gameController.isTutorial)
                            {
                                tileMono.sp.color = transparentColor;
                                tileMono.sp.DOFade(1f, 0.15f);
                            }
                        }
                    }

                    origX += tileWidth;
                }

                origY -= tileHeight;
            }
        }

        tileBgrParent.transform.localScale = Vector3.one;
    }

    public void RandomIces(float delayTime)
    {
        // Cached for RunParticleIceExplosion, which instantiates it when an ice tile breaks in
        // DailyMode.
        particleIceExplosionPrefab =
            Resources.Load<GameObject>("Prefab/Particle System Ice Explosion");

        // Places 17 ice tiles. Each pick redraws random cells until it finds an empty one, so the
        // board needs at least 17 empty cells at the call.
        var count = 17;
        for (int k = 0; k < count; k++)
        {
            int i = -1;
            int j = -1;
            do
            {
                i = Random.Range(0, matrixWidth);
                j = Random.Range(0, matrixHeight);
            } while (matrixFill[i, j] != null);

            // Example of the stagger: ice k starts growing at delayTime + k × 0.09375 s and grows
            // for 0.125 s, so the 17th (k = 16) starts 1.5 s after the first.
            var tileObj = Instantiate(tileIcePrefab);
            var obj = tileObj.transform.Find("Tile").gameObject;
            ThemeModeController.GetTileObject(obj, 0);
            tileObj.name = "Tile Ice " + i + " - " + j;
            tileObj.tag = "TileIce";
            tileObj.transform.parent = gameObject.transform;
            tileObj.transform.localPosition = matrix[i, j].transform.localPosition;
            tileObj.transform.localScale = Vector3.zero;
            // iTween calls PlaySoundIceAppear on this board with the ice tile when each tween
            // starts, so the sounds follow the same stagger.
            iTween.ScaleTo(tileObj, iTween.Hash(
                "scale", Vector3.one * tileScale,
                "time", 0.125f,
                "delay", delayTime + k * 0.09375f,
                "onstarttarget", this.gameObject,
                "onstart", "PlaySoundIceAppear",
                "onstartparams", tileObj
            ));
            // The cell is claimed at once, before the animation plays, so later picks in the loop
            // skip it.
            matrixFill[i, j] = tileObj;
        }
    }

    /// <summary>
    /// Plays the AudioSource on the ice tile itself unless sound is off in the shared game data.
    /// </summary>
    void PlaySoundIceAppear(GameObject obj)
    {
        if (!GameData.GetSharedGamedata().isSoundOff)
            obj.GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Empties every cell of matrixFill and zeroes the highlight list, the bomb counter and the
    /// streak. With WOOD_FALL the tiles drop through physics and one random fall clip plays.
    /// Otherwise each tile loses its star, fades and destroys itself, in 0.08 s in tutorials and
    /// 0.2 s in play.
    /// </summary>
    public void Reset()
    {
        if (VersionConfig.WOOD_FALL)
        {
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                for (int j = 0; j < matrixFill.GetLength(1); j++)
                {
                    // RunWoodFallTileEffect returns early on empty or already removed cells, so it
                    // can be called on every index.
                    RunWoodFallTileEffect(i, j);

                    matrixFill[i, j] = null;
                }
            }

            clipWoodFall = RandomClipWoodFallen();
            AudioManager.PlaySound(clipWoodFall);
        }
        else
        {
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                for (int j = 0; j < matrixFill.GetLength(1); j++)
                {
                    var tile = matrixFill[i, j];
                    // Unity's bool conversion treats destroyed objects as false as well, so tiles
                    // destroyed elsewhere are skipped.
                    if (tile)
                    {
                        var tileMono = tile.GetComponent<Tile>();
                        tileMono.RemoveStar();
                        if (!isTutorial)
                        {
                            tileMono.sp.DOFade(0f, 0.2f);
                            tileMono.SelfDestroy(0.2f);
                        }
                        else
                        {
                            tileMono.sp.DOFade(0f, 0.08f);
                            tileMono.SelfDestroy(0.08f);
                        }
                    }

                    matrixFill[i, j] = null;
                }
            }
        }

        highlightedTiles.Clear();
        bombGenerateCount = 0;
        streak = 0;
    }

    /// <summary>
    /// Reapplies the current theme to every background cell and fill tile. Fill tiles pass their
    /// own shapeIndex, so each keeps its colour slot and only the art changes.
    /// </summary>
    public void UpdateSkin()
    {
        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                var cloneTile = matrix[i, j];
                if (cloneTile)
                {
                    ThemeModeController.GetTileBgrObject(cloneTile);
                }
            }
        }

        for (int i = 0; i < matrixFill.GetLength(0); i++)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                var cloneTileFill = matrixFill[i, j];
                if (cloneTileFill)
                {
                    var cloneTileMono = cloneTileFill.GetComponent<Tile>();
                    cloneTileMono.UpdateSkinDots();

                    ThemeModeController.GetTileObject(cloneTileFill, cloneTileMono.shapeIndex);
                }
            }
        }
    }

    /// <summary>
    /// Out-of-range indices count as not empty. A block cell hanging off the board therefore fails
    /// every fit check without a separate bounds test; for example (-1, 0) returns false.
    /// </summary>
    public bool CheckTileIsEmpty(int i, int j)
    {
        if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1))
        {
            var tileObj = matrixFill[i, j];
            return tileObj == null;
        }

        return false;
    }

    /// <summary>
    /// Moves one block tile into cell (i, j). It becomes a board child at its background cell's
    /// world position, on BoardFill at order 0 with its star at order 1 above it, and scales to
    /// tileScale over 0.2 s. Out-of-range indices change nothing, and the tile stays where it was.
    /// </summary>
    public void SetTileSelected(GameObject tile, int i, int j)
    {
        if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1))
        {
            matrixFill[i, j] = tile;
            var tileBgr = matrix[i, j];
            tile.transform.parent = transform;
            var spTile = tile.GetComponent<Tile>();
            spTile.UpdateSortingLayerName("BoardFill");
            spTile.UpdateSortingOrder(0);

            tile.name = "Tile Fill " + i + " - " + j;
            tile.transform.position = tileBgr.transform.position;
            if (spTile.star)
            {
                spTile.star.UpdateSortingLayerName("BoardFill");
                spTile.star.UpdateSortingOrder(1);
            }

            if (gameMode == GameController.GameMode.Normal)
                tile.transform.rotation = Quaternion.Euler(Vector3.zero);
            iTween.ScaleTo(tile, Vector3.one * tileScale, 0.2f);
        }
    }

    /// <summary>
    /// Converts the world centre of the block's top-left tile to grid indices, measured from the
    /// top-left corner of matrix[0, 0]. Horizontal distance over tileWidth gives the first index,
    /// and downward distance over tileHeight gives the second. Example: tile 1, corner (-4, 4) and
    /// centre (-1.5, 2.5) give (2, 1). Floor makes points left of or above the board negative.
    /// </summary>
    public Vector2 GetTopLeftIndexOfBlock(GameObject block)
    {
        var blockMono = block.GetComponent<Block>();
        var rect = blockMono.getTopLeftTileRect();
        // testTile is moved to the sampled point; nothing else here reads it.
        testTile.transform.position = rect.center;

        Vector3 posBlock = rect.center;

        var tile00 = matrix[0, 0];
        // The corner is half a tile left of and above the centre of matrix[0, 0]; tileWidth serves
        // for the vertical offset too because cells are square.
        var posTile00 = new Vector3(tile00.transform.position.x - tileWidth / 2,
            tile00.transform.position.y + tileWidth / 2);
        Vector3 delV = posBlock - posTile00;
        int j = Mathf.FloorToInt(delV.x / tileWidth);
        int i = Mathf.FloorToInt(-delV.y / tileHeight);
        return new Vector2(j, i);
    }

    /// <summary>
    /// Tests the fit at the block's stored topLeftIndex. With highlight set it always clears the
    /// old preview first, and paints a new one only when the block fits.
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

    /// <summary>
    /// Tries every anchor of the board with an int mask, where non-zero means occupied, and returns
    /// true at the first anchor that fits.
    /// </summary>
    public bool CheckMatrixCanFillInBoard(int[,] matrix)
    {
        for (int j = 0; j < matrixFill.GetLength(0); j++)
        {
            for (int i = 0; i < matrixFill.GetLength(1); i++)
            {
                Vector2 index = new Vector2(j, i);
                if (CheckMatrixCanFillInBoardWithIndex(matrix, index))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Bounds come first: both the anchor and the mask's far corner must lie inside matrixFill.
    /// Example: a mask 3 long on the first axis at first index 6 on an 8-wide board reaches index 8
    /// and is rejected before any cell is read.
    /// </summary>
    public bool CheckMatrixCanFillInBoardWithIndex(int[,] matrix, Vector2 topLeftIndex)
    {
        int j = (int)topLeftIndex.x;
        int i = (int)topLeftIndex.y;
        if (j >= 0 && j < matrixFill.GetLength(0) && i >= 0 && i < matrixFill.GetLength(1)
                                                  && j + matrix.GetLength(0) - 1 < matrixFill.GetLength(0)
                                                  && i + matrix.GetLength(1) - 1 < matrixFill.GetLength(1))
        {
            bool isFill = true;
            // The anchor variables j and i are reused as loop counters, which is why each target
            // cell is rebuilt from topLeftIndex.
            for (j = 0; j < matrix.GetLength(0); j++)
            {
                for (i = 0; i < matrix.GetLength(1); i++)
                {
                    int value = matrix[j, i];
                    if (value != 0)
                    {
                        int xBlock = (int)topLeftIndex.x + j;
                        int yBlock = (int)topLeftIndex.y + i;
                        if (!CheckTileIsEmpty(xBlock, yBlock))
                        {
                            isFill = false;
                            break;
                        }
                    }
                }
            }

            return isFill;
        }

        return false;
    }

    /// <summary>
    /// A null block counts as not fitting; otherwise the test runs at the block's own topLeftIndex.
    /// </summary>
    public bool CheckBlockCanFillInBoard(GameObject block)
    {
        if (block == null)
            return false;

        var blockMono = block.GetComponent<Block>();
        var topLeftIndex = (Vector2)blockMono.topLeftIndex;
        return CheckBlockCanFillInBoardWithIndex(block, topLeftIndex);
    }

    /// <summary>
    /// In Normal mode a block fits when any of its four 90° rotations fits at this anchor, starting
    /// with the stored orientation. In other modes only the stored matrix is tried.
    /// </summary>
    public bool CheckBlockCanFillInBoardWithIndex(GameObject block, Vector2 topLeftIndex)
    {
        var isValid = false;
        var blockMono = block.GetComponent<Block>();
        if (GameController.gameMode == GameController.GameMode.Normal)
        {
            var rotatedBlockMatrix = blockMono.matrix;
            for (int i = 0; i <= 3; i++)
            {
                if (CheckBlockCanFillInBoardWithIndex(rotatedBlockMatrix, topLeftIndex))
                {
                    isValid = true;
                    break;
                }

                rotatedBlockMatrix = Block.GetRotateBy90Matrix(rotatedBlockMatrix);
            }
        }
        else
        {
            isValid = CheckBlockCanFillInBoardWithIndex(blockMono.matrix, topLeftIndex);
        }

        return isValid;
    }

    /// <summary>
    /// Same bounds and occupancy rules as the int-mask version, with a non-null GameObject marking
    /// an occupied block cell.
    /// </summary>
    public bool CheckBlockCanFillInBoardWithIndex(GameObject[,] blockMatrix, Vector2 topLeftIndex)
    {
        int j = (int)topLeftIndex.x;
        int i = (int)topLeftIndex.y;
        if (j >= 0 && j < matrixFill.GetLength(0) && i >= 0 && i < matrixFill.GetLength(1)
                                                  && j + blockMatrix.GetLength(0) - 1 < matrixFill.GetLength(0)
                                                  && i + blockMatrix.GetLength(1) - 1 < matrixFill.GetLength(1))
        {
            bool isFill = true;
            for (j = 0; j < blockMatrix.GetLength(0); j++)
            {
                for (i = 0; i < blockMatrix.GetLength(1); i++)
                {
                    var e = blockMatrix[j, i];
                    if (e)
                    {
                        int xBlock = (int)topLeftIndex.x + j;
                        int yBlock = (int)topLeftIndex.y + i;
                        if (!CheckTileIsEmpty(xBlock, yBlock))
                        {
                            isFill = false;
                            break;
                        }
                    }
                }
            }

            return isFill;
        }

        return false;
    }

    /// <summary>
    /// Clears the drag preview, then hands each occupied block tile to SetTileSelected at the
    /// anchor plus its block offset. Each tile is tagged Tile0 so CheckIsAllCleared counts it. No
    /// fit test runs here.
    /// </summary>
    public void PlaceSelectedBlockInPosition(GameObject block)
    {
        ClearHighlightedTiles();
        var blockMono = block.GetComponent<Block>();
        Vector2 topLeftIndex = blockMono.topLeftIndex;
        for (int i = 0; i < blockMono.matrix.GetLength(0); i++)
        {
            for (int j = 0; j < blockMono.matrix.GetLength(1); j++)
            {
                var tile = blockMono.matrix[i, j];
                if (tile)
                {
                    var tileX = (int)topLeftIndex.x + i;
                    var tileY = (int)topLeftIndex.y + j;
                    SetTileSelected(tile, tileX, tileY);
                    tile.tag = "Tile0";
                }
            }
        }
    }

    /// <summary>
    /// Clears lines for a placed block and returns their points; clearedPoints carries the same
    /// value. numCombo is zeroed first, and CalculatePointsAndPlaySound then sets it to the number
    /// of lines cleared. In Bomb mode it also posts DecreaseBombCount, and every fifth call puts a
    /// bomb on a random filled tile that has none.
    /// </summary>
    public int SetSelectedBlock(GameObject block, out int clearedPoints)
    {
        int pointsPack = 0;
        clearedPoints = 0;
        gameController.numCombo = 0;

        var blockMono = block.GetComponent<Block>();
        clearedPoints = CheckFillRowsAndColumns(block);
        pointsPack = pointsPack + clearedPoints;

        if (gameMode == GameController.GameMode.Bomb)
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "DecreaseBombCount");
        }

        if (gameMode == GameController.GameMode.Bomb)
        {
            bombGenerateCount++;
            //Each 5 fills, to generate a bomb
            if (bombGenerateCount == 5)
            {
                // Set back to 0 before the pick, so the five-placement cycle restarts even when
                // RandomOneFilledTile finds nothing and no bomb is placed.
                bombGenerateCount = 0;
                var randTile = RandomOneFilledTile();
                if (randTile)
                {
                    var randTileScript = randTile.GetComponent<Tile>();
                    randTileScript.SetHaveBomb();
                }
            }
        }

        return pointsPack;
    }

    /// <summary>
    /// Retries until it finds a filled tile without a bomb; returns null when there is none (after
    /// a clear emptied the board, or when every tile left holds a bomb).
    /// </summary>
    public GameObject RandomOneFilledTile()
    {
        int i = 0;
        int j = 0;
        GameObject tile = null;
        // This check has to come before the loop: the random retry below ends only by finding a
        // filled tile without a bomb.
        if (!matrixFill.Cast<GameObject>().Any(t => t && !t.GetComponent<Tile>().isHaveBomb))
            return null;
        do
        {
            i = Random.Range(0, matrixFill.GetLength(0));
            j = Random.Range(0, matrixFill.GetLength(1));
            tile = matrixFill[i, j];
            if (tile)
            {
                var tileMono = tile.GetComponent<Tile>();
                if (tileMono.isHaveBomb)
                {
                    tile = null;
                }
            }
        } while (tile == null);

        return tile;
    }

    /// <summary>
    /// Counts the anchors where the block fits, with rotations tried per anchor in Normal mode, and
    /// stops at the second. True means at least two distinct anchors.
    /// </summary>
    public bool CanFillMoreThanOnePos(GameObject block)
    {
        var resultCount = 0;
        for (int i = 0; i < matrixFill.GetLength(0); i++)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                Vector2 posIndex = new Vector2(i, j);

                if (CheckBlockCanFillInBoardWithIndex(block, posIndex))
                {
                    resultCount++;
                    if (resultCount == 2)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public GameObject CheckGameOver()
    {
        // Overload that throws the anchor away.
        Vector2 tmp;
        return CheckGameOver(out tmp);
    }

    /// <summary>
    /// The first tray block that fits somewhere on the board, with the anchor where it fits (for
    /// RunHint); null and (0, 0) when none fits.
    /// </summary>
    public GameObject CheckGameOver(out Vector2 fillPos)
    {
        // Blocks are tried in tray order, and anchors by lowest first index and then lowest second
        // index. The result is the first anchor of the first block that fits; null tray slots are
        // skipped.
        foreach (GameObject cblock in gameController.blockListMono.listBlocks)
        {
            if (cblock)
            {
                for (int x = 0; x < matrixFill.GetLength(0); x++)
                {
                    for (int y = 0; y < matrixFill.GetLength(1); y++)
                    {
                        fillPos = new Vector2(x, y);
                        if (CheckBlockCanFillInBoardWithIndex(cblock, fillPos))
                        {
                            return cblock;
                        }
                    }
                }
            }
        }

        fillPos = Vector2.zero;
        return null;
    }

    /// <summary>
    /// Sets each tray block's can-fill status from a full anchor scan. The outer loop's !isValid
    /// condition ends the scan after a fit, because the break only leaves the inner loop.
    /// </summary>
    public void UpdateCanFill()
    {
        foreach (GameObject cblock in gameController.blockListMono.listBlocks)
        {
            if (cblock)
            {
                var isValid = false;
                for (int x = 0; x < matrixFill.GetLength(0) && !isValid; x++)
                {
                    for (int y = 0; y < matrixFill.GetLength(1); y++)
                    {
                        Vector2 topLeftIndex = new Vector2(x, y);
                        if (CheckBlockCanFillInBoardWithIndex(cblock, topLeftIndex))
                        {
                            isValid = true;
                            break;
                        }
                    }
                }

                var cblockMono = cblock.GetComponent<Block>();
                cblockMono.UpdateCanFillStatus(isValid);
            }
        }
    }

    /// <summary>
    /// Dims every filled tile and its star to 0.3 alpha in a diagonal wave. Tiles are grouped by i
    /// + j, and group k starts after k × 0.05 s, so cell [0, 0] dims first. The return value is
    /// (width + height) × 0.05 s; an 8×8 board gives 0.8 s, although its last group is 14.
    /// </summary>
    public float FadeOutAllBoard()
    {
        float deltaTime = 0.05f;
        var maxCount = matrixFill.GetLength(0) + matrixFill.GetLength(1);
        // Indexed by i + j, which runs from 0 to width + height − 2, so width + height slots are
        // enough. Groups with no tile stay null and are skipped below.
        var danhSach = new List<GameObject>[maxCount];
        for (int i = 0; i < matrixFill.GetLength(0); i++)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                if (matrixFill[i, j])
                {
                    var key = i + j;
                    if (danhSach[key] == null)
                    {
                        danhSach[key] = new List<GameObject>();
                    }

                    danhSach[key].Add(matrixFill[i, j]);
                }
            }
        }


        for (int i = danhSach.Length - 1; i >= 0; i--)
        {
            var danh = danhSach[i];
            if (danh == null)
            {
                continue;
            }

            foreach (var obj in danh)
            {
                var tileMono = obj.GetComponent<Tile>();
                tileMono.sp.DOFade(0.3f, 0.1f).SetDelay(i * deltaTime);
                if (tileMono.isHaveStar)
                {
                    tileMono.star.sp.DOFade(0.3f, 0.1f).SetDelay(i * deltaTime);
                }
            }
        }

        var totalEndTime = danhSach.Length * deltaTime;
        return totalEndTime;
    }

    /// <summary>
    /// Restores full opacity at once by setting white on the Tile sprite, on its star and on the
    /// tile's own SpriteRenderer.
    /// </summary>
    public void FadeInAllBoard()
    {
        for (int i = 0; i < matrixFill.GetLength(0); i++)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                if (matrixFill[i, j])
                {
                    var tileMono = matrixFill[i, j].GetComponent<Tile>();
                    tileMono.sp.color = Color.white;
                    if (tileMono.isHaveStar)
                    {
                        tileMono.star.sp.color = Color.white;
                    }

                    var cloneSpRend = matrixFill[i, j].GetComponent<SpriteRenderer>();
                    cloneSpRend.color = Color.white;
                }
            }
        }
    }

    //Return cleared points
    public int CheckFillRowsAndColumns(GameObject block)
    {
        // waitTime and the two star maxima describe only the latest clear, so they are zeroed
        // before anything else.
        waitTime = 0;
        maxStarClearedInRow = 0;
        maxStarClearedInColumn = 0;
        var tempClearedPoints = 0;
        var totalNumDots = 0;
        var totalBombCounter = 0;
        // The anchor is recomputed from the block's world position, not read from topLeftIndex.
        // Both line searches use it, and they only look at lines inside the block's span.
        var topLeftIndex = GetTopLeftIndexOfBlock(block);
        var clearRows = CheckBlockFillAnyRows(block, topLeftIndex);
        var clearCols = CheckBlockFillAnyColumns(block, topLeftIndex);
        var blockMono = block.GetComponent<Block>();
        var hasBomb = false;
        // The largest distance from the anchor along any cleared line, plus one, in steps; it
        // becomes waitTime at the end.
        var maxTime = 0;
        var lenY = matrixFill.GetLength(1);
        // Each cleared row is a fixed first index. CheckBlockFillAnyRows accepted it only if no
        // cell was empty, so every tile is non-null and GetComponent runs without a null check.
        foreach (var rowIndex in clearRows)
        {
            // CheckTileIsEmpty reports out-of-range cells as not empty, so a block part past the
            // board edge yields an out-of-range full index. This guard drops that index.
            if (rowIndex < 0 || rowIndex >= matrixFill.GetLength(0))
                continue;
            // First pass over the row: each star subtracts one, and the most negative row total is
            // kept in maxStarClearedInColumn.
            var numStarInColumn = 0;
            // Delay is the distance from the anchor's second index, so tiles nearer the placed
            // block get the shorter delay. Example: anchor 3 and j = 7 give delay 4, so maxTime
            // becomes at least 5.
            var indexNearest = (int)topLeftIndex.y;
            for (int j = 0; j < lenY; j++)
            {
                var tile = matrixFill[rowIndex, j];
                var tileMono = tile.GetComponent<Tile>();
                if (tileMono.isHaveStar)
                {
                    numStarInColumn--;
                }
            }

            if (numStarInColumn < maxStarClearedInColumn)
            {
                maxStarClearedInColumn = numStarInColumn;
            }

            for (int j = 0; j < lenY; j++)
            {
                var tile = matrixFill[rowIndex, j];

                var delayTime = 0;
                if (j >= indexNearest)
                {
                    delayTime = j - indexNearest;
                }
                else
                {
                    delayTime = indexNearest - j;
                }

                var tileMono = tile.GetComponent<Tile>();
                if (tileMono.isHaveBomb)
                {
                    hasBomb = true;
                }

                totalBombCounter += tileMono.bombCount;
                // Each cleared tile adds its dots plus one to the score base. A tile where a
                // cleared row and a cleared column cross is counted in both passes, and so are its
                // bomb counters.
                totalNumDots += tileMono.myNumDots + 1;

                // Row tiles pass delayOrder lenY − 1 − j, so their fades, each delayed by 0.05 s
                // per order, run from the far end toward index 0. numStarInColumn goes by ref and
                // counts back up for each star that is removed.
                if (!VersionConfig.WOOD_FALL)
                    RunRemoveTileEffect(rowIndex, j, lenY - 1 - j, ref numStarInColumn);
                else
                    RunWoodFallTileEffect(rowIndex, j);

                if (delayTime + 1 > maxTime)
                {
                    maxTime = delayTime + 1;
                }
            }
        }

        //Fill cols
        var lenRow = matrixFill.GetLength(0);
        // Columns take their delay from the anchor's first index and pass delayOrder i, so their
        // fades run outward from index 0. numStarInRow counts up only for stars whose effect
        // actually runs, which leaves it at 0 under WOOD_FALL.
        foreach (var colIndex in clearCols)
        {
            if (colIndex < 0 || colIndex >= matrixFill.GetLength(1))
                continue;
            var indexNearest = (int)topLeftIndex.x;
            var numStarInRow = 0;
            for (int i = 0; i < lenRow; i++)
            {
                var tile = matrixFill[i, colIndex];

                var delayTime = 0;
                if (i >= indexNearest)
                {
                    delayTime = i - indexNearest;
                }
                else
                {
                    delayTime = indexNearest - i;
                }

                var tileMono = tile.GetComponent<Tile>();
                if (tileMono.isHaveBomb)
                {
                    hasBomb = true;
                }

                totalBombCounter += tileMono.bombCount;
                totalNumDots += tileMono.myNumDots + 1;

                if (!VersionConfig.WOOD_FALL)
                    RunRemoveTileEffect(i, colIndex, i, ref numStarInRow);
                else
                    RunWoodFallTileEffect(i, colIndex);
                // Column tiles are nulled immediately, but cleared rows are nulled only after both
                // loops, so a tile at a row/column crossing is still present when the column pass
                // reads it. RunRemoveTileEffect and RunWoodFallTileEffect return early for a tile
                // already marked removed, so neither runs twice on it.
                matrixFill[i, colIndex] = null;

                if (delayTime + 1 > maxTime)
                {
                    maxTime = delayTime + 1;
                }
            }

            if (numStarInRow > maxStarClearedInRow)
            {
                maxStarClearedInRow = numStarInRow;
            }
        }

        foreach (var rowIndex in clearRows)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                matrixFill[rowIndex, j] = null;
            }
        }

        if (hasBomb)
        {
            AudioManager.PlaySound(AudioManager.Instance().bombCancel);
        }

        // Example: one row and one column outside DoubleCross give 2 × 3 × 10 / 2 = 30 points,
        // plus 10 per bomb counter.
        tempClearedPoints += CalculatePointsAndPlaySound(clearRows.Length, clearCols.Length, totalNumDots,
            totalBombCounter);

        // Example: a longest distance of 5 gives maxTime 6, which is 6 × 0.0875 = 0.525 s when
        // deltaTime is 0.0875.
        waitTime = maxTime * deltaTime;

        return tempClearedPoints;
    }

    /// <summary>
    /// Makes the negative row figure positive, writing it back to the field, and returns the larger
    /// maximum. On a tie the values are equal, so returning the row-pass figure gives the same
    /// number.
    /// </summary>
    public int GetMaxStarClearedInRowsAndColumns()
    {
        maxStarClearedInColumn = Mathf.Abs(maxStarClearedInColumn);
        return maxStarClearedInRow >= maxStarClearedInColumn ? maxStarClearedInRow : maxStarClearedInColumn;
    }

    /// <summary>
    /// True when the column-pass maximum is at least the row maximum, ties included. It also makes
    /// maxStarClearedInColumn positive in place, so a repeated call gives the same answer.
    /// </summary>
    public bool IsRowHasMaxStar()
    {
        maxStarClearedInColumn = Mathf.Abs(maxStarClearedInColumn);
        return maxStarClearedInRow >= maxStarClearedInColumn ? true : false;
    }

    AudioClip RandomClipWoodFallen()
    {
        // Random.Range with int bounds excludes the upper bound, so every index into woodFallen is
        // valid.
        var randIndex = Random.Range(0, AudioManager.Instance().woodFallen.Length);
        return AudioManager.Instance().woodFallen[randIndex];
    }

    /// <summary>
    /// Starts the clear animation for one cell. It retags the tile Destroyed, marks it removed,
    /// spawns the clear particle, and fades the sprite linearly over 0.24 s after delayOrder × 0.05
    /// s, destroying the tile at the end. Empty cells and tiles already marked removed are skipped,
    /// so a tile where a row and a column cross runs only once.
    /// </summary>
    private void RunRemoveTileEffect(int i, int j, int delayOrder, ref int delayOrderStar)
    {
        // A ref parameter cannot be captured by a lambda. The value is copied to a local so the
        // OnStart callback keeps this tile's star order.
        int currentDelayOrderStar = delayOrderStar;
        var tile = matrixFill[i, j];
        if (tile == null)
        {
            return;
        }

        var tileMono = tile.GetComponent<Tile>();
        if (tileMono.isRemoved)
        {
            return;
        }

        // Stops any iTween still running on the tile, such as the placement scale, so it cannot
        // keep changing the tile during the fade.
        iTween.Stop(tile);
        var hash = new Hashtable();
        hash.Add("i", i);
        hash.Add("j", j);
        hash.Add("Tile", tile);

        tile.tag = "Destroyed";
        tileMono.SetRemoved();
        
        var delayTimeMax = 0.08f;
        var deltaDelay = delayOrder * 0.05f;
        
        // delayOrderStar is shared across the line through ref: it goes up by one per star, and
        // this tile keeps its own copy.
        if (tileMono.isHaveStar)
        {
            delayOrderStar++;
            currentDelayOrderStar = delayOrderStar;
        }
        Utilities.Log(tile.transform.position);
        
        // Runs on ObjectPooler's coroutine host. The particle starts 0.08 s after the fade's own
        // start delay.
        ObjectPooler.instance.StartCoroutine(ObjectPooler.SpawnParticleClearTile("particle_clear_tile", tile.transform.position,
            this.gameController.newShapeIndex, delayTimeMax+deltaDelay));
        
        tileMono.sp.DOFade(0, (3 * delayTimeMax))
            .OnStart(() =>
            {
                // Star handling waits until the fade actually starts, after its delay. It awards
                // one magic hat, removes the star with an order one below this tile's copy (never
                // below zero), records the star and adds one to numSoundToPlay.
                if (tileMono.isHaveStar)
                {
                    GlobalServices.shareInstance.AddMagicHats(1);
                    if (currentDelayOrderStar > 0)
                        currentDelayOrderStar--;
                    
                    tileMono.RemoveStar(false, delayTimeMax, currentDelayOrderStar);
                    Statistics.AddNumStarCollected(1);
                    gameController.numSoundToPlay++;
                    // Integer division, so this is true once at least 50 stars have been collected
                    // in total.
                    if (Statistics.GetNumStarCollected() / 50 > 0)
                    {
                        GlobalServices.shareInstance.CheckUnlockNewQuest(QuestData.QuestType.Star);
                    }
                    ObjectPooler.instance.StartCoroutine(ObjectPooler.SpawnParticleClearStar("particle_star_explosion",tileMono.transform.position,delayTimeMax));
                }
            })
            .OnComplete(() =>
            {
                // Resolves to the GameObject overload, which destroys the tile.
                TileScaleToComplete(tile);
            })
            .SetEase(Ease.Linear)
            .SetDelay(deltaDelay);
    }

    /// <summary>
    /// Drops one tile with 2D physics. It marks the tile removed and moves it to the TopMost layer
    /// at order 99 + i × 10 + j, so cell (2, 3) gets 122 and draws above cells with smaller
    /// indices. Empty and already removed cells are skipped.
    /// </summary>
    private void RunWoodFallTileEffect(int i, int j)
    {
        var tile = matrixFill[i, j];
        if (tile == null)
        {
            return;
        }

        var tileMono = tile.GetComponent<Tile>();
        if (tileMono.isRemoved)
        {
            return;
        }

        iTween.Stop(tile);
        tileMono.SetRemoved();
        
        tileMono.UpdateSortingLayerName("TopMost");
        tileMono.UpdateSortingOrder(99+i*10+j);
        
        tile.transform.localScale = Vector3.one * tileScale;
        var hash = new Hashtable();
        hash.Add("i", i);
        hash.Add("j", j);
        hash.Add("Tile", tile);

        tile.transform.localScale = Vector3.one * tileScale;

        var rigid = tile.GetComponent<Rigidbody2D>();
        // Only a body that is not yet simulated gets the push and spin, so a tile that is already
        // falling is not launched again.
        if (rigid.simulated == false)
        {
            rigid.simulated = true;
            // Sideways force is -100 to 99 and upward force 300 to 399 (int ranges exclude the
            // top), both × 12.
            rigid.AddForce(new Vector2(Random.Range(-100, 100), Random.Range(300, 400)) * 12);
            rigid.AddTorque(Random.Range(80f, 100f));
            
            
            // Reads the TileIce tag before the tile is retagged Destroyed at the end of this
            // method.
            if (gameMode == GameController.GameMode.DailyMode && tile.tag == "TileIce")
            {
                StartCoroutine(RunParticleIceExplosion(tile, 0.2f));
            }

            // Tiles without a bomb fade to transparent over 0.5 s, starting 0.5 s into the fall.
            // iTween then calls TileScaleToComplete(Hashtable) on this board, which destroys the
            // tile named in the hash.
            if (!tileMono.isHaveBomb)
                iTween.FadeTo(tile, iTween.Hash(
                    "alpha", 0,
                    "delay", 0.5f,
                    "time", 0.5f,
                    "onComplete", "TileScaleToComplete",
                    "onCompleteParams", hash,
                    "onCompleteTarget", gameObject
                ));
        }

        tile.tag = "Destroyed";
    }

    /// <summary>
    /// After delayTime, plays the ice-break sound and attaches the explosion particle to the tile.
    /// Under WOOD_FALL the tile stays, with its sprite cleared and first child hidden; otherwise it
    /// is destroyed together with the particle.
    /// </summary>
    IEnumerator RunParticleIceExplosion(GameObject tile, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        AudioManager.PlaySound(AudioManager.Instance().iceBroken);
        var particle = Instantiate(particleIceExplosionPrefab);
        particle.transform.SetParent(tile.transform);
        particle.transform.localPosition = Vector3.zero;

        if (VersionConfig.WOOD_FALL)
        {
            tile.GetComponent<SpriteRenderer>().sprite = null;
            tile.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            Destroy(tile);
        }
    }

    //Return rowsIndex array and blockIndex array
    public int[] CheckBlockFillAnyRows2(GameObject block, out int[] rowsBlock)
    {
        // Predicts which rows would be full if the block sat at its stored topLeftIndex, without
        // changing matrixFill. A row counts as full when each of its empty cells lies under an
        // occupied block cell. The board row indices are returned, and the matching block-row
        // index for each comes back through rowsBlock.
        var list = new List<int>();
        var listBlock = new List<int>();
        var blockMono = block.GetComponent<Block>();
        var topLeftIndex = (Vector2)blockMono.topLeftIndex;
        for (int i = 0; i < blockMono.matrix.GetLength(0); i++)
        {
            var isFill = true;
            //i : index Row(block)
            //Check fill row on board
            int rowIndex = (int)topLeftIndex.x + i;
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                // Maps board column j to the block's own column. Example: anchor second index 2
                // and j = 4 give block column 2, which must hold a tile for the empty cell to
                // count as covered.
                var indexColumn = j - (int)topLeftIndex.y;
                // For a row past the board edge CheckTileIsEmpty is false on every cell, so that
                // row is reported full with its out-of-range index.
                if (CheckTileIsEmpty(rowIndex, j))
                {
                    //Check fill row on block
                    if (indexColumn >= 0 && indexColumn < blockMono.matrix.GetLength(1) &&
                        blockMono.matrix[i, indexColumn] != null)
                    {
                    }
                    else
                    {
                        isFill = false;
                        break;
                    }
                }
            }

            if (isFill)
            {
                list.Add(rowIndex);
                listBlock.Add(i);
            }
        }

        rowsBlock = listBlock.ToArray();

        return list.ToArray();
    }

    //Return colsIndex array and blockIndex array
    public int[] CheckBlockFillAnyColumns2(GameObject block, out int[] colsBlock)
    {
        // Column counterpart of CheckBlockFillAnyRows2. A board column counts as full when each of
        // its empty cells lies under an occupied block cell, and colsBlock gives the block-column
        // index for each.
        var list = new List<int>();
        var listBlock = new List<int>();
        var blockMono = block.GetComponent<Block>();
        var topLeftIndex = (Vector2)blockMono.topLeftIndex;
        for (int j = 0; j < blockMono.matrix.GetLength(1); j++)
        {
            var isFill = true;
            //j : index Column(block)
            int colIndex = (int)topLeftIndex.y + j;
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                var indexRow = i - (int)topLeftIndex.x;
                if (CheckTileIsEmpty(i, colIndex))
                {
                    //Check fill col on block
                    if (indexRow >= 0 && indexRow < blockMono.matrix.GetLength(0) &&
                        blockMono.matrix[indexRow, j] != null)
                    {
                    }
                    else
                    {
                        isFill = false;
                        break;
                    }
                }
            }

            if (isFill)
            {
                list.Add(colIndex);
                listBlock.Add(j);
            }
        }

        colsBlock = listBlock.ToArray();

        return list.ToArray();
    }

    //Return rowsIndex array
    public int[] CheckBlockFillAnyRows(GameObject block, Vector2 topLeftIndex)
    {
        // Lists the board rows in the block's span from topLeftIndex that are completely filled in
        // matrixFill now; the block's own cells are ignored. A span row past the board edge is
        // reported full with its out-of-range index.
        var list = new List<int>();
        var blockMono = block.GetComponent<Block>();
        for (int i = 0; i < blockMono.matrix.GetLength(0); i++)
        {
            var isFill = true;
            //i : index Row(block)
            //Check fill row on board
            int rowIndex = (int)topLeftIndex.x + i;
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                if (CheckTileIsEmpty(rowIndex, j))
                {
                    isFill = false;
                    break;
                }
            }

            if (isFill)
            {
                list.Add(rowIndex);
            }
        }

        return list.ToArray();
    }

    //Return colsIndex array
    public int[] CheckBlockFillAnyColumns(GameObject block, Vector2 topLeftIndex)
    {
        // Column counterpart of CheckBlockFillAnyRows, with the same rules: matrixFill only, and
        // out-of-range span columns reported as full.
        var list = new List<int>();
        var blockMono = block.GetComponent<Block>();
        for (int j = 0; j < blockMono.matrix.GetLength(1); j++)
        {
            var isFill = true;
            //j : index Column(block)
            //Check fill col on board
            int colIndex = (int)topLeftIndex.y + j;
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                if (CheckTileIsEmpty(i, colIndex))
                {
                    isFill = false;
                    break;
                }
            }

            if (isFill)
            {
                list.Add(colIndex);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Sets numCombo to the total lines cleared and scores them. DoubleCross looks up the (rows,
    /// cols) pair, scoring 10 + a multiplier × totalNumDots; one row and one column with 16 dot
    /// points give 10 + 125 × 16 = 2010. Other modes score 10 × n(n + 1) / 2 for n lines (1 → 10, 2
    /// → 30, 3 → 60) plus 10 per bomb counter, and extend the streak.
    /// </summary>
    private int CalculatePointsAndPlaySound(int numRows, int numCols, int totalNumDots, int totalBombCounter)
    {
        var clearedPoints = 0;
        var countClear = numRows + numCols;
        gameController.numCombo = countClear;
        if (gameMode == GameController.GameMode.DoubleCross)
        {
            // Zero lines scores nothing. Any pair not listed, such as 3 and 3 or 0 and 5, falls
            // through to the last branch with multiplier 1250.
            if (numCols + numRows == 0)
            {
                clearedPoints += 0;
            }
            else if ((numCols == 0 && numRows == 1) || (numCols == 1 && numRows == 0))
            {
                clearedPoints += 10 + (25 * totalNumDots);
            }
            else if ((numCols == 0 && numRows == 2) || (numCols == 2 && numRows == 0))
            {
                clearedPoints += 10 + (75 * totalNumDots);
            }
            else if ((numCols == 0 && numRows == 3) || (numCols == 3 && numRows == 0) ||
                     (numCols == 1 && numRows == 1))
            {
                clearedPoints += 10 + (125 * totalNumDots);
            }
            else if ((numCols == 2 && numRows == 1) || (numCols == 1 && numRows == 2))
            {
                clearedPoints += 10 + (200 * totalNumDots);
            }
            else if ((numCols == 0 && numRows == 4) || (numCols == 4 && numRows == 0) ||
                     (numCols == 2 && numRows == 2))
            {
                clearedPoints += 10 + (250 * totalNumDots);
            }
            else if ((numCols == 1 && numRows == 3) || (numCols == 3 && numRows == 1))
            {
                clearedPoints += 10 + (375 * totalNumDots);
            }
            else if ((numCols == 2 && numRows == 3) || (numCols == 3 && numRows == 2))
            {
                clearedPoints += 10 + (500 * totalNumDots);
            }
            else if ((numCols == 1 && numRows == 4) || (numCols == 4 && numRows == 1))
            {
                clearedPoints += 10 + (625 * totalNumDots);
            }
            else
            {
                clearedPoints += 10 + (1250 * totalNumDots);
            }
        }
        else
        {
            clearedPoints += countClear * (countClear + 1) * 10 / 2;
            if (countClear > 0)
            {
                streak++;
            }

            // Haptics need two or more lines, VIBRATE on and vibration not disabled: 2 lines give
            // a light impact, 3 a medium one, 4 or more a heavy one.
            if (countClear >= 2 && VersionConfig.VIBRATE)
            {
                if (!GameData.GetSharedGamedata().isVibrationOff)
                    switch (countClear)
                    {
                        case 2:
                            Utilities.TriggerLightImpact();
                            break;
                        case 3:
                            Utilities.TriggerMediumImpact();
                            break;
                        default:
                            Utilities.TriggerHeavyImpact();
                            break;
                    }
            }

            //Bonus points by bomb
            clearedPoints += totalBombCounter * 10;
        }

        //Play fill line sound:
        PlayFillLineSoundWithNumLines(countClear);

        return clearedPoints;
    }

    /// <summary>
    /// Chooses the clear sound from the line count; nothing plays when sound is off or no line
    /// cleared. Without WOOD_FALL one line plays a streak clip and two or more play a random
    /// collapse-chain clip. With WOOD_FALL every clear plays a random wood-fall clip, whatever the
    /// count.
    /// </summary>
    private void PlayFillLineSoundWithNumLines(int numLines)
    {
        if (GameData.GetSharedGamedata().isSoundOff)
            return;
        if (numLines <= 0)
        {
            return;
        }

        AudioClip[] clips = null;
        AudioClip[] extraClips = null;

        var numLinesAudio = numLines;
        if (VersionConfig.WOOD_FALL)
        {
            numLinesAudio--;
        }

        switch (numLinesAudio)
        {
            case 0:
                break;
            case 1:
                clips = AudioManager.Instance().collapseLevel1_1;

                //extra
                extraClips = AudioManager.Instance().collapseLevel1_2;
                break;
            case 2:
                clips = AudioManager.Instance().collapseLevel2_1;

                //extra
                extraClips = AudioManager.Instance().collapseLevel2_2;
                break;
            default:
                clips = AudioManager.Instance().collapseLevel3_1;

                //extra
                extraClips = AudioManager.Instance().collapseLevel3_2;
                break;
        }

        if (extraClips != null && !VersionConfig.WOOD_FALL)
        {
            if (numLinesAudio >= 2)
            {
                //Play collapse chain:
                AudioClip clip = extraClips[UnityEngine.Random.Range(0, extraClips.Length)];
                AudioManager.PlaySound(clip);
            }
            else if (numLinesAudio == 1)
            {
                //Play Combo - streak:
                int i = 0;
                // The streak index is capped at the last clip. Example: streak 9 with 5 clips
                // plays clip 4, and streak 2 plays clip 2.
                if (streak > AudioManager.Instance().streaks.Length - 1)
                {
                    i = AudioManager.Instance().streaks.Length - 1;
                }
                else
                {
                    i = streak;
                }

                var streakClip = AudioManager.Instance().streaks[i];
                AudioManager.PlaySound(streakClip);
            }
        }
        else if (VersionConfig.WOOD_FALL)
        {
            clipWoodFall = RandomClipWoodFallen();
            AudioManager.PlaySound(clipWoodFall);
        }
    }

    /// <summary>
    /// Hashtable overload, the iTween onComplete target from RunWoodFallTileEffect; it destroys the
    /// tile stored under the Tile key.
    /// </summary>
    void TileScaleToComplete(Hashtable param)
    {
        Destroy((GameObject)param["Tile"]);
    }

    /// <summary>
    /// GameObject overload, called from the DOTween OnComplete in RunRemoveTileEffect.
    /// </summary>
    void TileScaleToComplete(GameObject obj)
    {
        Destroy(obj);
    }

    /// <summary>
    /// Previews a placement by giving the background cells under the block's occupied cells the
    /// block tile's sprite and a lighter tint of its colour. Cells off the board are skipped, and
    /// each painted cell goes into highlightedTiles so ClearHighlightedTiles can re-theme it.
    /// </summary>
    public void HighlightForSelectedBlock(GameObject block)
    {
        var blockMono = block.GetComponent<Block>();
        Vector2 topLeftIndex = blockMono.topLeftIndex;
        var clearColor = Color.white;
        var isGettingColor = false;
        for (int i = 0; i < blockMono.matrix.GetLength(0); i++)
        {
            for (int j = 0; j < blockMono.matrix.GetLength(1); j++)
            {
                var tile = blockMono.matrix[i, j];
                if (tile != null)
                {
                    var tileX = (int)topLeftIndex.x + i;
                    var tileY = (int)topLeftIndex.y + j;
                    if (tileX >= 0 && tileX < matrix.GetLength(0) && tileY >= 0 && tileY < matrix.GetLength(1))
                    {
                        var tileBgr = matrix[tileX, tileY];

                        var tileBgrSpRend = tileBgr.GetComponent<SpriteRenderer>();
                        var tileSpRend = tile.GetComponent<SpriteRenderer>();

                        // The tint comes from the first in-range tile, so all painted cells share
                        // one colour.
                        if (!isGettingColor)
                        {
                            clearColor = Utilities.getLighterColor(tileSpRend.color);
                            isGettingColor = true;
                        }

                        tileBgrSpRend.color = clearColor;
                        tileBgrSpRend.sprite = tileSpRend.sprite;
                        highlightedTiles.Add(tileBgr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Passes each recorded cell back to ThemeModeController.GetTileBgrObject, the same call
    /// InitBoard uses to dress background cells, then empties the list.
    /// </summary>
    public void ClearHighlightedTiles()
    {
        foreach (var cloneObj in highlightedTiles)
        {
            var highlightedTile = (GameObject)cloneObj;
            ThemeModeController.GetTileBgrObject(highlightedTile);
        }

        highlightedTiles.Clear();
    }

    /// <summary>
    /// Plays the explosion, hides the bomb canvas and shakes the board for 1.5 s; iTween then calls
    /// GameOverByBombExplode on this object.
    /// </summary>
    public void Explode()
    {
        AudioManager.PlaySound(AudioManager.Instance().bombExploded);
        gameController.bombCanvas.gameObject.SetActive(false);
        iTween.ShakePosition(gameObject, iTween.Hash(
            "amount", new Vector3(1, 1),
            "time", 1.5f,
            "onComplete", "GameOverByBombExplode",
            "onCompleteTarget", gameObject)
        );
    }

    public void GameOverByBombExplode()
    {
        gameController.GameOver(true, true, true);
    }

    private void Update()
    {
    }

    /// <summary>
    /// Recolours every tile in the given rows (first index) and columns (second index) to
    /// newShapeIndex and skips empty cells. The copies kept here let
    /// RemoveHighlightByColorRowsAndCols reset the same lines even after the caller's arrays
    /// change.
    /// </summary>
    public void HighlightByColorRowsAndCols(int[] rows, int[] cols, int newShapeIndex)
    {
        clearedRows = new int[rows.Length];
        System.Array.Copy(rows, clearedRows, rows.Length);
        foreach (var rowIndex in rows)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                var tile = matrixFill[rowIndex, j];
                if (tile != null)
                {
                    
                    var tileMono = tile.GetComponent<Tile>();
                    tileMono.ChangeColorToNewShapeIndex(newShapeIndex);
                }
            }
        }

        clearedCols = new int[cols.Length];
        System.Array.Copy(cols, clearedCols, cols.Length);
        foreach (var colIndex in cols)
        {
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                var tile = matrixFill[i, colIndex];
                if (tile != null)
                {
                    var tileMono = tile.GetComponent<Tile>();
                    tileMono.ChangeColorToNewShapeIndex(newShapeIndex);
                }
            }
        }
    }

    /// <summary>
    /// Resets the colour of tiles along the stored lines. Cells emptied since the highlight are
    /// null and are skipped.
    /// </summary>
    public void RemoveHighlightByColorRowsAndCols()
    {
        foreach (var rowIndex in clearedRows)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                var tile = matrixFill[rowIndex, j];
                if (tile != null)
                {
                    var tileMono = tile.GetComponent<Tile>();
                    tileMono.ResetColor();
                }
            }
        }

        foreach (var colIndex in clearedCols)
        {
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                var tile = matrixFill[i, colIndex];
                if (tile != null)
                {
                    var tileMono = tile.GetComponent<Tile>();
                    tileMono.ResetColor();
                }
            }
        }
    }

    /// <summary>
    /// Adds a smile face to every tile in the given rows and columns, and stores copies of both
    /// lists for RemoveSmileFacesInRowsAndCols.
    /// </summary>
    public void AddSmileFacesToRowsAndCols(int[] rows, int[] cols)
    {
        clearedRows = new int[rows.Length];
        System.Array.Copy(rows, clearedRows, rows.Length);
        foreach (var rowIndex in rows)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                var tile = matrixFill[rowIndex, j];
                if (tile != null)
                {
                    var tileMono = tile.GetComponent<Tile>();
                    tileMono.AddSmileFace();
                }
            }
        }

        clearedCols = new int[cols.Length];
        System.Array.Copy(cols, clearedCols, cols.Length);
        foreach (var colIndex in cols)
        {
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                var tile = matrixFill[i, colIndex];
                if (tile != null)
                {
                    var tileMono = tile.GetComponent<Tile>();
                    tileMono.AddSmileFace();
                }
            }
        }
    }

    /// <summary>
    /// Removes smile faces along the stored lines; emptied cells are skipped.
    /// </summary>
    public void RemoveSmileFacesInRowsAndCols()
    {
        foreach (var rowIndex in clearedRows)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                var tile = matrixFill[rowIndex, j];
                if (tile != null)
                {
                    var tileMono = tile.GetComponent<Tile>();
                    tileMono.RemoveSmileFace();
                }
            }
        }

        foreach (var colIndex in clearedCols)
        {
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                var tile = matrixFill[i, colIndex];
                if (tile != null)
                {
                    var tileMono = tile.GetComponent<Tile>();
                    tileMono.RemoveSmileFace();
                }
            }
        }
    }

    /// <summary>
    /// Brings the markers in line with the lists: a listed index without a marker gets one that
    /// fades in, and an unlisted index with a marker loses it. Repeating the same lists therefore
    /// changes nothing. Row markers are vertical at the x of matrix[i, 0], and column markers
    /// horizontal at the y of matrix[0, i].
    /// </summary>
    public void HighlightRowsAndColsCanClear(int[] rows, int[] cols)
    {
        for (int i = 0; i < listLineVerFlag.Length; i++)
        {
            var isInRows = false;
            foreach (var row in rows)
            {
                if (i == row)
                {
                    isInRows = true;
                    break;
                }
            }

            if (isInRows)
            {
                if (listLineVerFlag[i] == null)
                {
                    var clone = Instantiate(lineVerPrefab);
                    // Day mode uses a grey tint and other modes white, both with the same partial
                    // alpha.
                    if (ThemeModeController.IsDayMode())
                    {
                        clone.GetComponent<SpriteRenderer>().color = new Color(0.78431374f, 0.78431374f, 0.78431374f,
                            0.39215687f);
                    }
                    else
                    {
                        clone.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.39215687f);
                    }

                    var tempScale = clone.transform.localScale;
                    // Only the thickness axis is set to tileScale; the length axis keeps the
                    // prefab's scale.
                    clone.transform.localScale = new Vector3(tileScale, tempScale.y, tempScale.z);
                    clone.transform.position = new Vector3(matrix[i, 0].transform.position.x, 0);
                    // iTween.FadeFrom starts the marker at alpha 1 and animates it to its set
                    // colour over 0.2 s.
                    iTween.FadeFrom(clone, iTween.Hash(
                        "alpha", 1f,
                        "amount", 0f,
                        "time", 0.2f,
                        "easeType", iTween.EaseType.linear
                    ));
                    listLineVerFlag[i] = clone;
                }
            }
            else if (listLineVerFlag[i] != null)
            {
                RemoveLine(listLineVerFlag[i]);
                listLineVerFlag[i] = null;
            }
        }

        for (int i = 0; i < listLineHozFlag.Length; i++)
        {
            var isInCols = false;
            foreach (var col in cols)
            {
                if (i == col)
                {
                    isInCols = true;
                    break;
                }
            }

            if (isInCols)
            {
                if (listLineHozFlag[i] == null)
                {
                    var clone = Instantiate(lineHozPrefab);
                    if (ThemeModeController.IsDayMode())
                    {
                        clone.GetComponent<SpriteRenderer>().color = new Color(0.78431374f, 0.78431374f, 0.78431374f,
                            0.39215687f);
                    }
                    else
                    {
                        clone.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.39215687f);
                    }

                    var tempScale = clone.transform.localScale;
                    clone.transform.localScale = new Vector3(tempScale.x, tileScale, tempScale.z);
                    clone.transform.position = new Vector3(0, matrix[0, i].transform.position.y);
                    iTween.FadeFrom(clone, iTween.Hash(
                        "alpha", 1f,
                        "amount", 0f,
                        "time", 0.2f,
                        "easeType", iTween.EaseType.linear
                    ));
                    listLineHozFlag[i] = clone;
                }
            }
            else if (listLineHozFlag[i] != null)
            {
                RemoveLine(listLineHozFlag[i]);
                listLineHozFlag[i] = null;
            }
        }
    }

    /// <summary>
    /// Removes every visible marker with the same fade used for unlisted indices, and empties each
    /// slot at once.
    /// </summary>
    public void HideAllCanClearHighlights()
    {
        for (int i = 0; i < listLineVerFlag.Length; i++)
        {
            if (listLineVerFlag[i] != null)
            {
                RemoveLine(listLineVerFlag[i]);
                listLineVerFlag[i] = null;
            }
        }

        for (int i = 0; i < listLineHozFlag.Length; i++)
        {
            if (listLineHozFlag[i] != null)
            {
                RemoveLine(listLineHozFlag[i]);
                listLineHozFlag[i] = null;
            }
        }
    }

    /// <summary>
    /// Fades the marker out over 0.2 s; iTween then calls InActiveGameObject on this board with the
    /// hash. Callers empty the slot straight away, so a new marker can appear while the old one is
    /// still fading.
    /// </summary>
    void RemoveLine(GameObject lineObj)
    {
        var h = new Hashtable();
        h.Add("GameObject", lineObj);

        iTween.FadeTo(lineObj, iTween.Hash(
            "alpha", 0f,
            "amount", 0f,
            "time", 0.2f,
            "easeType", iTween.EaseType.linear,
            "onCompleteParams", h,
            "onComplete", "InActiveGameObject",
            "onCompleteTarget", gameObject
        ));
    }

    void InActiveGameObject(Hashtable param)
    {
        // Destroys the object stored under the GameObject key.
        Destroy((GameObject)param["GameObject"]);
    }

    /// <summary>
    /// True when no direct child of the board has a tag starting with Tile. Placed and loaded tiles
    /// carry Tile0 and ice carries TileIce; removal retags them Destroyed, so tiles still fading do
    /// not count.
    /// </summary>
    public bool CheckIsAllCleared()
    {
        foreach (Transform t in transform)
        {
            if (t.gameObject.tag.StartsWith("Tile"))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Shows a ghost of blockHint anchored at fillPos, as returned by CheckGameOver, using the
    /// block's stored matrix. For each occupied cell a copy of the tile goes over its background
    /// cell on BoardFill at order -1, below placed tiles. The copy gets the hint sprite (a stroke
    /// sprite in tutorials), loses its star and starts the hint effect. The copies are returned.
    /// </summary>
    public List<GameObject> RunHint(GameObject blockHint, Vector2 fillPos)
    {
        var resultList = new List<GameObject>();

        var blockMono = blockHint.GetComponent<Block>();
        for (var i = 0; i < blockMono.matrix.GetLength(0); i++)
        {
            for (var j = 0; j < blockMono.matrix.GetLength(1); j++)
            {
                var blockTile = blockMono.matrix[i, j];
                if (blockTile)
                {
                    var cloneTile = Instantiate(blockTile);
                    cloneTile.transform.SetParent(transform);
                    var matTile = matrix[(int)fillPos.x + i, (int)fillPos.y + j];
                    cloneTile.transform.position = matTile.transform.position;

                    var cloneMono = cloneTile.GetComponent<Tile>();
                    if (isTutorial)
                    {
                        cloneMono.sp.sprite = Utilities.LoadSprite2("Sprites/stroke_hint");
                    }
                    else
                    {
                        cloneMono.sp.sprite = spriteHint;
                    }

                    cloneMono.UpdateSortingLayerName("BoardFill");
                    cloneMono.UpdateSortingOrder(-1);

                    if (cloneMono.isHaveStar)
                    {
                        Destroy(cloneMono.star.gameObject);
                    }

                    cloneMono.RunHintEffect();

                    resultList.Add(cloneTile);
                }
            }
        }

        return resultList;
    }

    /// <summary>
    /// Clones the background cell at each listed position, reading x as the second index and y as
    /// the first. Each clone becomes a stroke-sprite hint on BoardFill at order -1, and the clones
    /// are returned in list order.
    /// </summary>
    public List<GameObject> RunHint2(GameObject blockHint, Vector2[] listPos)
    {
        var resultList = new List<GameObject>();

        var blockMono = blockHint.GetComponent<Block>();
        var k = 0;
        for (var i = 0; i < listPos.Length; i++)
        {
            var matTile = matrix[(int)listPos[k].y, (int)listPos[k].x];
            var cloneTile = Instantiate(matTile);
            cloneTile.transform.position = matTile.transform.position;
            cloneTile.transform.SetParent(transform);

            var cloneMono = cloneTile.GetComponent<Tile>();
            cloneMono.sp.sprite = Utilities.LoadSprite2("Sprites/stroke_hint");
            cloneMono.UpdateSortingLayerName("BoardFill");
            cloneMono.UpdateSortingOrder(-1);

            cloneMono.RunHintEffect();

            resultList.Add(cloneTile);
            k++;
        }

        return resultList;
    }

    public void SetBoardOnTop(bool isTop)
    {
        // Enabling the SortingGroup makes the board's renderers sort as one unit; disabling it
        // lets them sort on their own layers.
        sortingGroup.enabled = isTop;
    }

    /// <summary>
    /// Clears the 4×4 square whose first corner is (xPos, yPos); indices are not range-checked, so
    /// the square must lie inside the grid. Each tile shakes, grows to 110% after 0.5 s, fades over
    /// 0.25 s from 1.15 s, loses its star, and is destroyed 0.5 s after the fade. After 1.15 s the
    /// tray fit flags are refreshed, isRunningEffect is cleared, the board shakes and progress is
    /// saved.
    /// </summary>
    public void RemoveRandom4x4Square(int xPos, int yPos)
    {
        Utilities.Log(new Vector2(xPos, yPos));
        var randObjIndex = Random.Range(0, ThemeModeController.tileColors.Length);
        var count = 0;
        for(int i = xPos; i < xPos + 4; i++)
        {
            for(int j = yPos; j < yPos + 4; j++)
            {
                var tile = matrixFill[i, j];

                if (tile != null)
                {
                    var tileMono = tile.GetComponent<Tile>();

                    var valueDir = Random.Range(0, 2);
                    var dir = Vector3.zero;
                    if (valueDir == 0)
                    {
                        dir = Vector3.forward;
                    }
                    else
                    {
                        dir = Vector3.back;
                    }

                    var anim = tile.transform.DOShakePosition(1, 0.05f, 28, 90, false, false).SetEase(GlobalServices.shareInstance.animationCurve)
                        .OnStart(() =>
                        {
                            tile.transform.DOScale(tileScale * 1.1f, 0.8f).SetDelay(0.5f);
                        });
                    // The shake starts at time scale 0.1, and DOTimeScale raises it to 1.2 over
                    // 1.5 s, so the shaking speeds up.
                    anim.timeScale = 0.1f;
                    anim.DOTimeScale(1.2f, 1.5f);
                    anim.Play();
                    tileMono.sp.DOFade(0f, 0.25f)
                        .SetDelay(1.15f)
                        .OnComplete(() =>
                        {
                            if (tileMono.isHaveStar && tileMono.star)
                            {
                                gameController.numSoundToPlay++;
                                // count is shared by every tile's callback, so stars are removed
                                // with orders 0, 1, 2 in the order their fades finish.
                                tileMono.RemoveStar(false, 0, count);
                                count++;
                            }

                            Destroy(tile, 0.5f);
                        });
                    StartCoroutine(ObjectPooler.SpawnParticleClearTile("particle_clear_tile_continue", tile.transform.position,
                        tileMono.shapeIndex, 1.1500001f));
                }
                // Nulled at once whether or not a tile was there, so the fit refresh after 1.15 s
                // sees the square as empty while tiles are still animating.
                matrixFill[i, j] = null;
            }
        }

        StartCoroutine( Utilities.CallBlockCodeAfterWaitForSeconds(1.15f, () =>
        {
            UpdateCanFill();
            gameController.isRunningEffect = false;
            ShakeBoard();
            var gameProgress = GameProgress1010.GetGameProgress(gameController);
            ProgressData.SaveGameProgress1010(gameProgress);
        }));
    }

    /// <summary>
    /// Plays the board-clear and continue sounds and shakes the board by 0.1 units for 0.5 s.
    /// </summary>
    public void ShakeBoard()
    {
        AudioManager.PlaySound(AudioManager.Instance().clearAllBoard, 0.8f);
        AudioManager.PlaySound(AudioManager.Instance().continuePop);
        
        iTween.ShakePosition(gameObject, new Vector3(0.1f, 0.1f, 0), 0.5f);
    }

    /// <summary>
    /// Picks a random empty cell, pulls each coordinate in from the far edges with GetRandom, and
    /// returns that point once a cell beside a 4-long strip from it is empty. For blockWidth 1 the
    /// strip runs along the first index, and the cells checked sit at second index y − 1 and y + 4.
    /// Otherwise the strip runs along the second index, with first indices x − 1 and x + 4. It
    /// loops until a point qualifies.
    /// </summary>
    public Vector2? FindPos(int blockWidth)
    {
        var emptyCellList = new List<Vector2>();
        // Collects every empty cell of matrixFill as a candidate start.
        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {

                var tile = matrixFill[i, j];
                if (tile == null)
                {
                    Debug.Log(matrix[i,j].name +": "+new Vector2(i,j));
                    emptyCellList.Add(new Vector2(i, j));
                }
            }
        }

        if (blockWidth == 1)
        {
            while (true)
            {
                Utilities.Log("VerticleBlock");
                var randomIndex = UnityEngine.Random.Range(0, emptyCellList.Count());
                var randomEmptyCellEndPoint = new Vector2(GetRandom((int)emptyCellList[randomIndex].x, true),
                                                          GetRandom((int)emptyCellList[randomIndex].y,false));
                Utilities.Log("EndPoint: "+ randomEmptyCellEndPoint);
                for (int i = (int)randomEmptyCellEndPoint.x; i <= (int)randomEmptyCellEndPoint.x + 3; i++)
                {
                    Utilities.Log("i: "+i);
                    var leftPos = (int)randomEmptyCellEndPoint.y - 1;
                    var rightPos = ((int)randomEmptyCellEndPoint.y - 1) + 5;
                    // IsValidPosition drops side cells outside the grid before matrixFill is read.
                    // Example: point (6, 2) checks (6..9, 1) and (6..9, 6), and only in-range ones
                    // count.
                    if (IsValidPosition(i, leftPos) && matrixFill[i, leftPos] == null)
                    {
                        Utilities.Log(new Vector2(i, leftPos));
                        return randomEmptyCellEndPoint;
                    }
                    if (IsValidPosition(i, rightPos) && matrixFill[i, rightPos] == null)
                    {
                        Utilities.Log(new Vector2(i, rightPos));
                        return randomEmptyCellEndPoint;
                    }
                }
            }
        }
        else
        {
            while (true)
            {
                Utilities.Log("HorizontalBlock");
                var randomIndex = UnityEngine.Random.Range(0, emptyCellList.Count());
                var randomEmptyCellEndPoint = new Vector2(GetRandom((int)emptyCellList[randomIndex].x, true),
                                                            GetRandom((int)emptyCellList[randomIndex].y, false));
                Utilities.Log("EndPoint: "+ randomEmptyCellEndPoint);
                for (int i = (int)randomEmptyCellEndPoint.y; i <= (int)randomEmptyCellEndPoint.y + 3; i++)
                {
                    Utilities.Log("i: "+i);
                    var leftPos = (int)randomEmptyCellEndPoint.x - 1;
                    var rightPos = ((int)randomEmptyCellEndPoint.x - 1) + 5;
                    Utilities.Log(new Vector2(leftPos, i));
                    Utilities.Log(new Vector2(rightPos, i));
                    if (IsValidPosition(leftPos, i) && matrixFill[leftPos, i] == null)
                    {
                        Utilities.Log(new Vector2(leftPos, i));
                        return randomEmptyCellEndPoint;
                    }
                    if (IsValidPosition(rightPos, i) && matrixFill[rightPos, i] == null)
                    {
                        Utilities.Log(new Vector2(rightPos, i));
                        return randomEmptyCellEndPoint;
                    }
                    
                }
            }
            
        }
    }

    /// <summary>
    /// Pulls a coordinate near the far edge inward. The last index becomes 6, the second-to-last a
    /// random 5 or 6, the third-to-last a random 4 to 6, and any other n is returned unchanged.
    /// isColumn selects whether n is compared with the first or the second dimension. Int
    /// Random.Range excludes its upper bound, so (5, 7) yields 5 or 6.
    /// </summary>
    public int GetRandom(int n, bool isColumn = true)
    {
        int xLength = matrix.GetLength(0);
        int yLength = matrix.GetLength(1);

        if (isColumn && n == (xLength - 1))
        {
            return 6;
        }
        if(isColumn && n == xLength - 2)
        {
            return Random.Range(5, 7);
        }
        if(isColumn && n == xLength-3)
        {
            return Random.Range(4, 7);
        }
        if (!isColumn && n == (yLength-1))
        {
            return 6;
        }
        if(!isColumn && n == yLength-2)
        {
            return Random.Range(5, 7);
        }
        if(!isColumn && n == yLength-3)
        {
            return Random.Range(4, 7);
        }
        return n;
    }
    
    /// <summary>
    /// Returns the background cell at (xPos, yPos) without a range check; out-of-range indices
    /// throw.
    /// </summary>
    public GameObject GetCell(int xPos,int yPos)
    {
        if(matrix[xPos, yPos] != null)
        {
            return matrix[xPos, yPos];
        }
        return null;
    }

    /// <summary>
    /// Builds a random walk of 16 distinct cells starting at endPoint and returns it reversed, so
    /// the list ends at endPoint. A step that leaves the 0–6 range of IsValidPos or revisits a cell
    /// is undone. Each attempt stops after 1000 moves, and the whole walk is rebuilt until 15 new
    /// cells have been added.
    /// </summary>
    public List<Vector2> FindPath(Vector2 root, Vector2 endPoint)
    {
        Utilities.Log("Star pos: "+root);
        Utilities.Log("End pos: "+endPoint);

        List<Vector2> result;
        int pathLength;
        int count;
        do
        {
            result = new List<Vector2>();

            // Number of new cells still to add after endPoint; a finished path holds 16 cells.
            pathLength = 15; //Có thể tùy chỉnh

            result.Add(endPoint);
            var currentPoint = endPoint;
            count = 0;
            var q = 0;
            var randDir = UnityEngine.Random.Range(0, 4);
            while (pathLength > 0 && count < 1000)
            {
                // q counts net successful steps in the current direction. Reaching 4, or dropping
                // back to exactly 0, picks a new random direction.
                if (q >= 4)
                {
                    randDir = UnityEngine.Random.Range(0, 4);
                    q = 0;
                }

                switch (randDir)
                {
                    case 0:
                        currentPoint += Vector2.right;
                        break;
                    case 1:
                        currentPoint += Vector2.up;
                        break;
                    case 2:
                        currentPoint += Vector2.down;
                        break;
                    case 3:
                        currentPoint += Vector2.left;
                        break;
                }

                if (IsValidPos(currentPoint))
                {
                    if (!result.Contains(currentPoint))
                    {
                        pathLength--;
                        q++;
                        result.Add(currentPoint);
                    }
                    else
                    {
                        // Undoes the move by subtracting the same unit vector, so currentPoint
                        // returns to the last accepted cell.
                        q--;
                        switch (randDir)
                        {
                            case 0:
                                currentPoint -= Vector2.right;
                                break;
                            case 1:
                                currentPoint -= Vector2.up;
                                break;
                            case 2:
                                currentPoint -= Vector2.down;
                                break;
                            case 3:
                                currentPoint -= Vector2.left;
                                break;
                        }
                    }
                }
                else
                {
                    q--;
                    switch (randDir)
                    {
                        case 0:
                            currentPoint -= Vector2.right;
                            break;
                        case 1:
                            currentPoint -= Vector2.up;
                            break;
                        case 2:
                            currentPoint -= Vector2.down;
                            break;
                        case 3:
                            currentPoint -= Vector2.left;
                            break;
                    }
                }

                if (q == 0)
                {
                    randDir = UnityEngine.Random.Range(0, 4);
                }

                count++;
            }
        } while (pathLength > 0);

        Debug.Log(count);
        // The walk was built outward from endPoint, so reversing it makes endPoint the last
        // element.
        result.Reverse();
        return result;
    }

    /// <summary>
    /// Returns every tile ScaleUp enlarged to tileScale over 0.1 s. The list itself is kept, so a
    /// later ScaleUp still compares against these tiles.
    /// </summary>
    public void ScaleDownAllScaled()
    {
        if (listScaledTiles != null)
        {
            foreach (var tile in listScaledTiles)
            {
                tile.transform.DOScale(tileScale * 1f, 0.1f);
            }
        }
    }

    /// <summary>
    /// Enlarges the filled tiles in the 4×4 square at (i, j) to 110%, and returns tiles enlarged
    /// earlier but now outside the square to tileScale, all after delay. Cells outside the grid are
    /// skipped.
    /// </summary>
    public void ScaleUp(int i,int j,float delay = 0)
    {
        var squareTiles = new List<GameObject>();
        Debug.Log("Coordinate: " +  new Vector2(i, j));
        for (int x = i; x < i + 4; x++)
        {
            for(int y = j; y < j + 4; y++)
            {
                Debug.Log("-----Coordinate: " + new Vector2(x, y));
                if (IsValidPosition(x, y))
                {
                    var tile = matrixFill[x, y];
                    if (tile != null)
                    {
                        squareTiles.Add(tile);
                        listScaledTiles.Add(tile);
                    }
                }
            }
        }
        // differenceSet holds previously tracked tiles that now lie outside the square;
        // intersection holds the square's tiles and becomes the new tracked list.
        var differenceSet = listScaledTiles.Where(X => !squareTiles.Contains(X)).ToList();
        var intersection = listScaledTiles.Where(X => squareTiles.Contains(X)).ToList();
        listScaledTiles = intersection;
        foreach(var tile in differenceSet)
        {
            tile.transform.DOScale(tileScale * 1f, 0.1f).SetDelay(delay);
        }

        foreach (var tile in intersection)
        {
            tile.transform.DOScale(tileScale * 1.1f, 0.1f).SetDelay(delay);
        }
    }

    /// <summary>
    /// Returns the filled tiles of one 4-long strip, first index i and second indices j to j + 3,
    /// to tileScale after delay. Bounds come from IsValidPos, the fixed 0–6 range, not from the
    /// grid size.
    /// </summary>
    public void ScaleDown(int i, int j, float delay = 0)
    {
        for(int x = j; x < j + 4; x++)
        {
            if (IsValidPos(i, x))
            {
                var tile = matrixFill[i, x];

                if (tile != null)
                {
                    Debug.Log(tile.name);
                    tile.transform.DOScale(tileScale * 1f, 0.1f).SetDelay(delay);
                }
            }
        }
    }

    /// <summary>
    /// Bounds test against the actual dimensions of matrix.
    /// </summary>
    public bool IsValidPosition(int xPos, int yPos)
    {
        if (xPos < 0 || xPos >= matrix.GetLength(0) || yPos < 0 || yPos >= matrix.GetLength(1))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Bounds test against a fixed 0 to 6 range on both axes, whatever the size of matrix.
    /// </summary>
    public bool IsValidPos(int xPos, int yPos)
    {
        if (xPos < 0 || xPos > 6 || yPos < 0 || yPos > 6)
        {
            return false;
        }

        return true;
    }

    public bool IsValidPos(Vector2 pos)
    {
        // The int casts truncate toward zero before the test, so 6.9 passes as 6 and -0.5 passes
        // as 0.
        if ((int) pos.x < 0 || (int)pos.x > 6 || (int)pos.y < 0 || (int)pos.y > 6)
        {
            return false;
        }

        return true;
    }
}
