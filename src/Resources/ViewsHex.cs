using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hex game scene (VersionConfig.SCENE_GAME_HEX_NAME): its camera, the game root with
/// GameControllerHex, board, tray, magic hat and HUD, the level bar that the game-over screen
/// resets, and the prefabs the hex game loads. CanvasPause, CanvasGameOver and CanvasBuyMagicHat
/// are shared with the square game, so they carry every field and handler both games use.
/// </summary>
public static partial class Views
{
    // Orthographic camera of the game scenes: 10 world units high, 5.625 wide on 1080x1920.
    const float GameCameraSize = 5f;
    static float GameViewWidth => Screen.width / (float)Screen.height * GameCameraSize * 2f;

    // Board: a rect 4.5 high gives tiles 4.5 / 6.75 = 0.667 high and 0.577 wide, so the nine
    // tiles of the widest row (5.2) fit the screen width. Centred above the tray.
    const float HexBoardY = 0.8f;
    const float HexBoardHeight = 4.5f;
    const float HexBoardWidth = 5.2f;

    // Tray: BlockListHex scales its blocks to trayHeight / (5 tile heights) and spreads the slots
    // over the camera's full width, in its own local space (so it sits at x = 0, unscaled).
    const float HexTrayY = -3.4f;
    const float HexTrayHeight = 2f;

    // Magic hat, top right above the board; a block dropped inside hatBounds uses a hat.
    static readonly Vector3 HexHatPosition = new Vector3(1.9f, 3.95f, 0f);
    static readonly Vector2 HexHatBoundsSize = new Vector2(1.3f, 1.1f);

    public const string HexBlockPrefabPath = "Prefab/Hex/BlockHex";
    public const string HexTilePrefabPath = "Prefab/Hex/TileHex";
    public const string HexBombPrefabPath = "Prefab/Hex/Bomb";

    static partial void RegisterHex()
    {
        var scene = VersionConfig.SCENE_GAME_HEX_NAME;
        SceneRoot(scene, "Main Camera", BuildGameCamera);
        SceneRoot(scene, "ProgressBarManager", BuildLevelProgressBar);
        SceneRoot(scene, "GameHex", BuildGameHex);

        // Prefab fields of the hex game (no Resources path in the code).
        Prefab(HexTilePrefabPath, BuildHexTile);
        Prefab(HexBlockPrefabPath, BuildHexBlock);
        Prefab(HexBombPrefabPath, BuildHexBomb);

        // Loaded by GameControllerHex.Start (shared with the square game where marked).
        Prefab("Prefab/CanvasPause", BuildCanvasPause);                 // shared
        Prefab("Prefab/CanvasBuyMagicHat", BuildCanvasBuyMagicHat);     // shared
        Prefab("Prefab/CanvasGameOver", () => BuildCanvasGameOver(true));  // the square game's
        Prefab("Prefab/Hex/CanvasGameOver", () => BuildCanvasGameOver(false));
        Prefab("Prefab/CanvasMagicHatTutorial", BuildCanvasMagicHatTutorial);
        Prefab("Prefab/CanvasGameOverUseHat", () => BuildCanvasGameOverContinue("CanvasGameOverUseHat", true));
        Prefab("Prefab/CanvasGameOverWatchVideo", () => BuildCanvasGameOverContinue("CanvasGameOverWatchVideo", false));
        Prefab("Prefab/PopupMagicHatAdd", BuildPopupMagicHatAdd);
        // GlobalServices.canvasTutorialPrefab (ViewsLoader loads it from this path).
        Prefab("Prefab/CanvasTutorialPrefab", BuildCanvasTutorial);
    }

    // ------------------------------------------------------------------------------------------
    //  Scene roots
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// The orthographic camera of a game scene, tagged MainCamera, looking at the origin.
    /// </summary>
    static GameObject BuildGameCamera()
    {
        var go = ViewKit.Child(null, "Main Camera");
        ViewKit.AddCamera(go, GameCameraSize);
        go.transform.position = new Vector3(0f, 0f, -10f);
        return go;
    }

