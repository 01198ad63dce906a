using System;
using UnityEngine;

/// <summary>
/// A point of the hexagonal grid in fractional cube coordinates, as Layout.PixelToHex gives it;
/// HexRound turns it into the cell that contains it.
/// </summary>
[Serializable]
public class FractionalHex
{
    public float q;
    public float r;
    public float s;

    public FractionalHex(float q, float r, float s)
    {
        this.q = q;
        this.r = r;
        this.s = s;
    }

    /// <summary>
    /// Rounds each coordinate to the nearest integer, then recomputes the one that moved the most
    /// from the other two, so the result keeps q + r + s = 0.
    /// </summary>
    public static Hex HexRound(FractionalHex h)
    {
        int q = Mathf.RoundToInt(h.q);
        int r = Mathf.RoundToInt(h.r);
        int s = Mathf.RoundToInt(h.s);

        float qDiff = Mathf.Abs(q - h.q);
        float rDiff = Mathf.Abs(r - h.r);
        float sDiff = Mathf.Abs(s - h.s);

        if (qDiff > rDiff && qDiff > sDiff)
        {
            q = -r - s;
        }
        else if (rDiff > sDiff)
        {
            r = -q - s;
        }
        else
        {
            s = -q - r;
        }

        return new Hex(q, r, s);
    }
}
