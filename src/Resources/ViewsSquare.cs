using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The square ("1010") game scene (VersionConfig.SCENE_GAME_1010_NAME): its camera, the level
/// progress bar, the game root with GameController, board, tray, magic hat, star counter and HUD,
/// the ObjectPooler pools ("Pool/tag") and the prefabs the square game loads. CanvasPause,
/// CanvasGameOver, CanvasBuyMagicHat, CanvasMagicHatTutorial and PopupMagicHatAdd come from the
/// hex views; the daily-mode canvases from the menu views.
/// </summary>
public static partial class Views
{
    // Board: a square rect 5.2 wide; a 10x10 board gets tiles of 0.52 (Board sizes its tiles from
    // the rect's width, so the 7x7, 8x8 and 9x9 boards fill the same square).
    const float SquareBoardY = 0.9f;
    const float SquareBoardSize = 5.2f;

    // Tray below the board, as wide as the screen: BlockList splits the width into three slots and
    // scales its blocks to trayHeight / (7.5 tile heights), so a block's 6-tile collider (1.6 on
    // the 10x10 board) stays inside its slot (1.875).
    const float SquareTrayY = -3.1f;
    const float SquareTrayHeight = 2f;

    // Magic hat (top right; a block dropped inside its bounds is made smaller) and the star
    // counter (top left; cleared stars fly to it).
    static readonly Vector3 SquareHatPosition = new Vector3(2.1f, 4.25f, 0f);
    static readonly Vector2 SquareHatBoundsSize = new Vector2(1.2f, 1f);
    static readonly Vector3 SquareStarPosition = new Vector3(-2.1f, 4.25f, 0f);

    public const string SquareTilePrefabPath = "Prefab/Square/Tile";
    public const string SquareTileIcePrefabPath = "Prefab/Square/TileIce";
    public const string SquareBlockPrefabPath = "Prefab/Square/Block";
    public const string SquareBombPrefabPath = "Prefab/Square/Bomb";

    static partial void RegisterSquare()
    {
        // ObjectPooler is the scene's first root (ViewsLoader), so the pools exist before the
        // game wakes.
        var scene = VersionConfig.SCENE_GAME_1010_NAME;
        SceneRoot(scene, "Main Camera", BuildGameCamera);
        SceneRoot(scene, "ProgressBarManager", BuildLevelProgressBar);
        SceneRoot(scene, "Game1010", BuildGame1010);

        // Prefab fields of the square game (no Resources path in the code).
        Prefab(SquareTilePrefabPath, BuildSquareTile);
        Prefab(SquareTileIcePrefabPath, BuildSquareTileIce);
        Prefab(SquareBlockPrefabPath, BuildSquareBlock);
        Prefab(SquareBombPrefabPath, BuildSquareBomb);

        // The pools of the ObjectPooler.
        Prefab("Pool/star", BuildPoolStar);
        Prefab("Pool/particle_clear_tile", () => BuildPoolParticleClearTile("particle_clear_tile"));
        Prefab("Pool/particle_clear_tile_continue", () => BuildPoolParticleClearTile("particle_clear_tile_continue"));
        Prefab("Pool/particle_star_explosion", BuildPoolParticleStarExplosion);
        Prefab("Pool/hint_delete", () => BuildPoolHint("hint_delete"));
        Prefab("Pool/hint_make_small", () => BuildPoolHint("hint_make_small"));
        Prefab("Pool/hint_rotate", () => BuildPoolHint("hint_rotate"));
        Prefab("Pool/text_subtract_star", BuildPoolTextSubtractStar);

        // Loaded by path by the square board and its controller.
        Prefab("Prefab/TileDots", () => BuildTileDots("TileDots"));
        Prefab("Prefab/TileDots2", () => BuildTileDots("TileDots2"));
        Prefab("Prefab/Particle System Ice Explosion", () => BuildParticleAsset("Particle System Ice Explosion"));
        Prefab("Prefab/Game Objects/ParticleNewBlock", () => BuildParticleAsset("ParticleNewBlock"));
        Prefab("Prefab/CanvasGameOverContinue", BuildSquareCanvasGameOverContinue);

        // GlobalServices slots (ViewsLoader loads them from these paths; CanvasUseItem and
        // CanvasLevelCompleted are built in ViewsScreens).
        Prefab("Prefab/TutorialNewControllerPrefab", BuildTutorialNewController);
    }

