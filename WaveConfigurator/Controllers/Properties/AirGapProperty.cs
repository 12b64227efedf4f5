/*
 * Read-only float property that fetches the air gap from the radar on each Update and presents it
 * in metres with the default number format.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class AirGapProperty : WaveRadarProperty<float>
    {
        private const string DESCRIPTION = "Air Gap";

        private const string UNITS = "m";

        public AirGapProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, UNITS)
        {
        }

        public override async Task<float> Update()
        {
            // ConfigureAwait(false) lets the rest of Update continue on any thread instead of
            // returning to the caller's context.
            return await this.waveRadar.GetAirGap().ConfigureAwait(false);
        }

        internal override string StringFromT(float value)
        {
            return value.ToString();
        }
    }
}
