using UnityEngine;

public class HexBlockRandomData
{
    // The colour index each of the six shapes gets, by shape index; RandomShapeColors shuffles it.
    private static int[] shapeColors = { 0, 1, 2, 3, 4, 5 };

    /// <summary>
    /// Deals the six colours out to the six shapes anew (a Fisher-Yates shuffle), so each game
    /// has its own shape colours. Blocks made after this take the new colours; saved tiles and
    /// blocks keep the colour index they were saved with.
    /// </summary>
    public static void RandomShapeColors()
    {
        for (int i = shapeColors.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            int temp = shapeColors[i];
            shapeColors[i] = shapeColors[j];
            shapeColors[j] = temp;
        }
    }

    public static BlockInfo GetRandomBlockInfo(bool isSmall)
    {
        // Range's upper bound is exclusive, so the index is 0 to 5, one per shape.
        int randomIndex = Random.Range(0, 6);

        if (isSmall)
        {
            // Small pieces are always the single cell.
            randomIndex = 0;
        }

        BlockInfo blockInfo = null;

        switch (randomIndex)
        {
            default:
            case 0:
                blockInfo = new BlockOne();
                break;
            case 1:
                blockInfo = new BlockC();
                break;
            case 2:
                blockInfo = new BlockI();
                break;
            case 3:
                blockInfo = new BlockL();
                break;
            case 4:
                blockInfo = new BlockLF();
                break;

            case 5:
                blockInfo = new BlockT();
                break;
        }

        //shape color dealt to this shape by RandomShapeColors
        blockInfo.shapeIndex = shapeColors[randomIndex] % ThemeModeController.tileColors.Length;

        return blockInfo;
    }

    public HexBlockRandomData()
    {
    }
}
