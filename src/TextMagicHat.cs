/*
 * Shows the shared game data's magic-hat count in the Text on the same object, reachable through a
 * static instance set in Awake. AnimateRunningText expects the count to already include the added
 * hats.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextMagicHat : MonoBehaviour {
	private Text text;

	public static TextMagicHat instance;
	
	// Use this for initialization
	void Awake () {
		instance = this;
		text = GetComponent<Text>();
	}

	void Start() {
		UpdateText();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateText() {
		Utilities.SetTextWithAutoFontSize(text, GameData.GetSharedGamedata().numMagicHat.ToString());
	}

	public void AnimateRunningText(int addedValue) {
		GameData gamedata = GameData.GetSharedGamedata();
		// Counts up from the value before the addition: with 12 hats after adding 3, the text runs
		// from 9 to 12.
		int startedValue = gamedata.numMagicHat - addedValue;
		StartCoroutine(Utilities.CoroutineIncreasePoint(text, 0.1f, startedValue, gamedata.numMagicHat, true));
		
	}
}
