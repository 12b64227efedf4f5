/*
 * Editable unsigned 32-bit register described only by an HregValueIni entry. The entry's name
 * becomes the description, and its register address is used for both the read and the write, so
 * one class serves any such entry.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    internal class GeneralDwordProperty : WaveRadarEditProperty<uint>
    {
        public GeneralDwordProperty(WaveRadar.WaveRadar waveRadar, WaveRadar.HregValueIni<uint> hregValueIni)
            : base(waveRadar, hregValueIni.Name, hregValueIni)
        {
        }

        public override System.Collections.Generic.List<string> AllowableValues => null;

        public override async Task<uint> Update()
        {
            // address.Value throws InvalidOperationException when the entry has no register
            // address, so this type needs an entry that has one.
            return await this.waveRadar.ReadHregDword(this.address.Value).ConfigureAwait(false);
        }

        internal override string StringFromT(uint value)
        {
            return value.ToString();
        }

        internal override uint TFromString(string value)
        {
            return uint.Parse(value);
        }

        public override async Task<bool> Set(uint value)
        {
            return await this.waveRadar.SetHreg(this.address.Value, value).ConfigureAwait(false);
        }

        public override bool IsValid(string value)
        {
            // Accepts any text that parses as a uint, such as "0" or "4294967295"; "-1", decimals
            // and empty text are rejected.
            return uint.TryParse(value, out var _);
        }
    }
}
