/*
 * Builds and runs one playable hex block. RandomBlock takes a BlockInfo, given or random, and
 * spawns one tile per point. It stores each tile in hexMatrix under its cube coordinate, shifts
 * the tiles by their bounding-box centre, and adds an invisible centre tile and a collider.
 * Rotation, skin and fill tint later find tiles through hexMatrix by the current points, so
 * hexMatrix and blockInfo.points must stay in step; RotateBy60 re-keys the tiles when it rotates
 * the points. The remaining methods act on the whole object: hint scaling, sorting order and the
 * top-left tile rect.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class BlockHex : MonoBehaviour
{
	public Color color;
	public int[,] renderMatrix;
	public GameObject[,] hexMatrix;
	public float blockWidth;
	public float blockHeight;
	public float realBlockWidth;
	public float realBlockHeight;
	public Vector3 posInBlockList;

	public GameObject tilePrefab;

	public BlockInfo blockInfo;
	Layout hexLayout;
	public GameObject testTile;
	GameObject tileCenter;
	public int shapeIndex;

	int rotateDegree;

	public Button rotateButtonPrefab;
	public Button rotateButton;
	public UnityEngine.Events.UnityAction rotateButtonAction;

	float boundsCenterX;
	float boundsCenterY;

	public Vector2 getMatrixSize ()
	{
		return Vector2.zero;
	}

	void Start ()
	{ 
	}

	public void RandomBlock (bool isSmall, BlockInfo info)
	{
		if (info != null) {
			blockInfo = info;
		} else {
			blockInfo = HexBlockRandomData.GetRandomBlockInfo (isSmall);
		}
		shapeIndex = blockInfo.shapeIndex;
		int N = blockInfo.N;
		// Sized 2N+1 per side, for example 3×3 for N = 1, to match the -N..N coordinate range of
		// the shapes.
		hexMatrix = new GameObject[2 * N + 1, 2 * N + 1];

		float hexSize = BoardHex.tileHeight / 2.3f;
		hexLayout = new Layout (Layout.pointy, new Vector3 (hexSize, hexSize), new Vector3 (0, 0));

		//calculate block size
		float tileHeight = BoardHex.tileHeight;
		float tileWidth = tileHeight * Mathf.Sqrt (3) / 2;
		// Nominal size of a box 2N+1 rows high, where rows overlap by a quarter tile: N = 1 gives
		// 3×0.75h + 0.25h = 2.5 tile heights and 3 tile widths.
		blockHeight = (2 * N + 1) * tileHeight * 0.75f + tileHeight * 0.25f;
		blockWidth = (2 * N + 1) * tileWidth;

		// Running max (top*) and min (bottom*) of the tile edges; they start at the opposite float
		// extremes so the first tile sets them.
		float topX = float.MinValue;
		float topY = float.MinValue;
		float bottomX = float.MaxValue;
		float bottomY = float.MaxValue;
		
		foreach (Hex point in blockInfo.points) {
			Vector3 pos = Layout.HexToPixel (hexLayout, point);
			GameObject tile = Instantiate (tilePrefab, pos, base.gameObject.transform.rotation);
			tile.name = "Block Tile " + point.q + "\t" + point.r + "\t" + point.s;
			ThemeModeController.GetTileObject (tile, blockInfo.shapeIndex);
			TileHex th = tile.GetComponent<TileHex> ();
			th.shapeIndex = blockInfo.shapeIndex;
			tile.transform.parent = base.gameObject.transform;
			tile.transform.localScale = Vector3.one * BoardHex.tileScale;
			tile.transform.localPosition = pos;

			Utilities.SetHexMatrixValue (hexMatrix, N, point, tile);

			//calculate size
			Vector3 topLeft = new Vector3 (pos.x - tileWidth / 2f, pos.y - tileHeight / 2f);
			Vector3 bottomRight = new Vector3 (pos.x + tileWidth / 2f, pos.y + tileHeight / 2f);
			
			if(topLeft.x < bottomX)
				bottomX = topLeft.x;
			if(topLeft.y < bottomY)
				bottomY = topLeft.y;
			
			if(bottomRight.x > topX)
				topX = bottomRight.x;
			if(bottomRight.y > topY)
				topY = bottomRight.y;
		}

		// Centre and real size come from the tiles actually placed, so a one-tile shape gets a
		// much smaller real size than blockWidth/blockHeight.
		boundsCenterX = bottomX + Mathf.Abs(bottomX - topX) / 2;
		boundsCenterY = bottomY + Mathf.Abs(bottomY - topY) / 2;

		realBlockWidth = Mathf.Abs (topX - bottomX);
		realBlockHeight = Mathf.Abs (topY - bottomY);

		foreach (Hex point in blockInfo.points) {
			GameObject tile = Utilities.GetHexMatrixValue (hexMatrix, N, point);

			// Every tile, and the centre tile below, is shifted by the same bounds centre, so the
			// shape is laid out around its bounding-box middle rather than around hex (0,0,0).
			tile.transform.position -= new Vector3(boundsCenterX, boundsCenterY, 0);

		}

		//add center tile for rotation
		GameObject blockCenter = Instantiate (tilePrefab, Vector3.zero, base.gameObject.transform.rotation);
		blockCenter.GetComponent<SpriteRenderer>().sortingOrder = 99;
		ThemeModeController.GetTileObject (blockCenter, 0);
		blockCenter.transform.parent = base.gameObject.transform;
		blockCenter.transform.position -= new Vector3(boundsCenterX, boundsCenterY, 0);

		blockCenter.GetComponent<SpriteRenderer>().color = Color.clear;
		blockCenter.transform.localScale = new Vector3 (BoardHex.tileScale, BoardHex.tileScale, BoardHex.tileScale);

		tileCenter = blockCenter;

		// Collider never gets smaller than an N = 1 box, 3 tile widths by 2.5 tile heights, so a
		// one-tile block still has a usable hit area; larger shapes keep their real size.
		int angleBox = 1;
		float height1 = (2 * angleBox + 1) * tileHeight * 0.75f + tileHeight * 0.25f;
		float width1 = (2 * angleBox + 1) * tileWidth;

		BoxCollider boxColl = gameObject.GetComponent<BoxCollider> ();
		boxColl.size = new Vector3(Mathf.Max (realBlockWidth, width1), Mathf.Max (realBlockHeight, height1), 0f);
	}

	public int RotateBy60 ()
	{
		// Angle moves in 60° steps and wraps from 300 to 0 instead of reaching 360.
		rotateDegree += 60;
		if (rotateDegree == 360) {
			rotateDegree = 0;
		}
		// Tiles are taken out in points order and their cells cleared, then written back in that
		// order at the rotated coordinates; Rotate60 keeps the order, so each tile moves with its
		// point and cells the shape leaves end up null.
		ArrayList listCellMatrix = new ArrayList ();
		foreach (Hex point in blockInfo.points) {
			listCellMatrix.Add (Utilities.GetHexMatrixValue (hexMatrix, blockInfo.N, point));
			Utilities.SetHexMatrixValue (hexMatrix, blockInfo.N, point, null);
		}
		blockInfo.Rotate60 ();
		int index = 0;
		foreach (Hex point in blockInfo.points) {
			Utilities.SetHexMatrixValue (hexMatrix, blockInfo.N, point, (GameObject)listCellMatrix [index]);
			index++;
		}

		// A negative z angle turns the object clockwise over 0.25 s; the returned value is 0, 60,
		// … or 300.
		iTween.RotateTo (base.gameObject, iTween.Hash ("rotation", new Vector3 (0f, 0f, -rotateDegree), "time", 0.25f));
		return rotateDegree;
	}

	public Vector3 getCenter ()
	{
		return tileCenter.transform.position;
	}

	public int getPointScored ()
	{
		// Score equals the number of tiles in the shape.
		return blockInfo.points.Length;
	}

	public void UpdateSkin ()
	{
		foreach (Hex point in blockInfo.points) {
			GameObject tile = Utilities.GetHexMatrixValue (hexMatrix, blockInfo.N, point);
			// Empty cells are skipped, and each tile is re-themed with the shapeIndex it was given
			// at creation.
			if (tile) {
				ThemeModeController.GetTileObject (tile, tile.GetComponent<TileHex> ().shapeIndex);
			}
		}
	}

	public void RunHintAnimation (Vector3 blockHintScale)
	{
		// Ping-pongs the scale toward 1.2 × blockHintScale until StopRunHintAnimation stops every
		// iTween on this object and restores the scale.
		iTween.ScaleTo (this.gameObject, iTween.Hash ("scale", blockHintScale * 1.2f, "delay", 0.2f, 
		                              "time", 0.3f, "loopType", iTween.LoopType.pingPong, "easeType", iTween.EaseType.easeInOutBack)
		);
	}

	public void StopRunHintAnimation (Vector3 blockHintScale)
	{
		iTween.Stop (this.gameObject);
		this.gameObject.transform.localScale = blockHintScale;
	}

	public void SetChildDragState ()
	{
		// Applies to every child, the invisible centre tile included, which also drops that tile
		// from 99 to 0 when SetChildNormalState runs.
		foreach (Transform childTransform in this.transform) {
			childTransform.gameObject.GetComponent<SpriteRenderer> ().sortingOrder = 99;
		}
	}

	public void SetChildNormalState ()
	{
		foreach (Transform childTransform in this.transform) {
			childTransform.gameObject.GetComponent<SpriteRenderer> ().sortingOrder = 0;
		}
	}

	public Rect getTopLeftTileRect ()
	{
		// Uses the nominal blockWidth/blockHeight, not the real size: x is the box's left edge, y
		// one tile below its top, and the size is one tile.
		return new Rect(this.transform.position.x - blockWidth/2, 
		                (this.transform.position.y + blockHeight/2 - BoardHex.tileHeight), 
		                BoardHex.tileWidth, BoardHex.tileHeight);
	}

	public bool CheckBlockCanRotate ()
	{
		// Only a single-tile N = 1 block is refused; every other shape may rotate.
		if (blockInfo.N == 1 && blockInfo.points.Length == 1) {
			return false;
		}
		return true;
	}

	void Update ()
	{
	}
	

	public void UpdateCanFillStatus (bool canFill)
	{
		Hex[] points = blockInfo.points;
		int N = blockInfo.N;
		foreach (var point in points) {
			GameObject tile = Utilities.GetHexMatrixValue (hexMatrix, N, point);
			if (tile != null) {
				SpriteRenderer render = tile.GetComponent<SpriteRenderer> ();
				// Half alpha when canFill is false; the colour is also reset to white, which drops
				// any other tint.
				float alpha = canFill ? 1f : 0.5f;
				render.color = new Color (1, 1, 1, alpha);
			}
		}
	}
}
