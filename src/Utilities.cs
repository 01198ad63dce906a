using System;
using System.Collections;
using System.Globalization;
using DG.Tweening;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers shared by the whole game: logging, the hex-grid arrays, camera bounds, colours,
/// resources, counters, connectivity, leaderboards, first-time flags and the star flights.
/// </summary>
public static class Utilities
{
	// PlayerPrefs key prefix of the star limit of each quest shape: prefix + "1".."10".
	public const string KEY_LIMIT_STAR_COUNT_SHAPE = "KEY_LIMIT_STAR_COUNT_SHAPE";
	// The level of the progress bar (the same key ProgressBarManager saves).
	public const string KEY_CURRENT_LEVEL = "KEY_CURRENT_LEVEL";

	const string KEY_FIRST_TIME_CLAIM_X2 = "KEY_FIRST_TIME_CLAIM_X2";
	const string KEY_FIRST_TIME_CONTINUE = "KEY_FIRST_TIME_CONTINUE";
	const string KEY_LOGGED_LEADERBOARD = "KEY_LOGGED_LEADERBOARD";

	public static void Log(object message)
	{
		Debug.Log(message);
	}

	#region Hex matrix

	/// <summary>
	/// A hex grid of radius N is kept in a (2N+1) x (2N+1) array at [q + N, r + N]. Outside the
	/// array the default (null) is returned.
	/// </summary>
	public static T GetHexMatrixValue<T>(T[,] matrix, int N, Hex hex)
	{
		int i = hex.q + N;
		int j = hex.r + N;
		if (i < 0 || j < 0 || i >= matrix.GetLength(0) || j >= matrix.GetLength(1))
		{
			return default(T);
		}
		return matrix[i, j];
	}

	/// <summary>
	/// Same layout as GetHexMatrixValue; a cell outside the array is ignored.
	/// </summary>
	public static void SetHexMatrixValue<T>(T[,] matrix, int N, Hex hex, T value)
	{
		int i = hex.q + N;
		int j = hex.r + N;
		if (i < 0 || j < 0 || i >= matrix.GetLength(0) || j >= matrix.GetLength(1))
		{
			return;
		}
		matrix[i, j] = value;
	}

	#endregion

