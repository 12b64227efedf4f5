/*
 * Exposes the device's alert summary as a read-only uint property, fetched through the shared
 * radar connection and shown in hexadecimal.
 */
using System.Threading.Tasks;
using WaveRadar;

namespace WaveConfigurator.Controllers.Properties
{
    internal class AlertSummaryProperty : WaveRadarProperty<uint>
    {
        const string DESCRIPTION = "Alert Summary";
        const string UNITS = "";

        public AlertSummaryProperty(WaveRadar.WaveRadar waveRadar) : base(waveRadar, DESCRIPTION, UNITS)
        {
            
        }

        public override async Task<uint> Update()
        {
            return await waveRadar.GetStatusAlertSummary();
        }

        internal override string StringFromT(uint value)
        {
            // Uppercase hex with no padding, so 26 is shown as "0x1A".
            return "0x" + value.ToString("X");
        }
    }
}
