/*
 * Holds game tuning values as static fields with built-in defaults and refreshes them from
 * Firebase Remote Config. Awake registers the current field values as defaults under prefixed
 * keys, starts a fetch, and in its continuation activates the fetched values on success. It then
 * reads every key back into the statics whether or not the fetch succeeded. Other scripts read the
 * statics directly, so they see the built-in values until the continuation runs. A coroutine can
 * also look up an App Store entry by bundle ID and store its icon URL and track ID in the
 * more-games format.
 */
using UnityEngine;
using System.Collections;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using UnityEngine.Networking;
using easy;

public class FirebaseRemoteConfig : MonoBehaviour {

    /// <summary>
    /// Every key below starts with this prefix, so the parameter names in Remote Config must carry
    /// the same prefix to be picked up.
    /// </summary>
    private static string PREFIX = VersionConfig.FBASE_PREFIX;
    private static string FBASE_MAGIC_HAT_MIN_REWARD = PREFIX + "MagicHatMinReward";
    private static string FBASE_MAGIC_HAT_MAX_REWARD = PREFIX + "MagicHatMaxReward";
    private static string FBASE_MAGIC_HAT_MIN_REWARD_DAILY = PREFIX + "MagicHatMinRewardDaily";
    private static string FBASE_MAGIC_HAT_MAX_REWARD_DAILY = PREFIX + "MagicHatMaxRewardDaily";
    private static string FBASE_SHARE_SOCIAL_REWARD = PREFIX + "ShareOnSocialReward";
    private static string FBASE_INTERS_END_PERCENT = PREFIX + "InterstitialEndPercent";
    private static string FBASE_INTERS_HOME_PERCENT = PREFIX + "InterstitialHomePercent";
    private static string FBASE_INTERS_REPLAY_PERCENT = PREFIX + "InterstitialReplayPercent";
    private static string FBASE_INTERS_SPLASH_ADS_PERCENT = PREFIX + "InterstitialSplashAdsPercent";
    private static string FBASE_FREE_GIFT_TIME = PREFIX + "FreeGiftTime";
    private static string FBASE_FREE_GIFT_VALUE = PREFIX + "FreeGiftValue";
    private static string FBASE_SHARE_FB_END_PERCENT = PREFIX + "ShareFBEndPercent";
    private static string FBASE_MORE_GAMES_DATA = PREFIX + "MoreGamesData";
    private static string FBASE_NEW_GAME = PREFIX + "NewGame";
    private static string FBASE_RANKING_INFO = PREFIX + "RankingsInfo";
    private static string FBASE_RATE_PERCENT = PREFIX + "RateUsPercent";
    private static string FBASE_STAR_PERCENT = PREFIX + "StarPercent";
    private static string FBASE_STAR_TO_CONTINUE = PREFIX + "NumStarToUse";

    /// <summary>
    /// These starting values are also the Remote Config defaults registered in Awake, so changing
    /// one here changes both the offline value and the default.
    /// </summary>
    public static int magicHatMinReward = 1;
    public static int magicHatMaxReward = 3;
    public static int magicHatMinRewardDaily = 1;
    public static int magicHatMaxRewardDaily = 5;
    public static int shareSocialReward = 10;
    public static int intersEndPercent = 100;
    public static int intersHomePercent = 100;
    public static int intersReplayPercent = 100;
    public static int intersSplashAdsPercent = 100;
    public static int freeGiftTime = 4;
    public static int freeGiftValue = 1;
    public static int shareFBEndPercent = 50;
    /// <summary>
    /// Stays null until the fetch continuation assigns it; MoreGamesContainer checks for null
    /// before using it.
    /// </summary>
    public static string[] moreGamesData = null;
    public static string newGame = null;
    /// <summary>
    /// Tiers are separated by '|', and each tier holds three comma-separated numbers; this default
    /// string is replaced by whatever string the fetch yields.
    /// </summary>
    public static string rankingsInfo = "70,250,0|50,1200,0|30,2100,1|10,6200,1|1,23000,1|0.1,203000,1";
    public static int ratePercent = 20;
    public static float starPercent = 12.5f;
    public static int numStarToUse = 50;