	/// <summary>
	/// The world rectangle that the main camera shows, from its screen corners.
	/// </summary>
	public static Bounds OrthographicBounds()
	{
		Camera camera = Camera.main;
		Vector3 bottomLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, 0));
		Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		Vector3 center = (bottomLeft + topRight) / 2;
		center.z = camera.transform.position.z;
		Vector3 size = new Vector3(Mathf.Abs(topRight.x - bottomLeft.x), Mathf.Abs(topRight.y - bottomLeft.y), 0);
		return new Bounds(center, size);
	}

	#region Text

	/// <summary>
	/// Counts the text from "from" up (or down) to "to" over the duration, one step a frame,
	/// ending on "to". With autoFontSize the text is set through SetTextWithAutoFontSize.
	/// </summary>
	public static IEnumerator CoroutineIncreasePoint(Text text, float duration, int from, int to, bool autoFontSize = false)
	{
		float elapsed = 0f;
		while (elapsed < duration)
		{
			int value = from + (int)((to - from) * (elapsed / duration));
			SetPointText(text, value, autoFontSize);
			yield return null;
			elapsed += Time.deltaTime;
		}
		SetPointText(text, to, autoFontSize);
	}

	static void SetPointText(Text text, int value, bool autoFontSize)
	{
		if (autoFontSize)
		{
			SetTextWithAutoFontSize(text, value.ToString());
		}
		else
		{
			text.text = value.ToString();
		}
	}

	/// <summary>
	/// Sets the text with best fit on, so a long number shrinks to fit its box.
	/// </summary>
	public static void SetTextWithAutoFontSize(Text text, string value)
	{
		text.resizeTextForBestFit = true;
		text.text = value;
	}

	/// <summary>
	/// A countdown as hh:mm:ss, e.g. 300 gives "00:05:00"; below zero gives "00:00:00".
	/// </summary>
	public static string FormatTime(float seconds)
	{
		int total = Mathf.Max(0, Mathf.FloorToInt(seconds));
		int hours = total / 3600;
		int minutes = total % 3600 / 60;
		int secs = total % 60;
		return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
	}

	#endregion

	#region Colors

	/// <summary>
	/// Opaque colour from 0-255 components.
	/// </summary>
	public static Color getColorFromRGB(int r, int g, int b)
	{
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}

	/// <summary>
	/// The colour a third of the way to white, same alpha (the drop preview of a line).
	/// </summary>
	public static Color getLighterColor(Color color)
	{
		const float k = 1f / 3f;
		return new Color(color.r + (1f - color.r) * k, color.g + (1f - color.g) * k, color.b + (1f - color.b) * k, color.a);
	}

	/// <summary>
	/// "RRGGBB" or "RRGGBBAA", with or without a leading '#'. e.g. "#DADADA".
	/// </summary>
	public static Color hexToColor(this string hex)
	{
		hex = hex.TrimStart('#');
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	#endregion

	#region Resources

	public static GameObject LoadPrefab(string resPath)
	{
		return Resources.Load<GameObject>(resPath);
	}

	/// <summary>
	/// A sprite of the Resources folder "Sprites" by its bare name.
	/// </summary>
	public static Sprite LoadSprite(string name)
	{
		return Resources.Load<Sprite>("Sprites/" + name);
	}

	/// <summary>
	/// A sprite by its full Resources path.
	/// </summary>
	public static Sprite LoadSprite2(string resPath)
	{
		return Resources.Load<Sprite>(resPath);
	}

	#endregion

	public static IEnumerator CallBlockCodeAfterWaitForSeconds(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		if (action != null)
		{
			action();
		}
	}

	public static T[] ConcatArrays<T>(params T[][] arrays)
	{
		int length = 0;
		foreach (T[] array in arrays)
		{
			length += array.Length;
		}
		T[] result = new T[length];
		int offset = 0;
		foreach (T[] array in arrays)
		{
			array.CopyTo(result, offset);
			offset += array.Length;
		}
		return result;
	}

	#region Device

	public static bool IsConnected()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static void ShowAlertNoInternetConnection()
	{
		MobileNativePopups.OpenAlertDialog("No Internet Connection",
			"Please check your internet connection and try again.", "OK", () => { });
	}

	/// <summary>
	/// A screen less elongated than 16:10 (e.g. 4:3) is taken for a tablet.
	/// </summary>
	public static bool IsTablet()
	{
		float longSide = Mathf.Max(Screen.width, Screen.height);
		float shortSide = Mathf.Max(1, Mathf.Min(Screen.width, Screen.height));
		return longSide / shortSide < 1.6f;
	}

	// Unity offers one vibration strength, so the three impacts are the same buzz.
	public static void TriggerLightImpact()
	{
		Handheld.Vibrate();
	}

	public static void TriggerMediumImpact()
	{
		Handheld.Vibrate();
	}

	public static void TriggerHeavyImpact()
	{
		Handheld.Vibrate();
	}

	#endregion

	#region Leaderboard

	/// <summary>
	/// True once a sign-in to the game services has succeeded on this device.
	/// </summary>
	public static bool IsLoggedInLeaderBoard()
	{
		return PlayerPrefs.GetInt(KEY_LOGGED_LEADERBOARD, 0) == 1;
	}

	/// <summary>
	/// Posts every saved best score (signed-in players only).
	/// </summary>
	public static void ReportBestScore()
	{
		GameData.PostAllScoresToLeaderboard();
	}

	/// <summary>
	/// Posts the level of the progress bar (signed-in players only).
	/// </summary>
	public static void ReportCurrentLevel()
	{
		if (Social.localUser.authenticated)
		{
			Social.ReportScore(PlayerPrefs.GetInt(KEY_CURRENT_LEVEL, 1), VersionConfig.KEYS_LEADERBOARD_1010_BEST_LEVEL, success =>
			{
				if (success)
				{
					Log("Report level success");
				}
			});
		}
	}

	#endregion

	#region First time flags

	public static bool IsFirstTimeClaimX2()
	{
		return !PlayerPrefs.HasKey(KEY_FIRST_TIME_CLAIM_X2);
	}

	public static bool IsFirstTimeContinue()
	{
		return !PlayerPrefs.HasKey(KEY_FIRST_TIME_CONTINUE);
	}

	public static bool IsFirstTimeSpinAgain()
	{
		return !PlayerPrefs.HasKey(Constants.KEY_FIRST_TIME_SPIN_AGAIN);
	}

	#endregion

	#region Star flights

	/// <summary>
	/// A star collected from a tile flies out through viaPoint and on to target.
	/// </summary>
	public static void AnimateStarMoveTo(GameObject go, Vector3 target, Vector3 viaPoint, float time, float delay, Action onStart, Action onComplete)
	{
		MoveAlongCurve(go, target, viaPoint, time, delay, Ease.InOutQuad, onStart, onComplete);
	}

	/// <summary>
	/// A reward star flies through mid to end (the reward panel's stars to the hat counter).
	/// </summary>
	public static void AnimateStarMove2(GameObject go, Vector3 end, Vector3 mid, float duration, float delay, Action onStart, Action onComplete)
	{
		MoveAlongCurve(go, end, mid, duration, delay, Ease.InOutQuad, onStart, onComplete);
	}

	/// <summary>
	/// The reward itself flies through mid to end and slows down as it arrives.
	/// </summary>
	public static void AnimateStarMove3(GameObject go, Vector3 end, Vector3 mid, float duration, float delay, Action onStart, Action onComplete)
	{
		MoveAlongCurve(go, end, mid, duration, delay, Ease.OutExpo, onStart, onComplete);
	}

	/// <summary>
	/// onStart runs when the move begins, after the delay; onComplete when it arrives.
	/// </summary>
	static void MoveAlongCurve(GameObject go, Vector3 end, Vector3 mid, float duration, float delay, Ease ease, Action onStart, Action onComplete)
	{
		go.transform.DOPath(new Vector3[] { mid, end }, duration, PathType.CatmullRom)
			.SetDelay(delay)
			.SetEase(ease)
			.OnStart(() =>
			{
				if (onStart != null)
				{
					onStart();
				}
			})
			.OnComplete(() =>
			{
				if (onComplete != null)
				{
					onComplete();
				}
			});
	}

	#endregion
}
