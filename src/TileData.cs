using System;

/// <summary>
/// The saved form of one filled board cell, for both boards (Board and BoardHex); an empty cell is
/// saved as null.
/// </summary>
[Serializable]
public class TileData
{
    public int shapeColorName;
    public int bombCount;
    public int dotCount;
    public bool isHaveStar;

    public TileData()
    {
    }

    public TileData(int shapeColorName)
    {
        this.shapeColorName = shapeColorName;
    }
}
