using System;
using UnityEngine;

/// <summary>
/// A snapshot of a hex game in progress: the filled cells, the tray, the score and the Bomb mode
/// counter. Kept in one of ProgressData's hex slots.
/// </summary>
[Serializable]
public class GameProgressHex
{
    // Same (2N+1) x (2N+1) layout as BoardHex.hexMatrixFill; null = empty cell.
    public TileData[,] matrix;
    public BlockDataHex[] blockList;
    public int pointsScored;
    public int bombGenerateCount;

    public GameProgressHex()
    {
    }

    public static GameProgressHex GetGameProgress(GameControllerHex gameController)
    {
        GameProgressHex progress = new GameProgressHex();

        BoardHex boardHex = gameController.board.GetComponent<BoardHex>();
        GameObject[,] fill = boardHex.hexMatrixFill;
        // Copied index for index, so the saved layout is the one GetHexMatrixValue reads back.
        progress.matrix = new TileData[fill.GetLength(0), fill.GetLength(1)];
        for (int i = 0; i < fill.GetLength(0); i++)
        {
            for (int j = 0; j < fill.GetLength(1); j++)
            {
                GameObject tile = fill[i, j];
                if (tile)
                {
                    TileHex tileHex = tile.GetComponent<TileHex>();
                    TileData tileData = new TileData(tileHex.shapeIndex);
                    tileData.bombCount = tileHex.isHaveBomb ? tileHex.bombCount : 0;
                    progress.matrix[i, j] = tileData;
                }
            }
        }
        progress.bombGenerateCount = boardHex.bombGenerateCount;

        System.Collections.ArrayList blocks = gameController.blockList.GetComponent<BlockListHex>().listBlocks;
        progress.blockList = new BlockDataHex[blocks.Count];
        for (int i = 0; i < blocks.Count; i++)
        {
            BlockHex blockHex = ((GameObject)blocks[i]).GetComponent<BlockHex>();
            progress.blockList[i] = new BlockDataHex(blockHex.blockInfo);
        }

        progress.pointsScored = gameController.pointsScored;

        return progress;
    }
}
