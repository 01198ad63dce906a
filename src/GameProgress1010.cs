using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A snapshot of a square game in progress: the filled cells, the tray, the score and the Bomb
/// mode counter. Kept in the ProgressData slot of its mode and restored by GameController.Start.
/// </summary>
[Serializable]
public class GameProgress1010
{
    // [i, j] as Board.matrixFill (i across, j down); null = empty cell.
    public TileData[,] matrix;
    public BlockData[] blockList;
    public int pointsScored;
    public int bombGenerateCount;
    public int streak;

    public GameProgress1010()
    {
    }

    public static GameProgress1010 GetGameProgress(GameController gameController)
    {
        GameProgress1010 progress = new GameProgress1010();

        Board board = gameController.GetBoardMono();
        GameObject[,] fill = board.matrixFill;
        progress.matrix = new TileData[fill.GetLength(0), fill.GetLength(1)];
        for (int i = 0; i < fill.GetLength(0); i++)
        {
            for (int j = 0; j < fill.GetLength(1); j++)
            {
                GameObject tile = fill[i, j];
                // Ice tiles (Daily mode) are not kept: the daily board is not resumed.
                if (tile && tile.tag != "TileIce" && tile.tag != "Destroyed")
                {
                    Tile tileMono = tile.GetComponent<Tile>();
                    if (tileMono == null || tileMono.isRemoved)
                        continue;

                    TileData tileData = new TileData(tileMono.shapeIndex);
                    tileData.dotCount = tileMono.myNumDots;
                    tileData.bombCount = tileMono.isHaveBomb ? tileMono.bombCount : 0;
                    tileData.isHaveStar = tileMono.isHaveStar && tileMono.star != null;
                    progress.matrix[i, j] = tileData;
                }
            }
        }
        progress.bombGenerateCount = board.bombGenerateCount;
        progress.streak = board.streak;

        List<BlockData> blockList = new List<BlockData>();
        foreach (GameObject blockObj in gameController.blockListMono.listBlocks)
        {
            if (blockObj && blockObj.GetComponent<Block>().renderMatrix != null)
                blockList.Add(new BlockData(blockObj.GetComponent<Block>()));
        }
        progress.blockList = blockList.ToArray();

        progress.pointsScored = gameController.pointsScored;

        return progress;
    }
}
