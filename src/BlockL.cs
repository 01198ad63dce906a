/*
 * Four-tile shape that includes the centre hex, radius N = 1, randomly rotated when built.
 */
using UnityEngine;

public class BlockL : BlockInfo
{
	public BlockL ()
		: base ()
	{	
		N = 1;
		
		/* factor */
		points = new Hex[]{
			new Hex(0, 0, 0),
			new Hex(0, 1, -1),
			new Hex(-1, 1, 0), 
			new Hex(0, -1, 1)
		};
		
		RandomRotation ();
	}
}
