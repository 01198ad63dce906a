using UnityEngine;

public class HexBlockRandomData
{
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

        //shape color from the block index
        blockInfo.shapeIndex = randomIndex % ThemeModeController.tileColors.Length;

        return blockInfo;
    }

    public HexBlockRandomData()
    {
    }
}
