/*
 * Read-only property that reads the signal strength from the radar as a float on each Update and
 * shows it in millivolts.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class SignalStrengthProperty : WaveRadarProperty<float>
    {
        private const string DESCRIPTION = "Signal Strength";

        private const string UNITS = "mV";

        public SignalStrengthProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, UNITS)
        {
        }

        public override async Task<float> Update()
        {
            // Without ConfigureAwait the continuation resumes on the captured context.
            return await this.waveRadar.GetSignalStrength();
        }

        internal override string StringFromT(float value)
        {
            // The default ToString follows the current culture, so the decimal separator depends
            // on the machine's settings.
            return value.ToString();
        }
    }
}
