/*
 * Shows one star-upgrade quest row: a block of the given shape spawned from a prefab, plus either
 * a completed look or a "Reach level" prompt with progress. A levelToReach of zero or less means
 * done, so the text becomes "Completed", the bar swaps to its completed sprites and the block is
 * marked fillable. DestroyItem clears the block's stars and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALBEVIK {
    public class ItemQuestUpgradeStar : ItemQuest
    {
        public MiniProgressBar progressBar;
        public Image img;
        public Sprite sprCompletedProgressbarBg;
        public Sprite sprCompletedProgressbarFg;

        public void InitItemValue(string description, Sprite sprite, float progressbarValue)
        {
            txtDescription.text = description;
            imgBlock.sprite = sprite;
            progressBar.SetPercent(progressbarValue);
        }

        /// <summary>
        /// The block sits at the icon's position and is built from the shape index with 0 as the
        /// second argument.
        /// </summary>
        public void InitItemValue(int levelToReach, float progressbarValue, int shapeIdx, GameObject blockPrefab)
        {
            block = Instantiate(blockPrefab, imgBlock.transform.position, Quaternion.identity, this.transform).GetComponent<Block>();
            block.GenerateBlockBy(shapeIdx, 0);
            block.transform.localScale = Vector3.one * 40;

            // Zero and negative values both count as completed; in that case progressbarValue is
            // ignored and the bar is forced to full.
            if (levelToReach <= 0)
            {
                txtDescription.text = "Completed";
                img.sprite = CanvasQuest.instance.sprBGActive;
                progressBar.SetProgressbarCompleted(sprCompletedProgressbarBg, sprCompletedProgressbarFg);
                block.UpdateCanFillStatus2(true);
            }
            else
            {
                img.sprite = CanvasQuest.instance.sprBGDeactive;
                // Example: levelToReach 7 gives "Reach level" on one line and 7 wrapped in a white
                // rich-text color tag on the next.
                txtDescription.text = string.Format("Reach level\n<color=white>{0}</color>", levelToReach);
                progressBar.SetPercent(progressbarValue);
                block.UpdateCanFillStatus2(false);
            }
        }

        public override void DestroyItem()
        {
            if (block)
            {
                block.RemoveAllStar();
                Destroy(block.gameObject);
            }
        }
    }
}
