/*
 * Subclass of the library progress bar manager. It stores the bar's level and value in
 * PlayerPrefs, with the level defaulting to 1 and the value to 0. When the bar completes, it opens
 * the level-completed panel through the global services object.
 */
using UnityEngine;
using JALBEVIK;
using System;
using Random = UnityEngine.Random;

public class ProgressBarManager : JALBEVIK.ProgressBarManager {
	public override void LoadProgressbarValue(){
		currentProgressbarLevel = PlayerPrefs.GetInt("KEY_CURRENT_LEVEL", 1);
		currentProgressbarValue = PlayerPrefs.GetInt("KEY_CURRENT_VALUE", 0);
		
		Utilities.Log(progressBar._ProgressValue.MaxValue);
	}
	
	public override void SaveProgressbarValue() {
		PlayerPrefs.SetInt("KEY_CURRENT_LEVEL", currentProgressbarLevel);
		PlayerPrefs.SetInt("KEY_CURRENT_VALUE", currentProgressbarValue);
	}
	
	private static Action eAction;
	private static Action sAction;

	public override void OnProgressBarComplete() {
		base.OnProgressBarComplete();
		// A positive delay defers the panel through a coroutine on the global services object;
		// zero or less shows the panel at once.
		var delay = GameController.instance.GetTimeToWaitAfterClearRowsAndCols();
		if (delay > 0) {
			GlobalServices.shareInstance.StartCoroutine(
				GlobalServices.shareInstance.ShowPanelLevelCompletedWithDelay(delay, () => {}));
		} else {
			GlobalServices.shareInstance.ShowPanelLevelCompleted(() => {});
		}
	}
}
