/*
 * Manages the row of three playable pieces under the board: it creates them (randomly or from
 * saved BlockData), lays them out in three equal columns, and animates their entry, rotation, swap
 * for a small piece and removal. Each column has a holder with a sprite mask, a light and two
 * particle systems, cached in Awake, which must run before RandomBlocks indexes them. listBlocks
 * keeps the pieces in column order. listIndex remembers each remaining piece's original column, so
 * RemoveBlock can stop the right holder's particles before it deletes the piece and calls
 * RandomBlocks to refill. Effects set GameController.instance.isRunningEffect to true when they
 * start, and their tween callbacks set it back to false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using JALBEVIK;
using UnityEngine.Events;
using UnityEngine.UI;

public class BlockList : MonoBehaviour
{
    /// <summary>
    /// Holds the piece GameObjects in column order, so position 0 is the left column; every loop
    /// casts its entries back to GameObject.
    /// </summary>
    public ArrayList listBlocks;
    /// <summary>
    /// maxHeight is a number of board tile heights chosen per game mode. scale is blockListHeight
    /// divided by maxHeight, and is the final local scale of each piece in the row.
    /// </summary>
    float maxHeight, scale, blockListHeight;
    public GameObject blockPrefab, tilePrefab;
    bool renderedButton;
    public Button[] buttonRotates;
    int numRandomBlocks = 3;
    /// <summary>
    /// Runs parallel to listBlocks: entry k is the original column of the piece now at listBlocks
    /// position k. TakeBlockHolderIndex removes entries as pieces leave, so the two lists stay
    /// aligned.
    /// </summary>
    List<int> listIndex = new List<int> { 0, 1, 2 };

	public GameObject[] blockContainers;
	public GameObject[] blockHolders;

	/// <summary>
	/// These four arrays are indexed by holder column 0..2 and are filled in Awake from the
	/// children of each blockHolders entry.
	/// </summary>
	SpriteMask[] blockHolderMasks;
	SpriteRenderer[] blockHolderLights;
	ParticleSystem[] blockHolderParticles;
	ParticleSystem[] blockHolderParticlesInfinity;

    void Awake()
    {
        // Records every second-type quest that is both unlocked and in use, so BlockRandomData can
        // use it when it draws shapes.
        var _data = BlockRandomData.getSharedInstance();
        var questDataList = Quest2DataList.getSharedInstance();
        questDataList.LoadData();
        for (var i = 0; i < QuestData.numOfQuest2; i++)
        {
            if (questDataList.IsUnlocked(i) && questDataList.IsUsing(i))
            {
                _data.usingBlockQuest2.Add(i);
            }
        }

        if (listBlocks == null)
        {
            listBlocks = new ArrayList();
        }

		RectTransform _rectTransform = GetComponent<RectTransform>();
		blockListHeight = _rectTransform.rect.size.y;
		Bounds bounds = Utilities.OrthographicBounds();
		float width = _rectTransform.rect.size.x;
		// Splits the row's width into three equal columns. Centres sit at gapPerBlock*(i+0.5) -
		// width/2; with width 3 the gap is 1 and the centres are -1, 0 and 1, so the middle column
		// lies on x = 0.
		float gapPerBlock = width / (numRandomBlocks * 1f);

		if (blockContainers != null) {
			for (int i = 0; i < blockContainers.Length; i++) {
				if (blockContainers [i] != null) {
					blockContainers [i].transform.localPosition = new Vector3 (gapPerBlock * (i + 0.5f) - width / 2f, -0.05f, 0f);
				}
			}
		}

        blockHolderMasks = new SpriteMask[numRandomBlocks];
        blockHolderLights = new SpriteRenderer[numRandomBlocks];
        blockHolderParticles = new ParticleSystem[numRandomBlocks];
        blockHolderParticlesInfinity = new ParticleSystem[numRandomBlocks];

		// blockHolders needs at least three entries, and each holder needs the children named
		// Light, ParticleSystemBlockHolder and ParticleInfinity, or Find returns null and
		// GetComponent throws.
		for (int i = 0; i < numRandomBlocks; i++) {
			if (blockHolders [i] != null) {
				blockHolderMasks [i] = blockHolders [i].GetComponent<SpriteMask> ();
				blockHolderLights [i] = blockHolders [i].transform.Find ("Light").GetComponent<SpriteRenderer> ();
				blockHolderParticles [i] = blockHolders [i].transform.Find ("ParticleSystemBlockHolder").GetComponent<ParticleSystem> ();
				blockHolderParticlesInfinity [i] = blockHolders [i].transform.Find ("ParticleInfinity").GetComponent<ParticleSystem>();

				blockHolders [i].transform.localPosition = new Vector3 (gapPerBlock * (i + 0.5f) - width / 2f, -0.92f, 0f);
			}
		}

        // Battery-saving mode turns off the one-shot holder particles here; RandomBlocks
        // separately skips the looping ones.
        if (GlobalServices.isSavingBattery)
        {
            for (var i = 0; i < blockHolderParticles.Length; i++)
            {
				blockHolderParticles [i].gameObject.SetActive (false);
            }
        }
    }

    /// <summary>
    /// Maps a piece to its holder by the sign of its local x alone. Negative gives 0, positive
    /// gives 2, and exactly zero gives the middle column 1, which matches the layout that centres
    /// the middle column on x = 0.
    /// </summary>
    int GetBlockHolderIndex(Block blockMono)
    {
		Vector3 _pos = blockMono.gameObject.transform.localPosition.normalized;
		if (_pos.x < 0f)
			return 0;

		if (_pos.x > 0f) {
			return 2;
		}

		return 1;
	}

	/// <summary>
	/// Returns the holder of the piece being removed and drops its entry from listIndex. Example:
	/// with listIndex {0,1,2}, removing the piece at list position 1 returns holder 1 and leaves
	/// {0,2}. If the last piece, now at position 1, goes next, it reads listIndex[1] = 2 and
	/// returns holder 2.
	/// </summary>
	int TakeBlockHolderIndex(GameObject block)
	{
        // The tutorial always uses the middle holder.
        if (GameController.instance.isTutorial)
        {
            return 1;
        }

        // An empty listIndex means every piece of the last set was taken, so the full column set
        // is restored.
        if (listIndex.Count == 0)
        {
            listIndex = new List<int> { 0, 1, 2 };
        }

        var blockIndex = listBlocks.IndexOf(block);
        // A piece that is no longer in listBlocks (IndexOf gives -1), or a position past
        // listIndex, falls back to holder 0.
        if (blockIndex >= listIndex.Count || blockIndex < 0)
        {
            return 0;
        }

        Utilities.Log(blockIndex);

        var forIndex = listIndex[blockIndex];
        listIndex.RemoveAt(blockIndex);
        return holderIndexOfSlot[forIndex];
    }

    /// <summary>
    /// Returns the piece with the highest getPointScored value, keeping the first one on ties. It
    /// returns null when the list is empty or every score is zero or less.
    /// </summary>
    public GameObject GetBiggestBlockObj()
    {
        var maxScore = 0;
        GameObject max = null;

        foreach (GameObject obj in listBlocks)
        {
            var blockMono = obj.GetComponent<Block>();
            var score = blockMono.getPointScored();

            if (maxScore < score)
            {
                max = obj;
                maxScore = score;
            }
        }

        return max;
    }

	/// <summary>
	/// Refreshes the look of each piece, skipping entries whose GameObject was already destroyed;
	/// Unity's bool conversion is false for those.
	/// </summary>
	public void UpdateSkin () {
		foreach (var block in listBlocks) {
			var _block = (GameObject) block;
			if (_block)
				_block.GetComponent<Block> ().UpdateSkin ();
		}
	}

    /// <summary>
    /// Fills the row and then lays out every piece it holds. Saved data is used when listBlockData
    /// is not null; otherwise new random shapes fill only the empty places. The early returns
    /// decide when a refill may happen at all.
    /// </summary>
    public void RandomBlocks(BlockData[] listBlockData)
    {

        // Hard and DoubleCross refill each missing piece at once and return only when all three
        // are present. The other modes wait until the row is completely empty.
        if (GameController.gameMode == GameController.GameMode.Hard ||
        GameController.gameMode == GameController.GameMode.DoubleCross)
        {
            if (listBlocks.Count == numRandomBlocks)
            {
                return;
            }
        }
        else
        {
            if (listBlocks.Count > 0)
            {
                return;
            }
        }

        if (GameController.gameMode == GameController.GameMode.DoubleCross)
        {
            maxHeight = Board.tileHeight * 5.5f;
        }
        else
        {
            maxHeight = Board.tileHeight * 7.5f;
        }

        // Example: in DoubleCross maxHeight is 5.5 tile heights, so a 2.2-tile-high row gives a
        // scale of 0.4.
        scale = blockListHeight / maxHeight;
		RectTransform _rectTransform = GetComponent<RectTransform>();
		float width = _rectTransform.rect.size.x;
        float gapPerBlock = width / (numRandomBlocks * 1f);

        Board _board = GameController.instance.board.GetComponent<Board>();

        int totalBlock = numRandomBlocks - listBlocks.Count;
        // Picks the one column whose piece may be forced to fit the board; int Random.Range
        // excludes the upper bound, so this is 0, 1 or 2.
        int fittingBlockIndex = UnityEngine.Random.Range(0, numRandomBlocks);

        if (listBlockData != null)
        {
            // Loading saved data rebuilds listIndex as 0..n-1 in the data's order and creates one
            // piece per entry, whatever totalBlock is.
            listIndex.Clear();

            for (int i = 0; i < listBlockData.Length; i++)
            {
                Vector3 blockPos = new Vector3();
                // New pieces are parked one and a half widths to the right; the layout loop below
                // moves them into their columns.
                blockPos.x = width * 1.5f;
                GameObject blockObj = Instantiate(blockPrefab);
                Block blockMono = blockObj.GetComponent<Block>();
                blockMono.RandomBlock(false, listBlockData[i].matrix, listBlockData[i].blockColor, listBlockData[i].starCount, listBlockData[i].matrixStar);
                if (GameController.instance.isTutorial)
                {
                    // At tutorial step 0 every piece except the middle one is marked as unable to
                    // fill.
                    if (GameController.instance.stepTutorial == 0)
                    {
                        if (i != 1)
                        {
                            blockMono.UpdateCanFillStatus(false);
                        }
                    }
                }
                blockObj.transform.parent = gameObject.transform;
                blockPos.y = 0;
                blockObj.transform.localPosition = blockPos;

                listBlocks.Add(blockObj);

                Utilities.Log("Load From Data");

                listIndex.Add(i);
            }
        }
        else
        {
            // A random refill starts a fresh column set.
            listIndex = new List<int> { 0, 1, 2 };

            for (int i = 0; i < totalBlock; i++)
            {
                Vector3 blockPos = new Vector3();
                blockPos.x = width * 1.5f;
                GameObject blockObj = Instantiate(blockPrefab);
                Block blockMono = blockObj.GetComponent<Block>();
                if (GameController.gameMode != GameController.GameMode.Hard &&
GameController.gameMode != GameController.GameMode.DoubleCross && i == fittingBlockIndex && _board.CheckGameOver() == null)
                {
                    var _try = 0;
                    int _color;
                    int[,] _matrix = null;
                    int[,] _matrixStar = null;
                    int _starCount = 0;
                    do
                    {
                        // Ten draws with false are tried. If all fail, an eleventh draw with true
                        // is taken without checking the board again.
                        if (_try == 10)
                        {
                            _matrix = BlockRandomData.getRandomShapeData(true, out _color, out _matrixStar, out _starCount);
                            break;
                        }
                        _matrix = BlockRandomData.getRandomShapeData(false, out _color, out _matrixStar, out _starCount);
                        _try++;
                    } while (!_board.CheckMatrixCanFillInBoard(_matrix));

                    blockMono.RandomBlock(false, _matrix, _color, _starCount, _matrixStar);
                }
                else {
                    // All other pieces get a random shape with no fit check.
                    blockMono.RandomBlock(false, null, 0, 1, null);
                }
                blockObj.transform.parent = gameObject.transform;
                blockPos.y = 0;
                blockObj.transform.localPosition = blockPos;
                listBlocks.Add(blockObj);
            }
        }

        // Every piece in the list is placed again by its list position, including pieces kept from
        // before, so in Hard modes a surviving piece can move to another column.
        var index = 0;
        foreach (GameObject blockObj in listBlocks)
        {
            Block blockMono = blockObj.GetComponent<Block>();
            Vector3 blockPos = new Vector3();
            blockPos.x = (gapPerBlock * (index + 0.5f) - width / 2);
            blockPos.y = 0;

            if (GameController.gameMode == GameController.GameMode.Normal)
            {
                Vector3 buttonPos = blockPos;
                buttonPos.y = 0;
                // Each column's rotate button is moved to the screen point of that column's
                // centre.
                buttonPos = Camera.main.WorldToScreenPoint(transform.TransformPoint(buttonPos));
				Button button = GameController.instance.buttonRotates [index];
				button.enabled = true;
				button.transform.position = buttonPos;

                if (!VersionConfig.NEW_ROTATE)
                {
					button.gameObject.SetActive (true);
	                // The old listener is removed from the button this piece held before, so it is
	                // never wired to two buttons. blockParam is a per-iteration copy that the
	                // delegate captures.
	                if (blockMono.rotateButtonAction != null)
	                {
	                    blockMono.rotateButton.onClick.RemoveListener(blockMono.rotateButtonAction);
	                    blockMono.rotateButtonAction = null;
	                }
					GameObject blockParam = blockObj;
	                UnityAction action = delegate
	                {
	                    RotateBlock(blockParam);
	                };
					button.onClick.AddListener(action);
	                blockMono.rotateButtonAction = action;
					button.interactable = blockMono.CheckBlockCanRotate();
				}
				blockMono.rotateButton = button;
            }

            // posInBlockList is the world position of the column centre. BlockAppear, the swap
            // code and AnyWrongBlockPos all treat it as the piece's home.
            blockMono.posInBlockList = transform.TransformPoint(blockPos);

            // The piece starts at 40% of its final scale and one unit below its home. It rises in
            // 0.25 s and grows to full scale in 0.5 s, with the holder mask on until the scale
            // tween ends.
            blockObj.transform.localScale = Vector3.one * scale * 0.4f;

            // In the tutorial only the middle holder's burst plays.
            if (GameController.instance.isTutorial)
            {
                if (index == 1)
                {
					blockHolderParticles [index].Play ();
                }
            }
            else
            {
				blockHolderParticles [index].Play ();
            }
				

			SpriteMask mask = blockHolderMasks[index];
			mask.enabled = true;
			blockObj.transform.position = blockMono.posInBlockList - new Vector3(0f, 1f);
			blockObj.transform.DOMove(blockMono.posInBlockList, 0.25f);
			blockObj.transform.DOScale(scale, 0.5f).OnComplete(() =>
			{
				mask.enabled = false;
			});
			if (!GlobalServices.isSavingBattery)
			{
				blockHolderParticlesInfinity [index].Play ();
			}

            index++;
        }

        if (!renderedButton)
        {
            renderedButton = true;
        }

    }

    /// <summary>
    /// Shows a freshly swapped piece with a pop effect. The piece snaps to its home and scales to
    /// 1.1 times scale over 0.5 s with OutBack. When that ends, the effect flag is cleared, the
    /// list is saved, hints are hidden and the piece settles to scale in 0.1 s.
    /// </summary>
    void BlockAppear(Block blockMono)
    {
        GameObject block = blockMono.gameObject;
        int index = GetBlockHolderIndex(blockMono);

        blockHolderMasks[index].enabled = true;
        block.transform.position = blockMono.posInBlockList;

        block.transform.DOScale(scale * 1.1f, 0.5f).OnComplete(() =>
        {
            GameController.instance.isRunningEffect = false;
            blockHolderMasks[index].enabled = false;
            GameController.instance.SaveBlockList();
            HideHintItem();
            block.transform.DOScale(scale, 0.1f);
        })
        .SetEase(Ease.OutBack);

        CreateParticleNewSmallBlock(block.transform.position);

        AudioManager.PlaySound(AudioManager.Instance().newMagicHat);
    }

    /// <summary>
    /// Same pop as BlockAppear, but it grows to 1.3 times scale over 0.4 s and starts hiding hints
    /// with a 0.4 s duration before the tween instead of after it.
    /// </summary>
    void BlockAppearV2(Block blockMono)
    {
        GameObject block = blockMono.gameObject;
        int index = GetBlockHolderIndex(blockMono);

        blockHolderMasks[index].enabled = true;
        block.transform.position = blockMono.posInBlockList;

        HideHintItem(ItemType.MakeBlockSmall, 0.4f);

        block.transform.DOScale(scale * 1.3f, 0.4f).OnComplete(() =>
        {
            GameController.instance.isRunningEffect = false;
            blockHolderMasks[index].enabled = false;
            GameController.instance.SaveBlockList();
            block.transform.DOScale(scale, 0.1f);
        })
        .SetEase(Ease.OutBack);

        CreateParticleNewSmallBlock(block.transform.position);

        AudioManager.PlaySound(AudioManager.Instance().newMagicHat);
    }

    /// <summary>
    /// Spins the piece one full turn clockwise while it shrinks to zero over 0.75 s. Only when that
    /// ends are its stars removed and RemoveBlock called, and the list saved after that. The holder
    /// index is read now, while the piece still sits at its column.
    /// </summary>
    void BlockDisappear(Block blockMono)
    {
        GameController.instance.isRunningEffect = true;
        GameObject block = blockMono.gameObject;
        int index = GetBlockHolderIndex(blockMono);

        blockHolderMasks[index].enabled = true;
        block.transform.DORotate(new Vector3(0f, 0f, -360f), 0.75f, RotateMode.WorldAxisAdd).SetEase(Ease.InOutQuad);
        block.transform.DOScale(0, 0.75f)
         .OnComplete(() =>
         {
             blockMono.RemoveAllStar();
             blockHolderMasks[index].enabled = false;
             RemoveBlock(block);
             GameController.instance.SaveBlockList();
         })
         .SetEase(Ease.Linear);

        AudioManager.PlaySound(AudioManager.Instance().newBonus);
    }

    /// <summary>
    /// Runs the same steps and timings as BlockDisappear.
    /// </summary>
    void BlockDisappearV2(Block blockMono)
    {
        GameController.instance.isRunningEffect = true;
        GameObject block = blockMono.gameObject;
        int index = GetBlockHolderIndex(blockMono);

        blockHolderMasks[index].enabled = true;
        block.transform.DORotate(new Vector3(0f, 0f, -360f), 0.75f, RotateMode.WorldAxisAdd).SetEase(Ease.InOutQuad);
        block.transform.DOScale(0, 0.75f)
         .OnComplete(() =>
         {
             blockMono.RemoveAllStar();
             blockHolderMasks[index].enabled = false;
             RemoveBlock(block);
             GameController.instance.SaveBlockList();
         })
         .SetEase(Ease.Linear);

        AudioManager.PlaySound(AudioManager.Instance().newBonus);
    }

    /// <summary>
    /// Spawns the new-piece particle prefab at the given world position.
    /// </summary>
    public void CreateParticleNewSmallBlock(Vector3 pos)
    {
        var obj = Utilities.LoadPrefab("Prefab/Game Objects/ParticleNewBlock");
        var particle = Instantiate(obj);
        particle.transform.position = pos;
    }

    /// <summary>
    /// Rotates only pieces that report they can rotate. RotateBy90 returns the angle, which is
    /// negated and used as an absolute z target. The effect flag stays set for the 0.25 s tween.
    /// </summary>
    public void RotateBlock(GameObject block)
    {
        Block blockMono = block.GetComponent<Block>();

        if (blockMono.CheckBlockCanRotate())
        {
            GameController.instance.isRunningEffect = true;
            AudioManager.PlaySound(AudioManager.Instance().buttonClicked);

            GameController.instance.DisableBlockHint();

            float degree = blockMono.RotateBy90();
            block.transform.DORotate(new Vector3(0f, 0f, -degree), 0.25f, RotateMode.Fast).OnComplete(() =>
                {
                    GameController.instance.isRunningEffect = false;
                });
        }
    }

    /// <summary>
    /// Rotates with no CheckBlockCanRotate test. After the tween it shows the rotate hint on every
    /// piece and, in the tutorial, replaces the hand animation.
    /// </summary>
    public void RotateBlockWithoutCheckValid(GameObject block)
    {
        Block blockMono = block.GetComponent<Block>();
        var gc = GameController.instance;
        gc.isRunningEffect = true;
        AudioManager.PlaySound(AudioManager.Instance().rotateBlock);

        gc.DisableBlockHint();

        float degree = blockMono.RotateBy90();
        block.transform.DORotate(new Vector3(0f, 0f, -degree), 0.25f, RotateMode.Fast).OnComplete(() =>
        {
            gc.isRunningEffect = false;
            ShowHintItem(ItemType.RotateBlock);
            if (gc.isTutorial)
            {
                if (gc.tutorialHand)
                {
                    gc.tutorialHand.SetActive(false);
                    if (gc.currentHandSequence != null)
                    {
                        gc.currentHandSequence.Kill(false);
                    }
                }

                Utilities.Log(degree);
                // The cast truncates, so only a returned angle from 90.0 up to just under 91 leads
                // the hand from the tutorial piece to board cell [3,4]. Any other angle uses the
                // second hand animation.
                if ((int) degree == 90)
                {
                    gc.ShowTutorialHand(gc.tutorialBlock.transform.position, gc.GetBoardMono().matrix[3, 4].transform.position);
                }
                else
                {
                    gc.ShowTutorialHand2(gc.tutorialBlock.transform.position);
                }
            }
        });
    }

    void RotateBlockReal(GameObject block)
    {
        GameController.instance.isRunningEffect = false;
    }

    /// <summary>
    /// The holder index must be looked up before the piece leaves listBlocks, because
    /// TakeBlockHolderIndex uses the piece's list position.
    /// </summary>
    public void RemoveBlock(GameObject block)
    {
        // A piece that is no longer listed gets holder 0 from TakeBlockHolderIndex and leaves
        // listIndex untouched.
        var index = TakeBlockHolderIndex(block);
        // A piece already swapped out (ReplaceBlockWithSmallBlock) left no holder of its own.
        if (listBlocks.Contains(block))
            blockHolderParticlesInfinity[index].Stop();
        Utilities.Log("RemoveBlock at index: " + index);
        listBlocks.Remove(block);

        if (!VersionConfig.NEW_ROTATE)
        {
            if (GameController.gameMode == GameController.GameMode.Normal)
            {
                Block blockMono = block.GetComponent<Block>();
                // A swapped-out piece handed its button and action to the new piece.
                if (blockMono.rotateButton && blockMono.rotateButtonAction != null)
                {
                    blockMono.rotateButton.enabled = false;
                    blockMono.rotateButton.onClick.RemoveListener(blockMono.rotateButtonAction);
                    blockMono.rotateButtonAction = null;
                }
            }
        }
        // Destroy is deferred to the end of the frame, but the piece is already out of listBlocks,
        // so RandomBlocks below counts it as gone.
        Destroy(block);

        // Whether this refills depends on the mode rules in RandomBlocks. After a swap the row is
        // still full, so it returns at once.
        RandomBlocks(null);
    }

    /// <summary>
    /// BlockDisappear runs first, but the piece keeps its position during the 0.75 s tween, so the
    /// holder index read afterwards still matches its column.
    /// </summary>
    public void DeleteBlock(GameObject block)
    {
        Block blockMono = block.GetComponent<Block>();
        BlockDisappear(blockMono);
        int index = GetBlockHolderIndex(blockMono);
		blockHolderParticles[index].Play ();
    }

    /// <summary>
    /// Puts a new small piece in the same list position before the old one leaves. The old piece
    /// then animates away and RemoveBlock finds it unlisted, so no refill or listIndex change
    /// follows.
    /// </summary>
    public void ReplaceBlockWithSmallBlock(GameObject block)
    {
        GameController.instance.isRunningEffect = true;

        Vector3 posInBound = block.transform.position;

        int index = listBlocks.IndexOf(block);
        // The new piece starts at the old one's world position, at zero scale, and inherits its
        // home and rotate button.
        GameObject newBlock = Instantiate(blockPrefab, posInBound, transform.rotation);
        Block newBlockMono = newBlock.GetComponent<Block>();
        if (GameController.instance.isTutorial)
        {
            newBlockMono.RandomBlock(true, null, 0, 0, null);
        }
        else
        {
            newBlockMono.RandomBlock(true, null, 0, 0, null);
        }
        newBlock.transform.parent = gameObject.transform;
        newBlock.transform.localScale = Vector3.one * scale;

        listBlocks[index] = newBlock;
        
        Block blockMono = block.GetComponent<Block>();

        Vector3 pos = blockMono.posInBlockList;
        newBlockMono.posInBlockList = pos;

        newBlockMono.rotateButton = blockMono.rotateButton;
        newBlockMono.transform.localScale = Vector3.zero;

        if (!VersionConfig.NEW_ROTATE)
        {
            if (blockMono.rotateButtonAction != null)
            {
                // The button's listener is moved from the old piece to the new one so a click
                // rotates the piece now shown.
                blockMono.rotateButton.onClick.RemoveListener(blockMono.rotateButtonAction);
                UnityAction action = delegate { RotateBlock(newBlock); };
                newBlockMono.rotateButtonAction = action;
                newBlockMono.rotateButton.onClick.AddListener(action);

                blockMono.rotateButtonAction = null;
            }
        }

        if (GameController.instance.isTutorial)
        {
            GameController.instance.tutorialBlock = newBlock;
        }

        StartCoroutine(ReplaceBlockWithSmallBlockEffect(blockMono, newBlockMono));
    }

    /// <summary>
    /// Works like ReplaceBlockWithSmallBlock, but first fades out the hint icons of the other
    /// pieces over 0.2 s and clears them, and hands the old piece's hint to the new piece.
    /// </summary>
    public void ReplaceBlockWithSmallBlockV2(GameObject block)
    {
        foreach (GameObject blockObj in listBlocks)
        {
            if (blockObj != block)
            {
                Block _blockMono = blockObj.GetComponent<Block>();
                if (_blockMono.hintItem)
                {
                    var spr = _blockMono.hintItem.GetComponent<SpriteRenderer>();
                    // _blockMono is declared inside the loop, so each fade callback clears the
                    // hint of its own piece.
                    spr.DOFade(0, 0.2f).OnComplete(() =>
                    {
                        _blockMono.hintItem.gameObject.SetActive(false);
                        _blockMono.hintItem = null;
                    });
                }
            }
        }
        GameController.instance.isRunningEffect = true;
        
        Vector3 posInBound = block.transform.position;

        int index = listBlocks.IndexOf(block);
        GameObject newBlock = Instantiate(blockPrefab, posInBound, transform.rotation);
        Block newBlockMono = newBlock.GetComponent<Block>();
        if (GameController.instance.isTutorial)
        {
            newBlockMono.RandomBlock(true, null, 0, 0, null);
        }
        else
        {
            newBlockMono.RandomBlock(true, null, 0, 0, null);
        }
        newBlock.transform.parent = gameObject.transform;
        newBlock.transform.localScale = Vector3.one * scale;

        listBlocks[index] = newBlock;
        
        Block blockMono = block.GetComponent<Block>();

        Vector3 pos = blockMono.posInBlockList;
        newBlockMono.posInBlockList = pos;

        newBlockMono.rotateButton = blockMono.rotateButton;
        newBlockMono.transform.localScale = Vector3.zero;

        if (!VersionConfig.NEW_ROTATE)
        {
            if (blockMono.rotateButtonAction != null)
            {
                blockMono.rotateButton.onClick.RemoveListener(blockMono.rotateButtonAction);
                UnityAction action = delegate { RotateBlock(newBlock); };
                newBlockMono.rotateButtonAction = action;
                newBlockMono.rotateButton.onClick.AddListener(action);

                blockMono.rotateButtonAction = null;
            }
        }

        if (GameController.instance.isTutorial)
        {
            GameController.instance.tutorialBlock = newBlock;
        }

        newBlockMono.hintItem = blockMono.hintItem;
        StartCoroutine(ReplaceBlockWithSmallBlockEffectV2(blockMono, newBlockMono));
    }

    IEnumerator ReplaceBlockWithSmallBlockEffect(Block blockMono, Block newBlockMono)
    {
        // A pooled hint icon at half scale marks the old piece's place while it disappears; the
        // new piece owns it from here on.
        newBlockMono.hintItem = ObjectPooler.instance.SpawnFromPool("hint_make_small");
        var hintItem = newBlockMono.hintItem;
        hintItem.transform.position = blockMono.transform.position;
        hintItem.transform.eulerAngles = Vector3.zero;
        hintItem.transform.localScale = Vector3.one * 0.5f;

        BlockDisappear(blockMono);

        // This wait equals BlockDisappear's 0.75 s tween, so the new piece appears just as the old
        // one has vanished.
        yield return new WaitForSeconds(0.75f);
        BlockAppear(newBlockMono);

        // One frame later, the tutorial hand is restarted to lead from above the middle container
        // to board cell [4,4].
        yield return null;

        var gc = GameController.instance;
        if (gc.isTutorial)
        {
            if (gc.tutorialHand)
            {
                gc.tutorialHand.SetActive(false);
                if (gc.currentHandSequence != null)
                {
                    gc.currentHandSequence.Kill(false);
                }
            }
            gc.ShowTutorialHand(blockContainers[1].transform.position + Vector3.up * 0.8f, gc.GetBoardMono().matrix[4, 4].transform.position);
        }
    }

    /// <summary>
    /// Same sequence as ReplaceBlockWithSmallBlockEffect, but it spawns no pooled hint, because the
    /// V2 swap carries the old hint over.
    /// </summary>
    IEnumerator ReplaceBlockWithSmallBlockEffectV2(Block blockMono, Block newBlockMono)
    {
        BlockDisappearV2(blockMono);

        yield return new WaitForSeconds(0.75f);
        BlockAppearV2(newBlockMono);
        yield return null;

        var gc = GameController.instance;
        if (gc.isTutorial)
        {
            if (gc.tutorialHand)
            {
                gc.tutorialHand.SetActive(false);
                if (gc.currentHandSequence != null)
                {
                    gc.currentHandSequence.Kill(false);
                }
            }
            gc.ShowTutorialHand(blockContainers[1].transform.position + Vector3.up * 0.8f, gc.GetBoardMono().matrix[4, 4].transform.position);
        }
    }

    /// <summary>
    /// For each rotatable piece, shows its rotate button on a timeline: fade in for 0.1 s, three 1
    /// s spins, fade out, 5 s invisible, then the same again, and finally the button is
    /// deactivated. That is 0.1+3+0.1+5+0.1+3+0.1 = 11.4 s in all.
    /// </summary>
    public void ShowRotateHint()
    {
        foreach (GameObject block in listBlocks)
        {
            Block blockMono = block.GetComponent<Block>();
            if (!blockMono.CheckBlockCanRotate())
            {
                continue;
            }

            Button button = blockMono.rotateButton;
            // Stops earlier tweens on this button before a new sequence starts.
            DOTween.Kill(button, false);
            button.gameObject.SetActive(true);
            button.image.color = new Color(1, 1, 1, 0f);

            var sequence = DOTween.Sequence();
            sequence.Append(button.image.DOFade(1f, 0.1f));
            sequence.Append(
                button.transform.DORotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360)
                .SetLoops(3)
                .SetEase(Ease.Linear)
                );
            sequence.Append(button.image.DOFade(0f, 0.1f));
            // Fading from zero to zero only holds the button invisible for 5 seconds.
            sequence.Append(button.image.DOFade(0f, 5f));
            sequence.Append(button.image.DOFade(1f, 0.1f));
            sequence.Append(
                button.transform.DORotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360)
                .SetLoops(3)
                .SetEase(Ease.Linear)
                );
            sequence.Append(button.image.DOFade(0f, 0.1f));
            sequence.AppendCallback(delegate {
                button.gameObject.SetActive(false);
            });
            sequence.Play();
        }
    }

    /// <summary>
    /// Adds a hint of the given item type to every piece in the row.
    /// </summary>
    public void ShowHintItem(ItemType itemType)
    {
        foreach (GameObject block in listBlocks)
        {
            Block blockMono = block.GetComponent<Block>();
            if (itemType != ItemType.Destroy)
                blockMono.AddHintItem(itemType);
            else
                blockMono.AddHintItem(itemType);
        }
    }

    /// <summary>
    /// Fades out the hint of every piece over duration seconds.
    /// </summary>
    public void HideHintItem(ItemType itemType = ItemType.None, float duration = 0.2f)
    {
        foreach (GameObject block in listBlocks)
        {
            Block blockMono = block.GetComponent<Block>();
            blockMono.RemoveHintItemV2(duration);
        }
    }

    /// <summary>
    /// Hides only the buttons of pieces that can rotate, the same set ShowRotateHint showed.
    /// </summary>
    public void HideRotateHint()
    {
        foreach (GameObject block in listBlocks)
        {
            Block blockMono = block.GetComponent<Block>();
            if (blockMono.CheckBlockCanRotate())
            {
                Button button = blockMono.rotateButton;
                button.gameObject.SetActive(false);
                DOTween.Kill(button, false);
            }
        }
    }

    /// <summary>
    /// Removes each piece's stars and rotate listener, destroys it, empties the list, and then
    /// deals a full new set; the empty list passes the early returns in RandomBlocks in every mode.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < listBlocks.Count; i++)
        {
            GameObject block = (GameObject)listBlocks[i];
            Block blockMono = block.GetComponent<Block>();
            blockMono.RemoveAllStar();
            if (blockMono.rotateButton != null && blockMono.rotateButtonAction != null)
            {
                blockMono.rotateButton.onClick.RemoveListener(blockMono.rotateButtonAction);
            }
            Destroy(block);
        }

        listBlocks.Clear();

        RandomBlocks(null);
    }

    /// <summary>
    /// Does the same teardown as Reset but leaves the row empty.
    /// </summary>
    public void ClearListBlocks()
    {
        for (int i = 0; i < listBlocks.Count; i++)
        {
            GameObject block = (GameObject)listBlocks[i];
            Block blockMono = block.GetComponent<Block>();
            blockMono.RemoveAllStar();
            if (blockMono.rotateButton != null && blockMono.rotateButtonAction != null)
            {
                blockMono.rotateButton.onClick.RemoveListener(blockMono.rotateButtonAction);
            }
            Destroy(block);
        }

        listBlocks.Clear();
    }

    /// <summary>
    /// Returns true at the first piece whose IsSmallBlock is false; an empty row gives false.
    /// </summary>
    public bool AnyBlockMoreThanOneCell()
    {
        foreach (GameObject block in listBlocks)
        {
            Block blockMono = block.GetComponent<Block>();
            if (!blockMono.IsSmallBlock())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the pieces whose canFillStatus is set; zero for an empty row.
    /// </summary>
    public int NumBlockCanFill()
    {
        int numBlockCanFill = 0;
        foreach (GameObject block in listBlocks)
        {
            Block blockMono = block.GetComponent<Block>();
            if (blockMono.canFillStatus)
            {
                numBlockCanFill++;
            }
        }
        return numBlockCanFill;
    }

    /// <summary>
    /// Unity's Vector3 inequality tolerates tiny float error, so this is true only while a piece is
    /// really away from its home, such as during the entry rise or a drag.
    /// </summary>
    public bool AnyWrongBlockPos()
    {
        foreach (GameObject block in listBlocks)
        {
            Block blockMono = block.GetComponent<Block>();
            if (blockMono.transform.position != blockMono.posInBlockList)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Maps a piece's original column to its holder; with {0,1,2} each column uses its own holder.
    /// </summary>
    static int[] holderIndexOfSlot = new int[] { 0, 1, 2 };
}
