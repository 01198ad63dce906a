/*
 * Fills one quest row with a description, a progress bar and a block preview spawned from a
 * prefab, then picks one of three looks: already unlocked, just reached 100 percent, or still in
 * progress. Both unlocked-looking branches hide the bar, show the use button, shift the block and
 * icon left and switch to the active background. The just-completed branch also records the unlock
 * in the shared Quest2DataList. DestroyItem clears the spawned block's stars and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALBEVIK {
    public class ItemQuestNormal : ItemQuest
    {
        public ButtonUseBlock btnUse;
        public MiniProgressBar progressBar;
        public Image img;
        /// <summary>
        /// Index of the quest this row shows; the same value goes to the block generator and to
        /// btnUse.idx.
        /// </summary>
        public int questIdx;

        public override void OnButtonClicked()
        {
            base.OnButtonClicked();
        }

        /// <summary>
        /// Text-and-sprite variant: only the description and the icon sprite change; the block,
        /// button and bar are left as they are.
        /// </summary>
        public void InitItemValue(string description, Sprite sprite, string titleOfButton)
        {
            txtDescription.text = description;
            imgBlock.sprite = sprite;
        }

        /// <summary>
        /// progressbarValue is on the 0 to 100 scale that MiniProgressBar.SetPercent expects, and
        /// only a value of exactly 100 counts as reached.
        /// </summary>
        public void InitItemValue(string description, float progressbarValue, int _questIdx, Quest2ItemData itemData, GameObject blockPrefab)
        {
            questIdx = _questIdx;

            // Spawned at the use button's world position, parented to this row, then scaled 40
            // times in local space.
            block = Instantiate(blockPrefab, btnUse.transform.position, Quaternion.identity, this.transform).GetComponent<Block>();
            block.GenerateBlockQuest2By(_questIdx);
            block.transform.localScale = Vector3.one * 40;

            btnUse.idx = _questIdx;


            if (itemData.isUnlocked)
            {
                progressBar.gameObject.SetActive(false);
                btnUse.gameObject.SetActive(true);

                block.transform.localPosition = Vector3.left * 180f;
                imgBlock.transform.localPosition = Vector3.left * 180f;
                img.sprite = CanvasQuest.instance.sprBGActive;
                txtDescription.transform.localPosition = Vector3.zero;

                block.UpdateCanFillStatus2(true);
            }
            else if(System.Math.Abs(progressbarValue - 100f) < 1e-09f)
            {
                progressBar.gameObject.SetActive(false);
                btnUse.gameObject.SetActive(true);

                block.transform.localPosition = Vector3.left * 180f;
                imgBlock.transform.localPosition = Vector3.left * 180f;
                txtDescription.transform.localPosition = Vector3.zero;
                block.UpdateCanFillStatus2(true);

                img.sprite = CanvasQuest.instance.sprBGActive;

                // Records the unlock for this index in the shared quest list, in addition to the
                // active look set above.
                Quest2DataList.getSharedInstance().UnlockQuest(_questIdx);
            }
            else
            {
                progressBar.gameObject.SetActive(true);
                progressBar.SetPercent(progressbarValue);
                btnUse.gameObject.SetActive(false);
                img.sprite = CanvasQuest.instance.sprBGDeactive;
                block.UpdateCanFillStatus2(false);
            }

            txtDescription.text = description;
            // Runs after every branch; in the two unlocked branches the bar is hidden but still
            // receives the value.
            progressBar.SetPercent(progressbarValue);
        }

        public override void DestroyItem()
        {
            // The Unity object check skips rows whose block was never spawned.
            if (block)
            {
                block.RemoveAllStar();
                Destroy(block.gameObject);
            }
        }
    }
}
