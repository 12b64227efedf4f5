/*
 * Editable float hold-off distance. It reads and writes through dedicated radar calls and takes
 * its unit, register address and optional limits from the PM_Tank_HoldOffDist settings entry
 * passed to the base.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class HoldOffDistanceProperty : WaveRadarEditProperty<float>
    {
        private const string DESCRIPTION = "Hold-Off Distance";

        public HoldOffDistanceProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, WaveRadar.INI.PM_Tank_HoldOffDist)
        {
        }

        public override System.Collections.Generic.List<string> AllowableValues => null;

        public override async Task<bool> Set(float value)
        {
            return await this.waveRadar.SetHoldOffDistance(value).ConfigureAwait(false);
        }

        public override async Task<float> Update()
        {
            return await this.waveRadar.ReadHoldOffDistance().ConfigureAwait(false);
        }

        internal override string StringFromT(float value)
        {
            return value.ToString();
        }

        internal override float TFromString(string value)
        {
            // This throws on unreadable text, so input should pass IsValid first; both use
            // current-culture parsing.
            return float.Parse(value);
        }

        public override bool IsValid(string value)
        {
            // The limits are inclusive and each applies only when the entry defines it. With a
            // maximum of 5 only, "5" passes, "5.01" fails, and any low number passes.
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
