/*
 * Static theme store for tiles and backgrounds. It keeps the day flag and the square and hex skin
 * indices in PlayerPrefs, loads skin sprites from Resources into static arrays, and paints tile
 * and background SpriteRenderers from them. Start must run before the tile helpers because it sets
 * the shared game data, the colour tables and the skin counts, then loads sprites.
 * UpdateToSkinIndex saves a wrapped index and reloads; UpdateThemeMode sets the main camera
 * background from the day flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ThemeModeController : MonoBehaviour {
	public static SkinData currentSkin;

	private static string keyIsDayMode = "key_is_day_mode";
	private static string keySkinIndex = "key_skin_index";
	private static string keySkinIndexHex = "key_skin_index_hex";

	private static string folderNameHex = "Skin Shape/Hex/";
	private static string folderName = "Skin Shape/1010/";

	private static Sprite[] listSpriteSquare;
	private static Sprite[] listSpriteHex;
	private static Sprite[] listSpriteBgrSquare;
	private static Sprite[] listSpriteBgrHex;
	/// <summary>
	/// Skin counts used as upper bounds; they are 0 until Start sets them.
	/// </summary>
	private static int nSkinSquare = 0;
	private static int nSkinHex = 0;

	/// <summary>
	/// Single-entry defaults keep the colour lookups valid before Start or when CHANGE_SKIN is off;
	/// Start replaces them.
	/// </summary>
	public static Color[] tileColors = new[] { Color.white };
	public static Color[] tileColorsDCNight = new[] { Color.white };
	public static Color[] tileColorsDCDay = new[] { Color.white };

	private static Sprite[] listSpriteStar;
	private static GameData gameData;
	// Use this for initialization
	void Start () {
		gameData = GameData.GetSharedGamedata();
		
		if (VersionConfig.CHANGE_SKIN) {
			// Indexed by shapeIndex, so the order matters; GetTileObject wraps an index past the end.
			tileColors = new[] {
				"6469D9".hexToColor(),
				"CD5455".hexToColor(),
				"56C2D2".hexToColor(),
				"D75CAA".hexToColor(),
				"D2C05A".hexToColor(),
				"9D54E0".hexToColor(),
				"FBA662".hexToColor(),
				"51CF69".hexToColor()
			};

			// DoubleCross colours for night; the day table below differs only in its third entry.
			tileColorsDCNight = new[] {
				"94C5F1".hexToColor(),
				"2E6FAD".hexToColor(),
				"FFFFFF".hexToColor()
			};

			tileColorsDCDay = new[] {
				"94C5F1".hexToColor(),
				"2E6FAD".hexToColor(),
				"244166".hexToColor()
			};
		}

		// These act as counts in the bounds checks: the square sprites come only from folder 0
		// (InitCurrentSkin), the hex ones from folders 0-2, the skins CanvasSelectSkin offers.
		nSkinSquare = 1;
		nSkinHex = 3;

		InitCurrentSkin();
	}

	/// <summary>
	/// Without skin changes the theme is always night.
	/// </summary>
	public static bool IsDayMode() {
		if (!VersionConfig.CHANGE_SKIN) {
			return false;
		}

		// An unset key reads as 0, so night is the default.
		return PlayerPrefs.GetInt (keyIsDayMode) == 1;
	}

	public static void ToggleIsDayMode() {
		// Reads the key directly rather than through IsDayMode, so it flips even when CHANGE_SKIN
		// is off, though IsDayMode then still reports night.
		var currentIsDayMode = PlayerPrefs.GetInt (keyIsDayMode) == 1;
		currentIsDayMode = !currentIsDayMode;

		PlayerPrefs.SetInt (keyIsDayMode, currentIsDayMode ? 1 : 0);
	}

	public static int CurrentSkinIndex() {
		// DoubleCross mode and builds without skin changes always use skin 0.
		if (GameController.gameMode == GameController.GameMode.DoubleCross || !VersionConfig.CHANGE_SKIN) {
			return 0;
		}

		int s = PlayerPrefs.GetInt (keySkinIndex);

		// A stored index past the last skin falls back to 0; with one square skin, any stored
		// value above 0 does.
		if (s > nSkinSquare - 1) {
			return 0;
		}

		return s;
	}

	public static int CurrentSkinIndexHex() {
		int s = PlayerPrefs.GetInt (keySkinIndexHex);

		if (s > nSkinHex - 1) {
			return 0;
		}

		return s;
	}

	/// <summary>
	/// Reads gameData, which only Start assigns, so call this only after Start has run.
	/// </summary>
	private static int GetCurrentSkinIndex() {
		if (gameData.isHex) {
			return CurrentSkinIndexHex();
		}
		return CurrentSkinIndex();
	}

	/// <summary>
	/// Stepping past the last skin wraps in UpdateToSkinIndex: with three hex skins, index 2 goes
	/// to 0.
	/// </summary>
	public static void ToNextSkin() {
		UpdateToSkinIndex(GetCurrentSkinIndex() + 1);
	}

	/// <summary>
	/// Saves the index for the current board type, resetting anything past the last skin to 0, then
	/// reloads the sprite arrays so new tiles use the new skin.
	/// </summary>
	public static void UpdateToSkinIndex(int index) {
		if (gameData.isHex) {
			int ni = index;
			if (index > nSkinHex - 1) {
				ni = 0;
			}

			PlayerPrefs.SetInt(keySkinIndexHex, ni);
		}else {
			int ni = index;
			if (index > nSkinSquare - 1) {
				ni = 0;
			}

			PlayerPrefs.SetInt(keySkinIndex, ni);
		}

		ThemeModeController.InitCurrentSkin();
	}

	public static void InitCurrentSkin() {


		string prefix;

		Utilities.Log("InitCurrentSkin0");
		// ONLY NEED TO INIT ONCE for now
		if (listSpriteSquare != null || listSpriteHex != null) {
			if (!VersionConfig.CHANGE_SKIN) {
				return;
			}
		}
		Utilities.Log("InitCurrentSkin1");

		prefix = folderName + 0;
		var list = new List<Sprite>();
		// Loads _0 up to _9 and stops at the first missing file, so the array holds only the
		// consecutive sprites found.
		for (int i=0; i<10; i++) {
			var path = prefix + "_" + i;
			var unitySprite = Resources.Load<Sprite>(path);

			if (unitySprite == null) {
				break;
			}

			list.Add(unitySprite);
		}

		listSpriteSquare = list.ToArray();

		list = new List<Sprite>();
		for (int i=0; i<10; i++) {
			// Star sprites use the same numbering with an s suffix, from the same folder as the
			// square tiles.
			var path = prefix + "_" + i + "s";
			var unitySprite = Resources.Load<Sprite>(path);
			if (unitySprite == null) {
				break;
			}
			list.Add(unitySprite);
		}

		listSpriteStar = list.ToArray();

		Utilities.Log(listSpriteSquare.Length);

		//Background
		listSpriteBgrSquare = new Sprite[2];
		// Two background slots: 0 for night and 1 for day. A missing file leaves null, which
		// GetTileBgrObject answers with a tinted tile.
		for (int i=0; i<listSpriteBgrSquare.Length; i++) {
			var path = prefix + "_theme_" + i;
			var unitySprite = Resources.Load<Sprite>(path);
			listSpriteBgrSquare[i] = unitySprite;
		}


		// Hex sprites follow the stored hex skin index, which is why changing hex skin needs this
		// reload.
		prefix = folderNameHex + CurrentSkinIndexHex();
		list = new List<Sprite>();
		for (int i=0; i<10; i++) {
			var path = prefix + "_" + i;
			var unitySprite = Resources.Load<Sprite>(path);
			
			if (unitySprite == null) {
				break;
			}
			
			list.Add(unitySprite);
		}
		
		listSpriteHex = list.ToArray();
		
		//Background
		listSpriteBgrHex = new Sprite[2];
		
		for (int i=0; i<listSpriteBgrHex.Length; i++) {
			var path = prefix + "_theme_" + i;
			var unitySprite = Resources.Load<Sprite>(path);
			listSpriteBgrHex[i] = unitySprite;
		}
	}

	public static bool ToggleThemeMode() {
		ThemeModeController.ToggleIsDayMode ();


		UpdateThemeMode();

		// Returns the mode read back after the toggle, which is false whenever CHANGE_SKIN is off.
		return (ThemeModeController.IsDayMode ());
	}

	public static void UpdateThemeMode() {
		UpdateThemeMode(IsDayMode());
	}

	public static void UpdateThemeMode(bool isDay) {
		if (isDay) {
			// Day gives a white camera background, night a dark grey of 35, 35, 35.
			Camera.main.backgroundColor = Color.white;
		}else {
			Camera.main.backgroundColor = Utilities.getColorFromRGB(35,35,35);
		}
	}

	public static void GetTileBgrObject(GameObject tileBgrObj) {
		var isDay = IsDayMode();
		GetTileBgrObject(tileBgrObj, isDay);
	}

	public static void GetTileBgrObject(GameObject tileBgrObj, bool isDay) {
		// Background slot: 1 for day, 0 for night.
		var index = isDay ? 1 : 0;


		SpriteRenderer render = tileBgrObj.GetComponent<SpriteRenderer> ();
		var listSpriteBgr = listSpriteBgrSquare;
		var listSpriteTile = listSpriteSquare;
		if (gameData.isHex) {
			listSpriteBgr = listSpriteBgrHex;
			listSpriteTile = listSpriteHex;
		}

		// A themed background sprite takes priority; without one, the first tile sprite is tinted
		// with the plain day or night grey.
		if (listSpriteBgr[index] != null) {
			render.sprite = listSpriteBgr [index];
			render.color = Color.white;
		} else {
			render.sprite = listSpriteTile[0];
			render.color = ThemeModeController.GetBgrColor (isDay);
		}
	}

	public static void GetTileObject(GameObject tileObj, int shapeIndex) {
		SpriteRenderer render = tileObj.GetComponent<SpriteRenderer>();
		var listSpriteTile = listSpriteSquare;
		// The null check lets this run before Start, falling back to square sprites and the
		// default colours.
		if (gameData != null && gameData.isHex) {
			listSpriteTile = listSpriteHex;
		}

		var listColors = tileColors;
		if (gameData != null && !gameData.isHex) {
			if (GameController.gameMode == GameController.GameMode.DoubleCross) {
				listColors = ThemeModeController.IsDayMode () ? tileColorsDCDay : tileColorsDCNight;
			}

		}

		// The Unity object test also rejects a missing or destroyed sprite in the slot.
		if (shapeIndex < listSpriteTile.Length && listSpriteTile[shapeIndex]) {
			render.sprite = listSpriteTile [shapeIndex];

			// Only a single-sprite skin is tinted, and only for shape 0; otherwise the sprite
			// keeps its own colours.
			if(shapeIndex == 0 && listSpriteTile.Length == 1) {
				render.color = listColors[shapeIndex];
			}else {
				render.color = Color.white;
			}
		} else if(GameController.gameMode == GameController.GameMode.Classic){
			// Classic mode wraps the sprites: shape 5 with 3 sprites shows sprite 2, and the
			// renderer's colour is left unchanged.
			render.sprite = listSpriteTile[shapeIndex % listSpriteTile.Length];
		} else {
			// Uses the first sprite tinted with one of the colours; an index past the colour
			// list wraps round it.
			render.sprite = listSpriteTile[0];
			// Example: shape 9 with the eight skin colours takes colour 1.
			render.color = listColors[shapeIndex % listColors.Length];
		}
	}

	public static Sprite GetSpriteStar(int shapeIndex) {
		// Wraps the shape index: shape 7 with three star sprites gets sprite 1.
		return listSpriteStar[shapeIndex % listSpriteStar.Length];
	}

	public static Color GetBgrColor(bool isDay) {
		if (isDay) {
			return "#DADADA".hexToColor();
		}else {
			return "#444444".hexToColor();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void Awake() {
		// Keeps the controller across scene loads.
		DontDestroyOnLoad(this);
	}
}
