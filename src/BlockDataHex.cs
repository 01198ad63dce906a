using System;

/// <summary>
/// The saved form of one hex piece in the tray: its radius, its cells as currently rotated and its
/// colour index (BlockInfo.shapeIndex).
/// </summary>
[Serializable]
public class BlockDataHex
{
    public int N;
    public Hex[] points;
    public int blockColor;

    public BlockDataHex()
    {
    }

    public BlockDataHex(BlockInfo blockInfo)
    {
        N = blockInfo.N;
        points = (Hex[])blockInfo.points.Clone();
        blockColor = blockInfo.shapeIndex;
    }
}
