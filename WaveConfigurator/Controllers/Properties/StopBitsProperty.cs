/*
 * Editable stop-bits setting tied to the CM_Modbus_Ch1StopBits entry. Like the baud rate, it shows
 * CM_StopBits by numeric value, so the displayed text, the choices and the validity check all use
 * digit strings.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using static WaveRadar.INI;

    internal class StopBitsProperty : WaveRadarEditProperty<CM_StopBits>
    {
        private const string DESCRIPTION = "Stop Bits";

        public StopBitsProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, CM_Modbus_Ch1StopBits)
        {
        }

        /// <summary>
        /// Each member becomes the digits of its underlying value, not its name.
        /// </summary>
        public override System.Collections.Generic.List<string> AllowableValues => Array.ConvertAll((CM_StopBits[])Enum.GetValues(typeof(CM_StopBits)), value => string.Format("{0}", (int)value)).ToList();

        public override async Task<bool> Set(CM_StopBits value)
        {
            return await this.waveRadar.SetStopBits(value).ConfigureAwait(false);
        }

        public override async Task<CM_StopBits> Update()
        {
            return await this.waveRadar.ReadStopBits().ConfigureAwait(false);
        }

        internal override string StringFromT(CM_StopBits value)
        {
            return ((int)value).ToString();
        }

        internal override CM_StopBits TFromString(string value)
        {
            // Enum.Parse accepts the digit text produced above as well as member names.
            return (CM_StopBits)Enum.Parse(typeof(CM_StopBits), value);
        }

        public override bool IsValid(string value)
        {
            // Only the digit strings listed in AllowableValues pass, so member names are rejected
            // here.
            return this.AllowableValues.Contains(value);
        }
    }
}
