/*
 * Builds and manages one placeable piece: a small grid of Tile objects laid out around the block's
 * origin. Each builder takes an int shape grid, where a cell of 1 or more holds a tile, and an
 * optional star grid of the same size. It instantiates a tile for each filled cell, stores it in
 * matrix and keeps the int grid in renderMatrix. The quarter-turn methods rebuild matrix,
 * renderMatrix and usually renderMatrixStar in step, so their cells keep matching. The other
 * methods walk that grid to change tile tint, sorting order, faces, stars, skin and scale, or to
 * show, pulse and fade a pooled hint item above the block.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Block : MonoBehaviour
{
    public Color color;
    public int shapeIndex;
    public int starCount;
    public int numTiles;
    /// <summary>
    /// Int copy of the shape, the same size as matrix and indexed the same way; rotation reorders
    /// it together with matrix.
    /// </summary>
    public int [,] renderMatrix;
    public int [,] renderMatrixStar;

    /// <summary>
    /// Tile grid indexed [first, second], with null for empty cells. It stays null until a builder
    /// runs, so every method that walks it needs a builder called first.
    /// </summary>
    public GameObject[,] matrix = null;
    public float blockWidth;
    public float blockHeight;
    public Vector3 posInBlockList;
    public Vector3 topLeftIndex;

    public UnityEngine.UI.Button rotateButtonPrefab;
    public UnityEngine.UI.Button rotateButton;
    public GameObject hintItem;

    public UnityEngine.Events.UnityAction rotateButtonAction;
    public GameObject tilePrefab;

    public bool canFillStatus = true;
    #region Test
    /// <summary>
    /// Turn count in degrees, cycling 0, 90, 180, 270 and back to 0 on each rotate call.
    /// </summary>
    public int rotateDegree = 0;
    #endregion

    /// <summary>
    /// Returns the grid size, with the first index as x and the second as y, matching how the
    /// builders lay tiles out.
    /// </summary>
    public Vector2 getMatrixSize()
    {
        return new Vector2(matrix.GetLength(0), matrix.GetLength(1));
    }

    #region Unity Callback
    void Start()
    {
       
    }
    #endregion

    /// <summary>
    /// Marks whether the block can be placed by changing only the alpha: 1 when it can, 0.3 when it
    /// can't. The RGB goes back to white, so a tint set by UpdateCanFillStatus2 is cleared.
    /// </summary>
    public void UpdateCanFillStatus(bool canFill)
    {
        canFillStatus = canFill;
        for (int row = 0; row < matrix.GetLength(0); ++row)
            for (int column = 0; column < matrix.GetLength(1); ++column)
                if(matrix[row, column] != null)
                {
                    Tile t = matrix[row, column].GetComponent<Tile>();
                    var a = canFill ? 1 : 0.3f;
                    t.sp.color = new Color(1, 1, 1, a);
                    if (t.isHaveStar)
                        t.star.sp.color = new Color(1, 1, 1, a);
                }
    }

    /// <summary>
    /// Same flag, but it dims the tiles to 60% grey at full alpha instead of fading them. Whichever
    /// of the two status methods ran last decides the look.
    /// </summary>
    public void UpdateCanFillStatus2(bool canFill)
    {
        canFillStatus = canFill;
        for (int row = 0; row < matrix.GetLength(0); ++row)
            for (int column = 0; column < matrix.GetLength(1); ++column)
                if (matrix[row, column] != null)
                {
                    Tile t = matrix[row, column].GetComponent<Tile>();
                    var a = canFill ? 1 : 0.6f;
                    t.sp.color = new Color(a, a, a, 1);
                    if (t.isHaveStar)
                        t.star.sp.color = new Color(a, a, a, 1);
                }
    }

    /// <summary>
    /// Builds from a given shape grid only and puts a star on every tile, whatever sCount says. It
    /// doesn't touch numTiles or renderMatrixStar.
    /// </summary>
    public void RandomBlockOld(bool isSmall, int[,] shapeMatrix, int shapeIdx, int sCount = 0)
    {
        int[,] matrix = null;
        if (shapeMatrix != null)
        {
            shapeIndex = shapeIdx;
            matrix = shapeMatrix;
            starCount = sCount;
        }
        else
        {
            starCount = sCount;
        }
        this.renderMatrix = matrix;

        this.matrix = new GameObject[matrix.GetLength(0), matrix.GetLength(1)];
        this.blockWidth = this.matrix.GetLength(0) * Board.tileWidth;
        this.blockHeight = this.matrix.GetLength(1) * Board.tileHeight;
        // x and y are the block's top-left corner in local space, so the tiles end up centred on
        // the block origin.
        float x = -(this.blockWidth / 2);
        float y = this.blockHeight / 2;
        for (int row = 0; row < this.matrix.GetLength(0); ++row)
            for (int column = 0; column < this.matrix.GetLength(1); ++column)
                if (matrix[row, column] >= 1)
                {
                    // The first index steps along +x and the second steps down -y. With a 3x2 grid
                    // and tiles of size 1, x is -1.5 and y is 1, so the first index gives x = -1,
                    // 0, 1 and the second gives y = 0.5, -0.5.
                    Vector3 pos = new Vector3(x + Board.tileWidth / 2 + Board.tileWidth * row, y - Board.tileHeight / 2 - Board.tileWidth * column);
                    GameObject tile = Instantiate(tilePrefab, pos, this.gameObject.transform.rotation);
                    ThemeModeController.GetTileObject(tile, shapeIndex);
                    tile.name = "Block Tile " + row + " - " + column;
                    // Assigning the parent keeps the world position, so localPosition is set after
                    // it to place the tile relative to the block.
                    tile.transform.parent = this.gameObject.transform;
                    tile.transform.localPosition = pos;
                    tile.transform.localScale = Vector3.one * Board.tileScale;

                    var tileComponent = tile.GetComponent<Tile>();
                    this.matrix[row, column] = tile;
                    tileComponent.shapeIndex = shapeIndex;

                    tileComponent.isHaveStar = true;
                    tileComponent.AddStar(true);
                           
                }
        // The collider is at least six tiles wide and high, even for a single-cell block, and has
        // zero depth.
        this.GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(blockWidth, Board.tileWidth * 6), Mathf.Max(blockHeight, Board.tileWidth * 6), 0f);
    }

    /// <summary>
    /// Main builder. If shapeMatrix is given, the caller supplies the shape index, star count and
    /// star grid. If it is null, BlockRandomData picks all of them through its out parameters.
    /// numTiles is counted only here.
    /// </summary>
    public void RandomBlock(bool isSmall, int[,] shapeMatrix,int shapeIdx, int sCount = 0, int[,] shapeMatrixStar = null)
    {
        this.numTiles = 0;
        int[,] matrix = null;
        int[,] starMatrix = null;
        if (shapeMatrix != null)
        {
            shapeIndex = shapeIdx;
            matrix = shapeMatrix;
            starCount = sCount;
            renderMatrixStar = shapeMatrixStar;
        }
        else
        {
           
            matrix = BlockRandomData.getRandomShapeData(isSmall, out shapeIndex, out starMatrix, out sCount);
            starCount = sCount;
            renderMatrixStar = starMatrix;
        }
        this.renderMatrix = matrix;

        this.matrix = new GameObject[matrix.GetLength(0), matrix.GetLength(1)];
        this.blockWidth = this.matrix.GetLength(0) * Board.tileWidth;
        this.blockHeight = this.matrix.GetLength(1) * Board.tileHeight;
        float x = -(this.blockWidth / 2);
        float y = this.blockHeight / 2;

        // In the tutorial the star grid is dropped after it is chosen, so no tile gets a star,
        // though starCount keeps its value.
        if(GameController.instance.isTutorial)
        {
            renderMatrixStar = null;
        }
        for (int row = 0; row < this.matrix.GetLength(0); ++row)
            for (int column = 0; column < this.matrix.GetLength(1); ++column)
                if (matrix[row, column] >= 1)
                {
                    this.numTiles++;
                    Vector3 pos = new Vector3(x + Board.tileWidth / 2 + Board.tileWidth * row, y - Board.tileHeight / 2 - Board.tileWidth * column);
                    GameObject tile = Instantiate(tilePrefab, pos, this.gameObject.transform.rotation);
                    ThemeModeController.GetTileObject(tile, shapeIndex);
                    tile.name = "Block Tile " + row + " - " + column;
                    tile.transform.parent = this.gameObject.transform;
                    tile.transform.localPosition = pos;
                    tile.transform.localScale = Vector3.one * Board.tileScale;

                    var tileComponent = tile.GetComponent<Tile>();
                    this.matrix[row, column] = tile;
                    tileComponent.shapeIndex = shapeIndex;
                    // The null check lets a block have no stars. A non-null star grid must be at
                    // least as large as the shape grid, or the indexing throws.
                    if (renderMatrixStar != null && renderMatrixStar[row, column] >= 1)
                    {
                        tileComponent.isHaveStar = true;
                        tileComponent.AddStar(true);
                    }
                }
        this.GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(blockWidth, Board.tileWidth * 6), Mathf.Max(blockHeight, Board.tileWidth * 6), 0f);
    }

    /// <summary>
    /// Builds a fixed shape by index. The star grid from getShapeData is indexed with no null
    /// check, so that call must return one the size of the shape. numTiles is left unchanged.
    /// </summary>
    public void GenerateBlockBy(int shapeIndex, int _starCount = 0)
    {
        int[,] matrix = null;
        int[,] starMatrix = null;
        matrix = BlockRandomData.getShapeData(shapeIndex, _starCount, out starMatrix);
        starCount = _starCount;
        this.renderMatrixStar = starMatrix;
        this.renderMatrix = matrix;
        this.matrix = new GameObject[matrix.GetLength(0), matrix.GetLength(1)];
        this.blockWidth = this.matrix.GetLength(0) * Board.tileWidth;
        this.blockHeight = this.matrix.GetLength(1) * Board.tileHeight;
        float x = -(this.blockWidth / 2);
        float y = this.blockHeight / 2;
        for (int row = 0; row < this.matrix.GetLength(0); ++row)
            for (int column = 0; column < this.matrix.GetLength(1); ++column)
                if (matrix[row, column] >= 1)
                {
                    Vector3 pos = new Vector3(x + Board.tileWidth / 2 + Board.tileWidth * row, y - Board.tileHeight / 2 - Board.tileWidth * column);
                    GameObject tile = Instantiate(tilePrefab, pos, this.gameObject.transform.rotation);
                    ThemeModeController.GetTileObject(tile, shapeIndex);
                    tile.name = "Block Tile " + row + " - " + column;
                    tile.transform.parent = this.gameObject.transform;
                    tile.transform.localPosition = pos;
                    tile.transform.localScale = Vector3.one * Board.tileScale;

                    var tileComponent = tile.GetComponent<Tile>();
                    this.matrix[row, column] = tile;
                    tileComponent.shapeIndex = shapeIndex;
                    if(renderMatrixStar[row, column] >= 1)
                    {
                        tileComponent.isHaveStar = true;
                        tileComponent.AddStar(true);
                    }
                   

                }
        this.GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(blockWidth, Board.tileWidth * 6), Mathf.Max(blockHeight, Board.tileWidth * 6), 0f);

    }

    /// <summary>
    /// Same as GenerateBlockBy, but it gets the shape and star grid from
    /// getShapeDataWithRandomStars.
    /// </summary>
    public void GenerateBlockWithRandomStars(int shapeIndex, int _starCount = 0)
    {
        int[,] matrix = null;
        int[,] starMatrix = null;
        matrix = BlockRandomData.getShapeDataWithRandomStars(shapeIndex, _starCount, out starMatrix);
        starCount = _starCount;
        this.renderMatrixStar = starMatrix;
        this.renderMatrix = matrix;
        this.matrix = new GameObject[matrix.GetLength(0), matrix.GetLength(1)];
        this.blockWidth = this.matrix.GetLength(0) * Board.tileWidth;
        this.blockHeight = this.matrix.GetLength(1) * Board.tileHeight;
        float x = -(this.blockWidth / 2);
        float y = this.blockHeight / 2;
        for (int row = 0; row < this.matrix.GetLength(0); ++row)
            for (int column = 0; column < this.matrix.GetLength(1); ++column)
                if (matrix[row, column] >= 1)
                {
                    Vector3 pos = new Vector3(x + Board.tileWidth / 2 + Board.tileWidth * row, y - Board.tileHeight / 2 - Board.tileWidth * column);
                    GameObject tile = Instantiate(tilePrefab, pos, this.gameObject.transform.rotation);
                    ThemeModeController.GetTileObject(tile, shapeIndex);
                    tile.name = "Block Tile " + row + " - " + column;
                    tile.transform.parent = this.gameObject.transform;
                    tile.transform.localPosition = pos;
                    tile.transform.localScale = Vector3.one * Board.tileScale;
                    var tileComponent = tile.GetComponent<Tile>();
                    this.matrix[row, column] = tile;

                    tileComponent.shapeIndex = shapeIndex;
                    if (renderMatrixStar[row, column] >= 1)
                    {
                        tileComponent.isHaveStar = true;
                        tileComponent.AddStar(true);
                    }


                }
        this.GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(blockWidth, Board.tileWidth * 6), Mathf.Max(blockHeight, Board.tileWidth * 6), 0f);

    }

    /// <summary>
    /// Builds a quest shape. questIdx is used both as the theme key and as each tile's shapeIndex.
    /// starCount and the block's own shapeIndex are not set here.
    /// </summary>
    public void GenerateBlockQuest2By(int questIdx)
    {
        int[,] matrix = null;
        int[,] starMatrix = null;
        matrix = BlockRandomData.getShapeDataQuest(questIdx, out starMatrix);
      
        this.renderMatrixStar = starMatrix;
        this.renderMatrix = matrix;
        this.matrix = new GameObject[matrix.GetLength(0), matrix.GetLength(1)];
        this.blockWidth = this.matrix.GetLength(0) * Board.tileWidth;
        this.blockHeight = this.matrix.GetLength(1) * Board.tileHeight;
        float x = -(this.blockWidth / 2);
        float y = this.blockHeight / 2;
        for (int row = 0; row < this.matrix.GetLength(0); ++row)
            for (int column = 0; column < this.matrix.GetLength(1); ++column)
                if (matrix[row, column] >= 1)
                {
                    Vector3 pos = new Vector3(x + Board.tileWidth / 2 + Board.tileWidth * row, y - Board.tileHeight / 2 - Board.tileWidth * column);
                    GameObject tile = Instantiate(tilePrefab, pos, this.gameObject.transform.rotation);
                    ThemeModeController.GetTileObject(tile, questIdx);
                    tile.name = "Block Tile " + row + " - " + column;
                    tile.transform.parent = this.gameObject.transform;
                    tile.transform.localPosition = pos;
                    tile.transform.localScale = Vector3.one * Board.tileScale;

                    var tileComponent = tile.GetComponent<Tile>();
                    this.matrix[row, column] = tile;
                    tileComponent.shapeIndex = questIdx;
                    if (renderMatrixStar[row, column] >= 1)
                    {
                        tileComponent.isHaveStar = true;
                        tileComponent.AddStar(true);
                    }


                }
        this.GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(blockWidth, Board.tileWidth * 6), Mathf.Max(blockHeight, Board.tileWidth * 6), 0f);

    }

    /// <summary>
    /// Turns the grid a quarter turn: the new cell [r,c] takes the old cell [c, width-1-r], and the
    /// new grid has its two sizes swapped. With an old 2x3 grid, new[0,0] = old[0,2] and new[2,1] =
    /// old[1,0]. Tile transforms are not moved here; only the arrays are reordered and each tile
    /// turns its star. blockWidth and blockHeight are recomputed from the swapped size.
    /// </summary>
    public int RotateBy90()
    {
        rotateDegree += 90;
        if (rotateDegree == 360)
        {
            rotateDegree = 0;
        }

        // height and width are just the first and second sizes of the current grid.
        int height = matrix.GetLength(0);
        int width = matrix.GetLength(1);
        
        GameObject[,] rotateMatrix = new GameObject[width, height];
        int[,] newRenderMatrix = new int[width, height];
        int[,] newRenderMatrixStar = new int[width, height];
        blockWidth = rotateMatrix.GetLength(0) * Board.tileWidth;
        blockHeight = rotateMatrix.GetLength(1) * Board.tileHeight ;
        for (int row = 0; row < rotateMatrix.GetLength(0); row++)
        {
            for (int col = 0; col < rotateMatrix.GetLength(1); col++)
            {
                GameObject tileComponent = this.matrix[col, width - 1 - row];
                if (tileComponent)
                {
                    tileComponent.GetComponent<Tile>().RotateStar();
                }
                rotateMatrix[row, col] = tileComponent;
                newRenderMatrix[row, col] = this.renderMatrix[col, width - 1 - row];
                // renderMatrixStar is null in tutorial mode and for a block built without a star
                // matrix (RandomBlockOld, or RandomBlock given none), so reading it there would
                // throw; then the star copy is skipped and the star matrix stays all zeros.
                if(GameController.instance.isTutorial == false && this.renderMatrixStar != null)
                    newRenderMatrixStar[row, col] = this.renderMatrixStar[col, width - 1 - row];
            }
        }
        this.matrix = rotateMatrix;
        this.renderMatrix = newRenderMatrix;
        // newRenderMatrixStar is never null here, so renderMatrixStar is replaced on every call. A
        // null star grid becomes a zero-filled one of the rotated size.
        if (newRenderMatrixStar != null)
            this.renderMatrixStar = newRenderMatrixStar;

        // After a turn the minimum collider size is five tiles rather than the six the builders
        // use.
        this.GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(blockWidth, Board.tileWidth * 5), Mathf.Max(blockHeight, Board.tileWidth * 5), 0f);
        return rotateDegree;
    }

    /// <summary>
    /// Same reordering of matrix and renderMatrix as RotateBy90, but renderMatrixStar is not
    /// touched.
    /// </summary>
    public int RotateBy90Tutorial()
    {
        rotateDegree += 90;
        if (rotateDegree == 360)
        {
            rotateDegree = 0;
        }

        int height = matrix.GetLength(0);
        int width = matrix.GetLength(1);

        GameObject[,] rotateMatrix = new GameObject[width, height];
        int[,] newRenderMatrix = new int[width, height];
        int[,] newRenderMatrixStar = new int[width, height];
        blockWidth = rotateMatrix.GetLength(0) * Board.tileWidth;
        blockHeight = rotateMatrix.GetLength(1) * Board.tileHeight;
        for (int row = 0; row < rotateMatrix.GetLength(0); row++)
        {
            for (int col = 0; col < rotateMatrix.GetLength(1); col++)
            {
                GameObject tileComponent = this.matrix[col, width - 1 - row];
                if (tileComponent)
                {
                    tileComponent.GetComponent<Tile>().RotateStar();
                }
                rotateMatrix[row, col] = tileComponent;
                newRenderMatrix[row, col] = this.renderMatrix[col, width - 1 - row];
            }
        }
        this.matrix = rotateMatrix;
        this.renderMatrix = newRenderMatrix;
        this.GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(blockWidth, Board.tileWidth * 5), Mathf.Max(blockHeight, Board.tileWidth * 5), 0f);
        // The tutorial variant also turns the whole transform by a quarter turn. The tile cells
        // are reordered as well, so the visual result stacks both effects.
        this.transform.eulerAngles -= Vector3.back * 90;
        return rotateDegree;
    }

    /// <summary>
    /// Applies the same quarter-turn index mapping to a copy of a tile grid. It changes no block
    /// state, turns no stars and returns the new grid.
    /// </summary>
    public static GameObject[,] GetRotateBy90Matrix(GameObject[,] currentMatrix)
    {
        int height = currentMatrix.GetLength(0);
        int width = currentMatrix.GetLength(1);

        GameObject[,] rotateMatrix = new GameObject[width, height];
        for (int row = 0; row < rotateMatrix.GetLength(0); row++)
        {
            for (int col = 0; col < rotateMatrix.GetLength(1); col++)
            {
                GameObject tileComponent = currentMatrix[col, width - 1 -row];
                rotateMatrix[row, col] = tileComponent;
            }
        }
        return rotateMatrix;
    }

    /// <summary>
    /// Counts the filled cells. Unity's bool conversion also treats destroyed tiles as empty.
    /// </summary>
    public int getPointScored()
    {
        int count = 0;

        for (int row = 0; row < matrix.GetLength(0); ++row)
            for (int column = 0; column < matrix.GetLength(1); ++column)
                if (matrix[row, column])
                {
                    count++;
                }

        return count;
    }

    /// <summary>
    /// Reapplies the theme to each tile using the shapeIndex stored on that tile, so a reskin keeps
    /// each tile's original key.
    /// </summary>
    public void UpdateSkin()
    {
        for (int row = 0; row < matrix.GetLength(0); ++row)
            for (int column = 0; column < matrix.GetLength(1); ++column)
            {
                GameObject tile = matrix[row, column];
                if (tile)
                {
                    Tile tileComponent = tile.GetComponent<Tile>();
                    ThemeModeController.GetTileObject(tile, tileComponent.shapeIndex);
                }    
            }
    }

    /// <summary>
    /// Pulses the whole block between its current scale and 1.2 times blockHintScale. It starts
    /// after 0.2 s, each leg takes 0.3 s, and it loops until stopped.
    /// </summary>
    public void RunHintAnimation(Vector3 blockHintScale)
    {
        iTween.ScaleTo(gameObject,
        iTween.Hash("scale", blockHintScale * 1.2f, "delay", 0.2f, "time", 0.3f, "loopType", iTween.LoopType.pingPong, "easeType", iTween.EaseType.easeInOutBack));
    }

    /// <summary>
    /// Stops every iTween on this object, not just the pulse, then sets the scale back to
    /// blockHintScale.
    /// </summary>
    public void StopRunHintAnimation(Vector3 blockHintScale)
    {
        iTween.Stop(gameObject);
        gameObject.transform.localScale = blockHintScale;
    }
    /// <summary>
    /// World rect of the top-left cell, one tile in size, with its y at the bottom edge of the top
    /// row. For a 3x2 block at the origin with tiles of size 1, it gives (-1.5, 0, 1, 1). It
    /// ignores the transform's rotation and scale.
    /// </summary>
    public Rect getTopLeftTileRect()
    {
        return new Rect(this.transform.position.x - this.blockWidth / 2, this.transform.position.y + this.blockHeight / 2 - Board.tileHeight, Board.tileWidth, Board.tileHeight);
    }

    /// <summary>
    /// Walks the child transforms rather than matrix, so every Tile child gets sorting order 98,
    /// filled cell or not.
    /// </summary>
    public void SetChildDragState()
    {
        foreach (Transform child in gameObject.transform)
        {
            Tile tile = child.GetComponent<Tile>();
            if (tile)
            {
                tile.UpdateSortingOrder(98);
            }
        }
    }

    public void SetChildNormalState()
    {
        foreach (Transform child in gameObject.transform)
        {
            Tile tile = child.GetComponent<Tile>();
            if (tile)
            {
                tile.UpdateSortingOrder(0);
            }
        }
    }

    /// <summary>
    /// Returns false only for a square grid with every cell filled, such as a full 2x2, a 1x1 or an
    /// empty 0x0 grid, where a turn would change nothing. Any non-square grid or any empty cell
    /// returns true.
    /// </summary>
    public bool CheckBlockCanRotate()
    {
        bool canRotate = false;
        int height = matrix.GetLength(0);
        int width = matrix.GetLength(1);
        if (height != width)
        {
            return true;
        }

        for (int row = 0; row < matrix.GetLength(0); ++row)
        {
            for (int column = 0; column < matrix.GetLength(1); ++column)
            {
                if (matrix[row, column] == null)
                {
                    return true;
                }

            }
        }
        return canRotate;
    }

    /// <summary>
    /// rows index the first grid dimension and cols the second. Both arrays must be non-null, and
    /// every index must be inside the grid. A tile that sits in both a listed row and a listed
    /// column gets AddSmileFace twice.
    /// </summary>
    public void AddSmileFacesToRowsAndCols(int[] rows, int[] cols)
    {
        foreach(int row in rows)
        {
            for(int col = 0; col < this.matrix.GetLength(1); col++)
            {
                GameObject tileObj = this.matrix[row, col];
                if (tileObj == null)
                    continue;
                Tile tile = tileObj.GetComponent<Tile>();
                tile.AddSmileFace();
            }
        }

        foreach (int col in cols)
        {
            for (int row = 0; row < this.matrix.GetLength(0); row++)
            {
                GameObject tileObj = this.matrix[row, col];
                if (tileObj == null)
                    continue;
                Tile tile = tileObj.GetComponent<Tile>();
                tile.AddSmileFace();
            }
        }
    }

    /// <summary>
    /// Unlike the add method, either array may be null and is then skipped.
    /// </summary>
    public void RemoveSmileFacesInRowsAndCols(int[] rows, int[] cols)
    {
        if (rows != null)
        {
            foreach (int row in rows)
            {
                for (int col = 0; col < this.matrix.GetLength(1); col++)
                {
                    GameObject tileObj = this.matrix[row, col];
                    if (tileObj == null)
                        continue;
                    Tile tile = tileObj.GetComponent<Tile>();
                    tile.RemoveSmileFace();
                }
            }
        }
       

            if (cols != null)
        {
            foreach (int col in cols)
            {
                for (int row = 0; row < this.matrix.GetLength(0); row++)
                {
                    GameObject tileObj = this.matrix[row, col];
                    if (tileObj == null)
                        continue;
                    Tile tile = tileObj.GetComponent<Tile>();
                    tile.RemoveSmileFace();
                }
            }
        }
            
        

        }

    /// <summary>
    /// Calls RemoveStar on every tile with the same fixed arguments. It doesn't change starCount or
    /// renderMatrixStar.
    /// </summary>
    public void RemoveAllStar()
    {


        for (int row = 0; row < this.matrix.GetLength(0); row++)
        {
            for (int col = 0; col < this.matrix.GetLength(1); col++)
            {
                GameObject tileObj = this.matrix[row, col];
                if (tileObj != null)
                {
                    Tile tile = tileObj.GetComponent<Tile>();
                    tile.RemoveStar(true,0f,0);
                }
            }
        }
    }

    

    /// <summary>
    /// Does nothing for an empty grid or while hintItem is still set. Only Destroy, MakeBlockSmall
    /// and RotateBlock spawn a pooled hint; any other type leaves hintItem as it was.
    /// </summary>
    public void AddHintItem(ItemType itemType)
    {
        if (IsEmptyBlock())
            return;
        if (hintItem)
            return;
        switch (itemType)
        {
            case ItemType.Destroy:
                hintItem = JALBEVIK.ObjectPooler.instance.SpawnFromPool("hint_delete");
                // The hint is placed at the block's position once, when it spawns.
                hintItem.transform.position = this.transform.position;
                break;
            case ItemType.MakeBlockSmall:
                hintItem = JALBEVIK.ObjectPooler.instance.SpawnFromPool("hint_make_small");
                hintItem.transform.position = this.transform.position;
                break;
            case ItemType.RotateBlock:
                hintItem = JALBEVIK.ObjectPooler.instance.SpawnFromPool("hint_rotate");
                hintItem.transform.position = this.transform.position;
                break;

        }
    }

    /// <summary>
    /// Hides the hint at once but keeps the reference. Because of that, AddHintItem keeps returning
    /// early until the reference is cleared.
    /// </summary>
    public void RemoveHintItem()
    {
        if (hintItem)
        {
            hintItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fades out the hint's sprite and, if the hint has one, its first child's sprite. The hint is
    /// then deactivated and the reference cleared, so a new hint can be added. The hint must have a
    /// SpriteRenderer.
    /// </summary>
    public void RemoveHintItemV2(float duration = 0.2f)
    {
        if (hintItem)
        {
            SpriteRenderer mainSp = hintItem.GetComponent<SpriteRenderer>();
            SpriteRenderer subSp = null;
            if (hintItem.transform.childCount > 0)
                subSp = hintItem.transform.GetChild(0).GetComponent<SpriteRenderer>();
            Utilities.Log("duration: " + duration);
            // The child fade starts in OnStart, so both fades run over the same duration.
            mainSp.DOFade(0, duration).OnStart(()=> {
                if(subSp != null)
                    subSp.DOFade(0, duration);
            }).OnComplete(()=> {
                // This check runs when the fade ends, because hintItem may have been changed or
                // destroyed in the meantime.
                if (hintItem)
                {
                    hintItem.gameObject.SetActive(false);
                    hintItem = null;
                }
            });
           
            

        }
    }


    /// <summary>
    /// True only for a 1x1 grid.
    /// </summary>
    public bool IsSmallBlock()
    {
        int height = matrix.GetLength(0);
        int width = matrix.GetLength(1);
        return (height * width == 1) ? true : false;
            
    }

    /// <summary>
    /// True when either grid dimension is zero.
    /// </summary>
    public bool IsEmptyBlock()
    {
        int height = matrix.GetLength(0);
        int width = matrix.GetLength(1);
        return ((height * width) == 0) ? true : false;
    }

    /// <summary>
    /// Tweens each tile's scale relative to Board.tileScale, so a scale of 1 brings the tiles back
    /// to their built size.
    /// </summary>
    public void DoScaleAllTile(float scale, float duration)
    {
        for (int row = 0; row < matrix.GetLength(0); row++)
        {
            for (int col = 0; col < matrix.GetLength(1); col++)
            {
                if (matrix[row, col] != null)
                {
                    GameObject gameObj = matrix[row, col];
                    gameObj.transform.DOScale(scale * Board.tileScale, duration);
                }
            }

        }
    }
}
