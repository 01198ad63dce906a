/*
 * Drives a filled UI image that shows progress toward the next level, along with labels for the
 * current and the next level. SetFillerAsPercentage stores a clamped target in progressValue and
 * tweens the image to it. When the tween ends it either fires the complete event or asks
 * ProgressBarManager to show or hide the glow, based on the points left. Assigning _ProgressValue
 * instead starts a per-frame coroutine that walks TransitoryValue toward the target. Both paths
 * stop running coroutines first, so an older AnimateProgressBar loop is dropped.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

namespace JALBEVIK
{
    public class ProgressBar : MonoBehaviour
    {
        [Range(.1f, 30f)]
        public float ProgressSpeed;
        [SerializeField]
        public Image imgFiller;
        [SerializeField]
        Text txtCurrentLevel;
        [SerializeField]
        Text txtNextLevel;

        /// <summary>
        /// Prefix shared by both level labels; it is static, so changing it affects every bar.
        /// </summary>
        public static string levelPrefixStr = "Level ";

        private ProgressValue progressValue;

        /// <summary>
        /// The fill the coroutine animates, kept between 0 and 1.
        /// </summary>
        public float TransitoryValue { get; private set; } //Only get

        private int currentLevel;

        public ProgressValue _ProgressValue
        {
            get
            {
                return progressValue;
            }

            set
            {
                // Replacing the value restarts the animation from the current TransitoryValue
                // toward the new target.
                progressValue = value;
                StopAllCoroutines();
                StartCoroutine(AnimateProgressBar());
            }
        }

        public int CurrentLevel
        {
            get
            {
                return currentLevel;
            }

            set
            {
                currentLevel = value;
                // For example, level 3 shows "Level 3" and "Level 4".
                txtCurrentLevel.text = string.Format("{0}{1}", levelPrefixStr, value);
                txtNextLevel.text = string.Format("{0}{1}", levelPrefixStr, value + 1);
            }
        }

        [SerializeField]
        OnCompleteEvent onComplete;
        // Use this for initialization
        void OnEnable()
        {
            // Each enable resets the stored value and the visible fill to zero, then tweens to
            // half of the maximum.
            TransitoryValue = 0f;
            progressValue = new ProgressValue(0f, VersionConfig.maxFillProgressbar);
            imgFiller.fillAmount = 0;
            SetFillerAsPercentage(50f);
        }

        public void SetFillerAsPercentage(float percent)
        {
            // A percent of 50 gives half of maxFillProgressbar. Results outside 0 to the maximum
            // are clamped, so a rate over 100 from an overshooting score fills the bar fully.
            float _endValue = VersionConfig.maxFillProgressbar * percent / 100f;

            if (_endValue < 0f)
            {
                _endValue = 0f;
            }
            else if (_endValue > VersionConfig.maxFillProgressbar)
            {
                _endValue = VersionConfig.maxFillProgressbar;
            }

            progressValue.Set(_endValue);

            // Halts any AnimateProgressBar loop so that it cannot overwrite the tween's fill.
            StopAllCoroutines();

            // The 0.3 s tween sets fillAmount directly and does not update TransitoryValue.
            imgFiller.DOFillAmount(_endValue, 0.3f).OnComplete(() =>
            {
                if (progressValue.IsDone)
                {
                    OnComplete();
                }
                else
                {
                    int valueToNextLevel = ProgressBarManager.instance.GetValueToReachNextLevel();
                    int valueShowGlow = 20;
                    // The glow threshold grows with level: 20 points below level 5, 30 points for
                    // levels 5 to 10, and 50 points from level 11 on. At level 7, 25 points left
                    // shows the glow and 35 points left hides it.
                    if (currentLevel < 5)
                    {
                        valueShowGlow = 20;
                    }
                    else if(currentLevel >= 5 && currentLevel < 11)
                    {
                        valueShowGlow = 30;
                    }
                    else
                    {
                        valueShowGlow = 50;
                    }
                    
                    // Zero points left hides the glow rather than showing it.
                    if (valueToNextLevel <= valueShowGlow && valueToNextLevel != 0)
                    {
                        ProgressBarManager.instance.ShowGlow();
                    }
                    else
                    {
                        ProgressBarManager.instance.HideGlow();
                    }
                }
            });
        }
        public void SetFillerAsEmpty() {
            // Changes only the stored value; the image keeps its current fill.
            progressValue.Set(0f);
        }

        public void SetLevel(int level)
        {
            CurrentLevel = level;
        }

        public IEnumerator AnimateProgressBar()
        {
            // The loop ends once the shown value is within 0.001 of the target.
            while (Math.Abs(TransitoryValue - progressValue.AsFloat) > 0.001f)
            {
                float delta = progressValue.AsFloat - TransitoryValue;

                if (delta > 0f)
                {
                    // Moves by Time.smoothDeltaTime per step, which is about one full bar per
                    // second, and snaps to the target if it would pass it.
                    TransitoryValue += Time.smoothDeltaTime;
                    if (TransitoryValue > progressValue.AsFloat)
                    {
                        TransitoryValue = progressValue.AsFloat;
                    }
                }
                else if (delta < 0f)
                {
                    TransitoryValue -= Time.smoothDeltaTime;
                    if (TransitoryValue < progressValue.AsFloat)
                    {
                        TransitoryValue = progressValue.AsFloat;
                    }
                }

                // Keeps the value inside fillAmount's range of 0 to 1.
                if (TransitoryValue >= 1f)
                {
                    TransitoryValue = 1f;
                }
                else if (TransitoryValue < 0f)
                {
                    TransitoryValue = 0f;
                }

                SetFillerSize(TransitoryValue);
                yield return new WaitForSeconds(Time.deltaTime);
            }
            if (progressValue.IsDone)
            {
                OnComplete();
            }
        }

        private void SetFillerSize(float transitoryValue)
        {
            imgFiller.fillAmount = transitoryValue;
        }

        /// <summary>
        /// Virtual; the base version logs and then invokes the serialized completion event.
        /// </summary>
        public virtual void OnComplete()
        {
            Debug.Log("Progressbar completed");
            onComplete.Invoke();
        }

        public void FadeOutImgFiller(float delay = 0)
        {
            Sequence seq;
            seq = DOTween.Sequence();
            // Four yoyo loops pulse the alpha down to 0.5 and back twice, ending at the starting
            // alpha.
            Tweener t1 = imgFiller.DOFade(0.5f, .2f).SetLoops(4, LoopType.Yoyo);
            seq.Append(t1);
            // A 0.3 s pause plus the caller's delay runs before the final 0.4 s fade to
            // transparent.
            seq.AppendInterval(.3f);
            seq.AppendInterval(delay);
            Tweener t2 = imgFiller.DOFade(0f, .4f).OnComplete(
                () =>
                {
                    // Restores full opacity and empties the fill once the image is invisible, so
                    // no jump shows.
                    imgFiller.color = Color.white;
                    imgFiller.fillAmount = 0;
                    ProgressBarManager.instance.HideGlow();
                }
                );
            seq.Append(t2);
            seq.Play();
        }
    }

    /// <summary>
    /// Serializable, so the completion listeners can be assigned in the Inspector.
    /// </summary>
    [Serializable]
    public class OnCompleteEvent: UnityEvent { }
}
