using System;

/// <summary>
/// The matrices of a hex layout: f maps cube (q, r) to pixels in units of Layout.size, b is its
/// inverse. See Layout.pointy for the one the game uses.
/// </summary>
[Serializable]
public class Orientation
{
    public float f0, f1, f2, f3;
    public float b0, b1, b2, b3;

    public Orientation(float f0, float f1, float f2, float f3, float b0, float b1, float b2, float b3)
    {
        this.f0 = f0;
        this.f1 = f1;
        this.f2 = f2;
        this.f3 = f3;
        this.b0 = b0;
        this.b1 = b1;
        this.b2 = b2;
        this.b3 = b3;
    }
}
