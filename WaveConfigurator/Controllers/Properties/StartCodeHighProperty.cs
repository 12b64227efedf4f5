/*
 * Read-only property with no unit that shows the value returned by GetStartCodeHigh as a decimal
 * number.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    using WaveRadar.Modbus;

    internal class StartCodeHighProperty : WaveRadarProperty<uint>
    {
        private const string DESCRIPTION = "Start Code High";

        private const string UNITS = "";

        public StartCodeHighProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, UNITS)
        {
        }

        public override async Task<uint> Update()
        {
            // Unlike StartCodeLowProperty, this await has no ConfigureAwait, so it resumes on the
            // captured context.
            return await this.waveRadar.GetStartCodeHigh();
        }

        internal override string StringFromT(uint value)
        {
            return value.ToString();
        }
    }
}
