/*
 * Coordinates the item buttons and the single armed item, held in currentItem and currentPrice.
 * UseItem works as a toggle. With nothing armed, it sets the matching GameController permission
 * flag, shows hints, leaves only that button enabled and opens the use-item overlay. Called again
 * while armed, it charges for any rotations and cancels. SubtractStarAndResetToDefault ends a use
 * by charging the price and saving progress, while CancelUseItem clears everything without
 * charging. The switches index items as 0 Destroy, 1 MakeBlockSmall, 2 RotateBlock, so the list
 * must be ordered that way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALBEVIK;
using System;
using DG.Tweening;

public class ItemManager : MonoBehaviour
{
	public static ItemManager instance;
	public List<ButtonItem> items;
	public ItemType currentItem;
	public int currentPrice;

	/// <summary>
	/// Counts rotations made while RotateBlock is armed. CheckAnyRotated charges once when it is
	/// nonzero.
	/// </summary>
	public int numOfRotated = 0;

	public CanvasUseItem canvasUseItem;

	public GameController gameController;

	/// <summary>
	/// Overlay texts for Destroy, MakeBlockSmall and RotateBlock, in items order.
	/// </summary>
	string desc1 = "Tap any block to remove it.";
	string desc2 = "Tap any block to change it smaller.";
	string desc3 = "Tap any block to rotate it.";

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		gameController = GameController.instance;
	}

	public void UseItem (ItemType itemType, int price = 0)
	{
		// In the tutorial the first hand hint and its tween are stopped, a second hand points at
		// the tutorial block, and every button is disabled.
		if (gameController.isTutorial) {
			if (gameController.tutorialHand) {
				gameController.tutorialHand.SetActive (false);
				if (gameController.currentHandSequence != null)
					gameController.currentHandSequence.Kill (false);
			}
			gameController.ShowTutorialHand2 (gameController.tutorialBlock.transform.position);
			DisableAllItemExcept (ItemType.None);
		}


		if (gameController.gameObjectToDrag)
			return;
		// A second call while an item is armed ends the use instead of arming another.
		if (currentItem != ItemType.None) {
			CheckAnyRotated ();
			CancelUseItem ();

			return;
		} else {
			gameController.GetBoard ().SetBoardOnTop (true);
			// The two branches differ only in the GameController flag they set: Destroy sets
			// canDeleteBlock, and the others set canMakeBlockSmall or canRotateBlock.
			if (itemType != ItemType.Destroy) {
				currentItem = itemType;
				currentPrice = price;

				gameController.blockListMono.ShowHintItem (itemType);

				((Action)(() => {
					switch (itemType) {
					case ItemType.MakeBlockSmall:
						gameController.canMakeBlockSmall = true;
						break;
					case ItemType.RotateBlock:
						gameController.canRotateBlock = true;
						break;
					default:
						break;
					}
				})) ();

				DisableAllItemExcept (itemType);

				ShowOverlay ();
			} else {
				currentItem = itemType;
				currentPrice = price;
				gameController.blockListMono.ShowHintItem (itemType);
				gameController.canDeleteBlock = true;

				DisableAllItemExcept (itemType);

				ShowOverlay ();
			}

			// Disables every button again, since DisableAllItemExcept above re-enabled the armed
			// one.
			if (gameController.isTutorial) {
				DisableAllItemExcept (ItemType.None);
			}
		}
	}

	public void CancelUseItem ()
	{
		// Button layers and hints are reset before currentItem is cleared, because both use it to
		// pick the button and hint.
		SetAllButtonLayerToDefault ();
		gameController.blockListMono.HideHintItem (currentItem, 0.2f);

		gameController.canDeleteBlock = false;
		gameController.canMakeBlockSmall = false;
		gameController.canRotateBlock = false;

		currentItem = ItemType.None;
		currentPrice = 0;
		// Refreshes the buttons from the current star count now that no item is armed.
		UpdateListButtonItem (GameController.instance.GetNumStar ());

		if (canvasUseItem) {
			canvasUseItem.HidePanelMain ();
			canvasUseItem = null;
		}
		gameController.GetBoard ().SetBoardOnTop (false);
		Firebase.Analytics.FirebaseAnalytics.LogEvent (VersionConfig.PREFIX + "use_item_cancel");
	}

	public void DisableAllItemExcept (ItemType itemType)
	{

		// Passing ItemType.None disables every button whose type is not None.
		foreach (ButtonItem item in items) {
			if (item.itemType == itemType)
				item.EnableItem ();
			else
				item.DisableItem ();
		}

	}

	public void EnableAllItem ()
	{
		foreach (ButtonItem item in items) {
			item.EnableItem ();
			item.SetButtonActive (true);
		}
	}

	public void UpdateListButtonItem (int numStar)
	{
		// During the tutorial the buttons keep the state set by DisableAllItemExcept.
		if (gameController.isTutorial)
			return;

		foreach (ButtonItem item in items) {
			if (numStar >= item.price)
				item.EnableItem ();
			else if (gameController.isTutorial) {
				item.DisableItem ();
			} else if (!item.IsItemEnable ())
				item.EnableItem ();
		}
	}

	public void SubtractStarAndResetToDefault ()
	{
		// Runs before currentItem is cleared because it switches on it. currentPrice is left set
		// so the charge and the floating text below use it.
		SetAllButtonLayerToDefault ();
		currentItem = ItemType.None;

		if (gameController.isTutorial) {


		} else {
			// Outside the tutorial the price is charged and progress is saved locally and to the
			// cloud. A pooled text such as "-20" then appears at the hat counter.
			GlobalServices.shareInstance.SubtractMagicHats (currentPrice);
			GameProgress1010 gameProgress = GameProgress1010.GetGameProgress (GameController.instance);
			ProgressData.SaveGameProgress1010 (gameProgress);
			GPG_CloudSaveSystem.Instance.SaveToCloud ();

			GameObject goTextSubtractStar = ObjectPooler.instance.SpawnFromPool ("text_subtract_star");
			goTextSubtractStar.transform.position = gameController.textNumMagicHat.transform.position;

			TextSubtractStar textSubtractStar = goTextSubtractStar.GetComponent<TextSubtractStar> ();
			textSubtractStar.txtStarSubtracted.text = string.Format ("-{0}", (currentPrice));
			textSubtractStar.StartAnim ();
		}
		if (canvasUseItem) {
			canvasUseItem.HidePanelMain ();
			canvasUseItem = null;
		}
		// Resets the rotation count so a later CheckAnyRotated charges nothing more.
		numOfRotated = 0;
		GameController.instance.GetBoard ().SetBoardOnTop (false);
	}

	public void ShowOverlay ()
	{
		// Creates a new overlay each time. CancelUseItem and SubtractStarAndResetToDefault hide it
		// and drop the reference.
		canvasUseItem = Instantiate (GlobalServices.shareInstance.canvasUseItem).GetComponent<CanvasUseItem> ();

		switch (currentItem) {
		case ItemType.Destroy:
			canvasUseItem.SetData (desc1, 0);
			items [0].SetLayerOnTop ();
			items [0].ShowParticle ();
			break;
		case ItemType.MakeBlockSmall:
			canvasUseItem.SetData (desc2, 1);
			items [1].SetLayerOnTop ();
			items [1].ShowParticle ();
			break;
		case ItemType.RotateBlock:
			canvasUseItem.SetData (desc3, 2);
			items [2].SetLayerOnTop ();
			items [2].ShowParticle ();
			break;
		default:
			break;
		}
	}

	public void SetAllButtonLayerToDefault ()
	{
		switch (currentItem) {
		case ItemType.Destroy:
			items [0].SetLayerToDefault ();
			items [0].HideParticle ();
			break;
		case ItemType.MakeBlockSmall:
			items [1].SetLayerToDefault ();
			items [1].HideParticle ();
			break;
		case ItemType.RotateBlock:
			items [2].SetLayerToDefault ();
			items [2].HideParticle ();
			break;
		default:
			break;
		}
	}

	public void SetListButtonItemActive (bool isActive, bool hasAnimation = true)
	{
		foreach (ButtonItem item in items) {
			// Shows or hides every button except Destroy.
			if (item.itemType != ItemType.Destroy) {
				item.SetButtonActive (isActive, hasAnimation);
			}
		}
	}

	public void SetListButtonItemActive (ItemType itemType, bool isActive, bool hasAnimation = true)
	{
		// The matching button gets isActive and every other button the opposite.
		foreach (ButtonItem item in items) {
			if (item.itemType == itemType) {
				item.SetButtonActive (isActive, hasAnimation);
			} else {
				item.SetButtonActive (!isActive, hasAnimation);
			}
		}
	}

	public void HideParticle ()
	{
		switch (currentItem) {
		case ItemType.Destroy:
			items [0].HideParticle ();
			break;
		case ItemType.MakeBlockSmall:
			items [1].HideParticle ();
			break;
		case ItemType.RotateBlock:
			items [2].HideParticle ();
			break;
		default:
			break;
		}
	}


	public void ShowParticle ()
	{
		switch (currentItem) {
		case ItemType.Destroy:
			items [0].ShowParticle ();
			break;
		case ItemType.MakeBlockSmall:
			items [1].ShowParticle ();
			break;
		case ItemType.RotateBlock:
			items [2].ShowParticle ();
			break;
		default:
			break;
		}
	}

	public void CheckAnyRotated ()
	{
		// Charges currentPrice once for the whole session, however many rotations were made. For
		// example, three rotations at price 20 subtract 20 and show "-20".
		if (numOfRotated != 0) {
			GlobalServices.shareInstance.SubtractMagicHats (currentPrice);
			gameController.UpdateNumMagicHatText (false);
			numOfRotated = 0;
			GameObject goTextSubtractStar = ObjectPooler.instance.SpawnFromPool ("text_subtract_star");
			goTextSubtractStar.transform.position = gameController.textNumMagicHat.transform.position;

			TextSubtractStar textSubtractStar = goTextSubtractStar.GetComponent<TextSubtractStar> ();
			textSubtractStar.txtStarSubtracted.text = string.Format ("-{0}", (currentPrice));
			textSubtractStar.StartAnim ();
		}
	}
}
