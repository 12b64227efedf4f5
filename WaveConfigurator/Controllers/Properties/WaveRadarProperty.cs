/*
 * Forms the base for radar properties: FetchValue runs the subclass's Update with retries, stores
 * the result and raises OnValueChanged. Value shows a placeholder while a fetch is in progress.
 * Subclasses supply Update to read the device and StringFromT to format the typed value.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace WaveConfigurator.Controllers.Properties
{
    abstract class WaveRadarProperty<T> : IWaveRadarProperty
    {
        internal WaveRadar.WaveRadar waveRadar;
        /// <summary>
        /// Starts true, so Value shows the placeholder until the first fetch finishes. If a fetch
        /// rethrows, it stays true.
        /// </summary>
        bool isUpdating = true;
        internal T internalValue;
        private const string UPDATING_VALUE = "fetching";
        public string Value
        {
            get
            {
                if (isUpdating)
                    return UPDATING_VALUE;
                return StringFromT(internalValue);
            }
        }

        public string Description { get; }

        public string Units { get; }

        public string ValueAndUnits
        {
            get { return Value + " " + Units; }
        }

        public WaveRadarProperty(WaveRadar.WaveRadar waveRadar, string description, string units)
        {
            this.waveRadar = waveRadar;
            Description = description;
            Units = units;
        }

        public event EventHandler OnValueChanged;

        public async Task FetchValue(int tries = 3, bool silentErrors = false)
        {
            isUpdating = true;
            while (tries > 0)
            {
                try
                {
                    internalValue = await Update().ConfigureAwait(false);
                    Trace.TraceInformation("Reading " + Description + ", value = " + StringFromT(internalValue));
                }
                catch
                {
                    // Each failure uses one try. With the default of 3, the third failure rethrows
                    // unless silentErrors is set. In that case the loop ends with the old
                    // internalValue kept, and the event still fires.
                    tries--;
                    Trace.TraceError("Error reading " + Description);
                    if (tries == 0 && !silentErrors) throw;
                    continue;
                }
                break;
            }
            isUpdating = false;
            OnValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public abstract Task<T> Update();
        internal abstract string StringFromT(T value);
    }
}
