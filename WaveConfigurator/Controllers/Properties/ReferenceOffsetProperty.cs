/*
 * Editable float reference offset. It reads and writes through dedicated radar calls and takes its
 * unit, register address and optional limits from the PM_Tank_ReferenceOffset settings entry given
 * to the base.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class ReferenceOffsetProperty : WaveRadarEditProperty<float>
    {
        private const string DESCRIPTION = "Reference Offset";

        private const string UNITS = "m";

        public ReferenceOffsetProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, WaveRadar.INI.PM_Tank_ReferenceOffset)
        {
        }

        public override System.Collections.Generic.List<string> AllowableValues => null;

        public override async Task<bool> Set(float value)
        {
            return await this.waveRadar.SetReferenceOffset(value).ConfigureAwait(false);
        }

        public override async Task<float> Update()
        {
            return await this.waveRadar.ReadReferenceOffset().ConfigureAwait(false);
        }

        internal override string StringFromT(float value)
        {
            return value.ToString();
        }

        internal override float TFromString(string value)
        {
            // This throws on text it cannot read, so callers should pass only strings that IsValid
            // accepted.
            return float.Parse(value);
        }

        public override bool IsValid(string value)
        {
            // Each limit is checked only if the entry defines it, and both are inclusive. With a
            // minimum of 0, "0" passes and "-0.1" fails; non-numeric text fails.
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
