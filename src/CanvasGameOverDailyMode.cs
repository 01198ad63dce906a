/*
 * Game-over panel for the daily mode: it shows "TIME UP!" when the static isTimeUp flag is set,
 * plays the game-over sound once shown, and OK returns to the main menu.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CanvasGameOverDailyMode : CanvasGame
{

	public static bool isTimeUp = false;

	public UnityEngine.UI.Text textMessage;

	public override void Start ()
	{
		base.Start ();
		if (isTimeUp) {
			textMessage.text = "TIME UP!";
		}
	}

	private void Update ()
	{

	}

	public override void DidShowPanelMain ()
	{
		AudioManager.PlaySound (AudioManager.Instance ().gameOver);
	}

	public void ButtonOK ()
	{
		SceneManager.LoadScene (VersionConfig.SCENE_MAIN_MENU_NAME);
	}
}