    // ------------------------------------------------------------------------------------------
    //  Scene roots
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// The square game: board, tray, magic hat, star counter, hand, particles and the HUD canvas
    /// (CanvasMainGame with the medal bar, ItemManager and the three ButtonItems), with
    /// GameController on the last child so that ItemManager, Board and BlockList have started
    /// before GameController.Start builds the board and the tray.
    /// </summary>
    static GameObject BuildGame1010()
    {
        var root = ViewKit.Child(null, "Game1010");
        var tilePrefab = Utilities.LoadPrefab(SquareTilePrefabPath);

        // Board background art, hidden when the colour background is used.
        var boardUI = ViewKit.Child(root, "BoardUI");
        ViewKit.AddSprite(boardUI);
        boardUI.transform.position = new Vector3(0f, SquareBoardY, 0f);
        boardUI.transform.localScale = Vector3.one * SquareBoardSize;

        var board = BuildSquareBoard(root, tilePrefab);
        var blockList = BuildSquareTray(root, tilePrefab);

        // Magic hat with its drop zone, wand, particles and halo.
        var magicHat = ViewKit.Child(root, "MagicHat");
        magicHat.transform.position = SquareHatPosition;
        ViewKit.AddSprite(magicHat);
        var hatBounds = ViewKit.Child(magicHat, "HatBounds");
        ViewKit.AddBox2D(hatBounds, SquareHatBoundsSize);
        var magicWandParent = ViewKit.Child(magicHat, "MagicWandParent");
        ViewKit.AddSprite(ViewKit.Child(magicWandParent, "MagicWand"));
        var particleApply = ViewKit.AddParticles(magicHat, "ParticleMagicHatApply", false);
        var particleAdd = ViewKit.AddParticles(magicHat, "ParticleMagicHatAdd", false);
        var halo = ViewKit.Child(magicHat, "Halo");
        ViewKit.AddSprite(halo);
        var haloAnimator = ViewKit.AddAnimator(halo, "ShowHalo", 1f, false);

        // Star counter: cleared stars fly to it.
        var starHolder = ViewKit.Child(root, "StarHolder");
        starHolder.transform.position = SquareStarPosition;
        ViewKit.AddSprite(starHolder);
        var particleStarHolder = ViewKit.AddParticles(starHolder, "ParticleStarHolder", false);

        var tutorialHand = TutorialHand(root);

        var particleCombo = ViewKit.AddParticles(root, "ParticleCombo", false);

        var hud = BuildCanvasMainGame(root);
        var canvasMainGame = hud.GetComponent<CanvasMainGame>();
        var topPanel = hud.transform.Find("TopPanel").gameObject;

        var controllerGo = ViewKit.Child(root, "GameController");
        var controller = ViewKit.Add<GameController>(controllerGo);
        controller.board = board.gameObject;
        controller.boardUI = boardUI;
        controller.blockList = blockList.gameObject;
        controller.blockListMono = blockList;
        controller.magicHat = magicHat;
        controller.hatBounds = hatBounds;
        controller.magicWandParent = magicWandParent;
        controller.particleMagicHatApply = particleApply.gameObject;
        controller.particleMagicHatAdd = particleAdd.gameObject;
        controller.animationMagicHatHalo = haloAnimator;
        controller.tutorialHand = tutorialHand;
        controller.transformStar = starHolder.transform;
        controller.particleStarHolder = particleStarHolder;
        controller.particleSystemCombo = particleCombo;
        controller.bombPrefab = Utilities.LoadPrefab(SquareBombPrefabPath);
        controller.particleNewBestPrefab = BuildParticleAsset("ParticleNewBest");
        controller.square4x4Prefab = BuildSquare4x4Asset();
        controller.listUIHideInTutorial = new[] { magicHat, starHolder, topPanel };

        var hudT = hud.transform;
        controller.textNumMagicHat = hudT.Find("TopPanel/TextNumMagicHat").GetComponent<Text>();
        controller.textPointsScored = hudT.Find("TopPanel/TextPointsScored").GetComponent<Text>();
        controller.textBestScore = hudT.Find("TopPanel/TextBestScore").GetComponent<Text>();
        controller.textPointsAdd = hudT.Find("TextPointsAdd").GetComponent<Text>();
        controller.textTapRotate = hudT.Find("TextTapRotate").GetComponent<Text>();
        controller.textTutorial = hudT.Find("TextTutorial").GetComponent<Text>();
        controller.comboMessage = hudT.Find("ComboMessage").GetComponent<Image>();
        controller.combo2Images = ViewKit.Blanks("combo2", 2);
        controller.combo3Images = ViewKit.Blanks("combo3", 2);
        controller.combo4Images = ViewKit.Blanks("combo4", 2);
        controller.combo5Images = ViewKit.Blanks("combo5", 2);
        controller.bombCanvas = hudT.Find("BombCanvas").gameObject;

        var buttonRotates = RotateButtons(hud);
        controller.buttonRotates = buttonRotates;
        blockList.buttonRotates = buttonRotates;

        canvasMainGame.buttonPause = ViewKit.AddButton(topPanel, "ButtonPause", controller, "PauseGame");
        canvasMainGame.buttonMagicHat = ViewKit.AddButton(topPanel, "ButtonMagicHat", controller, "ButtonMagicHat");

        hudT.Find("ItemsPanel").GetComponent<ItemManager>().gameController = controller;
        return root;
    }

