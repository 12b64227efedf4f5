/*
 * Editable float calibration offset. Reads and writes go through dedicated radar calls, while the
 * PM_DistCorr_CalibrationOffset entry passed to the base supplies the unit, the register address
 * and the optional limits that IsValid applies.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class CalibrationOffsetProperty : WaveRadarEditProperty<float>
    {
        private const string DESCRIPTION = "Calibration Offset";

        public CalibrationOffsetProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, WaveRadar.INI.PM_DistCorr_CalibrationOffset)
        {
        }

        /// <summary>
        /// Null here means there is no fixed list of choices; typed input is checked by IsValid
        /// instead.
        /// </summary>
        public override System.Collections.Generic.List<string> AllowableValues => null;

        public override async Task<bool> Set(float value)
        {
            return await this.waveRadar.SetCalibrationOffset(value).ConfigureAwait(false);
        }

        public override async Task<float> Update()
        {
            return await this.waveRadar.ReadCalibrationOffset().ConfigureAwait(false);
        }

        internal override string StringFromT(float value)
        {
            return value.ToString();
        }

        internal override float TFromString(string value)
        {
            // float.Parse throws on text it cannot read; IsValid uses the same current-culture
            // parsing, so text that passed it parses here.
            return float.Parse(value);
        }

        public override bool IsValid(string value)
        {
            // Both bounds are optional and inclusive. With a minimum of -1 and a maximum of 1, "1"
            // passes, "1.5" fails, and text that does not parse fails.
            if (float.TryParse(value, out var f))
            {
                if (this.HregValueIni.MinValue.HasValue && f < this.HregValueIni.MinValue.Value)
                {
                    return false;
                }

                if (this.HregValueIni.MaxValue.HasValue && f > this.HregValueIni.MaxValue.Value)
                {
                    return false;
                }

                return true;
            }

            return false;
        }
    }
}
