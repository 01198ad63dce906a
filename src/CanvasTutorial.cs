/*
 * Fills the tutorial text and picture when the canvas starts. Hex mode indexes the hex arrays by
 * GameControllerHex.gameMode. Square mode indexes the square arrays by GameController.gameMode,
 * except in DoubleCross, which leaves both untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasTutorial : CanvasGame {
	public Text textMessage;
    public Image imageTutorial;
    public Sprite[] listImageTutorialHexPrefab;
    public Sprite[] listImageTutorialSQRPrefab;
    public string[] listStringTutorial;
    public string[] listStringTutorialHex;
	// Use this for initialization
	public override void Start () {
        base.Start();
        if (GameData.GetSharedGamedata().isHex)
        {
            // Each array needs an entry at every mode's integer value that can reach here, or
            // indexing throws.
            textMessage.text = listStringTutorialHex[(int)GameControllerHex.gameMode];
            imageTutorial.sprite = listImageTutorialHexPrefab[(int)GameControllerHex.gameMode];
        }
        else if (GameController.gameMode != GameController.GameMode.DoubleCross)
        {
            textMessage.text = listStringTutorial[(int)GameController.gameMode];
            imageTutorial.sprite = listImageTutorialSQRPrefab[(int)GameController.gameMode];
        }
    }

    string GetImageFilename()
    {
        return null;
    }

    // Update is called once per frame
    void Update () {
    }
}
