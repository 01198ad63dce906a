// Stand-in for ProgressBarBehaviour of the Progress Bar Pack (namespace ProgressBar), with the
// game's own additions: a second filler for the best score that can be hidden and shown. Nothing
// is drawn; the fill values the game gives are kept.
using UnityEngine;

namespace ProgressBar
{
    public class ProgressBarBehaviour : MonoBehaviour
    {
        public float Value, HighScoreValue;
        public bool HighScoreVisible = true;

        public void SetFillerSizeAsPercentage(float percent) { Value = percent; }

        public void IncrementValue(float increment) { Value += increment; }

        public void SetFillerSizeAsPercentageHighScore(float percent) { HighScoreValue = percent; }

        public void HideHighScoreProgressbar() { HighScoreVisible = false; }

        public void ShowHighScoreProgressbar() { HighScoreVisible = true; }
    }
}
