/*
 * Base shape data for a block: grid radius N, hex points in cube coordinates and a colour index,
 * with in-place 60° rotation of the points.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockInfo {
	public int N;
	public Hex[] points; 
	public int shapeIndex;

	public BlockInfo(){

	}

	public void RandomRotation ()
	{
		// The upper bound is exclusive, so a shape gets 0 to 5 turns.
		int degree = Random.Range (0, 6);
		for (int i = 1; i <= degree; i++) {
			Rotate60();
		}
		
	}
	
	public void Rotate60 ()
	{
		this.points = GetRotate60Points(this.points);
	}

	public static Hex[] GetRotate60Points (Hex[] listPoints)
	{
		List<Hex> listNewPoints = new List<Hex>();
		
		foreach(Hex point in listPoints){
			// For example (1, 0, -1) becomes (1, -1, 0); point order is kept.
			listNewPoints.Add(new Hex(-point.s, -point.q, -point.r));
		}
		
		return listNewPoints.ToArray();
	}

}
