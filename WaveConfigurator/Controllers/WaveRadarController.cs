/*
 * Owns one radar connection and the property objects that read and write the device through it,
 * and drives them from a single background task. The constructor starts InitAsync without awaiting
 * it. That task connects, writes the bus password and reads each configuration value once. It then
 * polls real-time values while RealTimeDataEnabled is set. Disconnect clears the shared running
 * flag, cancels any wave fetch in progress, waits for the task to signal that it has ended, and
 * only then closes the connection. Setup failures are reported through InitializationError and
 * OnInitializationError and are not thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using WaveConfigurator.Controllers.Properties;
using WaveRadar;
using static WaveRadar.INI;

namespace WaveConfigurator.Controllers
{
    internal class WaveRadarController
    {
        public BaudRateProperty BaudRate { get; }
        public ParityProperty Parity { get; }
        public StopBitsProperty StopBits { get; }
        public ModbusAddressProperty ModbusAddress { get; }
        public ReferenceHeightProperty ReferenceHeight { get; }
        public ReferenceOffsetProperty ReferenceOffset { get; }
        public HoldOffDistanceProperty HoldOffDistance { get; }
        public CalibrationOffsetProperty CalibrationOffset { get; }
        public SamplingFrequencyProperty SamplingFrequency { get; }
        public BurstPeriodProperty BurstPeriod { get; }
        public SerialNumberProperty SerialNumber { get; }
        public StartCodeLowProperty StartCodeLow { get; }
        public StartCodeHighProperty StartCodeHigh { get; }
        public ApplicationSoftwareVersionProperty ApplicationSoftwareVersion { get; }
        public BootSoftwareVersionProperty BootSoftwareVersion { get; }
        public DeviceStatusProperty DeviceStatus { get; }
        public AlertSummaryProperty AlertSummary { get; }
        public PortProperty Port { get; }
        public StatusProperty Status { get; }
        public AirGapProperty AirGap { get; }
        public SignalStrengthProperty SignalStrength { get; }
        public WaveProperty Wave { get; }


        /// <summary>
        /// Set when InitAsync throws outside the catch inside its polling loop. It is never
        /// cleared, and InitAsync runs only from the constructor.
        /// </summary>
        public bool InitializationError { get; private set; }

        /// <summary>
        /// May be raised on a thread-pool thread, because InitAsync resumes with
        /// ConfigureAwait(false); UI handlers must marshal back to the UI thread themselves.
        /// </summary>
        public event EventHandler OnInitializationError;

        /// <summary>
        /// Read on each loop pass. While it is false the loop sleeps 500 ms at a time, so turning
        /// it on takes effect within about half a second.
        /// </summary>
        public bool RealTimeDataEnabled { get; set; }

        public List<IWaveRadarEditProperty> SupportHregs { get; } = new List<IWaveRadarEditProperty>();

        private readonly WaveRadar.WaveRadar waveRadar;

        /// <summary>
        /// Written by Disconnect on the caller's thread and read by the polling task between device
        /// calls; volatile makes each read see the latest write.
        /// </summary>
        private volatile bool running;
        private Thread initThread;
        /// <summary>
        /// Holds a source only while a wave fetch is in flight, so Disconnect can cancel that
        /// fetch; otherwise it is null.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Set in InitAsync's finally block whether the task ends by error or by Disconnect, which
        /// waits on it before closing the connection.
        /// </summary>
        private readonly ManualResetEventSlim pollingThreadStopped;

        public WaveRadarController(string serialPort, byte modbusAddress, CM_BaudRate baudRate, CM_Parity parity, CM_StopBits stopBits)
        {

            // Every property below receives this same instance, so all device traffic goes through
            // one connection.
            waveRadar = new WaveRadar.WaveRadar(serialPort, modbusAddress, baudRate, parity, stopBits);

            BaudRate = new BaudRateProperty(waveRadar);

            Parity = new ParityProperty(waveRadar);
            StopBits = new StopBitsProperty(waveRadar);
            ModbusAddress = new ModbusAddressProperty(waveRadar);
            ReferenceHeight = new ReferenceHeightProperty(waveRadar);
            ReferenceOffset = new ReferenceOffsetProperty(waveRadar);
            HoldOffDistance = new HoldOffDistanceProperty(waveRadar);
            CalibrationOffset = new CalibrationOffsetProperty(waveRadar);
            SamplingFrequency = new SamplingFrequencyProperty(waveRadar);
            BurstPeriod = new BurstPeriodProperty(waveRadar);
            SerialNumber = new SerialNumberProperty(waveRadar);
            StartCodeLow = new StartCodeLowProperty(waveRadar);
            StartCodeHigh = new StartCodeHighProperty(waveRadar);
            ApplicationSoftwareVersion = new ApplicationSoftwareVersionProperty(waveRadar);
            BootSoftwareVersion = new BootSoftwareVersionProperty(waveRadar);
            DeviceStatus = new DeviceStatusProperty(waveRadar);
            AlertSummary = new AlertSummaryProperty(waveRadar);
            Port = new PortProperty(waveRadar);
            Status = new StatusProperty(waveRadar);
            AirGap = new AirGapProperty(waveRadar);
            SignalStrength = new SignalStrengthProperty(waveRadar);
            Wave = new WaveProperty(waveRadar);

            pollingThreadStopped = new ManualResetEventSlim();

            // Not awaited. The task runs on this thread until its first incomplete await and then
            // continues in the background, so its errors never reach the constructor.
            InitAsync();
        }

        /// <summary>
        /// Disconnect the device and stop polling for RTD data
        /// </summary>
        /// <returns></returns>
        public Task Disconnect()
        {
            //wait for the polling task to finish before killing the connection
            running = false;
            // The running flag is only checked between steps, so a long wave fetch has to be
            // cancelled directly.
            cts?.Cancel();            
            // Blocks the caller until InitAsync's finally block runs. That takes up to about 500
            // ms when the loop is idle, or longer if a device read is in progress. InitAsync
            // resumes with ConfigureAwait(false), so it does not need the blocked thread in order
            // to finish.
            pollingThreadStopped.Wait();
            

            //close connection
            return waveRadar.Disconnect();
        }

        /// <summary>
        /// Adds a read only supported hreg, FLOAT or DWORD
        /// </summary>
        /// <param name="address">Hreg address to read</param>
        /// <param name="dataType">Float or Dword</param>
        /// <returns>The new register or null if dataType is not FLOAT or DWORD</returns>
        public IWaveRadarEditProperty AddSupportRegister(ushort address, DATA_TYPE dataType)
        {            
            IWaveRadarEditProperty wrp = null;

            switch (dataType)
            {
                case DATA_TYPE.DWORD:
                    // The decimal address doubles as the name, so address 40 is named "40".
                    wrp = new GeneralDwordProperty(waveRadar, new HregValueIni<uint>(address.ToString(), address, 0, null, null, ""));
                    break;

                case DATA_TYPE.FLOAT:
                    wrp = new GeneralFloatProperty(waveRadar, new HregValueIni<float>(address.ToString(), address, 0, null, null, ""));
                    break;
            }

            // Any other data type leaves wrp null, and it is returned without touching
            // SupportHregs.
            if (wrp == null)
            {
                return wrp;
            }

            // There is no duplicate check, so adding the same address twice produces two entries.
            SupportHregs.Add(wrp);
            return wrp;
        }

        /// <summary>
        /// Updates the RTD values
        /// </summary>
        /// <returns></returns>
        public async Task StepUpdateRTD()
        {
            // Each read is gated on running, so Disconnect stops the sequence between reads rather
            // than after all of them.
            if (running) await DeviceStatus.FetchValue(3, true).ConfigureAwait(false);
            if (running) await AlertSummary.FetchValue(3, true).ConfigureAwait(false);
            if (running) await Port.FetchValue(3, true).ConfigureAwait(false);
            if (running) await Status.FetchValue(3, true).ConfigureAwait(false);
            if (running) await AirGap.FetchValue(3, true).ConfigureAwait(false);
            if (running) await SignalStrength.FetchValue(3, true).ConfigureAwait(false);

            if (running)
            {
                // A fresh source for each wave fetch is published in cts so Disconnect can cancel
                // this fetch. It is cleared afterwards so that a later Cancel does not target a
                // finished fetch.
                cts = new CancellationTokenSource();

                await Wave.FetchWave(true, cts.Token).ConfigureAwait(false);

                cts = null;
            }
        }

        private async Task SetBusPassword()
        {
            // Allows up to three attempts. For example, fail, fail, succeed takes tries from 3
            // down to 1 and then breaks.
            int tries = 3;

            while (tries > 0)
            {
                try
                {
                    if (!await waveRadar.WriteBusPassword().ConfigureAwait(false))
                    {
                        // A refused write is turned into an exception, so refusals and thrown
                        // errors share the same retry path.
                        throw new Exception("Failed to write Bus Password");
                    }

                    //succeeded                    
                    break;
                }
                catch
                {
                    tries--;
                    // After the third failure the exception is rethrown into InitAsync's catch,
                    // which marks initialization as failed.
                    if (tries == 0)
                    {
                        //max tries reached, failed...
                        throw;
                    }
                }
            }
        }

        private async Task InitAsync()
        {
            // Set before the first await, while still on the constructor's thread, so a Disconnect
            // made right after construction is not overwritten and is seen by the checks below.
            running = true;

            try
            {
                await waveRadar.Connect().ConfigureAwait(false);

                // Each setup step is skipped once Disconnect clears running, so setup ends early
                // instead of reading every value.
                if(running)
                    await SetBusPassword().ConfigureAwait(false);

                if (running)
                    await ModbusAddress.FetchValue().ConfigureAwait(false);

                if (running)
                    await BaudRate.FetchValue().ConfigureAwait(false);

                if (running)
                    await Parity.FetchValue().ConfigureAwait(false);

                if (running)
                    await StopBits.FetchValue().ConfigureAwait(false);

                if (running)
                    await ReferenceHeight.FetchValue().ConfigureAwait(false);

                if (running)
                    await ReferenceOffset.FetchValue().ConfigureAwait(false);

                if (running)
                    await HoldOffDistance.FetchValue().ConfigureAwait(false);

                if (running)
                    await CalibrationOffset.FetchValue().ConfigureAwait(false);

                if (running)
                    await SamplingFrequency.FetchValue().ConfigureAwait(false);

                if (running)
                    await BurstPeriod.FetchValue().ConfigureAwait(false);

                if (running)
                    await SerialNumber.FetchValue().ConfigureAwait(false);

                if (running)
                    await StartCodeLow.FetchValue().ConfigureAwait(false);

                if (running)
                    await StartCodeHigh.FetchValue().ConfigureAwait(false);

                if (running)
                    await ApplicationSoftwareVersion.FetchValue().ConfigureAwait(false);

                if (running)
                    await BootSoftwareVersion.FetchValue().ConfigureAwait(false);
                                
                // One real-time update runs even when RealTimeDataEnabled is false. It has no
                // catch of its own, so a failure here counts as an initialization error.
                await StepUpdateRTD().ConfigureAwait(false);
                
                while (running)
                {
                    if(RealTimeDataEnabled)
                    {
                        try
                        { 
                            // Polling errors are swallowed so that one failed read does not end
                            // the loop; they never set InitializationError.
                            await StepUpdateRTD().ConfigureAwait(false);
                        }
                        catch
                        {
                            //just continue...
                        }
                    }
                    else
                    {
                        //if not polling for RTD data, sleep for a bit
                        await Task.Delay(500).ConfigureAwait(false);
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception is only written to the console; subscribers receive
                // EventArgs.Empty, not the exception.
                Console.WriteLine(ex);
                InitializationError = true;
                OnInitializationError?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                // Runs on both the error path and the normal exit after Disconnect clears running,
                // so Disconnect's Wait returns once the task ends.
                pollingThreadStopped.Set();
            }
        }
    }
}
