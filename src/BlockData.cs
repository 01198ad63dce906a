using System;

/// <summary>
/// The saved form of one tray piece of the square board: its shape, colour and stars, in the
/// orientation it had when saved. BlockList.RandomBlocks rebuilds the piece from it.
/// </summary>
[Serializable]
public class BlockData
{
    // 1 = a tile, 0 = an empty cell; [x, y] as in Block.renderMatrix.
    public int[,] matrix;
    // Colour (shape index) of the tiles.
    public int blockColor;
    public int starCount;
    // Same size as matrix; 1 = that tile carries a star. Never null for saved pieces.
    public int[,] matrixStar;

    public BlockData()
    {
    }

    public BlockData(Block block)
    {
        matrix = (int[,])block.renderMatrix.Clone();
        blockColor = block.shapeIndex;
        starCount = block.starCount;
        if (block.renderMatrixStar != null &&
            block.renderMatrixStar.GetLength(0) == matrix.GetLength(0) &&
            block.renderMatrixStar.GetLength(1) == matrix.GetLength(1))
        {
            matrixStar = (int[,])block.renderMatrixStar.Clone();
        }
        else
        {
            // A piece built without a star matrix (tutorial) is saved with an empty one, so it
            // can be rotated after it is restored.
            matrixStar = new int[matrix.GetLength(0), matrix.GetLength(1)];
        }
    }
}
