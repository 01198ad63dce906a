/*
 * A game-mode chooser shown over the home screen. Each mode button stores a mode, starts the
 * panel's hide animation and logs an event naming hex or square and the mode. When the hide ends,
 * DidHidePanelMain loads the matching scene, so the mode must be set before HidePanelMain runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase.Analytics;

public class CanvasNewGame : CanvasGame {
	public Button buttonHard;
	public bool isHex = false;
	/// <summary>
	/// Stays None until a mode button is pressed. LoadGameScene does nothing for None, so a hide
	/// with no mode chosen loads no scene.
	/// </summary>
	private GameController.GameMode gameMode = GameController.GameMode.None;

	// Use this for initialization
	public override void Start () {
		this.showAnchor = PopUpAnchor.Right;
		this.hideAnchor = PopUpAnchor.Right;
		base.Start ();
	}

	void Update () {
	}

	string GetGameName () {
		if (isHex) {
			return "hex";
		}
		return "square";
	}

	public void ButtonClassic () {
		this.gameMode = GameController.GameMode.Classic;
		HidePanelMain ();
		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_classic");
	}

	public void ButtonBombMode () {
		gameMode = GameController.GameMode.Bomb;
		HidePanelMain ();
		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_bomb");
	}

	public void ButtonHardMode () {
		gameMode = GameController.GameMode.Hard;
		HidePanelMain ();
		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_hard");
	}

	public void ButtonRotateMode () {
		gameMode = GameController.GameMode.CanRotate;
		HidePanelMain ();
		FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_rotate");
	}

	public override void DidHidePanelMain () {
		base.DidHidePanelMain();

		// Load game with game mode!!!
		LoadGameScene (isHex, gameMode);
	}

	/// <summary>
	/// Static, so the home screen can start a game without this chooser. Hex and square keep
	/// separate static modes, and the skin is set up before each scene load.
	/// </summary>
	public static void LoadGameScene (bool isHexVal, GameController.GameMode gameModeVal) {
		if (gameModeVal != GameController.GameMode.None) {
			GameData.GetSharedGamedata().isHex = isHexVal;
			if (GameData.GetSharedGamedata().isHex) {
				// Hex
				GameControllerHex.gameMode = gameModeVal;
				ThemeModeController.InitCurrentSkin();
				UnityEngine.SceneManagement.SceneManager.LoadScene(VersionConfig.SCENE_GAME_HEX_NAME);
			} else {
				// 1010
				GameController.gameMode = gameModeVal;
				ThemeModeController.InitCurrentSkin();
				UnityEngine.SceneManagement.SceneManager.LoadScene(VersionConfig.SCENE_GAME_1010_NAME);

			}
		}
	}
}
