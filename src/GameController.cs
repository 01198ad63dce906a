using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using JALBEVIK;

public class GameController : MonoBehaviour
{
    // Classic..Rotate (0..3) are the hex modes too; the square modes with their own tutorial
    // card are 0..4 ("ShowTutorial" + (int)gameMode + isHex). Normal and CanRotate are the
    // rotate mode under the names Board, BlockList and the menus use.
    public enum GameMode
    {
        Classic, Bomb, Hard, Rotate, DailyMode, DoubleCross, None,
        Normal = Rotate,
        CanRotate = Rotate
    }

    public enum GameState
    {
        Playing, Pause, GameOver
    }

    private GameData gameData;
    // 0 = Classic, the mode of the first launch, when nobody has set it.
    public static GameMode gameMode = GameMode.Classic;
    public static GameState gameState;

    private Vector3 deltaVector = new Vector3(0f, 1f, 0f);
    private Vector3 blockHintScale = new Vector3(0f, 0f, 0f);

    public static GameController instance;
    public GameObject board;
    public GameObject boardUI;      // used to hidden when use color background
    public GameObject blockList;
    public BlockList blockListMono;
    public Button[] buttonRotates;

    // ------------ Magic hat ------------
    public GameObject magicHat;
    public GameObject hatBounds;
    public GameObject magicWandParent;
    public GameObject particleMagicHatApply;
    public GameObject particleMagicHatAdd;
    public Animator animationMagicHatHalo;
    public GameObject tutorialHand;
    public Sequence currentHandSequence;
    private GameObject panelNumHatAdd;
    private int pendingHats;

    // ------------ Stars ------------
    public Transform transformStar;
    public ParticleSystem particleStarHolder;
    public int numSoundToPlay;

    // UI
    public Text textNumMagicHat, textPointsAdd, textPointsScored, textBestScore;
    public Text textTutorial;
    public Text textTapRotate;
    // Game UI hidden while the tutorial overlay (TutorialNewController) shows.
    public GameObject[] listUIHideInTutorial;

    // ------------ Logic state ------------
    public int pointsScored;
    private int lastPointsScored;
    private float pointsAnimDuration;
    private int currentNumHatAdded;
    public bool isBeatHighScore;
    public bool isRunningEffect;
    public bool isRunningAddMagicHatEffect;
    public bool isBackButtonClicked;
    public int numCombo;
    public int newShapeIndex;
    private float timeLastClear = -100f;

    // ------------ Items (set by ItemManager.UseItem) ------------
    public bool canDeleteBlock;
    public bool canMakeBlockSmall;
    public bool canRotateBlock;

    // ------------ Tutorial ------------
    public bool isTutorial;
    public int stepTutorial;
    public GameObject tutorialBlock;
    private bool tutorialStarted;
    private List<GameObject> tutorialHintTiles;

    // ------------ Touch / drag ------------
    public GameObject gameObjectToDrag;
    private bool draggingMode;
    private Vector3 offset, v3Target, touchWorldPos, dragObjectOriginal, localScaleOriginal, localPosOriginal;
    private Vector2 lastTopLeftIndex = new Vector2(-100f, -100f);
    private int[] lastRowsBlock, lastColsBlock;

    private float hintTime;
    private GameObject blockHint;
    private bool isShowHint;
    private List<GameObject> hintTiles;

    private RaycastHit hit;
    private Board boardMono;

    // Prefabs popups
    public GameObject canvasPausePrefab;
    public GameObject canvasMagicHatShopPrefab;
    public GameObject canvasMagicHatTutorialPrefab;
    public GameObject canvasGameOverPrefab;
    public GameObject canvasGameOverContinuePrefab;
    // The continue offer or game-over screen while it is open.
    private GameObject canvasGameOver;

    public GameObject bombPrefab;
    public GameObject bombCanvas;

    // Shown while the score passes the best score; items wait until it is gone.
    public GameObject particleNewBestPrefab;
    [NonSerialized]
    public GameObject particleNewBest;

    // Continue: optional highlight laid over the 4x4 area that is cleared.
    public GameObject square4x4Prefab;

    // Combo
    public ParticleSystem particleSystemCombo;
    public Image comboMessage;
    public Sprite[] combo2Images, combo3Images, combo4Images, combo5Images;
    private Sprite[][] comboImages;

    private bool insideMagicHat;
    private Vector3 v3touch;

    private void Awake()
    {
        // Board.Start, ItemManager.Start and TutorialNewController.Awake copy the instance.
        instance = this;
    }

    // ==================================================================================
    //  Start()
    // ==================================================================================
    private void Start()
    {
        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            var bg = GameObject.Find("background");
            if (bg) bg.SetActive(false);
            ThemeModeController.UpdateThemeMode();
            if (boardUI) boardUI.SetActive(false);
        }

        // Load prefab popups
        if (!canvasPausePrefab)
            canvasPausePrefab = Resources.Load<GameObject>("Prefab/CanvasPause");
        if (!canvasMagicHatShopPrefab)
            canvasMagicHatShopPrefab = Resources.Load<GameObject>("Prefab/CanvasBuyMagicHat");
        if (!canvasGameOverPrefab)
            canvasGameOverPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOver");
        if (!canvasMagicHatTutorialPrefab)
            canvasMagicHatTutorialPrefab = Resources.Load<GameObject>("Prefab/CanvasMagicHatTutorial");
        if (!canvasGameOverContinuePrefab)
            canvasGameOverContinuePrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverContinue");

        gameData = GameData.GetSharedGamedata();
        gameData.isHex = false;
        gameState = GameState.Playing;

        // The tutorial runs on the first launch (no "ShowTutorial" key yet, MainCameraLoadScene
        // then opens this scene directly) or when the menu asks for it.
        isTutorial = !PlayerPrefs.HasKey("ShowTutorial") || GlobalServices.isOpeningTutorial;
        if (isTutorial)
        {
            gameMode = GameMode.Classic;
            Board.matrixWidth = Board.matrixHeight = VersionConfig.DELTA_SIZE;
            stepTutorial = 0;
        }

        // Board sets its controller only in its own Start, and InitBoard needs it first.
        boardMono = board.GetComponent<Board>();
        boardMono.gameMode = gameMode;
        boardMono.gameController = this;
        blockListMono = blockList.GetComponent<BlockList>();

        if (comboMessage)
            comboImages = new[] { combo2Images, combo3Images, combo4Images, combo5Images };

        if (bombCanvas)
            bombCanvas.SetActive(gameMode == GameMode.Bomb && !isTutorial);
        if (textTapRotate)
            textTapRotate.gameObject.SetActive(gameMode == GameMode.Rotate && !isTutorial);
        if (textTutorial)
            textTutorial.gameObject.SetActive(isTutorial);
        if (tutorialHand)
            tutorialHand.SetActive(false);

        if (isTutorial)
        {
            UpdatePointsScoredText();
            UpdateBestScoreText();
            UpdateNumMagicHatText();
            StartTutorial();
            return;
        }

        // The board is built before the tray: BlockList.RandomBlocks asks Board.CheckGameOver,
        // which reads the board and the tray.
        GameProgress1010 savedData = GetGameProgress();
        if (savedData != null)
        {
            boardMono.InitBoard(savedData.matrix);
            boardMono.bombGenerateCount = savedData.bombGenerateCount;
            boardMono.streak = savedData.streak;
            blockListMono.RandomBlocks(savedData.blockList != null && savedData.blockList.Length > 0 ? savedData.blockList : null);
            pointsScored = savedData.pointsScored;
            // One hat is already counted for every 1000 points in the restored score.
            currentNumHatAdded = pointsScored / 1000;
        }
        else
        {
            boardMono.InitBoard(null);
            blockListMono.RandomBlocks(null);
        }

        if (gameMode == GameMode.DailyMode)
            boardMono.RandomIces(0.5f);