    void Awake()
    {
        // With local social sharing the reward is set to 20 before the defaults are built, so 20
        // is registered and the continuation later skips overwriting it.
        if (VersionConfig.SHARE_SOCIAL_LOCAL)
        {
            FirebaseRemoteConfig.shareSocialReward = 20;
        }
        // Each prefixed key maps to its field's current value, except the more-games and new-game
        // keys, which get an empty array and an empty string.
        Dictionary<string, object> defaults = new Dictionary<string, object>
            {
                { FBASE_MAGIC_HAT_MIN_REWARD, magicHatMinReward},
                { FBASE_MAGIC_HAT_MAX_REWARD, magicHatMaxReward},
                { FBASE_MAGIC_HAT_MIN_REWARD_DAILY, magicHatMinRewardDaily},
                { FBASE_MAGIC_HAT_MAX_REWARD_DAILY, magicHatMaxRewardDaily},
                { FBASE_SHARE_SOCIAL_REWARD, shareSocialReward},
                { FBASE_INTERS_END_PERCENT, intersEndPercent},
                { FBASE_INTERS_HOME_PERCENT, intersHomePercent},
                { FBASE_INTERS_REPLAY_PERCENT, intersReplayPercent},
                { FBASE_INTERS_SPLASH_ADS_PERCENT, intersSplashAdsPercent},
                { FBASE_FREE_GIFT_TIME, freeGiftTime},
                { FBASE_FREE_GIFT_VALUE, freeGiftValue},
                { FBASE_SHARE_FB_END_PERCENT, shareFBEndPercent},
                { FBASE_MORE_GAMES_DATA, new string[0]},
                { FBASE_NEW_GAME, string.Empty},
                { FBASE_RANKING_INFO, rankingsInfo},
                { FBASE_RATE_PERCENT, ratePercent},

                { FBASE_STAR_PERCENT, starPercent},
                { FBASE_STAR_TO_CONTINUE, numStarToUse}
            };

        Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(defaults);

        // A zero cache age asks for values from the server instead of reusing a cached fetch.
        Task fetchTask = Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(new System.TimeSpan(0));
        // ContinueWith has no scheduler here, so this block may run on a worker thread, and
        // scripts on the main thread pick up the new statics on some later frame.
        fetchTask.ContinueWith(task =>
        {
            if (task.IsCanceled || task.IsFaulted)
            {
				Utilities.Log ("Load Config Failed.");
            }
            else
            {
				Utilities.Log ("Load Config Completed.");
                // Only a successful fetch is activated; the reads below run in both branches, so
                // after a failure they return what Remote Config already holds, such as the
                // registered defaults.
                Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
            }
			
			// The unchecked cast from long to int keeps only the low 32 bits, so a stored value
			// outside the int range wraps.
			magicHatMinReward = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_MAGIC_HAT_MIN_REWARD).LongValue;
			magicHatMaxReward = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_MAGIC_HAT_MAX_REWARD).LongValue;
			magicHatMinRewardDaily = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_MAGIC_HAT_MIN_REWARD_DAILY).LongValue;
			magicHatMaxRewardDaily = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_MAGIC_HAT_MAX_REWARD_DAILY).LongValue;

            // Under local social sharing, the reward keeps the value set at the top of Awake.
            if (!VersionConfig.SHARE_SOCIAL_LOCAL)
            {
                shareSocialReward = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_SHARE_SOCIAL_REWARD).LongValue;
            }
			intersEndPercent = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_INTERS_END_PERCENT).LongValue;
			intersHomePercent = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_INTERS_HOME_PERCENT).LongValue;
			intersReplayPercent = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_INTERS_REPLAY_PERCENT).LongValue;
			intersSplashAdsPercent = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_INTERS_SPLASH_ADS_PERCENT).LongValue;
			
			freeGiftTime = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_FREE_GIFT_TIME).LongValue;
			freeGiftValue = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_FREE_GIFT_VALUE).LongValue;
			shareFBEndPercent = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_SHARE_FB_END_PERCENT).LongValue;

			rankingsInfo = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_RANKING_INFO).StringValue;
			ratePercent = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_RATE_PERCENT).LongValue;

			// Read as a double and narrowed to float to match the field.
			starPercent = (float)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_STAR_PERCENT).DoubleValue;
            numStarToUse = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_STAR_TO_CONTINUE).LongValue;
			
			// This local shadows the static newGame; the static is assigned from it after the
			// more-games data is split.
			string newGame = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_NEW_GAME).StringValue;
			
			string moreGamesData = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FBASE_MORE_GAMES_DATA).StringValue;
			if (moreGamesData != null){
				// Entries are split on commas: "a&1,b&2" gives two entries, which each
				// ButtonMoreGames then splits on '&'. An empty string gives one empty entry, and
				// that entry hides its button.
				string[] splitData = moreGamesData.Split(',');
				FirebaseRemoteConfig.moreGamesData = splitData;
			}
			
			FirebaseRemoteConfig.newGame = newGame;
			Utilities.Log("magicHatMinReward " + magicHatMinReward);
			Utilities.Log("magicHatMaxReward " + magicHatMaxReward);
			Utilities.Log("magicHatMinRewardDaily " + magicHatMinRewardDaily);
			Utilities.Log("magicHatMaxRewardDaily " + magicHatMaxRewardDaily);
            Utilities.Log("shareSocialReward " + shareSocialReward);
			Utilities.Log("intersEndPercent " + intersEndPercent);
			Utilities.Log("intersHomePercent " + intersHomePercent);
			Utilities.Log("intersReplayPercent " + intersReplayPercent);
			Utilities.Log("intersSplashAdsPercent " + intersSplashAdsPercent);			
			Utilities.Log("freeGiftTime " + freeGiftTime);
			Utilities.Log("freeGiftValue " + freeGiftValue);
			Utilities.Log("shareFBEndPercent " + shareFBEndPercent);
			Utilities.Log("newGame " + newGame);
			
			Utilities.Log("rankingInfo " + rankingsInfo);
			Utilities.Log("ratePercent " + ratePercent);
			
			Utilities.Log("starPercent " + starPercent);			
            Utilities.Log("numStarToUse " + numStarToUse);
			foreach (string c in FirebaseRemoteConfig.moreGamesData)
			{
				Utilities.Log("data: " + c);
			}
		});
    }

    /// <summary>
    /// The bundle ID is appended directly as the value of the lookup query.
    /// </summary>
    private string bundleApiUrl = "https://itunes.apple.com/lookup?bundleId=";
    /// <summary>
    /// A negative idx stores the result in newGame. Otherwise it overwrites moreGamesData[idx], so
    /// that array must already exist and have an element at idx.
    /// </summary>
    IEnumerator GetAppInfoCoroutine(string bundleID, int idx = -1)
    {
        // Create a request for the URL.
        UnityWebRequest www = UnityWebRequest.Get(bundleApiUrl + bundleID);
        // Yielding on the request suspends the coroutine until the response or error arrives.
        yield return www.SendWebRequest();

        string json = null;
        // On a network or HTTP error, falls back to the response cached under the bundle ID.
        // PlayerPrefs.GetString returns an empty string when nothing was cached, and nothing is
        // decoded then.
        if (www.isNetworkError || www.isHttpError)
            {
            
            Utilities.Log(www.error);
            json = PlayerPrefs.GetString(bundleID);
        }
        else
        {
            json = www.downloadHandler.text;
            // Each successful body replaces the cached copy, so the fallback above returns the
            // last good response for this bundle ID.
            PlayerPrefs.SetString(bundleID, json);
        }
        // The request is disposed before decoding; json already holds the response string.
        www.Dispose();
        if (!string.IsNullOrEmpty(json))
        {
            Utilities.Log(json);
            if (idx < 0)
            {
                // Stores the "iconUrl&trackId" string, the format ButtonMoreGames.LoadData splits.
                newGame = GetAppInfoData(json);
                Utilities.Log(newGame);
            }
            else
            {
                moreGamesData[idx] = GetAppInfoData(json);
                Utilities.Log(moreGamesData[idx]);
            }
        }
        
    }

    string GetAppInfoData(string json)
    {
        // Expects a "results" list whose first item has "trackId" and "artworkUrl512"; only the
        // first result is used, and indexing an empty ArrayList throws.
        Hashtable jsonHashTable = easy.JSON.JsonDecode(json) as Hashtable;
        ArrayList resultArr = jsonHashTable["results"] as ArrayList;
        Hashtable resultHashTable = resultArr[0] as Hashtable;
        string itunesID = resultHashTable["trackId"].ToString();
        string iconUrl = resultHashTable["artworkUrl512"] as string;
        // An icon URL U and track ID 12345 give "U&12345": the icon part first, then the ID after
        // the '&'.
        return iconUrl + "&" + itunesID;

    }

}
