/*
 * Reads the radar's serial number as an unsigned 32-bit value through the generic property base,
 * which handles retries and change notification, and shows it as plain decimal text.
 */
using System;
using System.Threading.Tasks;
using WaveRadar;

namespace WaveConfigurator.Controllers.Properties
{
    class SerialNumberProperty : WaveRadarProperty<UInt32>
    {
        const string DESCRIPTION = "Serial Number";
        /// <summary>
        /// With empty units, ValueAndUnits ends in a trailing space because the base always joins
        /// value and units with one.
        /// </summary>
        const string UNITS = "";

        public SerialNumberProperty(WaveRadar.WaveRadar waveRadar) :
            base(waveRadar, DESCRIPTION, UNITS)
        {
        }

        public override async Task<uint> Update() =>
            await waveRadar.GetSerialNumber();

        internal override string StringFromT(uint value)
        {
            return value.ToString();
        }
    }
}