    /// <summary>
    /// The level bar: ProgressBarManager (the src subclass) with its JALBEVIK.ProgressBar, whose
    /// onComplete calls OnProgressBarComplete (the level-completed panel), dot particles and glow.
    /// CanvasGameOver and CanvasPause read ProgressBarManager.instance in both games.
    /// </summary>
    static GameObject BuildLevelProgressBar()
    {
        var canvas = ViewKit.NewCanvas("ProgressBarManager", RenderMode.ScreenSpaceOverlay, 1);
        var go = canvas.gameObject;

        var barGo = ViewKit.Child(go, "ProgressBar", true);
        barGo.transform.localPosition = new Vector3(0f, 760f, 0f);
        var filler = ViewKit.AddImage(barGo, "ImgFiller");
        filler.type = Image.Type.Filled;
        ViewKit.Add<Coffee.UIExtensions.UIShiny>(filler.gameObject);
        var currentLevel = ViewKit.AddText(barGo, "TextCurrentLevel", "");
        var nextLevel = ViewKit.AddText(barGo, "TextNextLevel", "");
        var glow = ViewKit.AddImage(barGo, "ImgGlow");
        glow.color = new Color(1f, 1f, 1f, 0f);
        var dot = ViewKit.AddParticles(barGo, "ParticleDot");

        // The bar's OnEnable needs its filler, so it is added after its children.
        var bar = ViewKit.Add<JALBEVIK.ProgressBar>(barGo);
        bar.ProgressSpeed = 1f;
        bar.imgFiller = filler;
        ViewKit.SetSerialized(bar, "txtCurrentLevel", currentLevel);
        ViewKit.SetSerialized(bar, "txtNextLevel", nextLevel);

        var manager = ViewKit.Add<global::ProgressBarManager>(go);
        manager.progressBar = bar;
        manager.particleDot = dot;
        manager.imgGlow = glow;

        var onComplete = new JALBEVIK.OnCompleteEvent();
        onComplete.AddPersistentListener(manager, "OnProgressBarComplete");
        ViewKit.SetSerialized(bar, "onComplete", onComplete);
        return go;
    }

