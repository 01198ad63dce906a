/*
 * Base class for popup canvases. On Start, the main panel jumps off-screen at the show anchor and
 * tweens to the screen centre with DOTween while the background image fades to 0.8 alpha, and then
 * DidShowPanelMain fires. HidePanelMain tweens the panel out to the hide anchor and fades the
 * background to zero, then calls DidHidePanelMain, which destroys the canvas unless it is
 * overridden. PauseGame and ResumeGame set the static game state on the square controller if its
 * instance exists, and otherwise on the hex controller.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasGame : MonoBehaviour
{
    public enum PopUpAnchor
    {
        None, Top, Bottom, Left, Right
    }
    public GameObject panelBgr;
    public GameObject panelMain;
    protected Vector3 originalPos;
    Vector3 hidePos;
    public PopUpAnchor showAnchor = PopUpAnchor.Top;
    public PopUpAnchor hideAnchor = PopUpAnchor.Top;
    public Ease easeInType = Ease.InBack;
    public Ease easeOutType = Ease.OutBack;
    protected float transitionDurationTime = 0.3f;
    // Start is called before the first frame update

    public virtual void Start()
    {
        // The panel's resting position is the screen centre in pixels; show tweens end here.
        originalPos = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f);
        ShowPanelMain();
    }

    protected void PauseGame()
    {
        if (GameController.instance != null) {
            GameController.gameState = GameController.GameState.Pause;
        } else if (GameControllerHex.instance != null) {
            GameControllerHex.gameState = GameController.GameState.Pause;
        }
    }

    protected void ResumeGame()
    {
        if (GameController.instance != null) {
            GameController.gameState = GameController.GameState.Playing;
        } else if (GameControllerHex.instance != null) {
            GameControllerHex.gameState = GameController.GameState.Playing;
        }
    }

    /// <summary>
    /// Left and Right give a point one screen width beside the centre. Top and Bottom move the
    /// point by half the screen height plus the panel's height, which places the panel past the
    /// screen edge. None returns the centre. For example, on a 1080x1920 screen with a 600-high
    /// panel, Top gives y = 960 + 960 + 600 = 2520.
    /// </summary>
    protected Vector3 GetAnchorPos(PopUpAnchor anchor)
    {
        Vector3 outPut = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f);
		if (anchor == PopUpAnchor.Right)
		{
			outPut = outPut + new Vector3(Screen.width, 0, 0);
		}
		else if (anchor == PopUpAnchor.Left)
		{
			outPut = outPut - new Vector3(Screen.width, 0, 0);
		}
		else if (anchor == PopUpAnchor.Top)
		{
            var bound = Screen.height / 2.0f + this.panelMain.GetComponent<RectTransform>().rect.height;
			outPut = outPut + new Vector3(0, bound, 0);
		}
        else if (anchor == PopUpAnchor.Bottom)
		{
            var bound = Screen.height / 2.0f + this.panelMain.GetComponent<RectTransform>().rect.height;
			outPut = outPut - new Vector3(0, bound, 0);
		}
        return outPut;
    }

    public virtual void ShowPanelMain() 
    {
        panelMain.transform.position = GetAnchorPos(showAnchor);
        Sequence showSeq = DOTween.Sequence();
        showSeq.Append(panelMain.transform.DOMove(originalPos, transitionDurationTime).SetEase(easeOutType).OnStart(() => {
            var image = this.panelBgr.GetComponent<Image>();
            image.DOFade(0.8f, transitionDurationTime);
        }));

        showSeq.AppendCallback(() =>
        {
            DidShowPanelMain();
        });

        showSeq.Play();
    }

    public virtual void DidShowPanelMain()
    {
        
    }

    public virtual void HidePanelMain()
    {
        Sequence hideSeq = DOTween.Sequence();
        // The off-screen target is computed when hiding starts, so it uses the current screen and
        // panel size.
        hideSeq.Append(panelMain.transform.DOMove(GetAnchorPos(hideAnchor), transitionDurationTime).SetEase(easeInType).OnStart(() => {
            var image = this.panelBgr.GetComponent<Image>();
            image.DOFade(0f, transitionDurationTime).SetEase(easeInType);
        }));

        hideSeq.AppendCallback(() =>
        {
            DidHidePanelMain();
        });
    }

    public virtual void DidHidePanelMain()
    {
        Destroy(this.gameObject);
    }

    public virtual void SetActiveParticleTitle(bool isActive)
    {
        
    }

}
