/*
 * Holds the latest waveform read from the radar and raises OnValueChanged each time a read
 * succeeds. A failed read leaves Waves unchanged and raises no event; the error is rethrown unless
 * silentErrors is set.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;

    internal class WaveProperty
    {
        private WaveRadar.WaveRadar waveRadar;

        public event EventHandler OnValueChanged;

        public List<WaveRadar.Wave> Waves { get; private set; } = new List<WaveRadar.Wave>();

        public WaveProperty(WaveRadar.WaveRadar waveRadar)
        {
            this.waveRadar = waveRadar;
        }

        public async Task FetchWave(bool silentErrors = false, CancellationToken? ct = null)
        {
            try
            {
                Trace.TraceInformation("Reading WaveForm");
                var waves = await this.waveRadar.GetWave(ct).ConfigureAwait(false);
                // A new list replaces the old one, so code still holding the previous list keeps
                // the earlier waves.
                this.Waves = new List<WaveRadar.Wave>(waves);
                // After ConfigureAwait(false), handlers may run on a thread-pool thread rather
                // than the caller's thread.
                this.OnValueChanged?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
                Trace.TraceInformation("Error reading WaveForm");
                // The catch takes every exception, including cancellation through ct, so
                // silentErrors also hides a cancelled read.
                if (!silentErrors)
                {
                    throw;
                }
            }
        }
    }
}