    /// <summary>
    /// The hex game: board, tray, magic hat, hand, particles and the HUD canvas, with
    /// GameControllerHex on the last child so that BoardHex and BlockListHex start first
    /// (BlockListHex.Start creates the list that GameControllerHex.Start fills).
    /// </summary>
    static GameObject BuildGameHex()
    {
        var root = ViewKit.Child(null, "GameHex");
        var tilePrefab = Utilities.LoadPrefab(HexTilePrefabPath);
        var blockPrefab = Utilities.LoadPrefab(HexBlockPrefabPath);

        // Board background art, hidden when the colour background is used.
        var boardUI = ViewKit.Child(root, "BoardUI");
        ViewKit.AddSprite(boardUI);
        boardUI.transform.position = new Vector3(0f, HexBoardY, 0f);

        var board = ViewKit.Child(root, "Board", true);
        board.transform.position = new Vector3(0f, HexBoardY, 0f);
        ((RectTransform)board.transform).sizeDelta = new Vector2(HexBoardWidth, HexBoardHeight);
        var boardHex = ViewKit.Add<BoardHex>(board);
        boardHex.tilePrefab = tilePrefab;

        var blockList = ViewKit.Child(root, "BlockList", true);
        blockList.transform.position = new Vector3(0f, HexTrayY, 0f);
        ((RectTransform)blockList.transform).sizeDelta = new Vector2(GameViewWidth, HexTrayHeight);
        var blockListHex = ViewKit.Add<BlockListHex>(blockList);
        blockListHex.blockPrefab = blockPrefab;
        blockListHex.tilePrefab = tilePrefab;

        // Magic hat with its drop zone, wand, particles and halo.
        var magicHat = ViewKit.Child(root, "MagicHat");
        magicHat.transform.position = HexHatPosition;
        ViewKit.AddSprite(magicHat);
        var hatBounds = ViewKit.Child(magicHat, "HatBounds");
        ViewKit.AddBox2D(hatBounds, HexHatBoundsSize);
        var magicWandParent = ViewKit.Child(magicHat, "MagicWandParent");
        ViewKit.AddSprite(ViewKit.Child(magicWandParent, "MagicWand"));
        var particleApply = ViewKit.AddParticles(magicHat, "ParticleMagicHatApply");
        var particleAdd = ViewKit.AddParticles(magicHat, "ParticleMagicHatAdd");
        var halo = ViewKit.Child(magicHat, "Halo");
        ViewKit.AddSprite(halo);
        var haloAnimator = ViewKit.AddAnimator(halo, "ShowHalo", 1f, false);

        var tutorialHand = TutorialHand(root);

        var particleCombo = ViewKit.AddParticles(root, "ParticleCombo");

        // HUD: a screen-space overlay.
        var mainCanvas = ViewKit.NewCanvas("MainCanvas", RenderMode.ScreenSpaceOverlay, 0);
        mainCanvas.transform.SetParent(root.transform, false);
        var hud = mainCanvas.gameObject;
        var textPointsScored = ViewKit.AddText(hud, "TextPointsScored", "0");
        var textBestScore = ViewKit.AddText(hud, "TextBestScore", "0");
        var textNumMagicHat = ViewKit.AddText(hud, "TextNumMagicHat", "0");
        var textPointsAdd = ViewKit.AddText(hud, "TextPointsAdd", "");
        textPointsAdd.gameObject.SetActive(false);
        var comboMessage = ViewKit.AddImage(hud, "ComboMessage");
        comboMessage.gameObject.SetActive(false);
        var textTapRotate = ViewKit.AddText(hud, "TextTapRotate", "Tap a block to rotate it");
        textTapRotate.gameObject.SetActive(false);
        var buttonRotates = RotateButtons(hud);

        var bombPrefab = Utilities.LoadPrefab(HexBombPrefabPath);

        var controllerGo = ViewKit.Child(root, "GameControllerHex");
        var controller = ViewKit.Add<GameControllerHex>(controllerGo);
        controller.board = board;
        controller.boardUI = boardUI;
        controller.blockList = blockList;
        controller.blockPrefab = blockPrefab;
        controller.magicHat = magicHat;
        controller.hatBounds = hatBounds;
        controller.magicWandParent = magicWandParent;
        controller.particleMagicHatApply = particleApply.gameObject;
        controller.particleMagicHatAdd = particleAdd.gameObject;
        controller.animationMagicHatHalo = haloAnimator;
        controller.buttonRotates = buttonRotates;
        controller.tutorialHand = tutorialHand;
        controller.textNumMagicHat = textNumMagicHat;
        controller.textPointsAdd = textPointsAdd;
        controller.textPointsScored = textPointsScored;
        controller.textBestScore = textBestScore;
        controller.mainCanvas = mainCanvas;
        controller.bombPrefab = bombPrefab;
        controller.canvasGameOverPrefab = Utilities.LoadPrefab("Prefab/Hex/CanvasGameOver");
        controller.particleSystemCombo = particleCombo;
        controller.comboMessage = comboMessage;
        // ShowPointsScored picks index 0 or 1 of each row.
        controller.combo2Images = ViewKit.Blanks("combo2", 2);
        controller.combo3Images = ViewKit.Blanks("combo3", 2);
        controller.combo4Images = ViewKit.Blanks("combo4", 2);
        controller.combo5Images = ViewKit.Blanks("combo5", 2);
        controller.textTapRotate = textTapRotate;

        ViewKit.AddButton(hud, "ButtonPause", controller, "PauseGame");
        ViewKit.AddButton(hud, "ButtonMagicHat", controller, "ButtonMagicHat");
        ViewKit.AddButton(hud, "ButtonChangeSkin", controller, "ChangeToNextSkin");
        return root;
    }

    /// <summary>
    /// The hint hand of a game, hidden until a hint; child 0 is the hand sprite that fades.
    /// </summary>
    static GameObject TutorialHand(GameObject root)
    {
        var tutorialHand = ViewKit.Child(root, "TutorialHand");
        ViewKit.AddSprite(ViewKit.Child(tutorialHand, "Hand"));
        tutorialHand.SetActive(false);
        return tutorialHand;
    }

