/*
 * Builds and animates the quest panel. Awake registers the singleton and loads the shared quest-2
 * data. Start places the panel at its show anchor and starts the ShowAllItem coroutine. That
 * coroutine creates video quest rows only while not all quest-1 entries are unlocked, then one
 * upgrade row per block shape, then one normal row per quest-2 index, adding them to listItems.
 * ShowPanelMain and HidePanelMain slide the panel with DOTween sequences while fading the
 * background, and ButtonCloseQuest destroys the listed rows before sliding out. FillerProperty is
 * a plain min/max width pair.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using JALBEVIK;

namespace JALBEVIK
{
	
	/// <summary>
	/// Plain holder for a minimum and maximum width.
	/// </summary>
	public class FillerProperty
	{
		public float MaxWidth;
		public float MinWidth;
		
		/// <summary>
		/// Parameters come in min, max order, the reverse of the field declaration order.
		/// </summary>
		public FillerProperty(float Min, float Max)
		{
			MinWidth = Min;
			MaxWidth = Max;
		}
	}
}

public class CanvasQuest : CanvasGame
{
    /// <summary>
    /// Assigned in Awake, so the most recently awoken CanvasQuest is the one reachable through it.
    /// </summary>
    public static CanvasQuest instance;
	
	//List of quest items
	public List<ItemQuest> listItems;

    public GameObject prefabItemVideo;
    public GameObject prefabItemUpgradeBlock;
    public GameObject prefabItemNormal;
    public GameObject prefabItemSeprate;

    public Transform content;
    public GameObject prefabBlock;
	
	public Button btnBack;
	// title of this panel
	public GameObject particleTitle;
	public Image imgLight;
	
	// Active - Deactive sprite for both button (quest and light)
	public Sprite sprBGActive;
	public Sprite sprBGDeactive;

    public Quest2DataList quest2DataList;
	
	#region Override for singular Gameobject
	/// <summary>
	/// Cached in Awake because Start assigns the main camera to it as worldCamera.
	/// </summary>
	private Canvas _canvas;

	void Awake ()
    {
		instance = this;
		_canvas = GetComponent<Canvas> ();
        // Loaded in Awake so quest2ItemDatas is filled before ShowAllItem, started from Start,
        // indexes it.
        quest2DataList = Quest2DataList.getSharedInstance();
        quest2DataList.LoadData();
	}
        	
	public override void Start ()
    {
		_canvas.worldCamera = Camera.main;
		transitionDurationTime = 0.4f;
		// Puts the panel at the show anchor's world position before base Start runs.
		panelMain.transform.position = Camera.main.ScreenToWorldPoint (GetAnchorPos(showAnchor));
		
		base.Start();
        SetActiveParticleTitle(GlobalServices.isSavingBattery);
		// Rows are spread over several fixed updates rather than all created in this frame.
		StartCoroutine (ShowAllItem());
	}
	
	public override void ShowPanelMain()
	{		//calculate anchor points
		Vector3 worldPosBefore = Camera.main.ScreenToWorldPoint (GetAnchorPos (showAnchor));
		Vector3 worldPosAfter = Camera.main.ScreenToWorldPoint (originalPos);
		// Both points are flattened to z = 0 so the slide stays in one plane whatever depth
		// ScreenToWorldPoint gives.
		worldPosBefore.z = worldPosAfter.z = 0f;
		panelMain.transform.position = worldPosBefore;
		
		Sequence sequence = DOTween.Sequence ();
		// The background fade to 0.9 alpha starts with the move and uses the same duration, so
		// both end together; DidShowPanelMain runs only after the move completes.
		sequence.Append (panelMain.transform.DOMove (worldPosAfter, this.transitionDurationTime).SetEase (this.easeOutType)
			.OnStart (delegate {
				panelBgr.GetComponent<Image> ().DOFade (0.9f, this.transitionDurationTime);
			}));
		sequence.AppendCallback (delegate {
			this.DidShowPanelMain ();
		});
		sequence.Play ();
	}

	public override void HidePanelMain()
	{
		// The light image is hidden at once, before the slide-out begins.
		imgLight.gameObject.SetActive(false);
		//calculate anchor points
		Vector3 worldPosAfter = Camera.main.ScreenToWorldPoint(GetAnchorPos(hideAnchor));
		worldPosAfter.z = 0f;
		
		Sequence sequence = DOTween.Sequence ();
		sequence.Append (panelMain.transform.DOMove (worldPosAfter, this.transitionDurationTime).SetEase (this.easeInType)
			.OnStart (delegate {
				panelBgr.GetComponent<Image> ().DOFade (0f, this.transitionDurationTime).SetEase (easeInType);
			}));
		// DidHidePanelMain runs after the move finishes.
		sequence.AppendCallback (delegate {
			this.DidHidePanelMain ();
		});
	}
	
	public void ButtonCloseQuest()
	{
		// Rows hidden in ShowAllItem were never added to listItems, so this does not reach them.
		DestroyAllItem();
		HidePanelMain();
	}
	#endregion
	
	public IEnumerator ShowAllItem()
	{
		// A new list on each run, so rows from an earlier run are no longer referenced by it.
		listItems = new List<ItemQuest> ();
		if (!QuestData.IsAllQuest1Unlocked())
		{
			ItemQuestVideo itemVideo1 = Instantiate(prefabItemVideo, content).GetComponent<ItemQuestVideo>();
			int currentProgressQuest1 = PlayerPrefs.GetInt("KEY_QUEST1_CURRENT_PROGRESS", 0);
            itemVideo1.InitItemValue("Watch video\n<color=white>to use</color>", null, "Try!", currentProgressQuest1, QuestData.Quest.Quest1, prefabBlock);
			// A row whose block is still unset after InitItemValue is hidden and left out of
			// listItems.
			if (itemVideo1.block) {
				listItems.Add(itemVideo1);
			} else {
				itemVideo1.gameObject.SetActive(false);
			}

            ItemQuestVideo itemVideo2 = Instantiate(prefabItemVideo, content).GetComponent<ItemQuestVideo>();
            int currentProgressQuest2 = PlayerPrefs.GetInt("KEY_QUEST2_CURRENT_PROGRESS", 0);
            itemVideo2.InitItemValue("Watch video\n<color=white>" + QuestData.quest2NumOfTimeToWatchAds + " times</color>", null, "x", currentProgressQuest2, QuestData.Quest.Quest2, prefabBlock);
			if (itemVideo2.block) {
				listItems.Add(itemVideo2);
			} else {
				itemVideo2.gameObject.SetActive(false);
			}

            ItemQuestVideo itemVideo3 = Instantiate(prefabItemVideo, content).GetComponent<ItemQuestVideo>();
            int currentProgressQuest3 = PlayerPrefs.GetInt("KEY_QUEST3_CURRENT_PROGRESS", 0);
            itemVideo3.InitItemValue("Watch video\n<color=white>" + QuestData.quest3NumOfTimeToWatchAds + " times</color>", null, "x", currentProgressQuest3, QuestData.Quest.Quest3, prefabBlock);
			if (itemVideo3.block) {
				listItems.Add(itemVideo3);
			} else {
				itemVideo3.gameObject.SetActive(false);
			}
			// One fixed-update wait after the three video rows, then a separator is placed below
			// them.
			yield return new WaitForFixedUpdate();

			Instantiate(prefabItemSeprate, content);
		}
		
		// One upgrade row per shape entry; its progress comes from the current level in
		// ProgressBarManager and the shape index.
		for(int i = 0; i < BlockRandomData.getSharedInstance().shapeData.Length; i++)
		{
            GameObject itemGO = Instantiate(prefabItemUpgradeBlock, content);
            ItemQuestUpgradeStar item = itemGO.GetComponent<ItemQuestUpgradeStar>();
            item.InitItemValue(QuestData.GetLevelToReach(i), QuestData.GetQuestProgress(ProgressBarManager.instance.GetCurrentLevel(), i), i, prefabBlock);
			listItems.Add(item);
			yield return new WaitForFixedUpdate();
        }
		
		Instantiate(prefabItemSeprate, content);
		for(int i = 0; i < QuestData.numOfQuest2; i++)
		{
			InitItemQuest2(i);
			yield return new WaitForFixedUpdate();
		}

		// The back button is made interactable only after every row has been created.
		btnBack.interactable = true;
    }
	
	public void InitItemQuest2(int idx)
	{
        GameObject itemGO = Instantiate(prefabItemNormal, content);
        ItemQuestNormal item = itemGO.GetComponent<ItemQuestNormal>();
        // Read before the range checks, so idx must also be a valid index into quest2ItemDatas.
        Quest2ItemData quest2Item = quest2DataList.quest2ItemDatas[idx];
        // idx picks the quest kind by fixed bands: 0–14 best score, 15–23 stars, 24–26 rotations,
        // 27–29 deletions, 30–34 block changes. Each band indexes its own array from the band
        // start, so idx 17 reads quest2Stars[2]. An idx outside 0–34 gets no InitItemValue call
        // but is still added to listItems.
        if (idx >= 0 && idx <= 14)
        {
            int currentScored = GameData.GetSharedGamedata().bestScored;
            int pointToGet = QuestData.quest2Points[idx];
            item.InitItemValue("Get <color=white>" + pointToGet + "</color> points", GetPercent(currentScored, pointToGet), idx, quest2Item, prefabBlock);
        }
        else if (idx >= 15 && idx <= 23)
        {
            int currentNumOfStar = Statistics.GetNumStarCollected();
            int quest2NewNumStar = QuestData.quest2Stars[idx - 15];
            item.InitItemValue("Collect <color=white>" + quest2NewNumStar + "</color> stars", GetPercent(currentNumOfStar, quest2NewNumStar), idx, quest2Item, prefabBlock);
        }
		else if (idx >= 24 && idx <= 26)
		{
			int currentNumOfRotate = Statistics.GetNumRotate();
			int quest2NumOfRotate = QuestData.quest2Rotate[idx - 24];
			item.InitItemValue("Rotate blocks <color=white>" + quest2NumOfRotate + "</color> times", GetPercent(currentNumOfRotate, quest2NumOfRotate), idx, quest2Item, prefabBlock);
		}
		else if (idx >= 27 && idx <= 29)
		{
			int currentNumOfDelete = Statistics.GetNumDelete();
			int quest2NumOfDelete = QuestData.quest2Delete[idx - 27];
			item.InitItemValue("Delete <color=white>" + quest2NumOfDelete + "</color> blocks", GetPercent(currentNumOfDelete, quest2NumOfDelete), idx, quest2Item, prefabBlock);
		}
        else if (idx >= 30 && idx <= 34)
        {
            int currentNumOfChange = Statistics.GetNumChangeBlock();
            int quest2NumOfChange = QuestData.quest2ChangeBlock[idx - 30];
            item.InitItemValue("Change <color=white>" + quest2NumOfChange + "</color> blocks", GetPercent(currentNumOfChange, quest2NumOfChange), idx, quest2Item, prefabBlock);
        }
		listItems.Add(item);
	}
	
	public void DestroyAllItem()
	{
		for (int i = 0; i < listItems.Count; i++) {
			// Each row type decides what destroying means; the base ItemQuest version does
			// nothing.
			listItems [i].DestroyItem ();
		}
	}
	
    /// <summary>
    /// Returns progress toward a milestone on a 0–100 scale, capped at 100. For example, current 30
    /// with milestone 120 gives 30 * 100f / 120 = 25. Current 150 with milestone 120 returns 100,
    /// and so does any current at or above the milestone, including 0 of 0, without dividing.
    /// </summary>
    public float GetPercent(int currentStatistic, int milestones)
    {
		if (currentStatistic < milestones) {
			return currentStatistic * 100f / milestones;
		}
		return 100f;
    }
	
	public override void SetActiveParticleTitle(bool isSavingBattery)
	{
		// The title particles show only when battery saving is off.
		particleTitle.SetActive(!isSavingBattery);
	}
}
