/*
 * Shows a reward panel holding an enlarged copy of a block and one line of text, either after a
 * quest is completed or after a new level is reached. Start parks the panel at the show anchor.
 * ShowPanelMain pauses the game and slides the panel to originalPos while the background fades in.
 * HidePanelMain slides the panel to the hide anchor, and DidHidePanelMain then clears the block's
 * stars and either runs callBack or resumes the game. One ShowNewBlock overload has to run before
 * hiding, because DidHidePanelMain uses the block it creates.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasQuestCompleted : CanvasGame
{
    public Text txtDescription;
    public Transform blockPos;
    public Block block;
    public GameObject prefabBlock;
    Canvas _canvas;
    /// <summary>
    /// When set, DidHidePanelMain calls this instead of ResumeGame, so resuming becomes the
    /// caller's job.
    /// </summary>
    public Action callBack;

    void Awake()
    {
        // Cached in Awake so that Start can assign the camera before anything is drawn.
        _canvas = GetComponent<Canvas>();
    }

    public override void Start()
    {
        _canvas.worldCamera = Camera.main;
        // Parking the panel at the show anchor before base.Start makes the first slide-in begin
        // from the same point that ShowPanelMain uses.
        panelMain.transform.position = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
        base.Start();
    }

    public override void ShowPanelMain()
    {
        PauseGame();
        Vector3 startPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(showAnchor));
        Vector3 endPos = Camera.main.ScreenToWorldPoint(originalPos);

        // Zeroing z keeps both ends of the slide on the z = 0 plane, whatever depth
        // ScreenToWorldPoint returned.
        startPos.z = endPos.z = 0.0f;

        panelMain.transform.position = startPos;

        Sequence mySequence = DOTween.Sequence();
        // The background fade starts together with the move and runs alongside it, and the
        // appended callback fires only after the move ends.
        mySequence.Append(panelMain.transform.DOMove(endPos, transitionDurationTime)
            .SetEase(easeOutType)
            .OnStart(() =>
            {
                panelBgr.GetComponent<Image>().DOFade(0.9f, transitionDurationTime);
            }));
        
        mySequence.AppendCallback(() =>
        {
            DidShowPanelMain();
        });

        mySequence.Play();
    }

    public override void HidePanelMain()
    {
        Vector3 targetPos = Camera.main.ScreenToWorldPoint(GetAnchorPos(hideAnchor));
        targetPos.z = 0.0f;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(panelMain.transform.DOMove(targetPos, transitionDurationTime)
            .SetEase(easeInType)
            .OnStart(() =>
            {
                panelBgr.GetComponent<Image>().DOFade(0.0f, transitionDurationTime)
                    .SetEase(easeInType);
            }));

        mySequence.AppendCallback(() =>
        {
            DidHidePanelMain();
        });
    }

    public void ShowNewBlock(QuestData.QuestType questType, int questIdx)
    {
        // The block is parented to panelMain, so it slides along with the panel.
        block = Instantiate(prefabBlock, blockPos.transform.position, Quaternion.identity, panelMain.transform).GetComponent<Block>();

        // questIdx indexes this combined array and not only the array that belongs to questType.
        int[] questValues = Utilities.ConcatArrays(new int[][]
        {
            QuestData.quest2Points, QuestData.quest2Stars, QuestData.quest2Rotate, QuestData.quest2Delete, QuestData.quest2ChangeBlock
        });


        // For a type that no case matches, the text keeps its previous value.
        switch (questType)
        {
            case QuestData.QuestType.ChangeBlock:
                txtDescription.text = string.Format("You have changed <color=white>{0}</color> blocks", questValues[questIdx]);
                break;
            case QuestData.QuestType.DeleteBlock:
                txtDescription.text = string.Format("You have deleted <color=white>{0}</color> blocks", questValues[questIdx]);
                break;
            case QuestData.QuestType.Point:
                txtDescription.text = string.Format("You have got <color=white>{0}</color> points", questValues[questIdx]);
                break;
            case QuestData.QuestType.RotateBlock:
                txtDescription.text = string.Format("You have rotated block <color=white>{0}</color> times", questValues[questIdx]);
                break;
            case QuestData.QuestType.Star:
                txtDescription.text = string.Format("You have collected <color=white>{0}</color> stars", questValues[questIdx]);
                break;
        }

        block.GenerateBlockQuest2By(questIdx);
        // The block is enlarged 150 times to fill the panel.
        block.transform.localScale = Vector3.one * 150.0f;
        // Removing the collider keeps the preview block out of physics and raycast hits.
        Destroy(block.GetComponent<BoxCollider>());
    }


    public override void DidShowPanelMain()
    {
        base.DidShowPanelMain();
    }

    public override void DidHidePanelMain()
    {
        // This needs block to have been set by ShowNewBlock first.
        block.RemoveAllStar();

        if(callBack != null)
        {
            callBack();
        }
        else
        {
            ResumeGame();
        }

        base.DidHidePanelMain();
    }

    // For Level reward

    public void ShowNewBlock(int shapeIdx, int sCount)
    {
        block = Instantiate(prefabBlock, blockPos.transform.position, Quaternion.identity, panelMain.transform).GetComponent<Block>();

        // The level-reward variant builds its shape from shapeIdx with sCount randomly placed
        // stars.
        block.GenerateBlockWithRandomStars(shapeIdx, sCount);
        
        block.transform.localScale = Vector3.one * 150.0f;
        txtDescription.text = string.Format("You have reached level <color=white>{0}</color>", JALBEVIK.ProgressBarManager.instance.GetCurrentLevel());
        Destroy(block.GetComponent<BoxCollider>());
    }
}
