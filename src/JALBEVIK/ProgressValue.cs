/*
 * Every value passes through Set, so the stored number never leaves 0..MaxValue and IsDone becomes
 * true once a Set reaches or passes the maximum.
 */
namespace JALBEVIK
{
    /// <summary>
    /// The value of a ProgressBar between 0 and MaxValue.
    /// </summary>
    public class ProgressValue
    {
        float value;

        public float MaxValue { get; private set; }

        public ProgressValue(float value, float maxValue)
        {
            // MaxValue is assigned before Set so the first value is clamped against it: new
            // ProgressValue(12, 10) stores 10.
            MaxValue = maxValue;
            Set(value);
        }

        /// <summary>
        /// Kept within 0..MaxValue.
        /// </summary>
        public void Set(float value)
        {
            if (value < 0f)
            {
                value = 0f;
            }
            else if (value > MaxValue)
            {
                value = MaxValue;
            }
            this.value = value;
        }

        public bool IsDone
        {
            // With MaxValue 0, every Set stores 0, so IsDone is true from construction.
            get { return value >= MaxValue; }
        }

        public float AsFloat
        {
            get { return value; }
        }
    }
}