    /// <summary>
    /// Board with its background rect (whose width sizes the tiles), the test tile that
    /// GetTopLeftIndexOfBlock moves, the line prefabs of the clear highlights and a disabled
    /// SortingGroup (turned on while an item is in use).
    /// </summary>
    static Board BuildSquareBoard(GameObject root, GameObject tilePrefab)
    {
        var go = ViewKit.Child(root, "Board");
        go.transform.position = new Vector3(0f, SquareBoardY, 0f);
        ViewKit.Add<UnityEngine.Rendering.SortingGroup>(go).enabled = false;

        var bgr = ViewKit.Child(go, "BoardBgr", true);
        ((RectTransform)bgr.transform).sizeDelta = new Vector2(SquareBoardSize, SquareBoardSize);
        var testTile = ViewKit.Child(go, "TestTile");

        var board = ViewKit.Add<Board>(go);
        board.rectBoardBgr = (RectTransform)bgr.transform;
        board.testTile = testTile;
        board.tilePrefab = tilePrefab;
        board.tileIcePrefab = Utilities.LoadPrefab(SquareTileIcePrefabPath);
        board.lineHozPrefab = BuildLineAsset("LineHoz", new Vector3(SquareBoardSize, 1f, 1f));
        board.lineVerPrefab = BuildLineAsset("LineVer", new Vector3(1f, SquareBoardSize, 1f));
        board.spriteHint = ViewKit.Blank("hint");
        return board;
    }

    /// <summary>
    /// The tray: a RectTransform (its width makes the three slots, its height the block scale),
    /// the block prefab, and per slot a container and a holder (SpriteMask with the "Light",
    /// "ParticleSystemBlockHolder" and "ParticleInfinity" children). BlockList lays them out.
    /// </summary>
    static BlockList BuildSquareTray(GameObject root, GameObject tilePrefab)
    {
        var go = ViewKit.Child(root, "BlockList", true);
        go.transform.position = new Vector3(0f, SquareTrayY, 0f);
        ((RectTransform)go.transform).sizeDelta = new Vector2(GameViewWidth, SquareTrayHeight);

        var containers = new GameObject[3];
        var holders = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            containers[i] = ViewKit.Child(go, "BlockContainer" + i);
            var holder = ViewKit.Child(go, "BlockHolder" + i);
            ViewKit.Add<SpriteMask>(holder).enabled = false;
            ViewKit.AddSprite(ViewKit.Child(holder, "Light"));
            ViewKit.AddParticles(holder, "ParticleSystemBlockHolder", false);
            ViewKit.AddParticles(holder, "ParticleInfinity", false);
            holders[i] = holder;
        }

