/*
 * Four tiles in a straight row (s = 1 for all), radius N = 2, randomly rotated when built.
 */
using UnityEngine;

public class BlockI : BlockInfo
{
	public BlockI () : base()
	{
		N = 2;
		
		/* factor */
		points = new Hex[]{
			new Hex(1, -2, 1),
			new Hex(0, -1, 1), 
			new Hex(-1, 0, 1), 
			new Hex(-2, 1, 1)
		};
		RandomRotation ();
	}
}
