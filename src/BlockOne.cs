/*
 * A single centre tile with radius N = 1; rotation maps (0,0,0) to itself, so the random turn has
 * no effect.
 */
using UnityEngine;

public class BlockOne : BlockInfo
{
	public BlockOne ()
		: base ()
	{
		N = 1;
		
		/* factor */
		points = new Hex[]{
			new Hex(0, 0, 0)
		};
		
		RandomRotation ();
	}
}
