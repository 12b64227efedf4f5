namespace WaveConfigurator.Controllers.Properties
{
    using System.Threading.Tasks;

    using WaveRadar.Modbus;

    /// <summary>
    /// Read-only property that reports whether the device bursts continuously or on a standard
    /// period.
    /// </summary>
    internal class BurstPeriodProperty : WaveRadarProperty<WaveRadar.WaveRadar.BurstPeriod>
    {
        private const string DESCRIPTION = "Burst Period";

        private const string UNITS = "";

        public BurstPeriodProperty(WaveRadar.WaveRadar waveRadar)
            : base(waveRadar, DESCRIPTION, UNITS)
        {
        }

        public override async Task<WaveRadar.WaveRadar.BurstPeriod> Update()
        {
            var burstPeriod = await this.waveRadar.ReadBurstPeriod();
            // Only a raw value of zero maps to SYNCHRONIZED; every other value the device returns,
            // however large, is shown as UNSYNCHRONIZED.
            return burstPeriod == 0 ? WaveRadar.WaveRadar.BurstPeriod.SYNCHRONIZED : WaveRadar.WaveRadar.BurstPeriod.UNSYNCHRONIZED;
        }

        internal override string StringFromT(WaveRadar.WaveRadar.BurstPeriod value)
        {
            return value.ToString();
        }
    }
}
