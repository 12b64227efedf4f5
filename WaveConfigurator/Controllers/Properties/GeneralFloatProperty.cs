/*
 * Editable float register built from an HregValueIni entry alone. The entry's name is the
 * description, and its register address drives both ReadHregFloat and SetHreg, so one class serves
 * any float entry listed in the settings.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class GeneralFloatProperty : WaveRadarEditProperty<float>
    {
        private const string UNITS = "";

        public GeneralFloatProperty(WaveRadar.WaveRadar waveRadar, WaveRadar.HregValueIni<float> hregValueIni)
            : base(waveRadar, hregValueIni.Name, hregValueIni)
        {
        }

        public override System.Collections.Generic.List<string> AllowableValues => null;

        public override async Task<float> Update()
        {
            // Throws InvalidOperationException through address.Value if the entry carries no
            // register address.
            return await this.waveRadar.ReadHregFloat(this.address.Value).ConfigureAwait(false);
        }

        internal override string StringFromT(float value)
        {
            return value.ToString();
        }

        internal override float TFromString(string value)
        {
            return float.Parse(value);
        }

        public override async Task<bool> Set(float value)
        {
            return await this.waveRadar.SetHreg(this.address.Value, value).ConfigureAwait(false);
        }

        public override bool IsValid(string value)
        {
            // Any text that float.TryParse accepts in the current culture is valid, and no limits
            // are checked here.
            return float.TryParse(value, out var _);
        }
    }
}