    /// <summary>
    /// The three hidden rotate hints of a game's HUD, moved over the tray slots by the tray (read
    /// there without a check, so all three exist) and shown in the rotate mode.
    /// </summary>
    static Button[] RotateButtons(GameObject hud)
    {
        var buttonRotates = new Button[3];
        for (int i = 0; i < buttonRotates.Length; i++)
        {
            buttonRotates[i] = ViewKit.AddButton(hud, "ButtonRotate" + i, null, null);
            buttonRotates[i].gameObject.SetActive(false);
        }
        return buttonRotates;
    }

    // ------------------------------------------------------------------------------------------
    //  Board pieces
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// A hex cell: its sprite (one world unit; BoardHex scales it to a tile), TileHex, and a
    /// Rigidbody2D left unsimulated until the tile falls off (WOOD_FALL).
    /// </summary>
    static GameObject BuildHexTile()
    {
        var go = ViewKit.Child(null, "TileHex");
        ViewKit.AddSprite(go, "Tile");
        ViewKit.Add<TileHex>(go);
        ViewKit.Add<Rigidbody2D>(go).simulated = false;
        return go;
    }

    /// <summary>
    /// A tray block: BlockHex builds its tiles from tilePrefab and sizes the BoxCollider that the
    /// touch raycast hits.
    /// </summary>
    static GameObject BuildHexBlock()
    {
        var go = ViewKit.Child(null, "BlockHex");
        var block = ViewKit.Add<BlockHex>(go);
        block.tilePrefab = Utilities.LoadPrefab(HexTilePrefabPath);
        ViewKit.AddBox(go, Vector3.one);
        return go;
    }

    /// <summary>
    /// The bomb shown on a tile: Bomb with its countdown text, and the hidden "BombWarning" child
    /// with an Animator (TileHex shows it at 3 and sets its "isExploded" bool at 0).
    /// </summary>
    static GameObject BuildHexBomb()
    {
        var go = ViewKit.Child(null, "Bomb");
        ViewKit.AddSprite(go);
        var bomb = ViewKit.Add<Bomb>(go);
        bomb.textBombCount = ViewKit.AddText(go, "TextBombCount", "9");
        AddBombWarning(go);
        return go;
    }

    /// <summary>
    /// The hidden "BombWarning" of a bomb: a sprite with a looping Animator, shown by the tile at 3.
    /// </summary>
    static void AddBombWarning(GameObject bomb)
    {
        var warning = ViewKit.Child(bomb, "BombWarning");
        ViewKit.AddSprite(warning);
        var animator = ViewKit.AddAnimator(warning, "BombWarning", 1f, true);
        animator.clips[0].loop = true;
        warning.SetActive(false);
    }

    // ------------------------------------------------------------------------------------------
    //  Popups of the hex game
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// The "+1 hat" popup over the board. Its clip plays when it appears and ends with the
    /// DidRunAnimation event, which flies it to the hat and counts the hat (and unfreezes input).
    /// </summary>
    static GameObject BuildPopupMagicHatAdd()
    {
        var go = ViewKit.Child(null, "PopupMagicHatAdd");
        go.transform.position = new Vector3(0f, HexBoardY, 0f);
        var popup = ViewKit.Add<MagicHatAdd>(go);
        var main = ViewKit.Child(go, "ImgMain");
        popup.imgMain = ViewKit.AddSprite(main);
        popup.imgMain.sortingLayerName = "TopMost";
        var bonus = ViewKit.Child(go, "ImgBonus");
        popup.imgBonus = ViewKit.AddSprite(bonus);
        popup.imgBonus.sortingLayerName = "TopMost";
        popup.textMessage = ViewKit.AddText(go, "TextMessage", "Magic Hat!");
        popup.textNumHat = ViewKit.AddText(go, "TextNumHat", "+1");
        ViewKit.AddAnimator(go, "PopupMagicHatAdd", 1f, true,
            new AnimationEvent { time = 0.1f, functionName = "AnimImageMain" },
            new AnimationEvent { time = 1f, functionName = "DidRunAnimation" });
        return go;
    }

