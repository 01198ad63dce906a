/*
 * Tracks the level and the points toward the next one, and feeds them to ProgressBar as a fill
 * percentage. Progress also drives a dot particle effect and a glow image. Start loads the
 * per-level thresholds; InitProgressbarValue then restores the level and points, picks that
 * level's maximum and logs an analytics event. AddProgressbarValue adds points and marks the level
 * passed once the maximum is reached, and OnProgressBarComplete moves to the next level with zero
 * points. Loading and saving are virtual: the base load uses fixed values and the base save does
 * nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Firebase.Analytics;

namespace JALBEVIK
{
    public class ProgressBarManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; ProgressBar reaches the glow and points methods through it.
        /// </summary>
        public static ProgressBarManager instance;

        [SerializeField]
        public ProgressBar progressBar;
        public ParticleSystem particleDot;
        public Image imgGlow;

        /// <summary>
        /// Points needed per level: index 0 serves level 1, and index 13 serves level 14 and above.
        /// </summary>
        [HideInInspector]
        public List<int> levelData;
        protected DateTime currentTimeStartLevel;

        protected int currentProgressbarValue;
        protected int currentProgressbarMaxValue;
        protected int currentProgressbarLevel;

        protected bool isLevelPassed;

        public virtual void Awake()
        {
            instance = this;
            particleDot.gameObject.SetActive(false);
        }

        public virtual void Start()
        {
            // Order matters, because InitProgressbarValue reads levelData to pick the maximum.
            LoadLevelData();
            InitProgressbarValue();
        }

        /// <summary>
        /// Load list item (require value) of level;
        /// </summary>
        public virtual void LoadLevelData()
        {
            levelData = new List<int> { 200, 250, 300, 350, 400, 450, 500, 550, 600, 650, 750, 850, 950, 1000 };
        }

        public int GetCurrentLevel()
        {
            return currentProgressbarLevel;
        }

        public virtual void SaveProgressbarValue()
        {
        }

        public virtual void LoadProgressbarValue()
        {
            // Fixed values in the base class: level 2 with 40 points.
            currentProgressbarLevel = 2;
            currentProgressbarValue = 40;
        }

        public virtual void AddProgressbarValue(int addedScore)
        {
            currentProgressbarValue += addedScore;

            // Reaching or passing the maximum only sets the flag; the move to the next level
            // happens in OnProgressBarComplete.
            if(currentProgressbarValue >= currentProgressbarMaxValue)
            {
                SetLevelPassed(true);
            }

            // The 1.0f factor forces float division: 40 of 250 gives 0.16, which is sent as 16
            // percent. ProgressBar clamps anything over 100 percent.
            float rate = currentProgressbarValue * 1.0f / currentProgressbarMaxValue;
            progressBar.SetFillerAsPercentage(100f * rate);

            // Above 4 percent, the dots live longer and move faster as progress grows; a rate of
            // 0.16 gives a lifetime of 0.384 and a simulation speed of 0.08. At or below 4
            // percent, a lifetime of 0 keeps new dots from showing.
            if(rate > 0.04f)
            {
                var dotMain = particleDot.main;
                dotMain.startLifetime = 2.4f * rate;
                dotMain.simulationSpeed = 0.5f * rate;
            }
            else
            {
                var dotMain = particleDot.main;
                dotMain.startLifetime = 0f;
            }
        }

        /// <summary>
        /// return value to max point in level; (max point in level) - (current point)
        /// if <= 0 -> level up;
        /// </summary>
        /// <returns></returns>
        public int GetValueToReachNextLevel()
        {
            // Negative after the points overshoot the maximum.
            return (currentProgressbarMaxValue - currentProgressbarValue);
        }

        /// <summary>
        /// return TRUE (level up) if (max point in level) - (current point) <= addedScore;
        /// </summary>
        /// <returns></returns>
        public bool WillLevelUp(int addedScore)
        {
            // Only checks and leaves the stored points unchanged; 240 of 250 with 10 added returns
            // true.
            int currentValue = currentProgressbarValue;
            currentValue += addedScore;
            if (currentValue >= currentProgressbarMaxValue)
            {
                return true;
            }
            return false;
        }

        public virtual void InitProgressbarValue()
        {
            LoadProgressbarValue();
            UpdateProgressbarMaxValue();
            // Level 2 with 40 points gives a maximum of 250 and a rate of 0.16.
            float rate = currentProgressbarValue * 1.0f / currentProgressbarMaxValue;
            progressBar.SetFillerAsPercentage(100f * rate);

            progressBar.SetLevel(currentProgressbarLevel);
            if (rate > 0.04f)
            {
                var dotMain = particleDot.main;
                dotMain.startLifetime = 2.4f * rate;
                dotMain.simulationSpeed = 0.5f * rate;
            }
            else
            {
                var dotMain = particleDot.main;
                dotMain.startLifetime = 0f;
            }
            // Levels up to 50 each get their own event name; higher levels share a single one.
            if(currentProgressbarLevel <= 50)
            {
                FirebaseAnalytics.LogEvent(string.Format("{0}play_level_{1}", VersionConfig.PREFIX, GetCurrentLevel()));
            }
            else
            {
                FirebaseAnalytics.LogEvent(string.Format("{0}play_level_over_50", VersionConfig.PREFIX));
            }
        }

        public virtual void OnProgressBarComplete()
        {
            Debug.Log("ProgressbarManager.OnProgressBarComplete()");
            FirebaseAnalytics.LogEvent(string.Format("{0}level_completed", VersionConfig.PREFIX));

            // The level changes before the maximum is recomputed, so the new level's threshold
            // applies.
            currentProgressbarLevel++;
            currentProgressbarValue = 0;
            UpdateProgressbarMaxValue();
            progressBar.SetLevel(currentProgressbarLevel);

            // Only the stored value becomes zero; the image fill is left as it is.
            progressBar.SetFillerAsEmpty();
            SaveProgressbarValue();

            // The leaderboard score is sent only for a signed-in user, and a failed upload is
            // ignored.
            if (Social.localUser.authenticated)
            {
                Social.ReportScore(currentProgressbarLevel, VersionConfig.KEYS_LEADERBOARD_1010_BEST_LEVEL, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Upload best level success");
                    }
                });
            }
            // A zero lifetime plus Clear removes the existing dots and keeps new ones from
            // showing.
            var dotMain = particleDot.main;
            dotMain.startLifetime = 0f;
            particleDot.Clear();
        }

        public virtual void UpdateProgressbarMaxValue()
        {
            // Level n from 1 to 14 uses levelData[n-1]; any other level, such as 0 or 20, uses the
            // last entry, 1000.
            switch (currentProgressbarLevel)
            {
                case 1:
                    currentProgressbarMaxValue = levelData[0];
                    break;
                case 2:
                    currentProgressbarMaxValue = levelData[1];
                    break;
                case 3:
                    currentProgressbarMaxValue = levelData[2];
                    break;
                case 4:
                    currentProgressbarMaxValue = levelData[3];
                    break;
                case 5:
                    currentProgressbarMaxValue = levelData[4];
                    break;
                case 6:
                    currentProgressbarMaxValue = levelData[5];
                    break;
                case 7:
                    currentProgressbarMaxValue = levelData[6];
                    break;
                case 8:
                    currentProgressbarMaxValue = levelData[7];
                    break;
                case 9:
                    currentProgressbarMaxValue = levelData[8];
                    break;
                case 10:
                    currentProgressbarMaxValue = levelData[9];
                    break;
                case 11:
                    currentProgressbarMaxValue = levelData[10];
                    break;
                case 12:
                    currentProgressbarMaxValue = levelData[11];
                    break;
                case 13:
                    currentProgressbarMaxValue = levelData[12];
                    break;
                case 14:
                    currentProgressbarMaxValue = levelData[13];
                    break;
                default:
                    currentProgressbarMaxValue = levelData[13];
                    break;
            }
        }

        public virtual void ResetToCurrentLevel()
        {
            Debug.Log("ResetToCurrentLevel");
            currentProgressbarValue = 0;
            // Unlike OnProgressBarComplete, this animates the bar back to empty and keeps the
            // level.
            progressBar.SetFillerAsPercentage(0f);
            SaveProgressbarValue();

            var dotMain = particleDot.main;
            dotMain.startLifetime = 0f;
            particleDot.Clear();
        }

        public void SetLevelPassed(bool isPassed)
        {
            Debug.Log("Level passed");
            isLevelPassed = isPassed;
        }

        public bool IsLevelPassed()
        {
            return isLevelPassed;
        }

        public static int _GetCurrentLevel()
        {
            // Reads a stored level straight from PlayerPrefs, with a default of 1; it is separate
            // from currentProgressbarLevel.
            return PlayerPrefs.GetInt("KEY_CURRENT_LEVEL", 1);
        }

        public void ShowGlow()
        {
            // A running looped fade means the glow is already showing, and restarting it would
            // reset the pulse.
            if (DOTween.IsTweening("loop_fade", false))
            {
                return;
            }
            // Kills a pending fade-out from HideGlow before fading in over 0.2 s.
            imgGlow.DOKill();
            Tweener t2 = imgGlow.DOFade(1f, .2f);
            progressBar.imgFiller.GetComponent<Coffee.UIExtensions.UIShiny>().Play();
            t2.OnComplete(() =>
                {
                    // After reaching full brightness, fades to 0 and back forever; the id lets the
                    // check above find this loop.
                    imgGlow.DOFade(0, .5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId("loop_fade");
                }
            );
        }
        public void HideGlow()
        {
            // Kills the endless loop as well, which is what lets ShowGlow start it again.
            imgGlow.DOKill();
            progressBar.imgFiller.GetComponent<Coffee.UIExtensions.UIShiny>().Stop();
            imgGlow.DOFade(0f, .2f);
        }
    }
}
