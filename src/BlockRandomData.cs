using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shapes of the square game and where their stars sit. Matrices are [x, y] like
/// Block.renderMatrix: the first index runs right, the second runs down, 1 = a tile.
/// The ten base shapes are indexed 0..9 as QuestData indexes them (shape i has
/// QuestData.listQuest1LimitStar[i] tiles, its star limit is saved under
/// Utilities.KEY_LIMIT_STAR_COUNT_SHAPE + (i + 1)); the 35 quest2 shapes are indexed as
/// QuestData.quest2StarCount, each with that many stars.
/// </summary>
public class BlockRandomData
{
    private static BlockRandomData sharedInstance;

    // The tile colours, in the order shape colour indices use.
    public Color[] shapeColors => ThemeModeController.tileColors;

    // The ten base shapes, index = shape index.
    public int[][,] shapeData;

    // Order in which the tiles of each base shape receive stars: star k sits on the k-th tile of
    // this list, given as (x, y). Centre tiles come first, then the ends.
    public int[][][] starLayouts;

    // The quest2 shapes, index = quest index.
    public int[][,] questShapeData;

    // Quest2 shapes unlocked and in use; BlockList.Awake adds to it. Added to the random pool.
    public List<int> usingBlockQuest2 = new List<int>();

    private const string KEY_UNLOCK_LIMIT = "KEY_UNLOCK_LIMIT";

