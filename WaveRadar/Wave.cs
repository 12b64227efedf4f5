namespace WaveRadar
{
    /// <summary>
    /// Given by radar.
    /// The value is in V (Voltage of the echo).
    /// </summary>
    public class Wave
    {
        /// <summary>
        /// Distance and Value are set once in the constructor and are not validated.
        /// </summary>
        public readonly float Distance;
        public readonly float Value;
        public Wave(float distance, float value)
        {
            Distance = distance;
            Value = value;
        }
    }
}
