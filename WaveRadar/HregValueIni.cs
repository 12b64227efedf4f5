namespace WaveRadar
{
    /// <summary>
    /// Provides additional information related to the groups planned
    /// </summary>
    public class HregValueIni<T> : IniRegister where T : struct
    {
        /// <summary>
        /// Gets the default value to be restored from an default operation
        /// </summary>
        public T DefaultValue { get; }
        /// <summary>
        /// Gets the minimum value of the HREG group if valid (Null otherwise)
        /// </summary>
        public T? MinValue { get; }
        /// <summary>
        /// Gets the maximum value of the HREG group if valid (Null otherwise)
        /// </summary>
        public T? MaxValue { get; }
        /// <summary>
        /// Unit is the empty string when none is given; it is a display label, not a conversion
        /// factor.
        /// </summary>
        public string Unit { get; }

        /// <summary>
        /// Min and max stay null unless passed, so a caller must treat null as "no limit". Nothing
        /// here checks that the default lies inside the range or that min does not exceed max.
        /// </summary>
        public HregValueIni(string name, ushort registerAddress, T defaultValue, T? minValue = null, T? maxValue = null, string unit = "")
        : base(name, registerAddress)
        {
            DefaultValue = defaultValue;
            MinValue = minValue;
            MaxValue = maxValue;
            Unit = unit;
        }
    }
}
