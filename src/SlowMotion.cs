using UnityEngine;

public class SlowMotion : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Logs every 2 s, starting immediately.
		InvokeRepeating("PrintText", 0, 2);
	}
	
	void PrintText() {
		Utilities.Log("SlowMotion running!!!");
	}

	void OnGUI() {
		// This is a 200x140 px button in the top-right corner.
		if (GUI.Button(new Rect(Screen.width-200, 0, 200, 140), "Remove")) {
			GameController.instance.ContinueGameWithoutUseStar();
		}
	}
	// Update is called once per frame
	void Update () {
		// Holding S runs the game at 0.2 speed (five times slower). N restores normal speed.
		if (Input.GetKey(KeyCode.S)) {
			Time.timeScale = 0.2f;
		}
		if (Input.GetKey(KeyCode.N)) {
			Time.timeScale = 1;
		}
	}
}