    /// <summary>
    /// Two pages of hat help; ButtonNextPage turns to page 2, then closes.
    /// </summary>
    static GameObject BuildCanvasMagicHatTutorial()
    {
        var tutorial = ViewKit.Popup<CanvasMagicHatTutorial>("CanvasMagicHatTutorial", RenderMode.ScreenSpaceOverlay, 20, 900f, 1200f);
        var panelMain = tutorial.panelMain;
        tutorial.textPage = ViewKit.AddText(panelMain, "TextPage", "1/2");
        tutorial.textContent1 = ViewKit.AddText(panelMain, "TextContent1", "Drop a block on the magic hat to turn it into a single cell.");
        tutorial.textContent2 = ViewKit.AddText(panelMain, "TextContent2", "You win a hat every 1000 points and for clearing the board.");
        tutorial.textContent2.gameObject.SetActive(false);
        tutorial.textNumHat = ViewKit.AddText(panelMain, "TextNumHat", "x0");
        ViewKit.AddButton(panelMain, "ButtonNextPage", tutorial, "ButtonNextPage", "Next");
        return tutorial.gameObject;
    }

    /// <summary>
    /// The first-game tutorial of each mode (GlobalServices.canvasTutorialPrefab): one text and
    /// picture per GameMode value, for the hex and the square boards. ButtonOK closes it.
    /// </summary>
    static GameObject BuildCanvasTutorial()
    {
        var tutorial = ViewKit.Popup<CanvasTutorial>("CanvasTutorial", RenderMode.ScreenSpaceOverlay, 20, 900f, 1200f);
        var panelMain = tutorial.panelMain;
        tutorial.textMessage = ViewKit.AddText(panelMain, "TextMessage", "");
        tutorial.imageTutorial = ViewKit.AddImage(panelMain, "ImageTutorial");

        // Indexed by (int)GameMode: Classic, Bomb, Hard, Rotate, DailyMode, DoubleCross, None.
        string[] square =
        {
            "Drag the blocks onto the board. Fill a row or a column to clear it.",
            "Clear a bomb's line before its count reaches zero.",
            "Blocks come two at a time. Plan ahead!",
            "Tap a block to rotate it, then drag it onto the board.",
            "Clear every ice tile to win the daily challenge.",
            "Fill the lines of the cross board to clear them.",
            "",
        };
        string[] hex =
        {
            "Drag the blocks onto the board. Fill a line in any of the three directions to clear it.",
            "Clear a bomb's line before its count reaches zero.",
            "Blocks come two at a time. Plan ahead!",
            "Tap a block to turn it, then drag it onto the board.",
            "", "", "",
        };
        tutorial.listStringTutorial = square;
        tutorial.listStringTutorialHex = hex;
        tutorial.listImageTutorialSQRPrefab = ViewKit.Blanks("tutorial_square", square.Length);
        tutorial.listImageTutorialHexPrefab = ViewKit.Blanks("tutorial_hex", hex.Length);
        ViewKit.AddButton(panelMain, "ButtonOK", tutorial, "HidePanelMain", "OK");
        return tutorial.gameObject;
    }

    /// <summary>
    /// The continue offer after no moves (CanvasGameOverContinue): with useHat the main button
    /// spends a hat, otherwise it plays a reward video. Close (or the countdown) ends the game.
    /// </summary>
    static GameObject BuildCanvasGameOverContinue(string name, bool useHat)
    {
        GameObject panelMain;
        var canvas = ContinueCanvas(name, null, out panelMain);
        canvas.useHat = useHat;
        canvas.btnContinue = ViewKit.AddButton(panelMain, "ButtonContinue", canvas,
            useHat ? "ButtonUseMagicHat" : "ButtonWatchVideo", useHat ? "Use a hat" : "Watch a video");
        canvas.btnWatchAdsToContinue = ViewKit.AddButton(panelMain, "ButtonWatchVideo", canvas, "ButtonWatchVideo", "Watch a video");
        canvas.btnUseStarToContinue = ViewKit.AddButton(panelMain, "ButtonUseMagicHat", canvas, "ButtonUseMagicHat", "Use a hat");
        // The square game's price in hats, on its use-stars button, which hex never shows.
        canvas.txtNumStar = ViewKit.AddText(canvas.btnUseStarToContinue.gameObject, "TextNumStar", "0");
        canvas.btnClose = ViewKit.AddButton(panelMain, "ButtonNo", canvas, "ButtonNo", "No thanks");
        return canvas.gameObject;
    }

