/*
 * Four-tile shape with radius N = 1 that leaves the centre hex empty, turned a random multiple of
 * 60° when built.
 */
using UnityEngine;

public class BlockC : BlockInfo
{
	public BlockC () : base()
	{
		N = 1;
		
		/* factor */
		points = new Hex[]{
			new Hex(0, 1, -1),
			new Hex(-1, 0, 1),
			new Hex(-1, 1, 0),
			new Hex(1, 0, -1),
		};
		
		RandomRotation ();
	}
}
