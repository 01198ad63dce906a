using System;
using UnityEngine;

/// <summary>
/// Converts between hex cells and local positions. size is the hex's apothem (half its
/// flat-to-flat width), which is how BoardHex and BlockHex pass it: neighbours in a row sit
/// 2 * size apart (one tile width) and rows sit sqrt(3) * size apart (0.75 of the tile height).
/// y is not flipped, so BlockInfo.Rotate60 turns a piece 60 degrees clockwise on screen.
/// </summary>
[Serializable]
public class Layout
{
    // Pointy-top hexes with size as the apothem: x = size * (2q + r), y = size * sqrt(3) * r.
    public static readonly Orientation pointy = new Orientation(
        2f, 1f, 0f, Mathf.Sqrt(3f),
        0.5f, -0.5f / Mathf.Sqrt(3f), 0f, 1f / Mathf.Sqrt(3f));

    public Orientation orientation;
    public Vector3 size;
    public Vector3 origin;

    public Layout(Orientation orientation, Vector3 size, Vector3 origin)
    {
        this.orientation = orientation;
        this.size = size;
        this.origin = origin;
    }

    public static Vector3 HexToPixel(Layout layout, Hex h)
    {
        Orientation m = layout.orientation;
        float x = (m.f0 * h.q + m.f1 * h.r) * layout.size.x;
        float y = (m.f2 * h.q + m.f3 * h.r) * layout.size.y;
        return new Vector3(x + layout.origin.x, y + layout.origin.y, 0f);
    }

    public static FractionalHex PixelToHex(Layout layout, Vector3 p)
    {
        Orientation m = layout.orientation;
        float x = (p.x - layout.origin.x) / layout.size.x;
        float y = (p.y - layout.origin.y) / layout.size.y;
        float q = m.b0 * x + m.b1 * y;
        float r = m.b2 * x + m.b3 * y;
        return new FractionalHex(q, r, -q - r);
    }
}
