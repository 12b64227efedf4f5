/*
 * Read-only property with no unit that shows the value returned by GetStartCodeLow as a decimal
 * number.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    using WaveRadar.Modbus;

    internal class StartCodeLowProperty : WaveRadarProperty<uint>
    {
        private const string DESCRIPTION = "Start Code Low";

        private const string UNITS = "";

        public StartCodeLowProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, UNITS)
        {
        }

        public override async Task<uint> Update()
        {
            // ConfigureAwait(false) means the rest of Update may run on a thread-pool thread
            // instead of the caller's.
            return await this.waveRadar.GetStartCodeLow().ConfigureAwait(false);
        }

        internal override string StringFromT(uint value)
        {
            return value.ToString();
        }
    }
}
