/*
 * Exposes the radar's device status word as an unsigned integer property: Update reads it from the
 * device, and StringFromT shows it as hex.
 */
using System.Threading.Tasks;
using WaveRadar;

namespace WaveConfigurator.Controllers.Properties
{
    internal class DeviceStatusProperty : WaveRadarProperty<uint>
    {
        const string DESCRIPTION = "Device Status";
        const string UNITS = "";

        /// <summary>
        /// The controller passes its single WaveRadar instance here, so this status read goes over
        /// the same connection as the other properties.
        /// </summary>
        public DeviceStatusProperty(WaveRadar.WaveRadar waveRadar) : base(waveRadar, DESCRIPTION, UNITS)
        {

        }

        public override async Task<uint> Update()
        {
            return await waveRadar.GetStatusDeviceStatus();
        }

        /// <summary>
        /// Shown as uppercase hex without padding, e.g. 255 gives "0xFF" and 0 gives "0x0".
        /// </summary>
        internal override string StringFromT(uint value)
        {
            return "0x" + value.ToString("X");
        }
    }
}
