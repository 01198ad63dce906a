using UnityEngine;

public class BlockT : BlockInfo
{
	public BlockT ()
		: base ()
	{
		N = 1;

		/* factor: the centre and three arms on alternate sides */
		points = new Hex[]{
			new Hex(0, 0, 0),
			new Hex(1, -1, 0),
			new Hex(-1, 0, 1),
			new Hex(0, 1, -1)
		};

		RandomRotation ();
	}
}