    // ------------------------------------------------------------------------------------------
    //  Popups shared with the square game
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// What the continue offers of both games share (a screen-space overlay that slides in): the
    /// score, best and title, and the countdown of five hidden numbers with its two particles
    /// (played by the countdown). The caller adds the buttons.
    /// </summary>
    static CanvasGameOverContinue ContinueCanvas(string name, string title, out GameObject panelMain)
    {
        var canvas = ViewKit.Popup<CanvasGameOverContinue>(name, RenderMode.ScreenSpaceOverlay, 20, 900f, 1200f);
        panelMain = canvas.panelMain;
        canvas.mainImage = ViewKit.AddImage(panelMain, "MainImage");
        canvas.spriteBombExploded = ViewKit.Blank("BombExploded");
        if (title != null)
        {
            ViewKit.AddText(panelMain, "TextTitle", title);
        }
        canvas.textFinalPoints = ViewKit.AddText(panelMain, "TextFinalPoints", "0");
        canvas.textBest = ViewKit.AddText(panelMain, "TextBest", "0");
        canvas.imageBest = ViewKit.AddImage(panelMain, "ImageBest");
        canvas.panelGameOver = ViewKit.Child(panelMain, "PanelGameOver", true);

        var countdown = ViewKit.Child(panelMain, "Countdown", true);
        canvas.countdownNumbers = new GameObject[5];
        for (int i = 0; i < canvas.countdownNumbers.Length; i++)
        {
            // Index 0 shows last, so number i reads i + 1.
            var number = ViewKit.AddText(countdown, "Countdown" + (i + 1), (i + 1).ToString()).gameObject;
            number.SetActive(false);
            canvas.countdownNumbers[i] = number;
        }
        canvas.particleSystemCD1 = ViewKit.AddParticles(countdown, "ParticleCD1", false);
        canvas.particleSystemCD2 = ViewKit.AddParticles(countdown, "ParticleCD2", false);

        canvas.spriteContinueVideo = ViewKit.Blank("ContinueVideo");
        canvas.spriteContinueVideoHover = ViewKit.Blank("ContinueVideoHover");
        canvas.spriteContinueFree = ViewKit.Blank("ContinueFree");
        canvas.spriteContinueFreeHover = ViewKit.Blank("ContinueFreeHover");
        return canvas;
    }

    /// <summary>
    /// Pause (Screen Space-Camera: it moves its panel through Camera.main). "ButtonRestart" is
    /// found by name; the quest button is hidden when VersionConfig.QUEST is off.
    /// </summary>
    static GameObject BuildCanvasPause()
    {
        var pause = ViewKit.Popup<CanvasPause>("CanvasPause", RenderMode.ScreenSpaceCamera, 30, 900f, 1200f);
        var panelMain = pause.panelMain;
        pause.particleTitle = ViewKit.AddParticles(panelMain, "ParticleTitle").gameObject;
        ViewKit.AddText(panelMain, "TextTitle", "Paused");
        ViewKit.AddButton(panelMain, "ButtonClose", pause, "ButtonClose", "Resume");
        ViewKit.AddButton(panelMain, "ButtonRestart", pause, "RestartGame", "Restart");
        ViewKit.AddButton(panelMain, "ButtonHome", pause, "BackToHome", "Home");
        ViewKit.AddButton(panelMain, "ButtonBuyMagicHat", pause, "ButtonBuyMagicHat", "Buy 3 hats");
        ViewKit.AddButton(panelMain, "ButtonShop", pause, "ButtonShowShopNow", "Shop");
        pause.goButtonQuest = ViewKit.AddButton(panelMain, "ButtonQuest", pause, "ButtonShowQuest", "Quests").gameObject;
        return pause.gameObject;
    }

