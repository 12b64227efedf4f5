/*
 * Editable float property for the tank reference height. Update reads the value from the device
 * and Set writes it. IsValid checks typed text before TFromString converts it for sending.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WaveRadar;
using static WaveRadar.INI;

namespace WaveConfigurator.Controllers.Properties
{
    internal class ReferenceHeightProperty : WaveRadarEditProperty<float>
    {
        const string DESCRIPTION = "Reference Height";
        const string UNITS = "m";
         
        public ReferenceHeightProperty(WaveRadar.WaveRadar waveRadar) : base(waveRadar, DESCRIPTION, PM_Tank_ReferenceHeight, "")
        {

        }

        /// <summary>
        /// Null means there is no fixed list of choices, so the edit dialog shows a free-text box
        /// instead of a drop-down.
        /// </summary>
        public override List<string> AllowableValues => null;

        public override async Task<bool> Set(float value)
        {
            return await waveRadar.SetReferenceHeight(value);
        }

        public override async Task<float> Update()
        {
            return await waveRadar.ReadReferenceHeight();
        }

        internal override string StringFromT(float value)
        {
            return value.ToString();
        }

        internal override float TFromString(string value)
        {
            // Throws on text that does not parse; the edit dialog only enables OK for text that
            // IsValid has accepted.
            return float.Parse(value);
        }

        public override bool IsValid(string value)
        {
            // Text that does not parse is rejected. A bound that is null is skipped, so with no
            // bounds any number passes.
            if (float.TryParse(value, out float result))
            {
                if (HregValueIni.MinValue != null)
                {
                    // With a minimum of 0 and a maximum of 30, "-1" fails here, "31.5" fails the
                    // check below and "30" passes, because both bounds are inclusive.
                    if (result < HregValueIni.MinValue)
                    {
                        return false;
                    }
                }

                if (HregValueIni.MaxValue != null)
                {
                    if (result > HregValueIni.MaxValue)
                    {
                        return false;
                    }
                }               

                return true;
            }
            return false;
        }
    }
}
