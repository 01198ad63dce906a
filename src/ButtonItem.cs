/*
 * Drives one item button on the play screen. It sets the button's price from its item type and
 * shows it, and on press it either opens the magic hat shop or asks ItemManager to arm the item.
 * ItemManager enables, disables, shows, hides and re-layers these buttons through the public
 * methods. While the item is armed, ItemManager swaps the button's two particle objects. Particle
 * changes are skipped in battery-saving mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ButtonItem : MonoBehaviour
{
	public ItemType itemType;
	[HideInInspector]
	public int price;

	public Text txtPrice;
	public Button buttonItem;
	public Canvas canvas;
	public GameObject particle;
	public GameObject particle1Star;
	public Image imgIcon, imgPlusSign;

	static Action aat;

	/// <summary>
	/// Prices in magic hats are Destroy 5, MakeBlockSmall 30 and RotateBlock 20. Any other type
	/// keeps the serialized value.
	/// </summary>
	void Awake ()
	{
		switch (itemType) {
		case ItemType.Destroy:
			price = 5;
			break;
		case ItemType.MakeBlockSmall:
			price = 30;
			break;
		case ItemType.RotateBlock:
			price = 20;
			break;
		default:
			break;
		}
	}

	void Start ()
	{
		InitButtonItem ();
		var newPos = particle.transform.position;
		newPos.z = -2;
		particle.transform.position = newPos;
		// In battery-saving mode the idle star particle stays hidden. ShowParticle and
		// HideParticle also return early then, so neither particle is toggled later.
		if (GlobalServices.isSavingBattery)
			particle1Star.gameObject.SetActive (false);

	}

	public void InitButtonItem ()
	{
		txtPrice.text = price.ToString ();
	}

	public void ButtonItemPressed ()
	{
		// Presses are ignored in any of these cases: an effect or new-best particle is running, a
		// block is being dragged, a block sits in a wrong position, or a use-item canvas exists
		// but is inactive.
		if (GameController.instance.isRunningEffect)
			return;

		if (GameController.instance.isRunningAddMagicHatEffect)
			return;

		if (GameController.instance.particleNewBest)
			return;

		if (GameController.instance.gameObjectToDrag)
			return;

		if (GameController.instance.blockListMono.AnyWrongBlockPos ())
			return;

		if (ItemManager.instance.canvasUseItem != null && !ItemManager.instance.canvasUseItem.gameObject.activeSelf)
			return;
		// Tutorial presses skip the price check. Outside the tutorial, a price above the hat count
		// (for example 30 against 12 hats) opens the shop after a 0.15 s fade instead of using the
		// item.
		if (price > GameData.GetSharedGamedata ().numMagicHat && !GameController.instance.isTutorial) {
			FadeInOutOverlay.StartTransition (() => {
				Instantiate (GameController.instance.canvasMagicHatShopPrefab);
			}, 0.15f, true);
			Firebase.Analytics.FirebaseAnalytics.LogEvent (VersionConfig.PREFIX + "button_item_open_shop");
		} else {

			// UseItem arms this item, or cancels the use if an item is already armed.
			ItemManager.instance.UseItem (itemType, price);
			Firebase.Analytics.FirebaseAnalytics.LogEvent (VersionConfig.PREFIX + "item_click");
			Firebase.Analytics.FirebaseAnalytics.LogEvent (VersionConfig.PREFIX + "item_click_" + itemType.ToString ().ToLower ());
		}
	}

	public void DisableItem ()
	{
		buttonItem.interactable = false;
	}

	public void EnableItem ()
	{
		buttonItem.interactable = true;
	}

	public bool IsItemEnable ()
	{
		return buttonItem.interactable;

	}

	public void SetActivePlusSign (bool isActive)
	{
		imgPlusSign.gameObject.SetActive (isActive);
	}

	public void SetButtonActive (bool isActive, bool hasAnimation = false)
	{
		hasAnimation = false;
		CustomEventTrigger trigger = gameObject.GetComponent<CustomEventTrigger> ();
		if (hasAnimation) {
			if (isActive) {
				gameObject.SetActive (true);
				gameObject.transform.DOScale (1f, 0.2f).OnComplete (() => {
					if (!trigger)
						gameObject.AddComponent<CustomEventTrigger> ();
				});
			} else {
				gameObject.transform.DOScale (0.4f, 0.2f).OnComplete (() => {
					gameObject.SetActive (false);
				});
			}
		} else {
			
			// Showing restores full scale and adds a CustomEventTrigger only if none is attached.
			// Hiding leaves the scale at 0.4.
			if (isActive) {
				gameObject.SetActive (true);
				gameObject.transform.localScale = Vector3.one;
				if (!trigger)
					gameObject.AddComponent<CustomEventTrigger> ();
			} else {
				gameObject.transform.localScale = Vector3.one * 0.4f;
				gameObject.SetActive (false);
			}
		}
	}

	public void UpdateSortingLayerName (String layerName)
	{
		canvas.sortingLayerName = layerName;
	}

	/// <summary>
	/// Moves the button's canvas to the "Block" sorting layer while its item is armed.
	/// SetLayerToDefault returns it to "UI".
	/// </summary>
	public void SetLayerOnTop ()
	{
		UpdateSortingLayerName ("Block");

	}

	public void SetLayerToDefault ()
	{
		UpdateSortingLayerName ("UI");
	}

	/// <summary>
	/// The two particles are swapped: the armed state shows the full effect, and HideParticle
	/// restores the single star.
	/// </summary>
	public void ShowParticle ()
	{
		if (GlobalServices.isSavingBattery)
			return;
		particle1Star.gameObject.SetActive (false);
		particle.gameObject.SetActive (true);
	}

	public void HideParticle ()
	{
		if (GlobalServices.isSavingBattery)
			return;
		particle1Star.gameObject.SetActive (true);
		particle.gameObject.SetActive (false);
	}
}
