/*
 * Runs a series of tutorial step objects that slide across the screen. Start puts the shared game
 * data in square mode, applies the theme to tagged background and tile objects, then moves each
 * step after the first one screen width to the right and hides it. Each GoToNextStep call slides
 * the current step out to the left and the next one to the origin. When no step is left, it loads
 * the classic game scene.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour {

    /// <summary>
    /// Index of the step now on screen. GoToNextStep advances it.
    /// </summary>
    int iStep = 0;
    public GameObject[] listStep;
    GameObject currentStep;

    // Use this for initialization
    void Start () {
        EnableShowTutorial();
        GameData.GetSharedGamedata().isHex = false;
        if(VersionConfig.USING_COLOR_BACKGROUND)
        {
            GameObject bgr = GameObject.Find("background");
            if(bgr)
            {
                bgr.SetActive(false);
            }
            ThemeModeController.UpdateThemeMode(false);
        }

        GameObject[] bgrObjs = GameObject.FindGameObjectsWithTag("TileBgr");
        foreach (GameObject bgrObj in bgrObjs)
        {
            ThemeModeController.GetTileBgrObject(bgrObj, false);
        }
        // Every object tagged Tile0, Tile1 or Tile2 is passed to GetTileObject with style 0.
        for (int i = 0; i < 3; i++)
        {
            GameObject[] themeObj = GameObject.FindGameObjectsWithTag("Tile" + i);
            foreach (GameObject obj in themeObj)
            {
                ThemeModeController.GetTileObject(obj, 0);
            }
        }

        for (int i = 1; i < listStep.Length; i ++)
        {
            Bounds bounds = Utilities.OrthographicBounds();
            listStep[i].transform.position += new Vector3(bounds.size.x, 0, 0);
            listStep[i].SetActive(false);
        }
    }

    public static void EnableShowTutorial()
    {
        // Each key joins an index with the bool's text, which C# writes as "False" or "True".
        // Indexes 0 to 4 are set for False and 0 to 3 for True.
        PlayerPrefs.SetInt("ShowTutorial0" + false, 1);
        PlayerPrefs.SetInt("ShowTutorial1" + false, 1);
        PlayerPrefs.SetInt("ShowTutorial2" + false, 1);
        PlayerPrefs.SetInt("ShowTutorial3" + false, 1);
        PlayerPrefs.SetInt("ShowTutorial4" + false, 1);
        PlayerPrefs.SetInt("ShowTutorial0" + true, 1);
        PlayerPrefs.SetInt("ShowTutorial1" + true, 1);
        PlayerPrefs.SetInt("ShowTutorial2" + true, 1);
        PlayerPrefs.SetInt("ShowTutorial3" + true, 1);
    }

    // Update is called once per frame
    void Update () {
	}

    public void GoToNextStep()
    {
        Bounds bounds = Utilities.OrthographicBounds();
        currentStep = listStep[iStep];
        iStep++;
        int lastIndex = listStep.Length - 1;
        if (iStep <= lastIndex)
        {
            GameObject nextStep = listStep[iStep];
            nextStep.SetActive(true);
            iTween.MoveTo(currentStep, iTween.Hash("position", new Vector3(-bounds.size.x, 0, 0), "time", 1f,
                  "onComplete", "HideLastStep", "onCompleteTarget", gameObject));
            iTween.MoveTo(nextStep, Vector3.zero, 1f);
        }
        else
        {
            GoToGameScene();
        }
    }

    void HideLastStep()
    {
        currentStep.SetActive(false);
    }

    public void GoToGameScene()
    {
        // The board size is set before loading so the game scene builds a board of the configured
        // size.
        Board.matrixWidth = VersionConfig.DELTA_SIZE;
        Board.matrixHeight = VersionConfig.DELTA_SIZE;
        CanvasNewGame.LoadGameScene(false, GameController.GameMode.Classic);
    }
}
