/*
 * Editable sampling frequency whose settings entry is built here from literal arguments instead of
 * coming from INI, so the base takes its "Hz" unit and limit text from those arguments.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class SamplingFrequencyProperty : WaveRadarEditProperty<float>
    {
        private const string DESCRIPTION = "Sampling Frequency";

        public SamplingFrequencyProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, new WaveRadar.HregValueIni<float>(string.Empty, 0, 0.0f, 0.0f, 10.0f, "Hz"))
        {
        }

        public override System.Collections.Generic.List<string> AllowableValues => null;

        public override async Task<bool> Set(float value)
        {
            return await this.waveRadar.SetSamplingFrequency(value).ConfigureAwait(false);
        }

        public override async Task<float> Update()
        {
            return await this.waveRadar.ReadSamplingFrequency().ConfigureAwait(false);
        }

        internal override string StringFromT(float value)
        {
            return value.ToString();
        }

        internal override float TFromString(string value)
        {
            return float.Parse(value);
        }

        public override bool IsValid(string value)
        {
            // Accepts only values above 0 and up to 10: "0" fails, "0.5" and "10" pass, "10.5"
            // fails. These bounds are written here rather than read from HregValueIni.
            return float.TryParse(value, out var f) && !(f <= 0.0f) && !(f > 10.0f);
        }
    }
}
