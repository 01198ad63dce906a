/*
 * Shows a two-page magic hat tutorial. Start shows the hat count as "x" plus numMagicHat when that
 * text is set. The first next press switches to page two, and any later press hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CanvasMagicHatTutorial : CanvasGame
{
	public Text textPage;
	public Text textContent1;
	public Text textContent2;
	public Text textNumHat;

	private int page = 1;

	public override void Start()
	{
		base.Start();
		if(textNumHat != null){
			textNumHat.text = "x" + GameData.GetSharedGamedata().numMagicHat;
		}
	}
	public void ButtonNextPage()
	{
		page++;
		if(page == 2){
			textContent1.gameObject.SetActive(false);
			textContent2.gameObject.SetActive(true);
			textPage.text = "2/2";
		}
		else{
			HidePanelMain();
		}
	}
}