    /// <summary>
    /// Buy hats (a screen-space overlay that slides in; the game pauses while it is shown).
    /// </summary>
    static GameObject BuildCanvasBuyMagicHat()
    {
        var buy = ViewKit.Popup<CanvasBuyMagicHat>("CanvasBuyMagicHat", RenderMode.ScreenSpaceOverlay, 20, 900f, 1200f);
        var panelMain = buy.panelMain;
        ViewKit.AddText(panelMain, "TextTitle", "Magic Hats");
        ViewKit.AddButton(panelMain, "ButtonBuyMagicHat", buy, "ButtonBuyMagicHat", "Buy 3 hats");
        ViewKit.AddButton(panelMain, "ButtonNoAds", buy, "ButtonNoAds", "No ads");
        ViewKit.AddButton(panelMain, "ButtonBack", buy, "ButtonBack", "Back");
        ViewKit.AddButton(panelMain, "ButtonQuestion", buy, "ButtonQuestion", "?");
        return buy.gameObject;
    }

    /// <summary>
    /// Game over (Screen Space-Camera, panel shown in place: showAnchor None). Score counts up in
    /// TextFinalPoints; listUI pops out before a restart; the restart button is named
    /// "ButtonRestart". The best-score badge and the dark panel are used by the new-best effect.
    /// The picture share (GameOverShareSocial) draws the square board only.
    /// </summary>
    static GameObject BuildCanvasGameOver(bool shareScreenshot)
    {
        var over = ViewKit.Popup<CanvasGameOver>("CanvasGameOver", RenderMode.ScreenSpaceCamera, 30, 900f, 1200f);
        var panelMain = over.panelMain;
        over.showAnchor = CanvasGame.PopUpAnchor.None;
        over.hideAnchor = CanvasGame.PopUpAnchor.None;
        over.mainImage = ViewKit.AddImage(panelMain, "MainImage");
        over.spriteBombExploded = ViewKit.Blank("BombExploded");
        over.particleTitle = ViewKit.AddParticles(panelMain, "ParticleTitle").gameObject;
        var title = ViewKit.AddText(panelMain, "TextTitle", "Game Over");
        over.textFinalPoints = ViewKit.AddText(panelMain, "TextFinalPoints", "0");
        over.textBest = ViewKit.AddText(panelMain, "TextBest", "0");
        over.imageBest = ViewKit.AddImage(panelMain, "ImageBest");
        var restart = ViewKit.AddButton(panelMain, "ButtonRestart", over, "RestartGame", "Restart");
        var home = ViewKit.AddButton(panelMain, "ButtonHome", over, "BackToHome", "Home");
        over.listButtons = new[] { restart, home };
        // Held, it hides panelMain so that the board shows.
        var review = ViewKit.AddButton(panelMain, "ButtonReview", null, null, "Review");
        ViewKit.Add<ButtonReview>(review.gameObject);
        over.listUI = new[] { title.gameObject, over.textFinalPoints.gameObject, over.textBest.gameObject, restart.gameObject, home.gameObject };
        // Share: a picture of the board (GameOverShareSocial, square game) and the Facebook share
        // that earns hats ("+reward").
        if (shareScreenshot)
        {
            var share = ViewKit.AddButton(panelMain, "ButtonShare", null, null, "Share");
            var screenshot = ViewKit.Add<ButtonShareScreenshot>(share.gameObject);
            screenshot.shareSocialPrefab = Utilities.LoadPrefab(GameOverShareSocialPath);
            share.onClick.AddPersistentListener(screenshot, "OnClick");
        }
        var shareFb = ViewKit.AddButton(panelMain, "ButtonShareFacebook", null, null);
        over.buttonShareFb = ViewKit.Add<ButtonShareFacebook>(shareFb.gameObject);
        over.buttonShareFb.textNumHats = ViewKit.AddText(shareFb.gameObject, "TextNumHats", "");
        shareFb.onClick.AddPersistentListener(over.buttonShareFb, "OnClick");
        over.panelDark = ViewKit.AddImage(over.gameObject, "PanelDark").gameObject;
        over.panelDark.SetActive(false);
        return over.gameObject;
    }
}
