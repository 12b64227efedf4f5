/*
 * Read-only property that turns the radar object's connection flag into the text "Connected" or
 * "Disconnected".
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class StatusProperty : WaveRadarProperty<bool>
    {
        private const string DESCRIPTION = "Status";

        private const string UNITS = "";

        public StatusProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, UNITS)
        {
        }
         
        public override async Task<bool> Update()
        {
            // Reads the flag the radar object holds without touching the device, so the task
            // completes synchronously.
            return this.waveRadar.IsConnected;
        }

        internal override string StringFromT(bool value)
        {
            return value ? "Connected" : "Disconnected";
        }
    }
}
