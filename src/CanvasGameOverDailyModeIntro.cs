/*
 * Intro panel for the daily mode. OK sets up a square board of DELTA_SIZE in daily mode, loads the
 * game scene and stores tomorrow's midnight under DailyModeButton.keyTime.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CanvasGameOverDailyModeIntro : CanvasGame
{

	public override void Start ()
	{
		base.Start ();

	}

	private void Update ()
	{

	}

	public void ButtonOK ()
	{
        Board.matrixWidth = Board.matrixHeight = VersionConfig.DELTA_SIZE;
        GameData.GetSharedGamedata().isHex = false;
        GameController.gameMode = GameController.GameMode.DailyMode;
        SceneManager.LoadScene (VersionConfig.SCENE_GAME_1010_NAME);

		// reset next day
		System.DateTime nextTime = System.DateTime.Now.AddDays(1);
		System.DateTime date = new System.DateTime(nextTime.Year, nextTime.Month, nextTime.Day);
		PlayerPrefs.SetString(DailyModeButton.keyTime, date.ToBinary().ToString());
	}

}
