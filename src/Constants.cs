/// <summary>
/// PlayerPrefs keys of the spin wheel.
/// </summary>
public static class Constants
{
	// DateTime.ToBinary text of the last free spin; CanvasMainMenu reads the same key.
	public const string KEY_LAST_TIME_SPIN = "KEY_LAST_TIME_SPIN";
	// Set once the first "spin again" has been used (Utilities.IsFirstTimeSpinAgain).
	public const string KEY_FIRST_TIME_SPIN_AGAIN = "KEY_FIRST_TIME_SPIN_AGAIN";
}
