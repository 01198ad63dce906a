using System;

/// <summary>
/// A cell of the hexagonal grid in cube coordinates: q + r + s = 0. Saved with the board and the
/// tray (BlockDataHex.points), so it is serializable.
/// </summary>
[Serializable]
public class Hex
{
    public int q;
    public int r;
    public int s;

    public Hex(int q, int r, int s)
    {
        this.q = q;
        this.r = r;
        this.s = s;
    }

    public static Hex Add(Hex a, Hex b)
    {
        return new Hex(a.q + b.q, a.r + b.r, a.s + b.s);
    }
}
