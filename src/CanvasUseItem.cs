/*
 * Shows an item popup: a description, a title sprite and an animation prefab chosen by the same
 * index, over a background that fades with DOTween. Awake sets the fade time and turns off the
 * star particles in battery-saving mode. Start ties the canvas to the main camera and places the
 * panel and the overlay. There are two hide paths: HidePanelMain ends in DidHidePanelMain, and
 * HidePanelMainV2 turns off the whole object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasUseItem : CanvasGame
{
	private Canvas _canvas;

	public Image imgItemIcon;
	public Image imgTitle;
	public Text txtDescription;
	public GameObject particleStar;
	public GameObject overlay;

	public GameObject[] listAnimPrefab;
	public Sprite[] listSprites;

	void Awake()
	{
		// Both the show fade and the hide fade use this 0.2-second duration.
		transitionDurationTime = 0.2f;
		_canvas = GetComponent<Canvas>();
		if (GlobalServices.isSavingBattery)
		{
			particleStar.SetActive(false);	
		}
	}

	public override void Start()
	{
		_canvas.worldCamera = Camera.main;
		panelMain.transform.position = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
		base.Start();

		// The overlay is moved onto the board, so GameController.instance and its board must exist
		// by the time Start runs.
		overlay.transform.position = GameController.instance.board.transform.position;
	}

	public override void ShowPanelMain()
	{
		panelMain.transform.GetChild(0).gameObject.SetActive(true);
		Vector3 screenPos = Camera.main.ScreenToWorldPoint(originalPos);
		// ScreenToWorldPoint puts the result at the camera's depth offset by the input z, so z is
		// reset to put the panel on the z = 0 plane.
		screenPos.z = 0;
		panelMain.transform.position = screenPos;
		// The background fades to 90% alpha rather than fully opaque.
		panelBgr.GetComponent<Image>().DOFade(0.9f, transitionDurationTime);
	}

	public override void HidePanelMain()
	{
		panelMain.transform.GetChild(0).gameObject.SetActive(false);
		panelBgr.GetComponent<Image>().DOFade(0, transitionDurationTime).OnComplete(DidHidePanelMain);
	}

	/// <summary>
	/// idx indexes both listAnimPrefab and listSprites, so it must be in range for each array that
	/// is non-empty; an empty array just skips its step.
	/// </summary>
	public void SetData(string description, int idx)
	{
		txtDescription.text = description;
		txtDescription.lineSpacing = 1.2f;

		if (listAnimPrefab.Length > 0)
		{
			var myPrefab = listAnimPrefab[idx];
			// The prefab is spawned at the icon's position under the panel's first child, so it
			// hides and shows with that child; each call adds another instance.
			var myObj = Instantiate(myPrefab, imgItemIcon.transform.position, Quaternion.identity, panelMain.transform.GetChild(0));
		}

		if (listSprites.Length > 0)
		{
			imgTitle.sprite = listSprites[idx];
		}
	}
	
	public void HidePanelMainV2()
	{
		panelMain.transform.GetChild(0).gameObject.SetActive(false);
		// The object is deactivated only after the fade reaches zero; DidHidePanelMain is not
		// called on this path.
		panelBgr.GetComponent<Image>().DOFade(0, transitionDurationTime).OnComplete(()=>{
			gameObject.SetActive(false);
		});
	}
}
