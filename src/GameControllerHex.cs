/*
 * Runs the hexagonal block-placement game scene. Start loads the popup prefabs, restores the saved
 * progress for the current static gameMode if there is any, and builds the board and block list.
 * Update runs an idle hint timer and then passes a single touch to TouchBegan, TouchMoved and
 * TouchEnded. Those three drag a block either onto the board (through BoardHex.SetSelectedBlock)
 * or into the magic hat bounds, and each successful placement saves progress. The score awards a
 * hat at each 1000-point threshold through a popup coroutine, and isRunningAddMagicHatEffect
 * blocks input while that runs. CheckGameOver asks the board for a placeable block; when there is
 * none, GameOverEffect offers a continue, and GameOver records the best score and reports to the
 * leaderboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class GameControllerHex : MonoBehaviour
{
    /// <summary>
    /// Shared save data from GameData.GetSharedGamedata. The hat count and per-mode best scores are
    /// changed directly on this object.
    /// </summary>
    private GameData gameData;
    /// <summary>
    /// Static, so its value is not tied to this component. The save slot, best score field,
    /// leaderboard key and tutorial key all branch on it, and Bomb is the initial value.
    /// </summary>
    public static GameController.GameMode gameMode = GameController.GameMode.Bomb;
    /// <summary>
    /// Static game state. Update returns early while it is GameOver or Pause, and CheckGameOver
    /// acts only while it is Playing.
    /// </summary>
    public static GameController.GameState gameState;

    private Bounds cameraBounds;
    private float admobHeight;
    /// <summary>
    /// Vertical lift added to the dragged block so it sits above the finger; TouchBegan recomputes
    /// it from the block's height.
    /// </summary>
    private Vector3 deltaVector = new Vector3(0f, 1f, 0f);
    /// <summary>
    /// Scale the hint block had before its hint animation, handed back to StopRunHintAnimation so
    /// the block returns to that size.
    /// </summary>
    private Vector3 blockHintScale = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Assigned in Start and cleared in OnDestroy.
    /// </summary>
    public static GameControllerHex instance;
    public GameObject board;
    public GameObject boardUI;      // used to hidden when use color background
    public GameObject blockList;
    public GameObject blockPrefab;

    // ------------ Magic hat ------------
    public GameObject magicHat;
    public GameObject hatBounds;
    public GameObject hatPosition;
    public GameObject magicWandParent;
    public GameObject particleMagicHatApply;
    public GameObject particleMagicHatAdd;
    public Animator animationMagicHatHalo;
    public Button[] buttonRotates;
    public GameObject tutorialHand;

    /// <summary>
    /// Looping tutorial-hand sequence. It is killed before a new one starts and whenever a touch
    /// lands on a block.
    /// </summary>
    private Sequence currentHandSequence;
    /// <summary>
    /// Holds one hat-reward popup at a time. RunAnimationAddMagicHat waits while it is set, and
    /// DidRunAnimationAddMagicHat destroys it.
    /// </summary>
    private GameObject panelNumHatAdd;

    // UI
    public Text textNumMagicHat, textPointsAdd, textPointsScored, textBestScore;
    public Canvas mainCanvas;

    // ------------ Logic state ------------
    public int pointsScored;
    /// <summary>
    /// Score before the latest placement, used as the start value of the score counting animation.
    /// </summary>
    private int lastPointsScored;
    private float pointsAnimDuration;
    /// <summary>
    /// Count of 1000-point thresholds already rewarded. On load it is rebuilt as pointsScored /
    /// 1000 so a restored score does not pay out its thresholds again.
    /// </summary>
    private int currentNumHatAdded;

    // ------------ Touch / drag ------------
    private GameObject gameObjectToDrag;
    /// <summary>
    /// True once the block follows the finger. Outside Rotate mode this is set in TouchBegan; in
    /// Rotate mode it is set only after the finger moves more than 0.1 units.
    /// </summary>
    private bool draggingMode;
    /// <summary>
    /// offset is the touch point minus the block's start position, which keeps the grab point fixed
    /// under the finger while dragging.
    /// </summary>
    private Vector3 offset, v3Target, touchWorldPos, dragObjectOriginal, localScaleOriginal, localPosOriginal, dragToPoint;

    /// <summary>
    /// Seconds spent without dragging since the last DisableBlockHint; a hint appears at 10.
    /// </summary>
    private float hintTime;
    /// <summary>
    /// A block the board reports as placeable, or null when none fits. It is shared by the hint
    /// timer and CheckGameOver.
    /// </summary>
    private GameObject blockHint;
    private bool isShowHint;

    private RaycastHit hit;
    private BoardHex boardMono;

    // Prefabs popups
    public GameObject canvasPausePrefab;
    public GameObject canvasMagicHatShopPrefab;
    public GameObject canvasMagicHatTutorialPrefab;
    public GameObject canvasGameOverPrefab;
    public GameObject canvasGameOverUseHatPrefab;
    public GameObject canvasGameOverWatchVideoPrefab;
    private GameObject canvasGameOver;

    public GameObject bombPrefab;
    public bool didViewRewardAd;

    // Combo
    public ParticleSystem particleSystemCombo;
    public Image comboMessage;
    public Sprite[] combo2Images, combo3Images, combo4Images, combo5Images;
    /// <summary>
    /// Indexed by numCombo - 2, so combos 2 to 5 map to entries 0 to 3.
    /// </summary>
    private Sprite[][] comboImages;

    public Text textTapRotate;
    /// <summary>
    /// True while the dragged block is inside hatBounds. The shrink and wand tilt fire once on
    /// entry and are reversed once on exit.
    /// </summary>
    private bool insideMagicHat;
    /// <summary>
    /// While true, Update ignores hints and touches. It is set by the reward coroutines and cleared
    /// by their completion callbacks, DisableRunningEffectFlag or RestartGame.
    /// </summary>
    private bool isRunningAddMagicHatEffect;

    private Vector3 v3touch;

    private static Action<bool> resultCallback;

    public int numCombo;
    private GameObject panelBoardCleared;

    // ==================================================================================
    //  Start()
    // ==================================================================================
    private void Start()
    {
        // With a colour background, the scene object named "background" and the board UI are
        // hidden and the theme is applied.
        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            var bg = GameObject.Find("background");
            if (bg) bg.SetActive(false);
            ThemeModeController.UpdateThemeMode();
            boardUI.SetActive(false);
        }

        // Load prefab popups
        if (!canvasPausePrefab)
            canvasPausePrefab = Resources.Load<GameObject>("Prefab/CanvasPause");
        // Each popup prefab falls back to a Resources load only when it was not assigned in the
        // inspector.
        if (!canvasMagicHatShopPrefab)
            canvasMagicHatShopPrefab = Resources.Load<GameObject>("Prefab/CanvasBuyMagicHat");
        if (!canvasGameOverPrefab)
            canvasGameOverPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOver");
        if (!canvasMagicHatTutorialPrefab)
            canvasMagicHatTutorialPrefab = Resources.Load<GameObject>("Prefab/CanvasMagicHatTutorial");
        if (!canvasGameOverUseHatPrefab)
            canvasGameOverUseHatPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverUseHat");
        if (!canvasGameOverWatchVideoPrefab)
            canvasGameOverWatchVideoPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverWatchVideo");

        // Khởi tạo shape & color cho block
        HexBlockRandomData.RandomShapeColors();

        // instance is set only here, after the block shapes and colours are randomised.
        gameData  = GameData.GetSharedGamedata();
        gameState = GameController.GameState.Playing;
        instance  = this;

        UpdateBestScoreText();
        UpdateNumMagicHatText();

        boardMono     = board.GetComponent<BoardHex>();
        boardMono.gameMode = gameMode;

        // A height of 0 is passed to InitBoard for both the restored and the fresh board.
        const float canHeight = 0f;

        // Load board từ save game (nếu có)
        GameProgressHex savedData = GetGameProgress();
        // A non-null slot means a game can be resumed. RestartGame and GameOver store null, so
        // after either of them Start builds a fresh board.
        if (savedData != null)
        {
            boardMono.InitBoard(canHeight, savedData.matrix);
            boardMono.bombGenerateCount = savedData.bombGenerateCount;
            blockList.GetComponent<BlockListHex>().RandomBlocks(savedData.blockList);
            pointsScored = savedData.pointsScored;
            // For example, a restored score of 2350 gives 2, so the next hat comes at 3000.
            currentNumHatAdded = pointsScored / 1000;
            UpdatePointsScoredText();
            // Checking right after the restore handles a saved board that already has no move
            // left.
            CheckGameOver();
        }
        else
        {
            boardMono.InitBoard(canHeight, null);
            blockList.GetComponent<BlockListHex>().RandomBlocks(null);
        }

        // Hướng dẫn lần đầu
        string key = "ShowTutorial" + (int)gameMode + gameData.isHex;
        // The key combines the mode number and isHex. PlayerPrefs.GetInt returns 0 for a missing
        // key, so the tutorial shows only when the value is 1, and it is reset to 0 so it shows
        // once.
        if (PlayerPrefs.GetInt(key) == 1)
        {
            Instantiate(GlobalServices.shareInstance.canvasTutorialPrefab);
            PlayerPrefs.SetInt(key, 0);
        }

        // Phân tích
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Game Hex", string.Empty);
        GlobalServices.shareInstance.LogPlayOneGame(gameData.isHex, gameMode);

        // Combo
        if (comboMessage)
            comboImages = new[] { combo2Images, combo3Images, combo4Images, combo5Images };

        // Only Rotate mode shows the tap-to-rotate label.
        if (gameMode == GameController.GameMode.Rotate)
            textTapRotate.gameObject.SetActive(true);
    }

    // ---------- Save / Load ----------
    public GameProgressHex GetGameProgress()
    {
        // Bomb, Hard and Rotate each have their own slot; any other mode, DailyMode included, uses
        // the classic slot.
        ProgressData data = ProgressData.GetSharedProgressData();

        return gameMode == GameController.GameMode.Bomb
            ? data.progressBombHex
            : gameMode == GameController.GameMode.Hard
                ? data.progressHardHex
                : gameMode == GameController.GameMode.Rotate
                    ? data.progressRotateHex
                    : data.progressClassicHex;
    }

    /// <summary>
    /// Uses the same mode-to-slot mapping as GetGameProgress, then writes to storage. Passing null
    /// clears the slot.
    /// </summary>
    private void SaveGameProgress(GameProgressHex savedProgress)
    {
        ProgressData progressData = ProgressData.GetSharedProgressData();

        if (gameMode == GameController.GameMode.Bomb)
            progressData.progressBombHex = savedProgress;
        else if (gameMode == GameController.GameMode.Hard)
            progressData.progressHardHex = savedProgress;
        else if (gameMode == GameController.GameMode.Rotate)
            progressData.progressRotateHex = savedProgress;
        else
            progressData.progressClassicHex = savedProgress;

        SaveLoadProgress.SaveGame();
    }

    // ---------- Magic hat handling ----------
    public void ButtonMagicHat()
    {
        // With hats in stock, the hand shows how to drag a block into the hat; with none, the shop
        // opens.
        if (gameData.numMagicHat > 0)
            ShowHandMagicHatTutorial();
        else
            ShowCanvasBuyMagicHat();
    }

    public void ShowHandMagicHatTutorial()
    {
        // The hand animates from the biggest block in the list to the hat.
        GameObject biggestBlock = blockList.GetComponent<BlockListHex>().GetBiggestBlockObj();
        ShowTutorialHand(biggestBlock.transform.position, magicHat.transform.position);
    }

    public void ShowCanvasBuyMagicHat()
    {
        Instantiate(canvasMagicHatShopPrefab);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "hex_click_buy_magic_hats");
    }

    public void ShowTutorialHand(Vector3 from, Vector3 to)
    {
        // While the hand is visible the running loop is left alone instead of being restarted.
        if (tutorialHand.activeSelf) return;
        if (currentHandSequence != null) currentHandSequence.Kill(false);

        tutorialHand.SetActive(true);
        tutorialHand.transform.position = from;

        var spr = tutorialHand.transform.GetChild(0).GetComponent<SpriteRenderer>();
        spr.color = new Color(1, 1, 1, 0);

        Sequence seq = DOTween.Sequence();
        // One cycle runs: 0.5 s wait, 0.5 s fade in, 1 s move, 0.5 s wait, 0.5 s fade out, 0.5 s
        // wait, for 3.5 s in total.
        seq.AppendInterval(0.5f).Append(spr.DOFade(1, 0.5f)).Append(tutorialHand.transform.DOMove(to, 1f));
        seq.AppendInterval(0.5f).Append(spr.DOFade(0, 0.5f)).AppendInterval(0.5f);
        // -1 loops forever. The sequence ends only through Kill, either in TouchBegan or at the
        // start of the next call here.
        seq.SetLoops(-1).Play();

        currentHandSequence = seq;
    }

    public void BuyMagicHat()
    {
        // Only refreshes the label from gameData; numMagicHat is not changed here.
        UpdateNumMagicHatText();
    }

    // ---------- Game restart / pause ----------
    public void RestartGame()
    {
        // Clearing the flag lets Update take input again even if a hat popup was still in flight.
        isRunningAddMagicHatEffect = false;
        SaveGameProgress(null);

        currentNumHatAdded = 0;
        pointsScored = 0;
        UpdateNumMagicHatText();
        UpdatePointsScoredText();
        UpdateBestScoreText();

        // This is the same BoardHex component that Start stored in boardMono.
        board.GetComponent<BoardHex>().Reset();
        blockList.GetComponent<BlockListHex>().Reset();
        gameState = GameController.GameState.Playing;
        GlobalServices.shareInstance.LogPlayOneGame(gameData.isHex, gameMode);
    }

    public void PauseGame()
    {
        // Nếu đang kéo block thì bỏ qua
        if (gameObjectToDrag != null) return;

        // The pause popup is skipped while a block is held, so a drag is never frozen partway.
        gameState = GameController.GameState.Pause;
        Instantiate(canvasPausePrefab);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "hex_click_pause");
    }

    // ---------- UI helpers ----------
    public void UpdateNumMagicHatText()
    {
        textNumMagicHat.text = gameData.numMagicHat.ToString();
    }

    private void UpdatePointsScoredText()
    {
        textPointsScored.text = pointsScored.ToString();
    }

    private void UpdateBestScoreText()
    {
        textBestScore.text = GetBestScore().ToString();
    }

    /// <summary>The best score of the current mode (read by the game-over screens).</summary>
    public int GetBestScore()
    {
        // Uses the same mode mapping as the save slots: any mode besides Bomb, Rotate and Hard
        // reads the classic best.
        return gameMode == GameController.GameMode.Bomb
            ? gameData.bestScoredBombHex
            : gameMode == GameController.GameMode.Rotate
                ? gameData.bestScoredRotateHex
                : gameMode == GameController.GameMode.Hard
                    ? gameData.bestScoredHardHex
                    : gameData.bestScoredHex;
    }

    // ---------- Game over ----------
    public void GameOver(bool bombExploded, bool showAds = true, bool showPopUp = true)
    {
        // The state is set first so Update stops taking input. Clearing the save means the next
        // Start begins a fresh game.
        gameState = GameController.GameState.GameOver;
        SaveGameProgress(null);

        string keyLeaderboard = string.Empty;
        if (gameMode == GameController.GameMode.Bomb)
        {
            // The best score is only ever raised, never lowered.
            if (pointsScored > gameData.bestScoredBombHex) gameData.bestScoredBombHex = pointsScored;
            keyLeaderboard = VersionConfig.KEYS_LEADERBOARD_HEX_BOMB;
        }
        else if (gameMode == GameController.GameMode.Rotate)
        {
            if (pointsScored > gameData.bestScoredRotateHex) gameData.bestScoredRotateHex = pointsScored;
            keyLeaderboard = VersionConfig.KEYS_LEADERBOARD_HEX_ROTATE;
        }
        else if (gameMode == GameController.GameMode.Hard)
        {
            if (pointsScored > gameData.bestScoredHardHex) gameData.bestScoredHardHex = pointsScored;
            keyLeaderboard = VersionConfig.KEYS_LEADERBOARD_HEX_HARD;
        }
        else
        {
            if (pointsScored > gameData.bestScoredHex) gameData.bestScoredHex = pointsScored;
            keyLeaderboard = VersionConfig.KEYS_LEADERBOARD_HEX_CLASSIC;
        }

        // A one-time upload of every stored score, guarded by a PlayerPrefs flag.
        if (!PlayerPrefs.HasKey("PostedAllScores"))
        {
            GameData.PostAllScoresToLeaderboard();
            PlayerPrefs.SetInt("PostedAllScores", 1);
        }

        // The score is reported only when the local user is signed in; a failed report is ignored.
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(pointsScored, keyLeaderboard,
                (bool success) => { if (success) Utilities.Log("Success"); });
        }

        if (showPopUp)
        {
            canvasGameOver = Instantiate(canvasGameOverPrefab);
            var pop = canvasGameOver.GetComponent<CanvasGameOver>();
            // The explosion flag is true only in Bomb mode with a bomb going off.
            pop.isBombExplode = gameMode == GameController.GameMode.Bomb && bombExploded;
            pop.showAds = showAds;
        }

        GlobalServices.shareInstance.LogFinishOneGame(gameData.isHex, gameMode);

        GPG_CloudSaveSystem.Instance.SaveToCloud();

        // One event is logged for each layer from 0 up to layerIndex, inclusive. For example,
        // layerIndex 2 logs top_0, top_1 and top_2, and a negative value logs nothing.
        int layerIndex = GlobalServices.shareInstance.GetScoresLayer(gameData.isHex, gameMode, pointsScored);
        for (int i = 0; i <= layerIndex; i++)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "game_over_at_top_" + i);
    }

    public void ChangeToNextSkin()
    {
        ThemeModeController.ToNextSkin();
        UpdateSkin();
    }

    public void UpdateSkin()
    {
        board.GetComponent<BoardHex>().UpdateSkin();
        blockList.GetComponent<BlockListHex>().UpdateSkin();
    }

    // =====================================================================
    //  ---  CORE UPDATE LOOP  ---
    // =====================================================================
    private void Update()
    {
        // No hints or touches are handled during game over, pause or a hat reward animation.
        if (gameState == GameController.GameState.GameOver ||
            gameState == GameController.GameState.Pause) return;
        if (isRunningAddMagicHatEffect) return;

        // Kiểm tra no‑move hint gợi ý
        if (!draggingMode && !isShowHint)
        {
            // The idle timer runs only while nothing is dragged and no hint is showing.
            hintTime += Time.deltaTime;
            if (hintTime >= 10f)
            {
                // A block already found by CheckGameOver is reused rather than searching the board
                // again.
                if (!blockHint) blockHint = board.GetComponent<BoardHex>().CheckGameOver();
                // The board search can return null. isShowHint is set either way, so the search is
                // not repeated every frame until DisableBlockHint resets it.
                if (blockHint)
                {
                    blockHintScale = blockHint.transform.localScale;
                    blockHint.GetComponent<BlockHex>().RunHintAnimation(blockHintScale);
                    if (gameMode == GameController.GameMode.Rotate)
                        blockList.GetComponent<BlockListHex>().ShowRotateHint();
                }
                isShowHint = true;
            }
        }

        // Two or more fingers are ignored entirely, so the loop below sees at most one touch.
        if (Input.touches.Length > 1) return;

        foreach (Touch touch in Input.touches)
        {
            v3touch = touch.position;
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    TouchBegan();
                    break;
                case TouchPhase.Moved:
                    TouchMoved();
                    break;
                case TouchPhase.Ended:
                    TouchEnded();
                    break;
            }
        }
    }

    // ---------- Touch Began ----------
    private void TouchBegan()
    {
        // A 3D raycast picks the touched object. A miss leaves gameObjectToDrag as it was, and a
        // hit on anything that is not a block sets it to null.
        Ray ray = Camera.main.ScreenPointToRay(v3touch);
        if (Physics.Raycast(ray, out hit))
        {
            gameObjectToDrag = hit.collider.gameObject;
            var block = gameObjectToDrag.GetComponent<BlockHex>();

            if (block)                        // chạm trúng block
            {
                DisableBlockHint();
                localScaleOriginal = gameObjectToDrag.transform.localScale;
                // The block's slot in the list, which is where it snaps back to when the drop
                // fails.
                localPosOriginal = block.posInBlockList;

                block.SetChildDragState();
                draggingMode = false;
                dragObjectOriginal = gameObjectToDrag.transform.position;

                // The lift is half the block's height plus one tile height. For example, a block 2
                // units high with 0.5-unit tiles is raised 1.5 units.
                deltaVector = new Vector3(0, block.realBlockHeight * 0.5f + BoardHex.tileHeight);

                // Outside Rotate mode the block lifts and shrinks to 0.9 at once. Rotate mode
                // waits for movement to tell a drag from a tap.
                if (gameMode != GameController.GameMode.Rotate)
                {
                    dragToPoint = gameObjectToDrag.transform.position + deltaVector;
                    iTween.ScaleTo(gameObjectToDrag, Vector3.one * 0.9f, 0.5f);
                    gameObjectToDrag.transform.position = dragToPoint;
                    draggingMode = true;
                }

                // The screen point is converted with z = 0. offset keeps where the block was
                // grabbed relative to its resting position.
                touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
                offset = touchWorldPos - dragObjectOriginal;

                // Tay hướng dẫn
                if (tutorialHand)
                {
                    tutorialHand.SetActive(false);
                    if (currentHandSequence != null)
                        currentHandSequence.Kill(false);
                }
            }
            else
            {
                gameObjectToDrag = null;
            }
        }
    }

    // ---------- Touch Moved ----------
    private void TouchMoved()
    {
        // Moves are ignored unless TouchBegan hit a block.
        if (gameObjectToDrag == null) return;

        touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
        v3Target = touchWorldPos - offset;

        // Rotate‑mode: chỉ khi kéo > 0.1f mới bắt đầu dragging
        if (gameMode == GameController.GameMode.Rotate &&
            Vector3.Distance(dragObjectOriginal, v3Target) > .1f && !draggingMode)
        {
            draggingMode = true;
            gameObjectToDrag.transform.localScale = Vector3.one * 0.9f;
        }

        if (gameObjectToDrag.GetComponent<BlockHex>() && draggingMode)
        {
            v3Target = touchWorldPos - offset;
            // The z component is dropped and the lift is added back, so the block stays above the
            // finger.
            gameObjectToDrag.transform.position = new Vector3(v3Target.x, v3Target.y) + deltaVector;
            // The board re-evaluates the block at its new position on every move.
            board.GetComponent<BoardHex>().CheckBlockIsValid(gameObjectToDrag, true);

            // Hat entry is tested on the block's current position against the 2D collider's
            // bounds.
            if (hatBounds.GetComponent<BoxCollider2D>().bounds.Contains(gameObjectToDrag.transform.position))
            {
                if (!insideMagicHat)
                {
                    iTween.RotateTo(magicWandParent, new Vector3(0f, 0f, 25f), 0.5f);
                    iTween.ScaleTo(gameObjectToDrag, Vector3.one * .5f, .2f);
                    insideMagicHat = true;
                }
            }
            else if (insideMagicHat)
            {
                iTween.ScaleTo(gameObjectToDrag, Vector3.one * .9f, .2f);
                iTween.RotateTo(magicWandParent, new Vector3(0f, 0f, 0f), 0.5f);
                insideMagicHat = false;
            }
        }
    }

    // ---------- Touch Ended ----------
    private void TouchEnded()
    {
        // Each release ends with CheckGameOver, even when no block was held.
        if (gameObjectToDrag == null) return;

        var block = gameObjectToDrag.GetComponent<BlockHex>();
        if (block)
        {
            var hatB = hatBounds.GetComponent<BoxCollider2D>().bounds;

            // In Rotate mode, a touch that never became a drag rotates the block in place.
            if (gameMode == GameController.GameMode.Rotate && !draggingMode)
            {
                blockList.GetComponent<BlockListHex>().RotateBlock(gameObjectToDrag);
            }
            else
            {
                if (hatB.Contains(gameObjectToDrag.transform.position))
                {
                    // With a hat, it is used on this block. Without one, the block snaps back and
                    // the shop opens.
                    if (gameData.numMagicHat > 0)
                        UsingMagicHat(gameObjectToDrag);
                    else
                    {
                        gameObjectToDrag.transform.localScale = localScaleOriginal;
                        iTween.MoveTo(gameObjectToDrag, localPosOriginal, .2f);
                        ShowCanvasBuyMagicHat();
                    }
                }
                else
                {
                    // Đặt vào board
                    int points = board.GetComponent<BoardHex>().SetSelectedBlock(gameObjectToDrag, out int numCombo);

                    // Zero points means the board refused the placement, so the block returns
                    // instantly to its slot at its original size.
                    if (points == 0)
                    {
                        AudioManager.PlaySound(AudioManager.Instance().returned, 1f);
                        iTween.Stop(gameObjectToDrag);
                        gameObjectToDrag.transform.localScale = localScaleOriginal;
                        gameObjectToDrag.transform.position = localPosOriginal;
                    }
                    else
                    {
                        AudioManager.PlaySound(AudioManager.Instance().drop, 1f);
                        // The old score is kept so the counter can animate from it after
                        // ShowPointsScored adds the new points.
                        lastPointsScored = pointsScored;
                        float delay = 0f; int bonus = 0;

                        if (numCombo > 0)
                        {
                            // A combo that leaves the board fully cleared queues one hat reward
                            // after 0.5 s.
                            if (boardMono.CheckIsAllCleared())
                                StartCoroutine(RunAnimationAddMagicHat(1, .5f));
                        }

                        ShowPointsScored(points, bonus);

                        // +1000 điểm -> cộng hat
                        int currentNumber = pointsScored / 1000;
                        // For example, with 1 threshold already rewarded and a score going from
                        // 1950 to 3100, currentNumber is 3, the difference passed on is 2, and
                        // currentNumHatAdded becomes 3.
                        if (currentNumber > 0 && currentNumber > currentNumHatAdded)
                        {
                            int diff = currentNumber - currentNumHatAdded;
                            currentNumHatAdded = currentNumber;
                            StartCoroutine(RunAnimationAddMagicHat(diff, delay + .5f));
                        }

                        // Daily mode unlocks once a score reaches 1100.
                        if (VersionConfig.DAILY_MODE && pointsScored >= 1100)
                            DailyModeButton.UnlockDailyMode();

                        // The progress snapshot is taken after the block leaves the list and after
                        // the score has been raised.
                        blockList.GetComponent<BlockListHex>().RemoveBlock(gameObjectToDrag);
                        SaveGameProgress(GameProgressHex.GetGameProgress(this));
                    }
                }
            }

            // Drag state is reset for every block outcome: rotate, hat or board.
            insideMagicHat = false;
            gameObjectToDrag = null;
            iTween.RotateTo(magicWandParent, new Vector3(0, 0, 0), .5f);
            draggingMode = false;
        }

        CheckGameOver();
    }

    // ---------- Points / combo effects ----------
    private void ShowPointsScored(int points, int bonus)
    {
        // In DailyMode no points are added and no effect plays.
        if (gameMode == GameController.GameMode.DailyMode) return;

        pointsScored += points;
        textPointsAdd.text = "+" + points;
        textPointsAdd.gameObject.SetActive(true);

        // Combos of 2 or more get the combo sprite and a bouncing animation; anything else gets a
        // simple rise and fall.
        if (comboMessage != null && numCombo >= 2)
        {
            comboMessage.gameObject.SetActive(true);
            // Combos above 5 are clamped to 5. For example, a combo of 7 uses combo5Images.
            if (numCombo > 5) numCombo = 5;

            // Random.Range(0, 2) on integers returns 0 or 1, so each combo sprite array needs at
            // least two entries.
            comboMessage.sprite = comboImages[numCombo - 2][UnityEngine.Random.Range(0, 2)];
            comboMessage.transform.localScale = Vector3.zero;

            Vector3 pointsPos = gameObjectToDrag.transform.position;
            // x is clamped to half the camera's width minus 1.5. For example, a width of 10 keeps
            // x within -3.5 to 3.5, so the text stays on screen.
            pointsPos.x = Mathf.Max(pointsPos.x, -(Utilities.OrthographicBounds().size.x * 0.5f - 1.5f));
            pointsPos.x = Mathf.Min(pointsPos.x, Utilities.OrthographicBounds().size.x * 0.5f - 1.5f);

            Vector3 comboPos = pointsPos;
            comboPos.y += 0.5f;

            Transform comboTransform = comboMessage.transform;
            // comboMessage is a UI element, so its world position is converted to a screen point.
            comboTransform.position = Camera.main.WorldToScreenPoint(comboPos);
            comboMessage.DOFade(1f, 0.2f);

            Sequence comboSeq = DOTween.Sequence();
            // The pop runs four 0.15 s scale steps (1.3, 1, 1.1, 1), a 0.4 s move to its own
            // position that acts as a hold, a 0.3 s pause, a 200-pixel drop over 0.15 s and a 0.3
            // s fade before hiding.
            comboSeq.Append(comboTransform.DOScale(1.3f, 0.15f).SetEase(Ease.OutBack))
                    .Append(comboTransform.DOScale(1f, 0.15f).SetEase(Ease.OutBack))
                    .Append(comboTransform.DOScale(1.1f, 0.15f).SetEase(Ease.OutBack))
                    .Append(comboTransform.DOScale(1f, 0.15f).SetEase(Ease.OutBack))
                    .Append(comboTransform.DOMove(comboTransform.position, 0.4f).SetEase(Ease.InBack))
                    .AppendInterval(0.3f)
                    .Append(comboTransform.DOMoveY(comboTransform.position.y - 200f, 0.15f).SetEase(Ease.Linear))
                    .Append(comboMessage.DOFade(0f, 0.3f))
                    .AppendCallback(() => comboMessage.gameObject.SetActive(false));
            comboSeq.Play();

            Transform pointsTransform = textPointsAdd.transform;
            pointsTransform.position = Camera.main.WorldToScreenPoint(pointsPos);
            pointsTransform.localScale = Vector3.zero;
            textPointsAdd.DOFade(1f, 0.2f);

            Sequence pointsSeq = DOTween.Sequence();
            // The points text follows the same 1.75 s pop as the combo sprite, starting from scale
            // zero.
            pointsSeq.Append(pointsTransform.DOScale(1.3f, 0.15f).SetEase(Ease.OutBack))
                     .Append(pointsTransform.DOScale(1f, 0.15f).SetEase(Ease.OutBack))
                     .Append(pointsTransform.DOScale(1.1f, 0.15f).SetEase(Ease.OutBack))
                     .Append(pointsTransform.DOScale(1f, 0.15f).SetEase(Ease.OutBack))
                     .Append(pointsTransform.DOMove(pointsTransform.position, 0.4f).SetEase(Ease.InBack))
                     .AppendInterval(0.3f)
                     .Append(pointsTransform.DOMoveY(pointsTransform.position.y - 200f, 0.15f).SetEase(Ease.Linear))
                     .Append(textPointsAdd.DOFade(0f, 0.3f))
                     .AppendCallback(() => textPointsAdd.gameObject.SetActive(false));
            pointsSeq.Play();

            particleSystemCombo.transform.position = comboPos;
            particleSystemCombo.Play();
        }
        else
        {
            // Without a combo the points text rises 120 pixels, settles back and fades out.
            Transform pointsTransform = textPointsAdd.transform;
            pointsTransform.position = Camera.main.WorldToScreenPoint(gameObjectToDrag.transform.position);
            textPointsAdd.DOFade(1f, 0.2f);

            Sequence pointsSeq = DOTween.Sequence();
            pointsSeq.Append(pointsTransform.DOMove(pointsTransform.position + new Vector3(0f, 120f), 0.4f).SetEase(Ease.OutExpo))
                     .Append(pointsTransform.DOMove(pointsTransform.position, 0.4f).SetEase(Ease.OutBack))
                     .Append(textPointsAdd.DOFade(0f, 0.3f))
                     .AppendCallback(() => textPointsAdd.gameObject.SetActive(false));
            pointsSeq.Play();
        }

        // Any bonus is added after the popup shows only points. The counter then runs from
        // lastPointsScored to the new total over 0.5 s.
        pointsScored += bonus;
        pointsAnimDuration = 0.5f;
        StartCoroutine(Utilities.CoroutineIncreasePoint(textPointsScored, pointsAnimDuration, lastPointsScored, pointsScored, false));
    }

    // ---------- No moves / continue ----------
    public void NoMovesAndAskToContinue()
    {
        // The offer goes in order: use a hat, then watch a loaded reward video, otherwise end the
        // game.
        if (gameData.numMagicHat > 0)
            Instantiate(canvasGameOverUseHatPrefab);
        else if (GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded())
            Instantiate(canvasGameOverWatchVideoPrefab);
        else
            GameOver(false, true, true);
    }

    /// <summary>
    /// The biggest block flies to the hat over 1 s. iTween then calls UsingMagicHat by name on this
    /// GameObject, passing the block.
    /// </summary>
    public void AutoUseOneMagicHat()
    {
        BlockListHex blockListHex = blockList.GetComponent<BlockListHex>();
        GameObject biggestBlock = blockListHex.GetBiggestBlockObj();
        iTween.MoveTo(biggestBlock, iTween.Hash(
            "position", magicHat.transform.position,
            "time", 1f,
            "oncomplete", "UsingMagicHat",
            "oncompletetarget", gameObject,
            "oncompleteparams", biggestBlock));
        iTween.RotateTo(magicWandParent, new Vector3(0f, 0f, 25f), 0.5f);
    }

    /// <summary>
    /// The hat count drops by one but never below zero. The block is swapped for a small one, then
    /// progress is saved locally and to the cloud.
    /// </summary>
    private void UsingMagicHat(GameObject blockObj)
    {
        AudioManager.PlaySound(AudioManager.Instance().useMagicHat, 1f);
        gameData.numMagicHat--;
        if (gameData.numMagicHat < 0) gameData.numMagicHat = 0;
        UpdateNumMagicHatText();

        particleMagicHatApply.GetComponent<ParticleSystem>().Play();
        blockList.GetComponent<BlockListHex>().ReplaceBlockWithSmallBlock(blockObj);
        SaveGameProgress(GameProgressHex.GetGameProgress(this));
        GPG_CloudSaveSystem.Instance.SaveToCloud();

        if (magicWandParent)
            iTween.RotateTo(magicWandParent, new Vector3(0f, 0f, 0f), 0.5f);
    }

    private void HideTextPoint()
    {
        textPointsAdd.gameObject.SetActive(false);
    }

    /// <summary>
    /// The idle timer always resets. The hint animation is stopped only if a hint is actually
    /// showing.
    /// </summary>
    public void DisableBlockHint()
    {
        hintTime = 0f;
        if (blockHint && isShowHint)
        {
            blockHint.GetComponent<BlockHex>().StopRunHintAnimation(blockHintScale);
            if (gameMode == GameController.GameMode.Rotate)
                blockList.GetComponent<BlockListHex>().HideRotateHint();
            isShowHint = false;
        }
    }

    /// <summary>
    /// After the delay, the coroutine waits frame by frame until no earlier popup remains. It then
    /// blocks input and spawns a popup.
    /// </summary>
    private IEnumerator RunAnimationAddMagicHat(int numHat, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // A popup still on its way to the hat lands first, as panelNumHatAdd holds one at a time.
        while (panelNumHatAdd) yield return null;
        isRunningAddMagicHatEffect = true;
        AudioManager.PlaySound(AudioManager.Instance().collapseLevel3_2[0], 1f);
        GameObject panelNumHatAddPrefab = Resources.Load<GameObject>("Prefab/PopupMagicHatAdd");
        panelNumHatAdd = Instantiate(panelNumHatAddPrefab);
    }

    public void DisableRunningEffectFlag()
    {
        isRunningAddMagicHatEffect = false;
    }

    public void DidRunAnimationAddMagicHat()
    {
        // The popup flies to the hat over 0.7 s while shrinking to 0.1 from 0.3 s to 0.7 s. On
        // arrival it is destroyed, one hat is added and input resumes.
        AudioManager.PlaySound(AudioManager.Instance().newMagicHat, 1f);

        panelNumHatAdd.transform.DOMove(magicHat.transform.position, 0.7f).OnComplete(() =>
        {
            Destroy(panelNumHatAdd);
            gameData.numMagicHat++;
            UpdateNumMagicHatText();

            // When the add particle or halo animator is missing, the apply particle plays instead.
            if (particleMagicHatAdd != null && animationMagicHatHalo != null)
            {
                particleMagicHatAdd.GetComponent<ParticleSystem>().Play();
                animationMagicHatHalo.Play("ShowHalo", -1, 0f);
            }
            else
            {
                particleMagicHatApply.GetComponent<ParticleSystem>().Play();
            }

            isRunningAddMagicHatEffect = false;
        });
        panelNumHatAdd.transform.DOScale(Vector3.one * 0.1f, 0.4f).SetDelay(0.3f);
    }

    /// <summary>
    /// Input is blocked from before the delay. The popup scales in elastically over 1 s and scales
    /// out over 0.5 s after 1.6 s; its completion is called by name.
    /// </summary>
    private IEnumerator RunAnimationAddBonusPoints(float delayTime)
    {
        isRunningAddMagicHatEffect = true;
        yield return new WaitForSeconds(delayTime);

        GameObject panelBoardClearedPrefab = Resources.Load<GameObject>("Prefab/PopupBoardClearedBonus");
        panelBoardCleared = Instantiate(panelBoardClearedPrefab);

        iTween.ScaleFrom(panelBoardCleared.gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "time", 1f,
            "easeType", iTween.EaseType.easeOutElastic));
        iTween.ScaleTo(panelBoardCleared.gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "delay", 1.6f,
            "time", 0.5f,
            "onComplete", "DidRunAnimationAddBonusPoints",
            "onCompleteTarget", gameObject));
    }

    private void DidRunAnimationAddBonusPoints()
    {
        isRunningAddMagicHatEffect = false;
        Destroy(panelBoardCleared);
    }

    /// <summary>
    /// Runs only while Playing. The placeable block it finds is stored so the hint timer can reuse
    /// it, and null starts the game-over sequence.
    /// </summary>
    public void CheckGameOver()
    {
        if (gameState != GameController.GameState.Playing) return;

        blockHint = board.GetComponent<BoardHex>().CheckGameOver();
        if (!blockHint)
            StartCoroutine(GameOverEffect());
    }

    /// <summary>
    /// The state is GameOver while the board fades out, which stops input and repeated checks. It
    /// is set back to Playing before the continue offer, and the board fades in 0.5 s later.
    /// </summary>
    private IEnumerator GameOverEffect()
    {
        gameState = GameController.GameState.GameOver;
        float waitTime = boardMono.FadeOutAllBoard();
        yield return new WaitForSeconds(waitTime);

        gameState = GameController.GameState.Playing;
        NoMovesAndAskToContinue();
        yield return new WaitForSeconds(0.5f);

        boardMono.FadeInAllBoard();
        yield return null;
    }

    // ---------- Application events ----------
    private void OnApplicationQuit()
    {
        // Integer Random.Range(1, 101) returns 1 to 100, so a percentage of 30 shows the
        // interstitial on about 30 of every 100 quits.
        if (gameData.isAdmobEnable && gameData.isAdmobEnableTemp &&
            UnityEngine.Random.Range(1, 101) <= FirebaseRemoteConfig.intersSplashAdsPercent)
        {
            GoogleMobileAdsDemoScript admob = GlobalServices.shareInstance.admob;
            admob.ShowInterstitial();
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // When the app resumes mid-drag, the block is put back in its slot at its original size.
        if (!pauseStatus && draggingMode)
        {
            iTween.Stop(gameObjectToDrag);
            gameObjectToDrag.transform.localScale = localScaleOriginal;
            gameObjectToDrag.transform.position = localPosOriginal;
            draggingMode = false;
        }
    }

    // ---------- OnDestroy clean ----------
    private void OnDestroy()
    {
        // Cleared so the static reference does not point at a destroyed controller.
        instance = null;
    }
}
