/*
 * Shared base for settings the user can change. Subclasses supply parsing, validation, the choice
 * list and the device write, and SetValue combines them: it parses the text, writes it, and on
 * success reads the value back through FetchValue. Callers should check IsValid first, since
 * TFromString throws on bad text.
 */
namespace WaveConfigurator.Controllers.Properties
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;

    using WaveRadar.Modbus;

    internal abstract class WaveRadarEditProperty<T>
        : WaveRadarProperty<T>,
          IWaveRadarEditProperty
        where T : struct
    {
        /// <summary>
        /// The address of the property.
        /// </summary>
        internal ushort? address;

        /// <summary>
        /// Gets the custom range information.
        /// </summary>
        public string CustomRangeInformation {
            get;
        }

        public WaveRadarEditProperty(
            WaveRadar.WaveRadar waveRadar,
            string description,
            WaveRadar.HregValueIni<T> hregValueIni,
            string customRangeInformation = "")
            : base(waveRadar, description, hregValueIni.Unit)
        {
            this.address = hregValueIni.RegisterAddress;
            // StringFromT runs here, before the subclass constructor body, so overrides must not
            // rely on subclass fields; a missing limit becomes an empty string.
            this.MinValue = hregValueIni.MinValue.HasValue ? this.StringFromT(hregValueIni.MinValue.Value) : string.Empty;
            this.MaxValue = hregValueIni.MaxValue.HasValue ? this.StringFromT(hregValueIni.MaxValue.Value) : string.Empty;
            this.HregValueIni = hregValueIni;
            this.CustomRangeInformation = customRangeInformation;
        }

        /// <summary>
        /// Gets the allowable values.
        /// </summary>
        public abstract List<string> AllowableValues { get; }

        internal abstract T TFromString(string value);

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="tries">The number of tries remaining.</param>
        /// <param name="silentErrors">Disable error callback.</param>
        /// <exception cref="WaveRadar.Modbus.ModbusException"></exception>
        public async Task SetValue(string value, int tries = 3, bool silentErrors = false)
        {
            // With the defaults, the loop stops after 3 ordinary failures or after 20 failures
            // carrying the Modbus code 5 (Acknowledge) message, each of those waiting 250 ms,
            // about 5 s in all. A tries value of 0 or less sends nothing.
            var acknowledgeRetries = 20;

            // A false return from Set is thrown below, so it uses up a try like any other failure.
            while (tries > 0 && acknowledgeRetries > 0)
            {
                try
                {
                    if (await this.Set(this.TFromString(value)).ConfigureAwait(false))
                    {
                        Trace.TraceInformation("Setting " + this.Description + " to " + value);

                        // A failure in this read-back is caught below and causes the whole write
                        // to be sent again.
                        await this.FetchValue(5, false).ConfigureAwait(false);
                        break;
                    }
                    throw new Exception(value + " was not accepted");
                }
                catch (Exception e)
                {
                    Trace.TraceError("Error setting " + this.Description + " to " + value);

                    // The match is on message text, so any exception with the same message counts
                    // as an acknowledge and is retried after a pause without using up a try.
                    if (e.Message == ModbusException.FromCode(5).Message)
                    {
                        await Task.Delay(250).ConfigureAwait(false);
                        acknowledgeRetries--;
                    }
                    else
                    {
                        tries--;
                    }

                    if (tries == 0 || acknowledgeRetries == 0)
                    {
                        // With silentErrors set, the loop condition is now false, so the method
                        // returns without reporting the failure.
                        if (!silentErrors)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the device does not accept the value; SetValue turns that into an
        /// exception that costs one try.
        /// </summary>
        public abstract Task<bool> Set(T value);

        /// <inheritdoc/>
        public T TrueValue => this.internalValue;

        /// <inheritdoc/>
        public string MinValue { get; }

        /// <inheritdoc/>
        public string MaxValue { get; }

        /// <inheritdoc/>
        public WaveRadar.HregValueIni<T> HregValueIni { get; }

        public abstract bool IsValid(string value);
    }
}
