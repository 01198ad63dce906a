using TheNextFlow.UnityPlugins;
using UnityEngine;

/// <summary>
/// The rate-us prompt and the game's store page, on GlobalServices.
/// </summary>
public class RateManager : MonoBehaviour
{
	/// <summary>
	/// The game's page on its store, Google Play.
	/// </summary>
	public static string GetCurrentPlatformStoreURL()
	{
		return "https://play.google.com/store/apps/details?id=" + Application.identifier;
	}

	/// <summary>
	/// Asks for a rating. "Rate" opens the store page and records the rating under
	/// GlobalServices.KEY_DID_RATE_US, so the prompt is not shown again; "Later" keeps it for
	/// another time.
	/// </summary>
	public void RateGame()
	{
		MobileNativePopups.OpenAlertDialog(Application.productName,
			"If you enjoy playing, would you take a moment to rate it?", "Rate", "Later",
			() =>
			{
				Application.OpenURL(GetCurrentPlatformStoreURL());
				PlayerPrefs.SetInt(GlobalServices.KEY_DID_RATE_US, 1);
			},
			() => { });
	}
}
