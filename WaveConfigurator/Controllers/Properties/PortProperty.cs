/*
 * Read-only property that shows the port name the radar object holds, without reading anything
 * from the device.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class PortProperty : WaveRadarProperty<string>
    {
        private const string DESCRIPTION = "Port";

        private const string UNITS = "";

        public PortProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, UNITS)
        {
        }

        public override async Task<string> Update()
        {
            // Completes synchronously and returns whatever the radar object currently stores.
            return this.waveRadar.Port;
        }

        internal override string StringFromT(string value)
        {
            return value;
        }
    }
}
