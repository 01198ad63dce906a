using UnityEngine;
using System.Collections;

public class MainCameraLoadScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;
		
		if (VersionConfig.USING_COLOR_BACKGROUND) {
			var bg = GameObject.Find("background");
			bg.SetActive(false);
			ThemeModeController.UpdateThemeMode();
		}
		
		if(PlayerPrefs.HasKey("ShowTutorial")) {
			UnityEngine.SceneManagement.SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
		}else {
			UnityEngine.SceneManagement.SceneManager.LoadScene(VersionConfig.SCENE_GAME_1010_NAME);
		}
	}

	IEnumerator Load() {
		//		Load other scene
		#if UNITY_ANDROID
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
		#endif
		
		yield return new WaitForSeconds(0);
		
		if(PlayerPrefs.HasKey("ShowTutorial")) {
			UnityEngine.SceneManagement.SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
		}else {
			UnityEngine.SceneManagement.SceneManager.LoadScene(VersionConfig.SCENE_GAME_1010_NAME);
		}
	}
}
