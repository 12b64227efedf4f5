/*
 * Editable Modbus address of the radar held as a byte. The CM_DefaultProtected_ModbusAddress entry
 * supplies the unit and limit text, and its default value is one extra address accepted outside
 * the normal range, as the custom range text tells the user.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class ModbusAddressProperty : WaveRadarEditProperty<byte>
    {
        private const string DESCRIPTION = "Modbus Address";

        /// <summary>
        /// This text is handed to the base as CustomRangeInformation for display; the actual check
        /// is in IsValid.
        /// </summary>
        private const string CUSTOM_RANGE_INFO = "The valid range is 1 - 243 and 246";

        public ModbusAddressProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, WaveRadar.INI.CM_DefaultProtected_ModbusAddress, CUSTOM_RANGE_INFO)
        {
        }

        public override System.Collections.Generic.List<string> AllowableValues => null;

        public override async Task<bool> Set(byte value)
        {
            return await this.waveRadar.SetModbusAddress(value).ConfigureAwait(false);
        }

        public override async Task<byte> Update()
        {
            return await this.waveRadar.ReadModbusAddress().ConfigureAwait(false);
        }

        internal override string StringFromT(byte value)
        {
            return value.ToString();
        }

        internal override byte TFromString(string value)
        {
            // byte.Parse throws for non-numeric text or values above 255, so only strings that
            // passed IsValid should reach it.
            return byte.Parse(value);
        }

        public override bool IsValid(string value)
        {
            // ref "The valid range is 1 - 243 and 246".
            return byte.TryParse(value, out var address) && ((address >= WaveRadar.Utils.MIN_VALID_MODBUS_ADDRESS && address <= WaveRadar.Utils.MAX_VALID_MODBUS_ADDRESS) || address == WaveRadar.INI.CM_DefaultProtected_ModbusAddress.DefaultValue);
        }
    }
}
