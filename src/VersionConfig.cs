/// <summary>
/// Build configuration: the feature flags, scene names, store, ad and leaderboard ids, and the
/// constants shared by the screens.
/// </summary>
public static class VersionConfig
{
	// Analytics event names are PREFIX + name and remote config keys FBASE_PREFIX + name.
	public const string PREFIX = "";
	public const string FBASE_PREFIX = "";

	// Width and height of the default square board.
	public const int DELTA_SIZE = 10;

	// Assigned at start-up by GlobalServices.Awake. NEW_ROTATE: a tap rotates a tray block (no
	// rotate buttons). VIBRATE: clearing two or more lines vibrates.
	public static bool NEW_ROTATE = true;
	public static bool VIBRATE = true;

	// Cleared tiles shrink away (true: they fall off as physics bodies, which the headless engine
	// does not move, with the wood sounds).
	public static readonly bool WOOD_FALL = false;
	// Eight tile colours with day/night mode and skins.
	public static readonly bool CHANGE_SKIN = true;
	// The "background" object is hidden and the camera colour follows the day/night theme.
	public static readonly bool USING_COLOR_BACKGROUND = true;
	// The daily mode unlocks from 1100 points.
	public static readonly bool DAILY_MODE = true;
	// With no local save, the cloud copy is loaded after sign-in.
	public static readonly bool SAVE_GAME_DATA = true;
	public static readonly bool QUEST = true;
	// False: the share reward comes from remote config rather than the fixed 20.
	public static readonly bool SHARE_SOCIAL_LOCAL = false;

	public const string SCENE_MAIN_MENU_NAME = "MainMenuScene";
	public const string SCENE_GAME_1010_NAME = "Game1010Scene";
	public const string SCENE_GAME_HEX_NAME = "GameHexScene";

	// Square boards keep one id per board; index 0 is the one posted.
	public static readonly string[] KEYS_LEADERBOARD_1010_CLASSIC = { "leaderboard_1010_classic" };
	public static readonly string[] KEYS_LEADERBOARD_1010_BOMB = { "leaderboard_1010_bomb" };
	public static readonly string[] KEYS_LEADERBOARD_1010_HARD = { "leaderboard_1010_hard" };
	public static readonly string[] KEYS_LEADERBOARD_1010_ROTATE = { "leaderboard_1010_rotate" };
	public const string KEYS_LEADERBOARD_1010_DOUBLE_CROSS = "leaderboard_1010_double_cross";
	public const string KEYS_LEADERBOARD_1010_BEST_LEVEL = "leaderboard_1010_best_level";
	public const string KEYS_LEADERBOARD_HEX_CLASSIC = "leaderboard_hex_classic";
	public const string KEYS_LEADERBOARD_HEX_BOMB = "leaderboard_hex_bomb";
	public const string KEYS_LEADERBOARD_HEX_HARD = "leaderboard_hex_hard";
	public const string KEYS_LEADERBOARD_HEX_ROTATE = "leaderboard_hex_rotate";

	// AdMob ad units (Google's sample units).
	public const string KEY_ADS_BANNER = "ca-app-pub-3940256099942544/6300978111";
	public const string KEY_ADS_INTERSTITIAL = "ca-app-pub-3940256099942544/1033173712";
	public const string KEY_ADS_REWARD_NO_MOVES = "ca-app-pub-3940256099942544/5224354917";

	// In-app products. The hat packs grant the number in their name.
	public const string KEY_IP_3_MAGIC_HATS = "magic_hats_3";
	public const string KEY_IP_15_MAGIC_HATS = "magic_hats_15";
	public const string KEY_IP_30_MAGIC_HATS = "magic_hats_30";
	public const string KEY_IP_50_MAGIC_HATS = "magic_hats_50";
	public const string KEY_IP_REMOVE_ADS = "remove_ads";

	// Dollar prices shown when the store cannot be asked (offline), in the order of the packs.
	public const string removeAdsPrice = "1.99";
	public static readonly string[] listPrices = { "0.99", "2.99", "4.99", "6.99" };

	// int.ToString format of the best scores.
	public const string FORMAT_NUMBER = "#,##0";

	// Seconds between free spins of the wheel.
	public const float NEXT_SPIN = 3600f;

	// Full fill of the level progress bar.
	public const float maxFillProgressbar = 1f;
}
