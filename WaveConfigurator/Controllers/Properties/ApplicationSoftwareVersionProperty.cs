/*
 * Read-only property with no unit that reads the application software version from the radar as an
 * unsigned integer on each Update.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    using WaveRadar.Modbus;

    internal class ApplicationSoftwareVersionProperty : WaveRadarProperty<uint>
    {
        private const string DESCRIPTION = "Application Software Version";

        private const string UNITS = "";

        public ApplicationSoftwareVersionProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, UNITS)
        {
        }

        public override async Task<uint> Update()
        {
            return await this.waveRadar.GetApplicationSoftwareVersion().ConfigureAwait(false);
        }

        internal override string StringFromT(uint value)
        {
            // Plain decimal text, unlike the boot software version, which is shown in hexadecimal;
            // for example 4660 stays "4660".
            return value.ToString();
        }
    }
}
