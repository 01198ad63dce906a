/*
 * Shows a percentage on a 0 to 100 scale as an image fill plus a rounded label, and can swap to
 * completed sprites at full fill.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace JALBEVIK {
    public class MiniProgressBar : MonoBehaviour
    {
        public Image imgForeground;
        public Image imgBackground;
        public Text txtPercent;

        /// <summary>
        /// Example: 37.46 sets the fill to 0.3746 and the label to "37.5%".
        /// </summary>
        public void SetPercent(float percent)
        {
            imgForeground.fillAmount = percent / 100;
            txtPercent.text = string.Format("{0}%", Math.Round(percent, 1));
        }

        public void SetProgressbarCompleted(Sprite spriteBg, Sprite spriteFg)
        {
            imgForeground.sprite = spriteFg;
            imgBackground.sprite = spriteBg;
            SetPercent(100);
        }
    }
}
