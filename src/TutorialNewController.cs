/*
 * Runs a two-page tutorial overlay, using DOTween fades of a full-screen image between pages.
 * Awake registers the static instance, hides the main game's content and shows the main menu's
 * blocking panel. Start creates page one and fades the cover out. FinishCurrentTutorial waits half
 * a second, then either swaps page one for page two behind a fade, or restores the game and
 * destroys the overlay. BackToTutorial1 swaps page two back to page one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialNewController : MonoBehaviour
{
    public static TutorialNewController instance;
    public Image fadeBgrImage;
    /// <summary>
    /// Each swap fades in and then out over half of this, so a full swap takes one second.
    /// </summary>
    private float fadeTime = 1f;
    private GameController mainGameController;

    public GameObject tutorial1Prefab;
    public GameObject tutorial2Prefab;
    private GameObject tutorial1, tutorial2, tutorial3;

    public bool showMagicHatOnly;
    private void Awake()
    {
        instance = this;
        mainGameController = GameController.instance;
        if (mainGameController)
        {
            mainGameController.HideAll();
        }

        if (CanvasMainMenu.instance != null)
        {
            CanvasMainMenu.instance.panelDisable.SetActive(true);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        tutorial1 = Instantiate(tutorial1Prefab, transform);

        fadeBgrImage.DOFade(0, fadeTime).onComplete = () => {
            fadeBgrImage.gameObject.SetActive(false);
        };
    }

    public void FinishCurrentTutorial()
    {
        StartCoroutine(FinishCurrentTutorialCoroutine());
    }

    IEnumerator FinishCurrentTutorialCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        // A stepTutorial of 0 leads to page two; any other value ends the tutorial.
        if(GameController.instance.stepTutorial == 0)
        {
            fadeBgrImage.gameObject.SetActive(true);

            //hide old
            fadeBgrImage.DOFade(1, fadeTime * 0.5f).onComplete = () => {
                Destroy(tutorial1);
                tutorial2 = Instantiate(tutorial2Prefab, transform);
                fadeBgrImage.DOFade(0, fadeTime * 0.5f).onComplete = () => {
                    fadeBgrImage.gameObject.SetActive(false);
                };
            };
        }
        else
        {
            fadeBgrImage.gameObject.SetActive(true);

            //hide old
            fadeBgrImage.DOFade(1, fadeTime * 0.5f).onComplete = () => {
                // This branch relies on tutorial2 having been created by an earlier swap.
                tutorial2.SetActive(false);
                if (mainGameController)
                {
                    mainGameController.ShowAll();
                }
                fadeBgrImage.DOFade(0, fadeTime * 0.5f).onComplete = () => {
                    // The pages were instantiated under this transform, so destroying this object
                    // removes the whole overlay.
                    Destroy(gameObject);

                    if (CanvasMainMenu.instance != null)
                    {
                        CanvasMainMenu.instance.panelDisable.SetActive(false);
                    }
                };

            };
        }

    }

    public void BackToTutorial1()
    {
        fadeBgrImage.gameObject.SetActive(true);

        //hide old
        fadeBgrImage.DOFade(1, fadeTime * 0.5f).onComplete = () => {
            Destroy(tutorial2);
            tutorial1 = Instantiate(tutorial1Prefab, transform);
            fadeBgrImage.DOFade(0, fadeTime * 0.5f).onComplete = () => {
                fadeBgrImage.gameObject.SetActive(false);
            };
        };
    }
}
