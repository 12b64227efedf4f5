/*
 * Editable parity setting presented by member name. The choices are the CM_Parity names, the
 * displayed text is the name, and input is parsed back by name.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using static WaveRadar.INI;

    internal class ParityProperty : WaveRadarEditProperty<CM_Parity>
    {
        private const string DESCRIPTION = "Parity";

        public ParityProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, CM_Modbus_Ch1Parity)
        {
        }

        public override System.Collections.Generic.List<string> AllowableValues => Enum.GetNames(typeof(CM_Parity)).ToList();

        public override async Task<bool> Set(CM_Parity value)
        {
            return await this.waveRadar.SetParity(value).ConfigureAwait(false);
        }

        public override async Task<CM_Parity> Update()
        {
            return await this.waveRadar.ReadParity().ConfigureAwait(false);
        }

        internal override string StringFromT(CM_Parity value)
        {
            return value.ToString();
        }

        internal override CM_Parity TFromString(string value)
        {
            // Enum.Parse here is case-sensitive and also takes digits, but IsValid admits only
            // exact names.
            return (CM_Parity)Enum.Parse(typeof(CM_Parity), value);
        }

        public override bool IsValid(string value)
        {
            // Enum.IsDefined with a string matches member names exactly, so digit text or a name
            // in the wrong case is rejected.
            return Enum.IsDefined(typeof(CM_Parity), value);
        }
    }
}
