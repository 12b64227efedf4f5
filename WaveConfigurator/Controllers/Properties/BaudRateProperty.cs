/*
 * Editable baud-rate setting tied to the CM_Modbus_Ch1BaudRate settings entry. It reads and writes
 * a CM_BaudRate through the radar and presents it as the enum's numeric value, so the displayed
 * text, the list of choices and the validity check all use digits rather than member names.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using static WaveRadar.INI;

    internal class BaudRateProperty : WaveRadarEditProperty<CM_BaudRate>
    {
        private const string DESCRIPTION = "Baud Rate";

        public BaudRateProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, CM_Modbus_Ch1BaudRate)
        {
        }

        /// <summary>
        /// Each member appears as the digits of its underlying value, so a member with value N is
        /// offered as "N", not as its name.
        /// </summary>
        public override System.Collections.Generic.List<string> AllowableValues => Array.ConvertAll((CM_BaudRate[])Enum.GetValues(typeof(CM_BaudRate)), value => string.Format("{0}", (int)value)).ToList();

        public override async Task<WaveRadar.INI.CM_BaudRate> Update()
        {
            return await this.waveRadar.ReadBaudRate().ConfigureAwait(false);
        }

        internal override string StringFromT(CM_BaudRate value)
        {
            return ((int)value).ToString();
        }

        internal override CM_BaudRate TFromString(string value)
        {
            // Enum.Parse also accepts digits, so "N" maps to the member whose value is N; IsValid
            // should run first, because other digits still parse to an undefined value.
            return (CM_BaudRate)Enum.Parse(typeof(CM_BaudRate), value);
        }

        public override async Task<bool> Set(CM_BaudRate value)
        {
            return await this.waveRadar.SetBaudRate(value).ConfigureAwait(false);
        }

        public override bool IsValid(string value)
        {
            // Only exact matches against the digit strings pass, so a member name is rejected even
            // though Enum.Parse would accept it.
            return this.AllowableValues.Contains(value);
        }
    }
}
