/*
 * Manages the tray of blocks the player picks from. It fills listBlocks up to numRandomBlocks (2
 * in Hard mode, otherwise 3) with random or restored blocks and slides every block to an evenly
 * spaced slot. In Normal mode it also binds each slot's rotate button to the block in that slot.
 * RemoveBlock and Reset destroy blocks and then call RandomBlocks to refill, so slots are
 * recomputed and a block may move to another slot and button. ReplaceBlockWithSmallBlock swaps one
 * block in place and keeps its slot and button. Start must run before RandomBlocks, because it
 * creates the list and reads the tray height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class BlockListHex : MonoBehaviour
{
	int numRandomBlocks = 3;

	public static BlockListHex instance;
	public System.Collections.ArrayList listBlocks;
	float maxHeight;
	float scale;
	float blockListHeight;
	public GameObject blockPrefab;
	public GameObject tilePrefab;
	public Button[] buttonRotates;
	bool renderedButton = false;

	void Awake ()
	{
		// Static access point; the last BlockListHex to run Awake replaces any earlier one.
		instance = this;
	}
	


	// Use this for initialization
	void Start ()
	{
		// Hard mode offers two blocks instead of three, which also changes the slot spacing in
		// RandomBlocks.
		if (GameControllerHex.gameMode == GameController.GameMode.Hard) {
			numRandomBlocks = 2;
		}
		if (listBlocks == null) {
			listBlocks = new System.Collections.ArrayList ();
		}

		RectTransform rect = this.GetComponent<RectTransform>();
		// Tray height, later divided by five tile heights to get the block scale.
		blockListHeight = rect.rect.size.y;
	}

	// Update is called once per frame
	void Update ()
	{

	}

	public GameObject GetBiggestBlockObj ()
	{
		// Starting at 0 means an empty list returns null; when tile counts are equal, the earlier
		// block wins.
		int biggestScore = 0;
		GameObject biggestBlockObj = null;
		foreach (GameObject blockObj in listBlocks) {
			BlockHex block = blockObj.GetComponent<BlockHex> ();
			int score = block.getPointScored ();
			if (score > biggestScore) {
				biggestBlockObj = blockObj;
				biggestScore = score;
			}
		}
		return biggestBlockObj;
	}

	public void UpdateSkin ()
	{
		foreach (GameObject block in listBlocks) {
			if (block) {
				block.GetComponent<BlockHex> ().UpdateSkin ();
			}
		}
	}

	public void RandomBlocks (BlockDataHex[] listBlockData)
	{
		// A full tray makes this a no-op, even when restored data is passed.
		if (listBlocks.Count == numRandomBlocks) {
			return;
		}
		AudioManager.PlaySound (AudioManager.Instance ().newBlocks, 1f);
		// Scale makes a shape five tiles high fill the tray height: a tray of 200 with tile height
		// 50 gives 200 / 250 = 0.8.
		maxHeight = BoardHex.tileHeight * 5;
		scale = blockListHeight / maxHeight;
		
		Bounds bounds = Utilities.OrthographicBounds ();
		float blockAreaWidth = bounds.size.x;
		// Screen width is split into equal slots; numberNewBlocks is how many random blocks the
		// tray is short of.
		float space = blockAreaWidth / (numRandomBlocks * 1f);
		int numberNewBlocks = numRandomBlocks - listBlocks.Count;

		if (listBlockData != null) {
			// Restored blocks are created one per entry whatever the free slot count, and keep
			// their stored points with no random rotation.
			for (int i=0; i < listBlockData.Length; i++) {
				Vector3 blockPos = new Vector3 ();
				// New blocks start to the right, at 1.5 area widths in tray-local space, so the
				// move tween below slides them in.
				blockPos.x = blockAreaWidth * 1.5f;
				blockPos.y = 0;
				GameObject block = Instantiate (blockPrefab);
				BlockHex blockHex = block.GetComponent<BlockHex> ();
				BlockInfo newblockInfo = new BlockInfo ();
				newblockInfo.N = listBlockData [i].N;
				newblockInfo.points = listBlockData [i].points;
				newblockInfo.shapeIndex = listBlockData [i].blockColor;

				blockHex.RandomBlock (false, newblockInfo);
				
				block.transform.parent = this.gameObject.transform;
				block.transform.position = this.transform.TransformPoint (blockPos);

				listBlocks.Add (block);
			}
			
		} else {
			for (int i = 0; i < numberNewBlocks; i++) {
				//calculate block position

				Vector3 blockPos = new Vector3 ();
				blockPos.x = blockAreaWidth * 1.5f;
				blockPos.y = 0;
				//create block
				GameObject block = Instantiate (blockPrefab);
				BlockHex blockHex = block.GetComponent<BlockHex> ();

				blockHex.RandomBlock (false, null);
				
				block.transform.parent = this.gameObject.transform;
				block.transform.position = this.transform.TransformPoint (blockPos);

				listBlocks.Add (block);
			}
		
		}
		// Every block, old or new, is re-laid out by its current index in listBlocks.
		int index = 0;
		foreach (GameObject newblock in listBlocks) {
			//animate moving
			BlockHex block = newblock.GetComponent<BlockHex> ();
			
			Vector3 toPos = new Vector3 ();
			// Slot centres: with width 9 and three blocks, space is 3 and x is -3, 0 and 3.
			toPos.x = space * (index + 0.5f) - blockAreaWidth / 2;
			toPos.y = 0;

			//change rotate button position
			if (GameControllerHex.gameMode == GameController.GameMode.Normal) {
				Vector3 posButton = toPos;
				posButton.y = 0;
				// The button is placed at the screen point of the slot centre.
				posButton = Camera.main.WorldToScreenPoint (this.transform.TransformPoint (posButton));
				
				Button b = GameControllerHex.instance.buttonRotates [index];
				b.enabled = true;

				b.transform.position = posButton;
				
				if (!VersionConfig.NEW_ROTATE) {
					b.gameObject.SetActive (true);
					
					// The block's listener is first removed from the button it had before; after a
					// removal the block may sit under a different button, and the old listener
					// would otherwise keep rotating it from the wrong slot.
					if (block.rotateButtonAction != null) {
						block.rotateButton.onClick.RemoveListener (block.rotateButtonAction);
						block.rotateButtonAction = null;
					}
					
					GameObject blockParam = newblock;
					// The closure captures this block rather than the index, so the button rotates
					// the block it was bound to.
					block.rotateButtonAction = () => {
						RotateBlock (blockParam);
					};

					b.onClick.AddListener (block.rotateButtonAction);
				}
				
				block.rotateButton = b;
			}
			
			// World-space slot position, also reused by ReplaceBlockWithSmallBlock to keep the
			// replacement in the same slot.
			block.posInBlockList = this.transform.TransformPoint (toPos);
			
			
			newblock.transform.localScale = Vector3.one * scale;
			
			iTween.MoveTo(newblock, block.posInBlockList, 0.5f);
			
			index++;
		}
		
		if (!renderedButton) {
			renderedButton = true;
		}
	}

	public void RotateBlock (GameObject block)
	{
		BlockHex blockHex = block.GetComponent<BlockHex> ();
		// For a block that cannot rotate, nothing happens: no sound, and the hint is left on.
		if (blockHex.CheckBlockCanRotate ()) {
			AudioManager.PlaySound (AudioManager.Instance ().buttonClicked, 1);
			GameControllerHex.instance.DisableBlockHint ();
			//animate rotate and check fillable
			blockHex.RotateBy60 ();
		}
	}

	//remove block from list and rendder 3 new blocks from new list blocks
	public void RemoveBlock (GameObject block)
	{
		// Button clean-up runs before Destroy so no listener points at the removed block;
		// RandomBlocks then adds one new block and re-slots the rest.
		listBlocks.Remove (block);
		///Remove Rotate button
		if (!VersionConfig.NEW_ROTATE) {
			if (GameControllerHex.gameMode == GameController.GameMode.Normal) {
				BlockHex blockHex = block.GetComponent<BlockHex> ();
				if (blockHex.rotateButton) {
					blockHex.rotateButton.enabled = false;
					blockHex.rotateButton.onClick.RemoveListener (blockHex.rotateButtonAction);
					blockHex.rotateButtonAction = null;
				}
			}
		}
		//reset destroyed container to new random blocks
		Destroy (block);

		RandomBlocks(null);
		
	}

	public void ReplaceBlockWithSmallBlock (GameObject block)
	{
		//reset destroyed container to new random blocks
		Vector3 pos = block.transform.position;
		// The block must be in listBlocks; otherwise IndexOf gives -1 and the assignment below
		// throws.
		int indexBlock = listBlocks.IndexOf (block);
		GameObject newBlock = Instantiate (blockPrefab);
		BlockHex blockHex = newBlock.GetComponent<BlockHex> ();
		blockHex.RandomBlock (true, null);
		
		newBlock.transform.parent = this.gameObject.transform;
		newBlock.transform.position = pos;
		// Uses the scale from the last RandomBlocks call, since this path does not recompute it.
		newBlock.transform.localScale = Vector3.one * scale;
		BlockHex oldBlockHex = block.GetComponent<BlockHex> ();
		listBlocks [indexBlock] = newBlock;
		Vector3 mainPos = block.GetComponent<BlockHex> ().posInBlockList;
		
		Destroy (block);
		Bounds bounds = Utilities.OrthographicBounds ();
		float blockAreaWidth = bounds.size.x;
		float space = blockAreaWidth / (numRandomBlocks * 1f);
		// The slot and button pass to the new block; the listener is rebuilt because the old
		// closure refers to the destroyed block.
		blockHex.posInBlockList = mainPos;
		blockHex.rotateButton = oldBlockHex.rotateButton;
		if (!VersionConfig.NEW_ROTATE && oldBlockHex.rotateButtonAction != null) {
			oldBlockHex.rotateButton.onClick.RemoveListener (oldBlockHex.rotateButtonAction);
			blockHex.rotateButtonAction = () => {
				RotateBlock (newBlock);
			};
			blockHex.rotateButton.onClick.AddListener (blockHex.rotateButtonAction);
			oldBlockHex.rotateButtonAction = null;
		}
		iTween.MoveTo (newBlock, mainPos, 1f);
	}

	public void ShowRotateHint()
	{
		foreach (var block in listBlocks) {
			BlockHex blockHex = ((GameObject)block).GetComponent<BlockHex> ();
			// Every block needs a rotateButton, which RandomBlocks assigns only in Normal mode.
			Button rotateButton = blockHex.rotateButton;
			rotateButton.gameObject.SetActive(true);
			rotateButton.image.color = new Color (1, 1, 1, 0);

			// One cycle fades to 50% in 0.5 s, spins five times at 2 s each, fades out in 0.5 s,
			// then waits 5 s; SetLoops(-1) repeats it forever, and the shared id lets
			// HideRotateHint kill all sequences at once.
			Sequence seq = DOTween.Sequence();
			seq.Insert(0, rotateButton.image.DOFade(0.5f, 0.5f));
			seq.Append(rotateButton.transform.DORotate(new Vector3 (0, 0, 360), 2, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops (5));
			seq.Append(rotateButton.image.DOFade(0f, 0.5f));
			seq.AppendInterval(5);
			seq.SetLoops(-1);
			seq.SetId("RotateHint");
			seq.Play();
			
		}
	}

	public void HideRotateHint()
	{
		foreach (var block in listBlocks) {
			BlockHex blockHex = ((GameObject)block).GetComponent<BlockHex> ();
			Button rotateButton = blockHex.rotateButton;
			rotateButton.gameObject.SetActive(false);
			// Killing by id stops every RotateHint sequence on the first pass without completing
			// it; later passes find none and log 0.
			Utilities.Log ("kill " + DOTween.Kill("RotateHint", false));
		}
	}

	public void Reset ()
	{
		// Listeners come off the shared buttons before each block is destroyed; the list is then
		// cleared and refilled with a full random set.
		for (int i=0; i < listBlocks.Count; i++) {
			GameObject block= (GameObject)listBlocks [i];
			BlockHex blockHex = block.GetComponent<BlockHex> ();
			if (blockHex.rotateButton != null && blockHex.rotateButtonAction != null) {
				blockHex.rotateButton.onClick.RemoveListener (blockHex.rotateButtonAction);
			}
			Destroy (block);
		}
		
		listBlocks.Clear ();
		
		RandomBlocks(null);
	}


}
