/*
 * Tracks a 5 by 5 grid of placed tiles for a tutorial board and decides whether a dragged
 * TutorialBlock may drop onto it. The block's cell comes from the world position of its top-left
 * tile, measured against topLeftBgrTile. That cell must lie on the middle row, or the middle
 * column when checkRow is false, and each non-null block tile must land on an empty cell inside
 * the grid. SetSelectedBlock writes the tiles into matrixFill and snaps them into place. IsCleared
 * reports a full middle line, and ClearBoard plays a sound and shrinks the placed tiles.
 */
using UnityEngine;

public class TutorialBoard : MonoBehaviour {

    private int matrixWidth = 5;
    private int matrixHeight = 5;

    public GameObject[,] matrixFill;

    public GameObject border;
    public GameObject topLeftBgrTile;
    /// <summary>
    /// World size of one cell, used by both GetPosition and GetTopLeftIndexOfBlock. It is static,
    /// so every board shares it.
    /// </summary>
    public static float tileSize = 0.648f;

    public bool checkRow = true;
    /// <summary>
    /// Middle line of the 5-cell grid. Both the placement check and IsCleared test only this line.
    /// </summary>
    private int midIndex = 2;

    // Use this for initialization
    void Start () {
        // matrixFill exists only after Start. Calling any check before then throws
        // NullReferenceException.
        matrixFill = new GameObject[matrixWidth, matrixHeight];
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public bool CheckTileIsEmpty(int i, int j)
    {
        // Cells outside the grid count as not empty, so a tile hanging off the board fails the
        // check.
        if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1))
        {    
            GameObject other = matrixFill[i, j];
            return other == null;
        }
        return false;
    }

    public bool CheckBlockIsValid(GameObject block, bool highlight)
    {
        return CheckBlockCanFillInBoard(block);
    }

    public bool CheckBlockCanFillInBoard(GameObject block)
    {
        if(block == null)
        {
            return false;
        }
        Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);
        return CheckBlockCanFillInBoardWithIndex(block, topLeftIndex);
    }

    public bool CheckBlockCanFillInBoardWithIndex(GameObject block, Vector2 topLeftIndex)
    {
        if(block == null)
        {
            return false;
        }
        TutorialBlock blockRow = block.GetComponent<TutorialBlock>();
        // The block must carry a TutorialBlock whose Start has already built its matrix.
        return CheckBlockCanFillInBoardWithIndex(blockRow.matrix, topLeftIndex);        
    }

    public bool CheckBlockCanFillInBoardWithIndex(GameObject[,] blockMatrix, Vector2 topLeftIndex)
    {
        // In row mode the top-left must be in row 2; otherwise it must be in column 2. For
        // example, a top-left of (2, 1) passes in row mode and fails in column mode.
        if(checkRow)
        {
            if (topLeftIndex.x != midIndex)
            {
                return false;
            }
        }
        else
        {
            if (topLeftIndex.y != midIndex)
            {
                return false;
            }
        }
        int iBegin = (int)topLeftIndex.x;
        int jBegin = (int)topLeftIndex.y;

        // The whole footprint must fit. A 1 by 3 block at (2, 3) would reach column 5, but 3 + 3 -
        // 1 = 5 is not below 5, so it fails.
        if (iBegin >= 0 && iBegin < matrixFill.GetLength(0) && jBegin >= 0 && jBegin < matrixFill.GetLength(1)
            && iBegin + blockMatrix.GetLength(0) - 1 < matrixFill.GetLength(0)
            && jBegin + blockMatrix.GetLength(1) - 1 < matrixFill.GetLength(1))
        {
            bool result = true;
            for (int i = 0; i < blockMatrix.GetLength(0); i++)
            {
                for (int j = 0; j < blockMatrix.GetLength(1); j++)
                {
                    GameObject current = blockMatrix[i, j];
                    // Null cells in the block matrix are gaps and need no free board cell.
                    if (current)
                    {
                        int iTmp = (int)topLeftIndex.x + i;
                        int jTmp = (int)topLeftIndex.y + j;

                        if(!CheckTileIsEmpty(iTmp, jTmp))
                        {
                            result = false;
                            // The break leaves only the inner loop. result stays false, so the
                            // outer loop's further checks cannot change the answer.
                            break;
                        }
                    }
                }
            }
            return result;
        }
        return false;
    }

    public int SetSelectedBlock(GameObject block)
    {
        int score = 0;
        bool isValidBlock = CheckBlockCanFillInBoard(block);
        
        if (isValidBlock)
        {
            TutorialBlock blockMatrix = block.GetComponent<TutorialBlock>();
            // This repeats the same position-based calculation as the check above, so tiles land
            // in the cells just validated if the block has not moved in between.
            Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);
            for (int i = 0; i < blockMatrix.matrix.GetLength(0); i++)
            {
                for (int j = 0; j < blockMatrix.matrix.GetLength(1); j++)
                {
                    GameObject current = blockMatrix.matrix[i, j];
                    if (current)
                    {
                        int iTmp = (int)topLeftIndex.x + i;
                        int jTmp = (int)topLeftIndex.y + j;
                        SetTileSelected(current, iTmp, jTmp);
                    }
                }
            }
        }
        return score;
    }

    public void SetTileSelected(GameObject tile, int i, int j)
    {
        if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1))
        {
            matrixFill[i, j] = tile;
            // Reparenting moves the tile from the block to the board, and the next line snaps it
            // to the cell.
            tile.transform.parent = transform;
            tile.transform.position = GetPosition(i, j);
            Utilities.Log(i + "-" + j);
        }
    }

    public Vector3 GetPosition(int i, int j)
    {
        // Column j moves right and row i moves down from the top-left background tile. With
        // tileSize 0.648, cell (2, 1) sits 0.648 right of it and 1.296 below it.
        Vector3 retVal = new Vector3((j) * tileSize, -(i) * tileSize);
        GameObject patternBlock = (topLeftBgrTile);
        Vector3 offSetTopLeft = new Vector3(patternBlock.transform.position.x, patternBlock.transform.position.y);
        retVal = retVal + offSetTopLeft;
        return retVal;
    }

    public Vector2 GetTopLeftIndexOfBlock(GameObject block)
    {
        TutorialBlock blockInfor = block.GetComponent<TutorialBlock>();
        // The block's matrix needs a non-null tile at [0, 0], or reading its transform throws.
        Vector3 topLeftTileOfBlock = blockInfor.matrix[0, 0].transform.position;
        GameObject patternBlock = (topLeftBgrTile);
        // Shifts from the background tile's centre to its top-left corner, so flooring below maps
        // any point inside a cell to that cell.
        Vector3 topLeftOfPatternBlock = new Vector3(
                    patternBlock.transform.position.x - tileSize / 2f,
                   patternBlock.transform.position.y + tileSize / 2f);

        Vector3 delta = (topLeftTileOfBlock - topLeftOfPatternBlock);

        // Example: a delta of (0.7, -1.4) gives j = floor(0.7 / 0.648) = 1 and i = floor(1.4 /
        // 0.648) = 2. The result is returned as (row, column) in the vector's x and y.
        int j = Mathf.FloorToInt(delta.x / tileSize);
        int i = Mathf.FloorToInt(-delta.y / tileSize);

        return new Vector2(i, j);
    }

    public bool IsCleared()
    {
        if(checkRow)
        {
            // Row mode scans each column of row 2; column mode scans each row of column 2.
            for (int i = 0; i < matrixFill.GetLength(1); i++)
            {
                if (matrixFill[midIndex, i] == null)
                {
                    return false;
                }
            }
        }
        else
        {
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                if (matrixFill[i, midIndex] == null)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void ClearBoard()
    {
        AudioManager.PlaySound(AudioManager.Instance().collapseLevel1_2[0], 1f);
        for (int i = 0; i < matrixFill.GetLength(0); i++)
        {
            for (int j = 0; j < matrixFill.GetLength(1); j++)
            {
                if (matrixFill[i, j])
                {
                    // Tiles are only scaled to zero over half a second. They stay in matrixFill
                    // and are not destroyed.
                    iTween.ScaleTo(matrixFill[i, j], Vector3.zero, 0.5f);
                }
            }
        }
    }
}