        UpdatePointsScoredText();
        UpdateBestScoreText();
        UpdateNumMagicHatText();
        isBeatHighScore = pointsScored > 0 && pointsScored > GetBestScore();

        // Per-mode help card, armed by TutorialController.EnableShowTutorial.
        string key = "ShowTutorial" + (int)gameMode + gameData.isHex;
        if (PlayerPrefs.GetInt(key) == 1 && GlobalServices.shareInstance && GlobalServices.shareInstance.canvasTutorialPrefab)
        {
            Instantiate(GlobalServices.shareInstance.canvasTutorialPrefab);
            PlayerPrefs.SetInt(key, 0);
        }

        // Phân tích
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Game 1010", string.Empty);
        if (GlobalServices.shareInstance)
            GlobalServices.shareInstance.LogPlayOneGame(gameData.isHex, gameMode);

        if (CanvasMainGame.instance)
            CanvasMainGame.instance.InitProgressBarValue(pointsScored);

        if (savedData != null)
            CheckGameOver();
        else
            boardMono.UpdateCanFill();
    }

    // ---------- Save / Load ----------
    public GameProgress1010 GetGameProgress()
    {
        // The daily board (ice) is not resumed.
        if (gameMode == GameMode.DailyMode)
            return null;

        GameProgress1010 progress = ProgressData.GetSharedProgressData().Slot1010(gameMode);

        // A game saved on a board of another size (8, 9 or 10) starts anew.
        if (progress != null && (progress.matrix == null ||
            progress.matrix.GetLength(0) != Board.matrixWidth || progress.matrix.GetLength(1) != Board.matrixHeight))
            return null;

        return progress;
    }

    private void SaveGameProgress(GameProgress1010 savedProgress)
    {
        // The tutorial and the daily board are never saved.
        if (isTutorial || (gameMode == GameMode.DailyMode && savedProgress != null))
            return;

        ProgressData.SaveGameProgress1010(savedProgress);
    }

    public void SaveBlockList()
    {
        if (isTutorial || gameState == GameState.GameOver)
            return;
        SaveGameProgress(GameProgress1010.GetGameProgress(this));
    }

    // ---------- Magic hat handling ----------
    public void ButtonMagicHat()
    {
        if (gameData.numMagicHat > 0)
            ShowHandMagicHatTutorial();
        else
            ShowCanvasBuyMagicHat();
    }

    public void ShowHandMagicHatTutorial()
    {
        GameObject biggestBlock = blockListMono.GetBiggestBlockObj();
        if (biggestBlock && magicHat)
            ShowTutorialHand(biggestBlock.transform.position, magicHat.transform.position);
    }

    public void ShowCanvasBuyMagicHat()
    {
        Instantiate(canvasMagicHatShopPrefab);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "1010_click_buy_magic_hats");
    }

    public void ShowTutorialHand(Vector3 from, Vector3 to)
    {
        if (!tutorialHand) return;
        // A hand animation that is already showing is left alone.
        if (tutorialHand.activeSelf) return;
        SpriteRenderer spr = ResetTutorialHand(from);

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.5f).Append(spr.DOFade(1, 0.5f)).Append(tutorialHand.transform.DOMove(to, 1f));
        seq.AppendInterval(0.5f).Append(spr.DOFade(0, 0.5f)).AppendInterval(0.5f);
        seq.AppendCallback(() => tutorialHand.transform.position = from);
        seq.SetLoops(-1).Play();

        currentHandSequence = seq;
    }

    /// <summary>
    /// A hand tapping at one point, looping until it is hidden or another hand starts.
    /// </summary>
    public void ShowTutorialHand2(Vector3 at)
    {
        if (!tutorialHand) return;
        SpriteRenderer spr = ResetTutorialHand(at);

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.3f).Append(spr.DOFade(1, 0.3f));
        seq.Append(tutorialHand.transform.DOScale(0.8f, 0.25f)).Append(tutorialHand.transform.DOScale(1f, 0.25f));
        seq.Append(tutorialHand.transform.DOScale(0.8f, 0.25f)).Append(tutorialHand.transform.DOScale(1f, 0.25f));
        seq.AppendInterval(0.3f).Append(spr.DOFade(0, 0.3f));
        seq.SetLoops(-1).Play();

        currentHandSequence = seq;
    }

    /// <summary>
    /// The hand shows at a point, transparent, with its earlier animation stopped; returns its
    /// sprite for the fades.
    /// </summary>
    private SpriteRenderer ResetTutorialHand(Vector3 at)
    {
        if (currentHandSequence != null) currentHandSequence.Kill(false);

        tutorialHand.SetActive(true);
        tutorialHand.transform.position = at;
        tutorialHand.transform.localScale = Vector3.one;

        var spr = tutorialHand.transform.GetChild(0).GetComponent<SpriteRenderer>();
        spr.color = new Color(1, 1, 1, 0);
        return spr;
    }

    private void HideTutorialHand()
    {
        if (tutorialHand)
        {
            tutorialHand.SetActive(false);
            if (currentHandSequence != null)
                currentHandSequence.Kill(false);
        }
    }

    // ---------- Game restart / pause ----------
    public void RestartGame()
    {
        isRunningAddMagicHatEffect = false;
        isRunningEffect = false;
        isBeatHighScore = false;
        if (particleNewBest) Destroy(particleNewBest);
        particleNewBest = null;
        CancelInvoke("HideAllCanClearHighlights");

        if (ItemManager.instance && ItemManager.instance.currentItem != ItemType.None)
            ItemManager.instance.CancelUseItem();
        canDeleteBlock = canMakeBlockSmall = canRotateBlock = false;

        ReturnBlockToOriginal();
        DisableBlockHint();
        SaveGameProgress(null);

        currentNumHatAdded = 0;
        pointsScored = 0;
        numSoundToPlay = 0;
        UpdateNumMagicHatText();
        UpdatePointsScoredText();
        UpdateBestScoreText();

        boardMono.Reset();
        blockListMono.Reset();
        boardMono.UpdateCanFill();
        if (gameMode == GameMode.DailyMode)
            boardMono.RandomIces(0.5f);

        if (ProgressBarManager.instance)
            ProgressBarManager.instance.ResetToCurrentLevel();
        if (CanvasMainGame.instance)
            CanvasMainGame.instance.InitProgressBarValue(0);

        gameState = GameState.Playing;
        GlobalServices.shareInstance.LogPlayOneGame(gameData.isHex, gameMode);
    }

    public void PauseGame()
    {
        // Nếu đang kéo block thì bỏ qua
        if (gameObjectToDrag != null) return;

        gameState = GameState.Pause;
        Instantiate(canvasPausePrefab);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "1010_click_pause");
    }

    // ---------- UI helpers ----------
    public void UpdateNumMagicHatText(bool isAnimate = false)
    {
        if (textNumMagicHat)
        {
            textNumMagicHat.GetComponent<TextMagicHat>().UpdateText();

            if (isAnimate)
            {
                textNumMagicHat.transform.DOKill(true);
                textNumMagicHat.transform.DOPunchScale(Vector3.one * 0.3f, 0.3f, 10, 0.5f);
            }
        }

        if (ItemManager.instance)
            ItemManager.instance.UpdateListButtonItem(GetNumStar());
    }

    /// <summary>
    /// One star reached the counter. Its hat was added when its tile cleared, so the counter shows
    /// the hats minus the stars still flying.
    /// </summary>
    public void UpdateNumMagicHatText2()
    {
        if (numSoundToPlay > 0)
            numSoundToPlay--;

        PlayStarCollisionSound();

        if (textNumMagicHat)
        {
            int shown = Mathf.Max(0, gameData.numMagicHat - numSoundToPlay);
            textNumMagicHat.text = shown.ToString();
            textNumMagicHat.transform.DOKill(true);
            textNumMagicHat.transform.DOPunchScale(Vector3.one * 0.2f, 0.2f, 10, 0.5f);
        }

        if (numSoundToPlay == 0)
            UpdateNumMagicHatText();
    }

    private static void PlayStarCollisionSound()
    {
        AudioClip[] clips = AudioManager.Instance().starCollision;
        if (clips != null && clips.Length > 0)
            AudioManager.PlaySound(clips[UnityEngine.Random.Range(0, clips.Length)], 0.6f);
    }

    public void PlayParticleStarHolder()
    {
        if (!GlobalServices.isSavingBattery && particleStarHolder)
            particleStarHolder.Play();
    }

    public int GetNumStar()
    {
        // Stars and magic hats are the same currency.
        return gameData != null ? gameData.numMagicHat : GameData.GetSharedGamedata().numMagicHat;
    }

    private void UpdatePointsScoredText()
    {
        if (textPointsScored)
            textPointsScored.text = pointsScored.ToString();
    }

    private void UpdateBestScoreText()
    {
        if (textBestScore)
            textBestScore.text = GetBestScore().ToString();
    }

    public int GetBestScore()
    {
        GameData data = gameData != null ? gameData : GameData.GetSharedGamedata();
        switch (gameMode)
        {
            case GameMode.Bomb:
                return data.bestScoredBomb;
            case GameMode.Hard:
                return data.bestScoredHard;
            case GameMode.Rotate:
                return data.bestScoredRotate;
            case GameMode.DoubleCross:
                return data.bestScoredDoubleCross;
            default:
                return data.bestScored;
        }
    }

    private string GetLeaderboardKey()
    {
        switch (gameMode)
        {
            case GameMode.Bomb:
                return VersionConfig.KEYS_LEADERBOARD_1010_BOMB[0];
            case GameMode.Hard:
                return VersionConfig.KEYS_LEADERBOARD_1010_HARD[0];
            case GameMode.Rotate:
                return VersionConfig.KEYS_LEADERBOARD_1010_ROTATE[0];
            case GameMode.DoubleCross:
                return VersionConfig.KEYS_LEADERBOARD_1010_DOUBLE_CROSS;
            default:
                return VersionConfig.KEYS_LEADERBOARD_1010_CLASSIC[0];
        }
    }

    public void ReportBestScore()
    {
        ReportScore(GetBestScore());
    }

    private void ReportScore(int score)
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, GetLeaderboardKey(),
                (bool success) => { if (success) Utilities.Log("Success"); });
        }
    }

    public Board GetBoard()
    {
        return GetBoardMono();
    }

    public Board GetBoardMono()
    {
        if (!boardMono)
            boardMono = board.GetComponent<Board>();
        return boardMono;
    }

    // ---------- Game over ----------
    public void GameOver(bool bombExploded, bool showAds = true, bool showPopUp = true)
    {
        // No early return on GameOver: a bomb sets the state before it explodes.
        gameState = GameState.GameOver;
        // Clearing the saved progress means relaunching after game over starts a new board.
        SaveGameProgress(null);
        ReturnBlockToOriginal();

        if (gameMode != GameMode.DailyMode)
        {
            int best = GetBestScore();
            if (pointsScored > best)
            {
                isBeatHighScore = true;
                switch (gameMode)
                {
                    case GameMode.Bomb:
                        gameData.bestScoredBomb = pointsScored;
                        break;
                    case GameMode.Hard:
                        gameData.bestScoredHard = pointsScored;
                        break;
                    case GameMode.Rotate:
                        gameData.bestScoredRotate = pointsScored;
                        break;
                    case GameMode.DoubleCross:
                        gameData.bestScoredDoubleCross = pointsScored;
                        break;
                    default:
                        // A best score in a higher ranking band brings the ranking notice.
                        if (CanvasMainGame.GetCurrentMedal(pointsScored) > CanvasMainGame.GetCurrentMedal(gameData.bestScored))
                            Instantiate(GlobalServices.shareInstance.canvasRankingNotification);
                        gameData.bestScored = pointsScored;
                        break;
                }
                SaveLoad.SaveGame();
            }

            // Every stored best score is posted once per install.
            if (!PlayerPrefs.HasKey("PostedAllScores"))
            {
                GameData.PostAllScoresToLeaderboard();
                PlayerPrefs.SetInt("PostedAllScores", 1);
            }

            ReportScore(pointsScored);

            GlobalServices.shareInstance.CheckUnlockNewQuest(QuestData.QuestType.Point);
        }

        if (showPopUp)
        {
            if (gameMode == GameMode.DailyMode)
            {
                CanvasGameOverDailyMode.isTimeUp = false;
                canvasGameOver = Instantiate(GlobalServices.shareInstance.canvasDailyGameOverPrefab);
            }
            else
            {
                canvasGameOver = Instantiate(canvasGameOverPrefab);
                var pop = canvasGameOver.GetComponent<CanvasGameOver>();
                pop.isBombExplode = gameMode == GameMode.Bomb && bombExploded;
                pop.showAds = showAds;
            }
        }

        GlobalServices.shareInstance.LogFinishOneGame(gameData.isHex, gameMode);

        GPG_CloudSaveSystem.Instance.SaveToCloud();

        if (gameMode != GameMode.DailyMode)
        {
            int layerIndex = GlobalServices.shareInstance.GetScoresLayer(gameData.isHex, gameMode, pointsScored);
            for (int i = 0; i <= layerIndex; i++)
                Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "game_over_at_top_" + i);
        }
    }

    // =====================================================================
    //  ---  CORE UPDATE LOOP  ---
    // =====================================================================
    private void Update()
    {
        if (isTutorial && !tutorialStarted)
        {
            UpdateTutorialOverlayStep();
            return;
        }

        // Input is held off while paused, after the game, while a continue offer or game-over
        // screen is open (a popup over it may set Playing), while a hat is awarded or a piece is
        // being changed; a drag cut off by it goes back to the tray.
        if (gameState == GameState.GameOver || gameState == GameState.Pause || canvasGameOver ||
            isRunningAddMagicHatEffect || isRunningEffect)
        {
            if (gameObjectToDrag)
                ReturnBlockToOriginal();
            return;
        }

        // The device's back key opens the pause panel; CanvasPause clears the flag once shown.
        if (Input.GetKeyDown(KeyCode.Escape) && gameObjectToDrag == null && !isTutorial)
        {
            isBackButtonClicked = true;
            PauseGame();
            return;
        }

        // Kiểm tra no‑move hint gợi ý
        if (!isTutorial && !draggingMode && !isShowHint)
        {
            hintTime += Time.deltaTime;
            // After 10 seconds without a drag, a placeable block pulses and its place is outlined.
            if (hintTime >= 10f)
            {
                Vector2 fillPos;
                blockHint = boardMono.CheckGameOver(out fillPos);
                if (blockHint)
                {
                    blockHintScale = blockHint.transform.localScale;
                    Block hintMono = blockHint.GetComponent<Block>();
                    hintMono.RunHintAnimation(blockHintScale);
                    // In the rotate mode the piece may fit only once turned; its place is
                    // outlined only when it fits as it is.
                    if (boardMono.CheckBlockCanFillInBoardWithIndex(hintMono.matrix, fillPos))
                        hintTiles = boardMono.RunHint(blockHint, fillPos);
                    // Only the rotate mode has rotate buttons.
                    if (gameMode == GameMode.Normal)
                        blockListMono.ShowRotateHint();
                }
                isShowHint = true;
            }
        }

        // Multi-touch is ignored entirely.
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
        Ray ray = Camera.main.ScreenPointToRay(v3touch);
        if (!Physics.Raycast(ray, out hit)) return;

        GameObject go = hit.collider.gameObject;
        var block = go.GetComponent<Block>();
        // Only pieces in the tray; a piece that is being swapped or deleted is not.
        if (!block || !blockListMono.listBlocks.Contains(go)) return;

        // An active item applies to the tapped piece instead of starting a drag.
        if (canDeleteBlock || canMakeBlockSmall || canRotateBlock)
        {
            UseItemOnBlock(go);
            return;
        }

        if (isTutorial && go != tutorialBlock) return;

        gameObjectToDrag = go;
        DisableBlockHint();
        iTween.Stop(gameObjectToDrag);
        localScaleOriginal = gameObjectToDrag.transform.localScale;
        localPosOriginal = block.posInBlockList;
        newShapeIndex = block.shapeIndex;
        lastTopLeftIndex = new Vector2(-100f, -100f);

        block.SetChildDragState();
        draggingMode = false;
        dragObjectOriginal = gameObjectToDrag.transform.position;

        // The piece is lifted above the finger by half its height plus one tile.
        deltaVector = new Vector3(0, block.blockHeight * 0.5f + Board.tileHeight);

        // In Rotate mode the drag only begins once the finger moves, so a tap can rotate.
        if (gameMode != GameMode.Rotate)
            StartDragging();

        touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
        offset = touchWorldPos - dragObjectOriginal;

        // Tay hướng dẫn
        if (!isTutorial)
            HideTutorialHand();
        else if (tutorialHand)
            tutorialHand.SetActive(false);

        AudioManager.PlaySound(AudioManager.Instance().touchBlock, 1f);
    }

    private void StartDragging()
    {
        draggingMode = true;
        // Tiles are built at board size; the tray shrinks the piece, the drag restores it.
        gameObjectToDrag.transform.localScale = Vector3.one;
        gameObjectToDrag.transform.position = dragObjectOriginal + deltaVector;
    }

    // ---------- Touch Moved ----------
    private void TouchMoved()
    {
        if (gameObjectToDrag == null) return;

        touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
        v3Target = touchWorldPos - offset;

        // Rotate‑mode: chỉ khi kéo > 0.1f mới bắt đầu dragging
        if (gameMode == GameMode.Rotate && !draggingMode &&
            Vector3.Distance(dragObjectOriginal, new Vector3(v3Target.x, v3Target.y, dragObjectOriginal.z)) > .1f)
        {
            StartDragging();
        }

        Block blockMono = gameObjectToDrag.GetComponent<Block>();
        if (blockMono && draggingMode)
        {
            gameObjectToDrag.transform.position = new Vector3(v3Target.x, v3Target.y) + deltaVector;
            blockMono.topLeftIndex = boardMono.GetTopLeftIndexOfBlock(gameObjectToDrag);

            if ((Vector2)blockMono.topLeftIndex != lastTopLeftIndex)
            {
                lastTopLeftIndex = blockMono.topLeftIndex;
                UpdateDragHighlights(blockMono);
            }

            // Entering and leaving the hat bounds shrinks the piece and tilts the wand once per
            // crossing.
            if (hatBounds && !isTutorial)
            {
                if (hatBounds.GetComponent<BoxCollider2D>().bounds.Contains(gameObjectToDrag.transform.position))
                {
                    if (!insideMagicHat)
                    {
                        if (magicWandParent) iTween.RotateTo(magicWandParent, new Vector3(0f, 0f, 25f), 0.5f);
                        iTween.ScaleTo(gameObjectToDrag, Vector3.one * .5f, .2f);
                        insideMagicHat = true;
                    }
                }
                else if (insideMagicHat)
                {
                    iTween.ScaleTo(gameObjectToDrag, Vector3.one, .2f);
                    if (magicWandParent) iTween.RotateTo(magicWandParent, new Vector3(0f, 0f, 0f), 0.5f);
                    insideMagicHat = false;
                }
            }
        }
    }

    /// <summary>
    /// A drop is valid where the piece fits as it is turned now. The tutorial also wants the
    /// place its exercise is about.
    /// </summary>
    private bool IsValidDrop(Block blockMono)
    {
        if (!boardMono.CheckBlockCanFillInBoardWithIndex(blockMono.matrix, (Vector2)blockMono.topLeftIndex))
            return false;
        if (isTutorial)
            return (Vector2)blockMono.topLeftIndex == GetTutorialTarget(stepTutorial);
        return true;
    }

    /// <summary>
    /// The cells the piece would take are lit, and the lines it would complete are marked with
    /// guide lines, the piece's colour and smiling faces.
    /// </summary>
    private void UpdateDragHighlights(Block blockMono)
    {
        RemoveDragHighlights(blockMono);

        if (!IsValidDrop(blockMono))
            return;

        boardMono.HighlightForSelectedBlock(gameObjectToDrag);

        int[] rowsBlock, colsBlock;
        int[] rows = boardMono.CheckBlockFillAnyRows2(gameObjectToDrag, out rowsBlock);
        int[] cols = boardMono.CheckBlockFillAnyColumns2(gameObjectToDrag, out colsBlock);
        boardMono.HighlightRowsAndColsCanClear(rows, cols);
        boardMono.HighlightByColorRowsAndCols(rows, cols, newShapeIndex);
        boardMono.AddSmileFacesToRowsAndCols(rows, cols);
        blockMono.AddSmileFacesToRowsAndCols(rowsBlock, colsBlock);
        lastRowsBlock = rowsBlock;
        lastColsBlock = colsBlock;
    }

    private void RemoveDragHighlights(Block blockMono)
    {
        boardMono.ClearHighlightedTiles();
        boardMono.HighlightRowsAndColsCanClear(new int[0], new int[0]);
        boardMono.RemoveHighlightByColorRowsAndCols();
        boardMono.RemoveSmileFacesInRowsAndCols();
        if (blockMono && blockMono.matrix != null)
            blockMono.RemoveSmileFacesInRowsAndCols(lastRowsBlock, lastColsBlock);
        lastRowsBlock = null;
        lastColsBlock = null;
    }

    /// <summary>
    /// Invoked after a clear: the guide lines, colours and faces of the cleared lines go.
    /// </summary>
    private void HideAllCanClearHighlights()
    {
        // A drag in progress owns the highlights now.
        if (gameObjectToDrag != null) return;

        boardMono.HideAllCanClearHighlights();
        boardMono.RemoveHighlightByColorRowsAndCols();
        boardMono.RemoveSmileFacesInRowsAndCols();
    }

    // ---------- Touch Ended ----------
    private void TouchEnded()
    {
        if (gameObjectToDrag == null) return;

        // Cleared first: the drag is over whatever happens to the piece.
        GameObject go = gameObjectToDrag;
        gameObjectToDrag = null;
        var block = go.GetComponent<Block>();
        bool placed = false;
        if (block)
        {
            if (gameMode == GameMode.Rotate && !draggingMode)
            {
                // A touch that never passed the drag threshold is a tap: the piece turns.
                block.SetChildNormalState();
                if (block.CheckBlockCanRotate())
                {
                    blockListMono.RotateBlock(go);
                    Statistics.AddNumRotate(1);
                    GlobalServices.shareInstance.CheckUnlockNewQuest(QuestData.QuestType.RotateBlock);
                }
            }
            else if (insideMagicHat && hatBounds &&
                     hatBounds.GetComponent<BoxCollider2D>().bounds.Contains(go.transform.position))
            {
                if (gameData.numMagicHat > 0)
                {
                    RemoveDragHighlights(block);
                    block.SetChildNormalState();
                    UsingMagicHat(go);
                }
                else
                {
                    ReturnBlock(go);
                    ShowCanvasBuyMagicHat();
                }
            }
            else
            {
                block.topLeftIndex = boardMono.GetTopLeftIndexOfBlock(go);
                if (IsValidDrop(block))
                {
                    PlaceBlock(go);
                    placed = true;
                }
                else
                {
                    ReturnBlock(go);
                }
            }

            insideMagicHat = false;
            if (magicWandParent)
                iTween.RotateTo(magicWandParent, new Vector3(0, 0, 0), .5f);
        }

        draggingMode = false;

        if (isTutorial)
        {
            // A placed piece moves the exercise on; otherwise the hand shows it again.
            if (!placed)
                ShowTutorialHandForStep();
            return;
        }

        CheckGameOver();
    }

    private void ReturnBlock(GameObject go)
    {
        AudioManager.PlaySound(AudioManager.Instance().returned, 1f);
        PutBackInTray(go);
    }

    /// <summary>
    /// The dragged piece goes back to its place and size in the tray, and its highlights go.
    /// </summary>
    private void PutBackInTray(GameObject go)
    {
        Block blockMono = go.GetComponent<Block>();
        iTween.Stop(go);
        if (blockMono)
        {
            RemoveDragHighlights(blockMono);
            blockMono.SetChildNormalState();
        }
        go.transform.localScale = localScaleOriginal;
        go.transform.position = localPosOriginal;
    }

    /// <summary>
    /// The piece goes onto the board; full lines clear and the score, hats, level bar, quests
    /// and the save follow.
    /// </summary>
    private void PlaceBlock(GameObject go)
    {
        Block blockMono = go.GetComponent<Block>();
        AudioManager.PlaySound(AudioManager.Instance().drop, 1f);
        iTween.Stop(go);
        blockMono.SetChildNormalState();

        int tilePoints = blockMono.getPointScored();
        boardMono.PlaceSelectedBlockInPosition(go);
        int cleared;
        boardMono.SetSelectedBlock(go, out cleared);
        int points = tilePoints + cleared;

        lastPointsScored = pointsScored;
        if (numCombo > 0)
        {
            timeLastClear = Time.time;
            // The marks of the cleared lines stay until the clear animation is nearly over.
            Invoke("HideAllCanClearHighlights", Mathf.Max(0f, Board.waitTime - 0.3f));
        }
        else
        {
            // Nothing else resets the streak of consecutive clears.
            boardMono.streak = 0;
            HideAllCanClearHighlights();
        }
        lastRowsBlock = null;
        lastColsBlock = null;

        if (!isTutorial)
        {
            ShowPointsScored(points, go.transform.position);

            if (gameMode != GameMode.DailyMode)
            {
                Statistics.AddTotalPoint(points);

                // +1000 điểm -> cộng hat
                int currentNumber = pointsScored / 1000;
                if (currentNumber > 0 && currentNumber > currentNumHatAdded)
                {
                    int diff = currentNumber - currentNumHatAdded;
                    currentNumHatAdded = currentNumber;
                    StartCoroutine(RunAnimationAddMagicHat(diff, .5f));
                }

                if (VersionConfig.DAILY_MODE && pointsScored >= 1100)
                    DailyModeButton.UnlockDailyMode();

                CheckBeatHighScore();

                if (ProgressBarManager.instance)
                    ProgressBarManager.instance.AddProgressbarValue(points);
                if (CanvasMainGame.instance)
                    CanvasMainGame.instance.UpdateValueProgressBar(pointsScored);
            }

            // Clearing the whole board awards one hat.
            if (numCombo > 0 && boardMono.CheckIsAllCleared())
                StartCoroutine(RunAnimationAddMagicHat(1, .5f));
        }

        blockListMono.RemoveBlock(go);
        // Saved after the piece left the tray (and the tray refilled).
        SaveGameProgress(GameProgress1010.GetGameProgress(this));
        boardMono.UpdateCanFill();

        if (gameMode == GameMode.DailyMode && !isTutorial && CountIceTiles() == 0)
            StartCoroutine(DailyModeWon(Board.waitTime + 0.5f));

        if (isTutorial && numCombo > 0)
            OnTutorialStepDone();
    }

    private void CheckBeatHighScore()
    {
        int best = GetBestScore();
        if (pointsScored > best && !isBeatHighScore)
        {
            isBeatHighScore = true;
            // The celebration is only for beating an earlier score.
            if (best > 0)
            {
                AudioManager.PlaySound(AudioManager.Instance().explosionBeatHighScore, 1f);
                if (particleNewBestPrefab)
                {
                    particleNewBest = Instantiate(particleNewBestPrefab);
                    if (textPointsScored)
                        particleNewBest.transform.position = textPointsScored.transform.position;
                    Destroy(particleNewBest, 2f);
                }
            }
        }
        if (isBeatHighScore && textBestScore)
            textBestScore.text = pointsScored.ToString();
    }

    private int CountIceTiles()
    {
        int count = 0;
        GameObject[,] fill = boardMono.matrixFill;
        for (int i = 0; i < fill.GetLength(0); i++)
            for (int j = 0; j < fill.GetLength(1); j++)
                if (fill[i, j] && fill[i, j].tag == "TileIce")
                    count++;
        return count;
    }

    private IEnumerator DailyModeWon(float delay)
    {
        gameState = GameState.GameOver;
        yield return new WaitForSeconds(delay);
        AudioManager.PlaySound(AudioManager.Instance().iceClearedAll, 1f);
        Instantiate(GlobalServices.shareInstance.canvasDailyWonPrefab);
        GlobalServices.shareInstance.LogFinishOneGame(gameData.isHex, gameMode);
    }

    /// <summary>
    /// Seconds until the running line clear has finished; 0 or less when none runs.
    /// </summary>
    public float GetTimeToWaitAfterClearRowsAndCols()
    {
        return timeLastClear + Board.waitTime - Time.time;
    }

    // ---------- Items ----------
    private void UseItemOnBlock(GameObject go)
    {
        Block blockMono = go.GetComponent<Block>();
        if (isTutorial && go != tutorialBlock) return;

        if (canDeleteBlock)
        {
            blockListMono.HideHintItem(ItemType.Destroy, 0.2f);
            blockListMono.DeleteBlock(go);
            // BlockList holds input while the piece spins away (0.75 s) and does not release it.
            StartCoroutine(EndEffectWhenRemoved(go));
            if (!isTutorial)
            {
                Statistics.AddNumDelete(1);
                GlobalServices.shareInstance.CheckUnlockNewQuest(QuestData.QuestType.DeleteBlock);
            }
            FinishItem();
        }
        else if (canMakeBlockSmall)
        {
            blockListMono.ReplaceBlockWithSmallBlockV2(go);
            if (!isTutorial)
            {
                Statistics.AddNumChangeBlock(1);
                GlobalServices.shareInstance.CheckUnlockNewQuest(QuestData.QuestType.ChangeBlock);
            }
            FinishItem();
        }
        else if (canRotateBlock)
        {
            // Turns are charged once, when the item ends (ItemManager.CheckAnyRotated).
            blockListMono.RotateBlockWithoutCheckValid(go);
            if (isTutorial)
            {
                // Once the piece is turned to fit, the item ends at no cost.
                if (blockMono.rotateDegree == 90)
                    StartCoroutine(FinishTutorialRotate(0.35f));
            }
            else if (ItemManager.instance)
            {
                ItemManager.instance.numOfRotated++;
                Statistics.AddNumRotate(1);
                GlobalServices.shareInstance.CheckUnlockNewQuest(QuestData.QuestType.RotateBlock);
            }
        }
    }

    private IEnumerator EndEffectWhenRemoved(GameObject block)
    {
        while (block && blockListMono.listBlocks.Contains(block))
            yield return null;
        isRunningEffect = false;
        if (!isTutorial)
            CheckGameOver();
    }

    private void FinishItem()
    {
        canDeleteBlock = false;
        canMakeBlockSmall = false;
        canRotateBlock = false;
        if (ItemManager.instance)
        {
            ItemManager.instance.SubtractStarAndResetToDefault();
            if (isTutorial)
                ItemManager.instance.DisableAllItemExcept(ItemType.None);
        }
        UpdateNumMagicHatText(false);
    }

    private IEnumerator FinishTutorialRotate(float delay)
    {
        // Waits for the turn, whose end shows the item marks again.
        yield return new WaitForSeconds(delay);
        if (ItemManager.instance)
            ItemManager.instance.numOfRotated = 0;
        blockListMono.HideHintItem(ItemType.RotateBlock, 0.2f);
        FinishItem();
    }

    // ---------- Points / combo effects ----------
    private void ShowPointsScored(int points, Vector3 blockPos)
    {
        // The daily board has no score.
        if (gameMode == GameMode.DailyMode) return;

        pointsScored += points;

        if (textPointsAdd)
        {
            textPointsAdd.text = "+" + points;
            textPointsAdd.gameObject.SetActive(true);

            Vector3 pointsPos = blockPos;
            // The popup x stays 1.5 units inside each screen edge so the text is not cut off.
            float halfWidth = Utilities.OrthographicBounds().size.x * 0.5f - 1.5f;
            pointsPos.x = Mathf.Clamp(pointsPos.x, -halfWidth, halfWidth);

            Transform pointsTransform = textPointsAdd.transform;
            pointsTransform.DOKill(false);
            pointsTransform.position = Camera.main.WorldToScreenPoint(pointsPos);
            textPointsAdd.DOFade(1f, 0.2f);

            Sequence pointsSeq = DOTween.Sequence();
            pointsSeq.Append(pointsTransform.DOMove(pointsTransform.position + new Vector3(0f, 120f), 0.4f).SetEase(Ease.OutExpo))
                     .AppendInterval(0.3f)
                     .Append(textPointsAdd.DOFade(0f, 0.3f))
                     .AppendCallback(() => textPointsAdd.gameObject.SetActive(false));
            pointsSeq.Play();

            // The combo banner: Board sets numCombo to the number of cleared lines.
            if (comboMessage != null && comboImages != null && numCombo >= 2)
            {
                int combo = Mathf.Min(numCombo, 5);
                Sprite[] sprites = comboImages[combo - 2];
                if (sprites != null && sprites.Length > 0)
                {
                    comboMessage.gameObject.SetActive(true);
                    comboMessage.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
                    Transform comboTransform = comboMessage.transform;
                    Vector3 comboPos = pointsPos;
                    comboPos.y += 0.5f;
                    comboTransform.position = Camera.main.WorldToScreenPoint(comboPos);
                    comboTransform.localScale = Vector3.zero;
                    comboMessage.DOFade(1f, 0.2f);

                    Sequence comboSeq = DOTween.Sequence();
                    comboSeq.Append(comboTransform.DOScale(1.3f, 0.15f).SetEase(Ease.OutBack))
                            .Append(comboTransform.DOScale(1f, 0.15f).SetEase(Ease.OutBack))
                            .AppendInterval(0.6f)
                            .Append(comboMessage.DOFade(0f, 0.3f))
                            .AppendCallback(() => comboMessage.gameObject.SetActive(false));
                    comboSeq.Play();

                    if (particleSystemCombo)
                    {
                        particleSystemCombo.transform.position = comboPos;
                        particleSystemCombo.Play();
                    }
                }
            }
        }

        pointsAnimDuration = 0.5f;
        if (textPointsScored)
            StartCoroutine(Utilities.CoroutineIncreasePoint(textPointsScored, pointsAnimDuration, lastPointsScored, pointsScored, false));
    }

    // ---------- No moves / continue ----------
    public void NoMovesAndAskToContinue()
    {
        AudioManager.PlaySound(AudioManager.Instance().outOfMove, 1f);

        // The daily board ends at once.
        if (gameMode == GameMode.DailyMode)
        {
            GameOver(false, true, true);
            return;
        }

        canvasGameOver = Instantiate(canvasGameOverContinuePrefab);
        CanvasGameOverContinue pop = canvasGameOver.GetComponent<CanvasGameOverContinue>();
        pop.useHat = gameData.numMagicHat >= FirebaseRemoteConfig.numStarToUse;
    }

    /// <summary>
    /// A continue: a 4x4 area of the board is cleared (free first continue, rewarded video).
    /// The continue buttons set isRunningEffect; Board.RemoveRandom4x4Square clears it and saves.
    /// </summary>
    public void ContinueGameWithoutUseStar()
    {
        gameState = GameState.Playing;
        isRunningEffect = true;
        ReturnBlockToOriginal();
        DisableBlockHint();
        StartCoroutine(ContinueEffect());
    }

    /// <summary>
    /// A continue paid with stars (hats).
    /// </summary>
    public void AutoUseStarsToContinueGame()
    {
        GlobalServices.shareInstance.SubtractMagicHats(CanvasGameOver.numStarToUse);
        UpdateNumMagicHatText(false);
        ContinueGameWithoutUseStar();
    }

    /// <summary>
    /// The 4x4 area with the most filled cells (ties at random), kept inside the board.
    /// </summary>
    private Vector2 FindContinueArea()
    {
        GameObject[,] fill = boardMono.matrixFill;
        int maxX = Mathf.Max(0, fill.GetLength(0) - 4);
        int maxY = Mathf.Max(0, fill.GetLength(1) - 4);
        int best = -1;
        List<Vector2> candidates = new List<Vector2>();
        for (int x = 0; x <= maxX; x++)
        {
            for (int y = 0; y <= maxY; y++)
            {
                int count = 0;
                for (int i = x; i < Mathf.Min(x + 4, fill.GetLength(0)); i++)
                    for (int j = y; j < Mathf.Min(y + 4, fill.GetLength(1)); j++)
                        if (fill[i, j]) count++;
                if (count > best)
                {
                    best = count;
                    candidates.Clear();
                }
                if (count == best)
                    candidates.Add(new Vector2(x, y));
            }
        }
        return candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }

    private IEnumerator ContinueEffect()
    {
        Vector2 area = FindContinueArea();
        int x = (int)area.x;
        int y = (int)area.y;

        // A highlight runs over the board and stops on the area that is cleared.
        GameObject square = null;
        if (square4x4Prefab)
        {
            square = Instantiate(square4x4Prefab);
            square.transform.SetParent(board.transform);
        }

        List<Vector2> path = boardMono.FindPath(area, area);
        float step = 0.06f;
        foreach (Vector2 p in path)
        {
            boardMono.ScaleUp((int)p.x, (int)p.y);
            if (square)
            {
                Vector3 a = boardMono.matrix[Mathf.Min((int)p.x, boardMono.matrix.GetLength(0) - 1), Mathf.Min((int)p.y, boardMono.matrix.GetLength(1) - 1)].transform.position;
                square.transform.position = a + new Vector3(Board.tileWidth * 1.5f, -Board.tileHeight * 1.5f);
            }
            AudioManager.PlaySound(AudioManager.Instance().touch, 0.5f);
            yield return new WaitForSeconds(step);
        }
        boardMono.ScaleUp(x, y);
        yield return new WaitForSeconds(0.3f);
        boardMono.ScaleDownAllScaled();
        if (square)
        {
            Square4x4 square4x4 = square.GetComponent<Square4x4>();
            if (square4x4) square4x4.AnimFadeOut();
            else Destroy(square);
        }
        yield return new WaitForSeconds(0.1f);

        // Clears isRunningEffect and saves when its fade ends (1.15 s).
        boardMono.RemoveRandom4x4Square(x, y);

        yield return new WaitForSeconds(1.3f);
        CheckGameOver();
    }

    private void UsingMagicHat(GameObject blockObj)
    {
        AudioManager.PlaySound(AudioManager.Instance().useMagicHat, 1f);
        GlobalServices.shareInstance.SubtractMagicHats(1);
        UpdateNumMagicHatText();

        if (particleMagicHatApply)
            particleMagicHatApply.GetComponent<ParticleSystem>().Play();
        blockListMono.ReplaceBlockWithSmallBlock(blockObj);
        Statistics.AddNumChangeBlock(1);
        GlobalServices.shareInstance.CheckUnlockNewQuest(QuestData.QuestType.ChangeBlock);
        SaveGameProgress(GameProgress1010.GetGameProgress(this));
        GPG_CloudSaveSystem.Instance.SaveToCloud();
    }

    public void DisableBlockHint()
    {
        hintTime = 0f;
        DestroyHintTiles(hintTiles);
        hintTiles = null;
        if (blockHint && isShowHint)
        {
            blockHint.GetComponent<Block>().StopRunHintAnimation(blockHintScale);
            if (gameMode == GameMode.Normal)
                blockListMono.HideRotateHint();
        }
        isShowHint = false;
    }

    private IEnumerator RunAnimationAddMagicHat(int numHat, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // A popup still on its way to the hat lands first, as panelNumHatAdd holds one at a time.
        while (panelNumHatAdd) yield return null;
        GameObject panelNumHatAddPrefab = Resources.Load<GameObject>("Prefab/PopupMagicHatAdd");
        // Input is held until the hat has flown to the counter.
        isRunningAddMagicHatEffect = true;
        AudioManager.PlaySound(AudioManager.Instance().collapseLevel3_2[0], 1f);
        panelNumHatAdd = Instantiate(panelNumHatAddPrefab);
        MagicHatAdd magicHatAdd = panelNumHatAdd.GetComponent<MagicHatAdd>();
        if (magicHatAdd && magicHatAdd.textNumHat)
            magicHatAdd.textNumHat.text = "+" + numHat;
        pendingHats = numHat;
    }

    public void DidRunAnimationAddMagicHat()
    {
        if (!panelNumHatAdd) return;
        AudioManager.PlaySound(AudioManager.Instance().newMagicHat, 1f);

        Vector3 target = magicHat.transform.position;
        int numHat = Mathf.Max(1, pendingHats);
        pendingHats = 0;

        // The hat is counted when its flight ends, and that clears the input freeze.
        panelNumHatAdd.transform.DOMove(target, 0.7f).OnComplete(() =>
        {
            Destroy(panelNumHatAdd);
            GlobalServices.shareInstance.AddMagicHats(numHat);
            UpdateNumMagicHatText(true);

            particleMagicHatAdd.GetComponent<ParticleSystem>().Play();
            animationMagicHatHalo.Play("ShowHalo", -1, 0f);

            isRunningAddMagicHatEffect = false;
        });
        panelNumHatAdd.transform.DOScale(Vector3.one * 0.1f, 0.4f).SetDelay(0.3f);
    }

    /// <summary>
    /// After the level-completed panel: its reward stars fly from the given points to the star
    /// counter (the hats are already added), then the new level's block upgrade is checked.
    /// </summary>
    public void ShowEffectStar(Transform[] positions)
    {
        if (positions == null || positions.Length == 0 || !transformStar)
        {
            UpdateNumMagicHatText(true);
            return;
        }

        int remaining = positions.Length;
        for (int i = 0; i < positions.Length; i++)
        {
            if (!positions[i])
            {
                remaining--;
                continue;
            }

            GameObject starObj = ObjectPooler.instance.SpawnFromPool("star");
            Star star = starObj.GetComponent<Star>();
            starObj.transform.position = positions[i].position;
            starObj.transform.localScale = Vector3.one;

            Vector3 target = transformStar.position;
            Vector3 mid = starObj.transform.position + (starObj.transform.position - target).normalized;
            mid.z = 0;

            Utilities.AnimateStarMoveTo(starObj, target, mid, 1f + i * 0.1f, 0.1f * i, () =>
            {
                if (star) star.ShowEffect(false);
            }, () =>
            {
                if (star && starObj.activeSelf) star.StartCoroutine(star.HidingStar());
                PlayStarCollisionSound();
                PlayParticleStarHolder();
                remaining--;
                if (remaining <= 0)
                {
                    UpdateNumMagicHatText(true);
                    if (ProgressBarManager.instance)
                        QuestData.CheckUnlockNewBlock(ProgressBarManager.instance.GetCurrentLevel());
                }
            });
        }

        if (remaining <= 0)
            UpdateNumMagicHatText(true);
    }

    /// <summary>
    /// A panel opens over the game: a piece being dragged goes back to the tray.
    /// </summary>
    public void ReturnBlockToOriginal()
    {
        if (gameObjectToDrag)
            PutBackInTray(gameObjectToDrag);
        insideMagicHat = false;
        gameObjectToDrag = null;
        draggingMode = false;
    }

    public void CheckGameOver()
    {
        if (isTutorial) return;
        // Only while playing, so a second GameOverEffect cannot start while one runs.
        if (gameState != GameState.Playing) return;

        boardMono.UpdateCanFill();
        blockHint = boardMono.CheckGameOver();
        if (!blockHint)
            StartCoroutine(GameOverEffect());
    }

    private IEnumerator GameOverEffect()
    {
        // GameOver holds input during the fade; the state is Playing again before the continue
        // offer, so a continue can resume play.
        gameState = GameState.GameOver;
        DisableBlockHint();
        float waitTime = boardMono.FadeOutAllBoard();
        yield return new WaitForSeconds(waitTime);

        gameState = GameState.Playing;
        NoMovesAndAskToContinue();
        yield return new WaitForSeconds(0.5f);

        boardMono.FadeInAllBoard();
        yield return null;
    }

    // ---------- Tutorial ----------
    private void StartTutorial()
    {
        tutorialStarted = false;
        boardMono.InitBoard(null);
        if (ItemManager.instance)
            ItemManager.instance.DisableAllItemExcept(ItemType.None);
        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Tutorial 1010", string.Empty);

        // Its pages come first; the guided steps start when it calls ShowAll.
        Instantiate(GlobalServices.shareInstance.tutorialNewControllerPrefab.gameObject);
    }

    /// <summary>
    /// The overlay closes only if its second page is finished with a step other than 0
    /// (TutorialNewController.FinishCurrentTutorial), so while it shows, stepTutorial tells its
    /// pages apart: 0 on the first page, 1 on the second.
    /// </summary>
    private void UpdateTutorialOverlayStep()
    {
        TutorialNewController overlay = TutorialNewController.instance;
        if (!overlay || !overlay.tutorial2Prefab) return;

        bool secondPage = false;
        foreach (Transform child in overlay.transform)
        {
            if (child.gameObject.activeSelf && child.name.StartsWith(overlay.tutorial2Prefab.name))
                secondPage = true;
        }
        stepTutorial = secondPage ? 1 : 0;
    }

    public void HideAll()
    {
        SetGameActive(false);
    }

    public void ShowAll()
    {
        SetGameActive(true);

        if (isTutorial && !tutorialStarted)
        {
            tutorialStarted = true;
            StartTutorialStep(0);
        }
    }

    private void SetGameActive(bool active)
    {
        board.SetActive(active);
        blockList.SetActive(active);
        if (listUIHideInTutorial != null)
            foreach (GameObject ui in listUIHideInTutorial)
                if (ui) ui.SetActive(active);
    }

    // The anchor (top-left cell) each exercise wants the piece at.
    private Vector2 GetTutorialTarget(int step)
    {
        switch (step)
        {
            case 0: return new Vector2(4, 4);
            case 1: return new Vector2(3, 4);
            case 2: return new Vector2(3, 3);
            default: return new Vector2(4, 4);
        }
    }

    /// <summary>
    /// The tray of an exercise; the piece to use is in the middle. Step 0: a 2-long bar for the
    /// row gap; step 1: a 3-long bar across three columns; step 2: a corner turned the wrong way
    /// (rotate item); step 3: a 2x2 square for a one-cell hole (make-smaller item).
    /// </summary>
    private BlockData[] GetTutorialTray(int step)
    {
        int[,] main;
        switch (step)
        {
            case 0:
                main = new int[,] { { 1 }, { 1 } };
                break;
            case 1:
                main = new int[,] { { 1 }, { 1 }, { 1 } };
                break;
            case 2:
                // One clockwise turn gives { { 1, 1 }, { 0, 1 } }, the shape of the hole.
                main = new int[,] { { 0, 1 }, { 1, 1 } };
                break;
            default:
                main = new int[,] { { 1, 1 }, { 1, 1 } };
                break;
        }

        return new BlockData[] {
            MakeBlockData(new int[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } }, 3),
            MakeBlockData(main, 0),
            MakeBlockData(new int[,] { { 1, 1, 1 }, { 1, 0, 0 }, { 1, 0, 0 } }, 5)
        };
    }

    private static BlockData MakeBlockData(int[,] matrix, int color)
    {
        BlockData data = new BlockData();
        data.matrix = matrix;
        data.blockColor = color;
        data.starCount = 0;
        data.matrixStar = new int[matrix.GetLength(0), matrix.GetLength(1)];
        return data;
    }

    private void StartTutorialStep(int step)
    {
        stepTutorial = step;
        gameState = GameState.Playing;
        canDeleteBlock = canMakeBlockSmall = canRotateBlock = false;
        RemoveTutorialHints();
        HideTutorialHand();

        // Board builds the exercise's layout from stepTutorial.
        if (step > 0)
        {
            boardMono.Reset();
            boardMono.InitBoard(null);
        }

        blockListMono.ClearListBlocks();
        blockListMono.RandomBlocks(GetTutorialTray(step));
        tutorialBlock = (GameObject)blockListMono.listBlocks[1];
        for (int i = 0; i < blockListMono.listBlocks.Count; i++)
        {
            if (i != 1)
                ((GameObject)blockListMono.listBlocks[i]).GetComponent<Block>().UpdateCanFillStatus(false);
        }

        Vector2[] hintPos = step == 0 ? TutorialData.listHintPosTut1
            : step == 1 ? TutorialData.listHintPosTut2
            : step == 2 ? TutorialData.listHintPosTut3
            : TutorialData.listHintPosTut4;
        tutorialHintTiles = boardMono.RunHint2(tutorialBlock, hintPos);

        if (textTutorial)
        {
            // Step 2 is the rotate exercise and step 3 the make-smaller one.
            int descIdx = step == 2 ? 3 : step == 3 ? 2 : step;
            textTutorial.gameObject.SetActive(true);
            textTutorial.text = TutorialData.listTutorialDescriptions[descIdx];
        }

        if (ItemManager.instance)
        {
            ItemType item = step == 2 ? ItemType.RotateBlock : step == 3 ? ItemType.MakeBlockSmall : ItemType.None;
            ItemManager.instance.DisableAllItemExcept(item);
        }

        // The hand waits for the tray to settle.
        StartCoroutine(ShowTutorialHandAfter(0.6f));
    }

    private IEnumerator ShowTutorialHandAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowTutorialHandForStep();
    }

    private void ShowTutorialHandForStep()
    {
        if (!isTutorial || !tutorialStarted || !tutorialBlock) return;

        HideTutorialHand();
        bool needsItem = (stepTutorial == 2 && tutorialBlock.GetComponent<Block>().rotateDegree != 90)
            || (stepTutorial == 3 && !tutorialBlock.GetComponent<Block>().IsSmallBlock());
        if (needsItem && ItemManager.instance && ItemManager.instance.items.Count >= 3 && !canRotateBlock && !canMakeBlockSmall)
        {
            ButtonItem button = ItemManager.instance.items[stepTutorial == 2 ? 2 : 1];
            ShowTutorialHand2(button.transform.position);
        }
        else if (needsItem)
        {
            ShowTutorialHand2(tutorialBlock.transform.position);
        }
        else
        {
            Vector2 target = GetTutorialTarget(stepTutorial);
            ShowTutorialHand(tutorialBlock.transform.position, boardMono.matrix[(int)target.x, (int)target.y].transform.position);
        }
    }

    private void RemoveTutorialHints()
    {
        DestroyHintTiles(tutorialHintTiles);
        tutorialHintTiles = null;
    }

    /// <summary>
    /// The outline tiles of Board.RunHint / RunHint2 go, with their fades.
    /// </summary>
    private static void DestroyHintTiles(List<GameObject> tiles)
    {
        if (tiles == null) return;
        foreach (GameObject tile in tiles)
        {
            if (tile)
            {
                tile.GetComponent<SpriteRenderer>().DOKill(false);
                Destroy(tile);
            }
        }
    }

    private void OnTutorialStepDone()
    {
        RemoveTutorialHints();
        HideTutorialHand();
        if (textTutorial)
            textTutorial.text = TutorialData.praises[UnityEngine.Random.Range(0, TutorialData.praises.Length)];
        AudioManager.PlaySound(AudioManager.Instance().yay, 1f);
        StartCoroutine(NextTutorialStep(Board.waitTime + 1f));
    }

    private IEnumerator NextTutorialStep(float delay)
    {
        gameState = GameState.Pause;
        yield return new WaitForSeconds(delay);
        if (stepTutorial < 3)
            StartTutorialStep(stepTutorial + 1);
        else
            EndTutorial();
    }

    /// <summary>
    /// The last exercise is done: the "ShowTutorial" key is written (the next start opens the
    /// main menu) and a Classic game starts, or the menu opens again when it asked for the
    /// tutorial.
    /// </summary>
    private void EndTutorial()
    {
        if (!PlayerPrefs.HasKey("ShowTutorial"))
            TutorialController.EnableShowTutorial();
        PlayerPrefs.SetInt("ShowTutorial", 1);

        RemoveTutorialHints();
        HideTutorialHand();
        if (textTutorial)
            textTutorial.gameObject.SetActive(false);
        stepTutorial = 0;
        tutorialBlock = null;

        if (GlobalServices.isOpeningTutorial)
        {
            GlobalServices.isOpeningTutorial = false;
            isTutorial = false;
            gameState = GameState.Pause;
            SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
            return;
        }

        isTutorial = false;
        if (ItemManager.instance)
            ItemManager.instance.EnableAllItem();

        boardMono.Reset();
        boardMono.InitBoard(null);
        blockListMono.Reset();
        boardMono.UpdateCanFill();

        pointsScored = 0;
        currentNumHatAdded = 0;
        UpdatePointsScoredText();
        UpdateBestScoreText();
        UpdateNumMagicHatText();
        if (CanvasMainGame.instance)
            CanvasMainGame.instance.InitProgressBarValue(0);

        gameState = GameState.Playing;
        GlobalServices.shareInstance.LogPlayOneGame(gameData.isHex, gameMode);
    }

    // ---------- Application events ----------
    private void OnApplicationQuit()
    {
        if (gameData != null && gameData.isAdmobEnable && gameData.isAdmobEnableTemp &&
            UnityEngine.Random.Range(1, 101) <= FirebaseRemoteConfig.intersSplashAdsPercent)
        {
            GoogleMobileAdsDemoScript admob = GlobalServices.shareInstance.admob;
            admob.ShowInterstitial();
        }
        // The board is saved after each move; the level bar's points are saved here.
        if (ProgressBarManager.instance)
            ProgressBarManager.instance.SaveProgressbarValue();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && ProgressBarManager.instance)
            ProgressBarManager.instance.SaveProgressbarValue();
        // On resume, a drag cut off by the pause is undone so the block is not left floating.
        if (!pauseStatus && gameObjectToDrag)
            ReturnBlockToOriginal();
    }

    // ---------- OnDestroy clean ----------
    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
