/*
 * Holds the player's settings, magic-hat count and best score per mode, shared through one lazily
 * loaded instance. GetSharedGamedata loads it once through SaveLoad.LoadGame and falls back to
 * defaults. UpdateGameData copies another instance's values into the shared one. Data is stored in
 * two separate formats: a binary blob (ToBytes/FromBytes), guarded by a header number, and one
 * PlayerPrefs key per value (Save/Load). PostAllScoresToLeaderboard sends the shared scores to the
 * Social API.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;


[System.Serializable]
public class GameData
{
	public bool isHex;
	public bool isRated;
	public int bestScored;
	public int bestScoredBomb;
	public int bestScoredHard;
	public int bestScoredRotate;
	public int bestScoredDoubleCross;
	public int bestScoredHex;
	public int bestScoredBombHex;
	public int bestScoredRotateHex;
	public int bestScoredHardHex;
	public int numMagicHat;
	public bool isDayMode;
	public int currentSkinIndex;
	public bool isSoundOff;
	public bool isMusicOff;
	public bool isVibrationOff;
	
	public class UnsupportedMatchFormatException : Exception
	{
		public UnsupportedMatchFormatException(string message) : base(message)
		{}
	}
	
	/// <summary>
	/// ToBytes writes this as the first Int32, and FromBytes rejects any data that does not start
	/// with it.
	/// </summary>
	private const int Header = 600673;
	
	/// <summary>
	/// Created on first use by GetSharedGamedata and replaced outright by CreateNewGameData or a
	/// fresh load.
	/// </summary>
	static private GameData sharedGameData;

	/// <summary>
	/// With null bytes only the defaults apply. A wrong header leaves every field at its default.
	/// Data that is too short keeps the fields read before the end, and the rest stay at their
	/// defaults.
	/// </summary>
	public GameData(byte[] b) : this()
	{
		if (b != null)
			this.FromBytes(b);
	}

	/// <summary>
	/// Field initializers run before the constructor body, which then sets both flags to true
	/// again.
	/// </summary>
	public bool isAdmobEnable = true;
	public bool isAdmobEnableTemp = true;

	/// <summary>
	/// A new player starts with 50 magic hats; the scores start at 0 and every other bool starts
	/// false.
	/// </summary>
	public GameData() {
		isHex = false;
		isRated = false;
		isAdmobEnable = true;
		isAdmobEnableTemp = true;
		numMagicHat = 50;
		isSoundOff = false;
	}

	/// <summary>
	/// Only the first call loads. If nothing is stored, defaults are used, and needLoadFromCloud is
	/// set when VersionConfig.SAVE_GAME_DATA is on. Later calls return the same object.
	/// </summary>
	static public GameData GetSharedGamedata() {
		if(sharedGameData == null) {
			CanvasDebug.LogMessage("GetSharedGamedata");
			sharedGameData = SaveLoad.LoadGame();
			if(sharedGameData == null) {
				CanvasDebug.LogMessage("GetSharedGamedata = null");
				sharedGameData = new GameData();
				if (VersionConfig.SAVE_GAME_DATA)
				{
					CanvasDebug.LogMessage("needLoadFromCloud true");
					GlobalServices.needLoadFromCloud = true;
				}
			}
		}

		return sharedGameData;
	}

	/// <summary>
	/// Resets the shared instance to defaults in memory only; nothing is written to storage here.
	/// </summary>
	static public void CreateNewGameData()
	{
		sharedGameData = new GameData();
	}
	
	/// <summary>
	/// Copies the sound, music and vibration flags, the hat count and all nine best scores. isHex,
	/// isRated, isDayMode, currentSkinIndex and isAdmobEnableTemp keep their current values. A null
	/// argument throws at the logging line.
	/// </summary>
	static public void UpdateGameData(GameData newGameData)
	{
		if (sharedGameData == null)
		{
			CanvasDebug.LogMessage("UpdateGameData null");
			sharedGameData = new GameData();
		}
		
		CanvasDebug.LogMessage(newGameData.numMagicHat + " - " + newGameData.bestScoredHex +
		                       " - " + newGameData.isSoundOff + " - " + newGameData.isMusicOff);
		
		sharedGameData.isSoundOff = newGameData.isSoundOff;
		sharedGameData.isMusicOff = newGameData.isMusicOff;
		sharedGameData.isVibrationOff = newGameData.isVibrationOff;
		sharedGameData.numMagicHat = newGameData.numMagicHat;
		// isAdmobEnable is taken from the incoming data only while Purchaser.didRestore is false.
		if (!Purchaser.didRestore)
		{
			sharedGameData.isAdmobEnable = newGameData.isAdmobEnable;
		}
		
		sharedGameData.bestScored = newGameData.bestScored;
		sharedGameData.bestScoredBomb = newGameData.bestScoredBomb;
		sharedGameData.bestScoredRotate = newGameData.bestScoredRotate;
		sharedGameData.bestScoredHard = newGameData.bestScoredHard;
		sharedGameData.bestScoredHex = newGameData.bestScoredHex;
		sharedGameData.bestScoredBombHex = newGameData.bestScoredBombHex;
		sharedGameData.bestScoredRotateHex = newGameData.bestScoredRotateHex;
		sharedGameData.bestScoredHardHex = newGameData.bestScoredHardHex;
		sharedGameData.bestScoredDoubleCross = newGameData.bestScoredDoubleCross;
	}

	#region Save And Load

	/// <summary>
	/// The layout is header, isAdmobEnable, eight scores, numMagicHat, isSoundOff, isMusicOff, then
	/// bestScoredHardHex: 4+1+32+4+1+1+4 = 47 bytes, with each bool as one byte. FromBytes must
	/// read in exactly this order.
	/// </summary>
	public byte[] ToBytes() {
		MemoryStream m = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(m);
		writer.Write(Header);
		writer.Write(this.isAdmobEnable);
		writer.Write(this.bestScored);
		writer.Write(this.bestScoredBomb);
		writer.Write(this.bestScoredHard);
		writer.Write(this.bestScoredRotate);
		writer.Write(this.bestScoredDoubleCross);
		writer.Write(this.bestScoredHex);
		writer.Write(this.bestScoredBombHex);
		writer.Write(this.bestScoredRotateHex);
		writer.Write(this.numMagicHat);
		writer.Write(this.isSoundOff);
		writer.Write(this.isMusicOff);
		writer.Write(this.bestScoredHardHex);
		writer.Close();
		
		// GetBuffer returns the stream's whole backing array, which can be longer than the 47
		// written bytes. FromBytes reads only the leading fields.
		byte[] bytes = m.GetBuffer();
		m.Close();
		
		return bytes;
	}

	/// <summary>
	/// Reads fields in the same order ToBytes writes them. A bad header or a read past the end
	/// throws inside the try. The exception is only logged, so fields assigned before the failure
	/// keep their new values.
	/// </summary>
	public void	FromBytes(byte[] b) {
		try
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(b));
			int header = reader.ReadInt32();
			if (header != Header)
			{
				throw new UnsupportedMatchFormatException("Board data header " + header +
				                                          " not recognized.");
			}
			this.isAdmobEnable = reader.ReadBoolean();
			this.bestScored = reader.ReadInt32();
			this.bestScoredBomb = reader.ReadInt32();
			this.bestScoredHard = reader.ReadInt32();
			this.bestScoredRotate = reader.ReadInt32();
			this.bestScoredDoubleCross = reader.ReadInt32();
			this.bestScoredHex = reader.ReadInt32();
			this.bestScoredBombHex = reader.ReadInt32();
			this.bestScoredRotateHex = reader.ReadInt32();
			this.numMagicHat = reader.ReadInt32();
			this.isSoundOff = reader.ReadBoolean();
			this.isMusicOff = reader.ReadBoolean();
			this.bestScoredHardHex = reader.ReadInt32();
			reader.Close();
		}
		catch (Exception e)
		{
			CanvasDebug.LogMessage(e.Message);
		}
		
	}

	/// <summary>
	/// Each value gets its own key, with bools stored as 1 or 0. isHex, isRated, isDayMode and
	/// currentSkinIndex are not written.
	/// </summary>
	public void Save() {
		PlayerPrefs.SetInt(KEY_BEST_SCORE, bestScored);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_BOMB, bestScoredBomb);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HARD, bestScoredHard);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_ROTATE, bestScoredRotate);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_DOUBLE_CROSS, bestScoredDoubleCross);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX, bestScoredHex);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX_BOMB, bestScoredBombHex);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX_ROTATE, bestScoredRotateHex);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX_HARD, bestScoredHardHex);
		PlayerPrefs.SetInt(KEY_NUM_MAGIC_HATS, numMagicHat);
		PlayerPrefs.SetInt(KEY_IS_ADMOB_ENABLE, isAdmobEnable ? 1 : 0);
		PlayerPrefs.SetInt(KEY_IS_ADMOB_ENABLE_TEMP, isAdmobEnableTemp ? 1 : 0);
		PlayerPrefs.SetInt(KEY_IS_MUSIC_OFF, isMusicOff ? 1 : 0);
		PlayerPrefs.SetInt(KEY_IS_SOUND_OFF, isSoundOff ? 1 : 0);
		PlayerPrefs.SetInt(KEY_IS_VIBRATION_OFF, isVibrationOff ? 1 : 0);
	}

	/// <summary>
	/// The presence of the numMagicHat key is taken as proof that saved data exists. Missing keys
	/// otherwise read as 0 through GetInt, and a flag is true only when the stored value is exactly
	/// 1. The method returns null if there is no save.
	/// </summary>
	public static GameData Load() {
		if (PlayerPrefs.HasKey(KEY_NUM_MAGIC_HATS))
		{
			GameData data = new GameData();
			
			data.bestScored = PlayerPrefs.GetInt(KEY_BEST_SCORE);
			data.bestScoredBomb = PlayerPrefs.GetInt(KEY_BEST_SCORE_BOMB);
			data.bestScoredHard = PlayerPrefs.GetInt(KEY_BEST_SCORE_HARD);
			data.bestScoredRotate = PlayerPrefs.GetInt(KEY_BEST_SCORE_ROTATE);
			data.bestScoredDoubleCross = PlayerPrefs.GetInt(KEY_BEST_SCORE_DOUBLE_CROSS);
			data.bestScoredDoubleCross = PlayerPrefs.GetInt(KEY_BEST_SCORE_DOUBLE_CROSS);
			data.bestScoredHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX);
			data.bestScoredBombHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX_BOMB);
			data.bestScoredRotateHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX_ROTATE);
			data.bestScoredHardHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX_HARD);
			data.numMagicHat = PlayerPrefs.GetInt(KEY_NUM_MAGIC_HATS);
			data.isAdmobEnable = PlayerPrefs.GetInt(KEY_IS_ADMOB_ENABLE) == 1 ? true : false;
			data.isAdmobEnableTemp = PlayerPrefs.GetInt(KEY_IS_ADMOB_ENABLE_TEMP) == 1 ? true : false;
			data.isMusicOff = PlayerPrefs.GetInt(KEY_IS_MUSIC_OFF) == 1 ? true : false;
			data.isSoundOff = PlayerPrefs.GetInt(KEY_IS_SOUND_OFF) == 1 ? true : false;
			data.isVibrationOff = PlayerPrefs.GetInt(KEY_IS_VIBRATION_OFF) == 1 ? true : false;

			return data;
		}
		return null;
	}
	/// <summary>
	/// Writes one key per element, made of the key plus the index, so "k" with three scores gives
	/// "k0", "k1" and "k2". A null array writes nothing.
	/// </summary>
	private void SaveArrayBestScore(int[] bestScores, string key)
	{
		if (bestScores == null) return;
		for (var i = 0; i < bestScores.Length; i++)
		{
			PlayerPrefs.SetInt(key + i, bestScores[i]);
		}
	}

	/// <summary>
	/// Always reads exactly three entries (key0 to key2), and any entry that was never saved comes
	/// back as 0.
	/// </summary>
	private static int[] GetArrayBestScore(string key)
	{
		var bestScoreArray = new int[3];
		for (var i = 0; i < bestScoreArray.Length; i++)
		{
			bestScoreArray[i] = PlayerPrefs.GetInt(key + i);
		}
		return bestScoreArray;
	}
	#endregion

	private static string KEY_NUM_PLAYED = "numPlayed";
	/// <summary>
	/// These strings are the PlayerPrefs names of the saved values; renaming one orphans whatever
	/// was stored under the old name.
	/// </summary>
	private static string KEY_BEST_SCORE = "bestScored";
	private static string KEY_BEST_SCORE_BOMB = "bestScoredBomb";
	private static string KEY_BEST_SCORE_HARD = "bestScoredHard";
	private static string KEY_BEST_SCORE_ROTATE = "bestScoredRotate";
	private static string KEY_BEST_SCORE_DOUBLE_CROSS = "bestScoredDoubleCross";
	private static string KEY_BEST_SCORE_HEX = "bestScoredHex";
	private static string KEY_BEST_SCORE_HEX_BOMB = "bestScoredBombHex";
	private static string KEY_BEST_SCORE_HEX_ROTATE= "bestScoredRotateHex";
	private static string KEY_BEST_SCORE_HEX_HARD = "bestScoredHardHex";
	private static string KEY_NUM_MAGIC_HATS = "numMagicHat";
	private static string KEY_IS_ADMOB_ENABLE = "isAdmobEnable";
	private static string KEY_IS_ADMOB_ENABLE_TEMP = "isAdmobEnableTemp";
	private static string KEY_IS_SOUND_OFF = "isSoundOff";
	private static string KEY_IS_MUSIC_OFF = "isMusicOff";
	private static string KEY_IS_VIBRATION_OFF = "isVibrationOff";
    
	//Leaderboard
	
	public static void PostAllScoresToLeaderboard()
	{
		// For the modes that have arrays of leaderboard ids, only the id at index 0 is used.
		var data = GetSharedGamedata();
		var i = 0;
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_CLASSIC[i], data.bestScored);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_BOMB[i], data.bestScoredBomb);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_DOUBLE_CROSS, data.bestScoredDoubleCross);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_HARD[i], data.bestScoredHard);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_ROTATE[i], data.bestScoredRotate);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_HEX_CLASSIC, data.bestScoredHex);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_HEX_BOMB, data.bestScoredBombHex);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_HEX_ROTATE, data.bestScoredRotateHex);
	}

	private static void PostScoreToLeaderboard(string leaderboard, int score)
	{
		// Scores below 1000 are never sent. An unauthenticated user is skipped silently, and only
		// a successful report is logged.
		if (score < 1000) return;
		if (Social.localUser.authenticated)
		{
			Social.ReportScore(score, leaderboard, success => {
				if(success) {
					Utilities.Log("Success");
				}
			});
		}
	}
}
