/*
 * Read-only property with no unit that reads the boot software version from the radar on each
 * Update and shows it as hexadecimal text.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    using WaveRadar.Modbus;

    internal class BootSoftwareVersionProperty : WaveRadarProperty<uint>
    {
        private const string DESCRIPTION = "Boot Software Version";

        private const string UNITS = "";

        public BootSoftwareVersionProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, UNITS)
        {
        }

        public override async Task<uint> Update()
        {
            return await this.waveRadar.GetBootSoftwareVersion();
        }

        internal override string StringFromT(uint value)
        {
            // Uppercase hex with no padding, for example 4660 becomes "0x1234" and 10 becomes
            // "0xA".
            return "0x" + value.ToString("X");
        }
    }
}