        var blockList = ViewKit.Add<BlockList>(go);
        blockList.blockPrefab = Utilities.LoadPrefab(SquareBlockPrefabPath);
        blockList.tilePrefab = tilePrefab;
        blockList.blockContainers = containers;
        blockList.blockHolders = holders;
        return blockList;
    }

    /// <summary>
    /// The HUD (screen-space overlay, laid out in pixels from the screen centre):
    /// CanvasMainGame with the score texts, hat count, medal bar and medals in "TopPanel"; the
    /// items in "ItemsPanel"; the points popup, combo banner, rotate and tutorial texts, and the
    /// Bomb-mode banner.
    /// </summary>
    static GameObject BuildCanvasMainGame(GameObject root)
    {
        var canvas = ViewKit.NewCanvas("CanvasMainGame", RenderMode.ScreenSpaceOverlay, 0);
        canvas.transform.SetParent(root.transform, false);
        var go = canvas.gameObject;
        var main = ViewKit.Add<CanvasMainGame>(go);

        var top = ViewKit.Child(go, "TopPanel", true);
        top.transform.localPosition = new Vector3(0f, 860f, 0f);
        main.imgTopPanel = top.AddComponent<Image>();
        main.imgTopPanel.sprite = ViewKit.Blank("TopPanel");
        var score = ViewKit.AddText(top, "TextPointsScored", "0");
        main.labelScore = ViewKit.Add<ScoreLabel>(score.gameObject);
        var best = ViewKit.AddText(top, "TextBestScore", "0");
        main.labelBestScore = ViewKit.Add<ScoreLabel>(best.gameObject);
        var hats = ViewKit.AddText(top, "TextNumMagicHat", "0");
        ViewKit.Add<TextMagicHat>(hats.gameObject);
        main.txtMagicHatQuantity = hats;
        main.textImg = ViewKit.AddImage(top, "TextImg");

        // Medal bar: the current, next and highest medals, seven of each kind in the same order.
        var bar = ViewKit.Child(top, "MedalProgressBar", true);
        main.progressBar = ViewKit.Add<ProgressBar.ProgressBarBehaviour>(bar);
        var medals = ViewKit.Child(top, "Medals", true);
        main.medalCurrent = ViewKit.AddImage(medals, "MedalCurrent");
        main.medalNext = ViewKit.AddImage(medals, "MedalNext");
        main.medalHighest = ViewKit.AddImage(medals, "MedalHighest");
        main.listMedalEnable = new System.Collections.Generic.List<Sprite>(ViewKit.Blanks("medal", 7));
        main.listMedalDisable = new System.Collections.Generic.List<Sprite>(ViewKit.Blanks("medal_disabled", 7));
        main.lighEffectPrefab = Utilities.LoadPrefab(LightEffectPath);
        main.canvasCongratulationsPrefab = Utilities.LoadPrefab(CanvasShowRankingPath);

        // Items, in the order ItemManager indexes them: Destroy, MakeBlockSmall, RotateBlock.
        var itemsPanel = ViewKit.Child(go, "ItemsPanel", true);
        itemsPanel.transform.localPosition = new Vector3(0f, -880f, 0f);
        var items = new System.Collections.Generic.List<ButtonItem>
        {
            BuildButtonItem(itemsPanel, "ButtonItemDelete", ItemType.Destroy, -300f),
            BuildButtonItem(itemsPanel, "ButtonItemMakeSmall", ItemType.MakeBlockSmall, 0f),
            BuildButtonItem(itemsPanel, "ButtonItemRotate", ItemType.RotateBlock, 300f)
        };
        var itemManager = ViewKit.Add<ItemManager>(itemsPanel);
        itemManager.items = items;

        var pointsAdd = ViewKit.AddText(go, "TextPointsAdd", "");
        pointsAdd.gameObject.SetActive(false);
        ViewKit.AddImage(go, "ComboMessage").gameObject.SetActive(false);
        ViewKit.AddText(go, "TextTapRotate", "Tap a block to rotate it").gameObject.SetActive(false);
        ViewKit.AddText(go, "TextTutorial", "").gameObject.SetActive(false);

        // Shown in the Bomb mode; hidden when a bomb explodes.
        var bombCanvas = ViewKit.Child(go, "BombCanvas", true);
        ViewKit.Add<Canvas>(bombCanvas);
        ViewKit.AddText(bombCanvas, "TextBomb", "Clear the bombs before they explode!");
        bombCanvas.SetActive(false);
        return go;
    }

    /// <summary>
    /// An item button with its own Canvas (its sorting layer is raised while the item is in use),
    /// the price text, the icon and plus sign, and the two particles it toggles.
    /// </summary>
    static ButtonItem BuildButtonItem(GameObject parent, string name, ItemType type, float x)
    {
        var button = ViewKit.AddButton(parent, name, null, null, clickSound: false);
        var go = button.gameObject;
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        var canvas = ViewKit.Add<Canvas>(go);
        canvas.sortingLayerName = "UI";

        var item = ViewKit.Add<ButtonItem>(go);
        item.itemType = type;
        item.buttonItem = button;
        item.canvas = canvas;
        item.imgIcon = ViewKit.AddImage(go, "ImgIcon");
        item.imgPlusSign = ViewKit.AddImage(go, "ImgPlusSign");
        item.imgPlusSign.gameObject.SetActive(false);
        item.txtPrice = ViewKit.AddText(go, "TextPrice", "");
        item.particle = ViewKit.AddParticles(go, "Particle").gameObject;
        item.particle.SetActive(false);
        item.particle1Star = ViewKit.AddParticles(go, "Particle1Star").gameObject;
        button.onClick.AddPersistentListener(item, "ButtonItemPressed");
        return item;
    }

    // ------------------------------------------------------------------------------------------
    //  Board pieces
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// A cell: its sprite (one world unit; Board scales it to a tile), Tile with its smile face
    /// prefab, and a Rigidbody2D left unsimulated until the tile falls off (WOOD_FALL).
    /// </summary>
    static GameObject BuildSquareTile()
    {
        var go = ViewKit.Child(null, "Tile");
        ViewKit.AddSprite(go, "Tile");
        var tile = ViewKit.Add<Tile>(go);
        tile.smileFacePrefab = BuildSmileFaceAsset();
        ViewKit.Add<Rigidbody2D>(go).simulated = false;
        return go;
    }

    static GameObject BuildSmileFaceAsset()
    {
        var go = ViewKit.Child(null, "SmileFace");
        var face = ViewKit.Add<SmileFace>(go);
        face.smile1 = ViewKit.Blank("smile1");
        face.smile2 = ViewKit.Blank("smile2");
        face.sp = ViewKit.AddSprite(go, "smile1");
        return go;
    }

    /// <summary>
    /// The daily mode's ice tile: the ice sprite on the root with Tile, the coloured tile as child
    /// 0 named "Tile", the appear sound and a Rigidbody2D for the fall.
    /// </summary>
    static GameObject BuildSquareTileIce()
    {
        var go = ViewKit.Child(null, "TileIce");
        ViewKit.AddSprite(go, "Ice");
        ViewKit.AddSprite(ViewKit.Child(go, "Tile"), "Tile");
        var audio = ViewKit.Add<AudioSource>(go);
        audio.playOnAwake = false;
        audio.clip = Resources.Load<AudioClip>("Sounds/iceAppear");
        ViewKit.Add<Tile>(go).smileFacePrefab = BuildSmileFaceAsset();
        ViewKit.Add<Rigidbody2D>(go).simulated = false;
        return go;
    }

    /// <summary>
    /// A tray block: Block builds its tiles from tilePrefab and sizes the BoxCollider that the
    /// touch raycast hits.
    /// </summary>
    static GameObject BuildSquareBlock()
    {
        var go = ViewKit.Child(null, "Block");
        var block = ViewKit.Add<Block>(go);
        block.tilePrefab = Utilities.LoadPrefab(SquareTilePrefabPath);
        ViewKit.AddBox(go, Vector3.one);
        return go;
    }

    /// <summary>
    /// The bomb on a tile: "Bomb" (the art), "Canvas" whose child 0 is the countdown Text, and the
    /// hidden "BombWarning" with an Animator (Tile shows it at 3 and sets "isExploded" at 0).
    /// </summary>
    static GameObject BuildSquareBomb()
    {
        var go = ViewKit.Child(null, "BombTile");
        ViewKit.AddSprite(ViewKit.Child(go, "Bomb"));
        var canvas = ViewKit.Child(go, "Canvas", true);
        ViewKit.Add<Canvas>(canvas).renderMode = RenderMode.WorldSpace;
        ViewKit.AddText(canvas, "TextBombCount", "9");
        AddBombWarning(go);
        return go;
    }

    /// <summary>
    /// The dots of the double-cross tiles: three hidden dots (Tile shows the one for its count).
    /// </summary>
    static GameObject BuildTileDots(string name)
    {
        var go = ViewKit.Child(null, name);
        for (int i = 0; i < 3; i++)
        {
            var dot = ViewKit.Child(go, "Dot" + (i + 1));
            ViewKit.AddSprite(dot, name + "_" + (i + 1));
            dot.SetActive(false);
        }
        return go;
    }

    static GameObject BuildLineAsset(string name, Vector3 scale)
    {
        var go = ViewKit.Child(null, name);
        ViewKit.AddSprite(go).sortingLayerName = "BoardFill";
        go.transform.localScale = scale;
        return go;
    }

    static GameObject BuildSquare4x4Asset()
    {
        var go = ViewKit.Child(null, "Square4x4");
        var square = ViewKit.Add<Square4x4>(go);
        square.sp = ViewKit.AddSprite(go);
        square.sp.sortingLayerName = "TopMost";
        return go;
    }

    /// <summary>
    /// A one-shot particle (plays when it appears, destroyed after 3 s).
    /// </summary>
    static GameObject BuildParticleAsset(string name)
    {
        var go = ViewKit.Child(null, name);
        ViewKit.Add<ParticleSystem>(go);
        ViewKit.Add<Renderer>(go);
        ViewKit.Add<AutoDestroy>(go);
        return go;
    }

    // ------------------------------------------------------------------------------------------
    //  Pools (ObjectPooler: an object is free again once it is inactive)
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// A star: its sprite, Star, and the hidden "ParticleStar" that plays when it arrives. It goes
    /// back to the pool when HidingStar (or Tile.RemoveStar) deactivates it.
    /// </summary>
    static GameObject BuildPoolStar()
    {
        var go = ViewKit.Child(null, "Star");
        var star = ViewKit.Add<Star>(go);
        star.spriteStar = ViewKit.Blank("star");
        star.sp = ViewKit.AddSprite(go, "star");
        star.sp.sortingLayerName = "Block";
        star.sp.sortingOrder = 1;
        star.trail = ViewKit.Add<TrailRenderer>(go);
        star.particleStar = ViewKit.AddParticles(go, "ParticleStar", false);
        star.particleStar.gameObject.SetActive(false);
        return go;
    }

    /// <summary>
    /// The clear-tile burst: a ParticleSystem with its Renderer (its texture is set per colour),
    /// child 0 the sparks and child 1 the dust (tinted per colour). It deactivates itself when
    /// the particles die.
    /// </summary>
    static GameObject BuildPoolParticleClearTile(string name)
    {
        var go = ViewKit.Child(null, name);
        ViewKit.Add<ParticleSystem>(go);
        ViewKit.Add<Renderer>(go);
        ViewKit.AddParticles(go, "Sparks");
        ViewKit.AddParticles(go, "Dust");
        ViewKit.Add<AutoDestructParticle>(go);
        return go;
    }

    static GameObject BuildPoolParticleStarExplosion()
    {
        var go = ViewKit.Child(null, "particle_star_explosion");
        ViewKit.Add<ParticleSystem>(go);
        ViewKit.Add<Renderer>(go);
        ViewKit.Add<AutoDestructParticle>(go);
        return go;
    }

    /// <summary>
    /// The mark over a tray block while an item is in use: a sprite and its child sprite, faded
    /// out together (Block.RemoveHintItemV2).
    /// </summary>
    static GameObject BuildPoolHint(string name)
    {
        var go = ViewKit.Child(null, name);
        ViewKit.AddSprite(go).sortingLayerName = "Block";
        ViewKit.AddSprite(ViewKit.Child(go, "Icon"), name + "_icon").sortingLayerName = "Block";
        return go;
    }

    /// <summary>
    /// The "-N" shown at the hat counter when an item is paid (TextSubtractStar).
    /// </summary>
    static GameObject BuildPoolTextSubtractStar()
    {
        var canvas = ViewKit.NewCanvas("text_subtract_star", RenderMode.WorldSpace, 10);
        var go = canvas.gameObject;
        var text = ViewKit.Add<TextSubtractStar>(go);
        text.txtStarSubtracted = ViewKit.AddText(go, "TextStarSubtracted", "");
        text.txtStarSubtracted.color = new Color(1f, 1f, 1f, 0f);
        return go;
    }

    // ------------------------------------------------------------------------------------------
    //  Popups of the square game
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// The continue offer after no moves (CanvasGameOverContinue, a screen-space overlay that
    /// slides in). ButtonContinue is the free first continue, or the reward video (hidden while
    /// none is loaded); ButtonUseStar spends hats, shown by Start when there are enough; ButtonNo (or the countdown) ends the game.
    /// </summary>
    static GameObject BuildSquareCanvasGameOverContinue()
    {
        GameObject panelMain;
        var canvas = ContinueCanvas("CanvasGameOverContinue", "No more moves!", out panelMain);
        var continueButton = ViewKit.AddButton(panelMain, "ButtonContinue", canvas, "ButtonWatchVideo", "Continue");
        canvas.btnContinue = continueButton;
        canvas.btnWatchAdsToContinue = continueButton;
        canvas.btnUseStarToContinue = ViewKit.AddButton(panelMain, "ButtonUseStar", canvas, "ButtonUseMagicHat", "Use stars");
        canvas.txtNumStar = ViewKit.AddText(canvas.btnUseStarToContinue.gameObject, "TextNumStar", "0");
        canvas.btnClose = ViewKit.AddButton(panelMain, "ButtonNo", canvas, "ButtonNo", "No thanks");
        return canvas.gameObject;
    }

    /// <summary>
    /// The first-launch tutorial overlay (TutorialNewController): a fading background and two
    /// pages. The pages are kept under the inactive "Pages" so that the controller's copies are
    /// the ones shown; their buttons call the controller (FinishCurrentTutorial, BackToTutorial1).
    /// GameController starts the guided steps when the controller calls ShowAll.
    /// </summary>
    static GameObject BuildTutorialNewController()
    {
        var canvas = ViewKit.NewCanvas("TutorialNewController", RenderMode.ScreenSpaceOverlay, 40);
        var go = canvas.gameObject;
        var controller = ViewKit.Add<TutorialNewController>(go);

        var pages = ViewKit.Child(go, "Pages", true);
        var page1 = ViewKit.Child(pages, "Tutorial1", true);
        ViewKit.AddText(page1, "TextTitle", "How to play");
        ViewKit.AddText(page1, "TextMessage", "Drag the blocks onto the board. Fill a row or a column to clear it.");
        ViewKit.AddButton(page1, "ButtonNext", controller, "FinishCurrentTutorial", "Next");
        var page2 = ViewKit.Child(pages, "Tutorial2", true);
        ViewKit.AddText(page2, "TextTitle", "Items");
        ViewKit.AddText(page2, "TextMessage", "Use your stars on items: delete a block, make it smaller, or rotate it.");
        ViewKit.AddButton(page2, "ButtonBack", controller, "BackToTutorial1", "Back");
        ViewKit.AddButton(page2, "ButtonPlay", controller, "FinishCurrentTutorial", "Play");
        pages.SetActive(false);
        controller.tutorial1Prefab = page1;
        controller.tutorial2Prefab = page2;

        // Drawn over the pages; it fades out as a page appears.
        var fade = ViewKit.AddImage(go, "FadeBgr");
        fade.color = Color.black;
        ((RectTransform)fade.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        controller.fadeBgrImage = fade;
        return go;
    }
}
