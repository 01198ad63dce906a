// Stand-in for ProgressBarBehaviour of the Progress Bar Pack (namespace ProgressBar), with the
// game's own additions: a second filler for the best score that can be hidden and shown. Nothing
// is drawn; the bar keeps the fill values it is given (percent, not clamped).
using UnityEngine;

namespace ProgressBar
{
    public class ProgressBarBehaviour : MonoBehaviour
    {
        /// The main filler, in percent.
        public float Value { get; private set; }
        /// The best-score filler, in percent, and whether it is shown.
        public float HighScoreValue { get; private set; }
        public bool HighScoreVisible { get; private set; } = true;

        public void SetFillerSizeAsPercentage(float percent) { Value = percent; }

        /// Adds to the value, as the pack does.
        public void IncrementValue(float increment) { Value += increment; }

        public void SetFillerSizeAsPercentageHighScore(float percent) { HighScoreValue = percent; }

        public void HideHighScoreProgressbar() { HighScoreVisible = false; }

        public void ShowHighScoreProgressbar() { HighScoreVisible = true; }
    }
}