    public static BlockRandomData getSharedInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new BlockRandomData();
        }
        return sharedInstance;
    }

    public BlockRandomData()
    {
        shapeData = new int[][,] {
            // 0: one tile
            new int[,] { { 1 } },
            // 1: line of 2
            new int[,] { { 1, 1 } },
            // 2: line of 3
            new int[,] { { 1, 1, 1 } },
            // 3: line of 4
            new int[,] { { 1, 1, 1, 1 } },
            // 4: line of 5
            new int[,] { { 1, 1, 1, 1, 1 } },
            // 5: small corner (3 tiles)
            new int[,] { { 1, 1 }, { 1, 0 } },
            // 6: big corner (5 tiles)
            new int[,] { { 1, 1, 1 }, { 1, 0, 0 }, { 1, 0, 0 } },
            // 7: 3x3 square
            new int[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } },
            // 8: 2x2 square
            new int[,] { { 1, 1 }, { 1, 1 } },
            // 9: T (4 tiles)
            new int[,] { { 1, 0 }, { 1, 1 }, { 1, 0 } }
        };

        starLayouts = new int[][][] {
            new int[][] { new[] { 0, 0 } },
            new int[][] { new[] { 0, 0 }, new[] { 0, 1 } },
            new int[][] { new[] { 0, 1 }, new[] { 0, 0 }, new[] { 0, 2 } },
            new int[][] { new[] { 0, 1 }, new[] { 0, 2 }, new[] { 0, 0 }, new[] { 0, 3 } },
            new int[][] { new[] { 0, 2 }, new[] { 0, 0 }, new[] { 0, 4 }, new[] { 0, 1 }, new[] { 0, 3 } },
            new int[][] { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 1, 0 } },
            new int[][] { new[] { 0, 0 }, new[] { 0, 2 }, new[] { 2, 0 }, new[] { 0, 1 }, new[] { 1, 0 } },
            new int[][] { new[] { 1, 1 }, new[] { 0, 0 }, new[] { 2, 2 }, new[] { 2, 0 }, new[] { 0, 2 },
                          new[] { 1, 0 }, new[] { 1, 2 }, new[] { 0, 1 }, new[] { 2, 1 } },
            new int[][] { new[] { 0, 0 }, new[] { 1, 1 }, new[] { 1, 0 }, new[] { 0, 1 } },
            new int[][] { new[] { 1, 1 }, new[] { 0, 0 }, new[] { 2, 0 }, new[] { 1, 0 } }
        };

        // Quest2 shapes come in groups that share a shape and differ in stars
        // (QuestData.quest2StarCount): 0-2, 3-5, 6-8 need 6 tiles, 9-23 need 5, 24-29 need 4,
        // 30-32 need 3 and 33-34 need 2.
        int[][,] groups = new int[][,] {
            // 2x3 block
            new int[,] { { 1, 1, 1 }, { 1, 1, 1 } },
            // U of 7
            new int[,] { { 1, 1, 1 }, { 1, 0, 0 }, { 1, 1, 1 } },
            // stairs of 6
            new int[,] { { 1, 0, 0 }, { 1, 1, 0 }, { 1, 1, 1 } },
            // plus
            new int[,] { { 0, 1, 0 }, { 1, 1, 1 }, { 0, 1, 0 } },
            // big T
            new int[,] { { 1, 0, 0 }, { 1, 1, 1 }, { 1, 0, 0 } },
            // big S
            new int[,] { { 1, 1, 0 }, { 0, 1, 0 }, { 0, 1, 1 } },
            // small U
            new int[,] { { 1, 1 }, { 1, 0 }, { 1, 1 } },
            // P
            new int[,] { { 1, 1, 1 }, { 1, 1, 0 } },
            // S of 4
            new int[,] { { 1, 0 }, { 1, 1 }, { 0, 1 } },
            // L of 4
            new int[,] { { 1, 1, 1 }, { 1, 0, 0 } },
            // diagonal of 3
            new int[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } },
            // diagonal of 2
            new int[,] { { 1, 0 }, { 0, 1 } }
        };
        questShapeData = new int[QuestData.numOfQuest2][,];
        for (int i = 0; i < questShapeData.Length; i++)
        {
            questShapeData[i] = groups[Mathf.Min(i / 3, groups.Length - 1)];
        }
    }

    /// <summary>
    /// The tiles of a shape matrix as (x, y), x first.
    /// </summary>
    static List<int[]> TileCells(int[,] shape)
    {
        List<int[]> cells = new List<int[]>();
        for (int x = 0; x < shape.GetLength(0); x++)
            for (int y = 0; y < shape.GetLength(1); y++)
                if (shape[x, y] >= 1)
                    cells.Add(new[] { x, y });
        return cells;
    }

    /// <summary>
    /// Colour index of a shape. DoubleCross has three tile colours, the other modes
    /// shapeColors.Length.
    /// </summary>
    static int ColorOfShape(int shapeIndex)
    {
        int numColors = GameController.gameMode == GameController.GameMode.DoubleCross
            ? 3
            : getSharedInstance().shapeColors.Length;
        return shapeIndex % numColors;
    }

    /// <summary>
    /// Most stars a new piece of that base shape may carry: the star level reached for it
    /// (QuestData), raised while a video quest is running (KEY_UNLOCK_LIMIT), and never more than
    /// its tiles.
    /// </summary>
    static int GetStarLimit(int shapeIndex)
    {
        int limit = Mathf.Max(QuestData.GetLimitStar(shapeIndex), PlayerPrefs.GetInt(KEY_UNLOCK_LIMIT, 0));
        return Mathf.Min(limit, TileCells(getSharedInstance().shapeData[shapeIndex]).Count);
    }

    /// <summary>
    /// A quarter turn clockwise, the same index mapping as Block.RotateBy90.
    /// </summary>
    static int[,] Rotate90(int[,] m)
    {
        int height = m.GetLength(0);
        int width = m.GetLength(1);
        int[,] r = new int[width, height];
        for (int row = 0; row < width; row++)
            for (int col = 0; col < height; col++)
                r[row, col] = m[col, width - 1 - row];
        return r;
    }

    /// <summary>
    /// A random shape for a new tray piece. isSmall gives a single tile (make-smaller item, magic
    /// hat, and the last try of BlockList). Otherwise a base shape or a quest2 shape in use is
    /// picked, turned by a random number of quarter turns. shapeIndex is the colour of the piece.
    /// starMatrix is never null.
    /// </summary>
    public static int[,] getRandomShapeData(bool isSmall, out int shapeIndex, out int[,] starMatrix, out int starCount)
    {
        BlockRandomData data = getSharedInstance();
        int[,] shape;

        if (isSmall)
        {
            int numStar = Random.Range(0, GetStarLimit(0) + 1);
            shape = getShapeData(0, numStar, out starMatrix);
            starCount = numStar;
            shapeIndex = ColorOfShape(0);
            return shape;
        }

        // The pool holds the base shapes and each quest2 shape in use once.
        List<int> quests = new List<int>();
        foreach (int q in data.usingBlockQuest2)
        {
            if (q >= 0 && q < data.questShapeData.Length && !quests.Contains(q))
                quests.Add(q);
        }
        int pick = Random.Range(0, data.shapeData.Length + quests.Count);
        if (pick < data.shapeData.Length)
        {
            int numStar = Random.Range(0, GetStarLimit(pick) + 1);
            shape = getShapeData(pick, numStar, out starMatrix);
            starCount = numStar;
            shapeIndex = ColorOfShape(pick);
        }
        else
        {
            int questIdx = quests[pick - data.shapeData.Length];
            shape = getShapeDataQuest(questIdx, out starMatrix);
            starCount = TileCells(starMatrix).Count;
            shapeIndex = ColorOfShape(questIdx);
        }

        int turns = Random.Range(0, 4);
        for (int i = 0; i < turns; i++)
        {
            shape = Rotate90(shape);
            starMatrix = Rotate90(starMatrix);
        }
        return shape;
    }

    /// <summary>
    /// Base shape shapeIndex with starCount stars placed by its star layout (at most one per
    /// tile).
    /// </summary>
    public static int[,] getShapeData(int shapeIndex, int starCount, out int[,] starMatrix)
    {
        BlockRandomData data = getSharedInstance();
        shapeIndex = Mathf.Clamp(shapeIndex, 0, data.shapeData.Length - 1);
        int[,] shape = (int[,])data.shapeData[shapeIndex].Clone();
        starMatrix = new int[shape.GetLength(0), shape.GetLength(1)];

        int[][] layout = data.starLayouts[shapeIndex];
        int n = Mathf.Clamp(starCount, 0, layout.Length);
        for (int k = 0; k < n; k++)
        {
            starMatrix[layout[k][0], layout[k][1]] = 1;
        }
        return shape;
    }

    /// <summary>
    /// Base shape shapeIndex with starCount stars on tiles chosen at random (at most one per
    /// tile); used for the preview pieces of the quest and level-reward panels.
    /// </summary>
    public static int[,] getShapeDataWithRandomStars(int shapeIndex, int starCount, out int[,] starMatrix)
    {
        BlockRandomData data = getSharedInstance();
        shapeIndex = Mathf.Clamp(shapeIndex, 0, data.shapeData.Length - 1);
        int[,] shape = (int[,])data.shapeData[shapeIndex].Clone();
        starMatrix = new int[shape.GetLength(0), shape.GetLength(1)];

        List<int[]> cells = TileCells(shape);

        int n = Mathf.Clamp(starCount, 0, cells.Count);
        for (int k = 0; k < n; k++)
        {
            int idx = Random.Range(0, cells.Count);
            starMatrix[cells[idx][0], cells[idx][1]] = 1;
            cells.RemoveAt(idx);
        }
        return shape;
    }

    /// <summary>
    /// Quest2 shape questIdx with its QuestData.quest2StarCount stars, spread over the tiles from
    /// the first tile on, one tile apart where the shape allows.
    /// </summary>
    public static int[,] getShapeDataQuest(int questIdx, out int[,] starMatrix)
    {
        BlockRandomData data = getSharedInstance();
        questIdx = Mathf.Clamp(questIdx, 0, data.questShapeData.Length - 1);
        int[,] shape = (int[,])data.questShapeData[questIdx].Clone();
        starMatrix = new int[shape.GetLength(0), shape.GetLength(1)];

        List<int[]> cells = TileCells(shape);

        int n = Mathf.Min(QuestData.quest2StarCount[questIdx], cells.Count);
        // Every other tile first, then the ones between, so few stars are spread out.
        List<int[]> order = new List<int[]>();
        for (int k = 0; k < cells.Count; k += 2) order.Add(cells[k]);
        for (int k = 1; k < cells.Count; k += 2) order.Add(cells[k]);
        for (int k = 0; k < n; k++)
        {
            starMatrix[order[k][0], order[k][1]] = 1;
        }
        return shape;
    }
}
