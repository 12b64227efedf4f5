/*
 * Drives a wave radar over a serial Modbus link: it reads and writes 32-bit settings and readings,
 * each held as a pair of 16-bit registers with the low word first, and pulls a sampled waveform
 * out of the device's signal buffer. Public calls funnel into a few private transaction methods
 * that take the shared semaphore, connect the client on demand and send one Modbus request, so
 * register transactions from several tasks run one at a time. Port settings and the slave address
 * are changed on the device first and only then copied to the local client, because later requests
 * must match what the device now uses. GetWave chains a command write, two polling loops, a header
 * read and a chunked sample read, in that order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using WaveRadar.Modbus;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;
using System.Linq;

namespace WaveRadar
{
    public class WaveRadar
    {
        /// <summary>
        /// Single client for this device; the port settings and the slave address sent with each
        /// request are read from it and from ModbusAddress on every transaction.
        /// </summary>
        private readonly ModbusClient _client;
        /// <summary>
        /// Count of one, so it works as an async lock: each register transaction below waits on it,
        /// sends its request and releases it in a finally block, keeping requests and replies on
        /// the shared port paired.
        /// </summary>
        public SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Command id and its two arguments written by GetWave to request a waveform; they are sent
        /// as raw values.
        /// </summary>
        private const uint _65KCOMMAND_GETWAVE_COMMAND_ID = 20;
        private const uint _65KCOMMAND_GETWAVE_ARG_1 = 5;
        private const uint _65KCOMMAND_GETWAVE_ARG_2 = 0;
        /// <summary>
        /// GetWave polls the signal header lock register until it reads exactly this value before
        /// touching the sample buffer.
        /// </summary>
        private const uint _SIGNAL_BUFFER_OK_TO_READ = 1;
        /// <summary>
        /// The three command fields each take two registers, so 65000 to 65005 form one contiguous
        /// block that Write65kCommand sends in a single write.
        /// </summary>
        private const ushort _ADDRESS_65K_COMMAND_ID = 65000;
        private const ushort _ADDRESS_65K_COMMAND_ARG_1 = 65002;
        private const ushort _ADDRESS_65K_COMMAND_ARG_2 = 65004;
        /// <summary>
        /// First register of the sample buffer; each sample takes two registers, so sample i starts
        /// at this address plus 2 * i.
        /// </summary>
        private const ushort _ADDRESS_SIGNAL_BUFFER_SAMPLES = 51020;
        /// <summary>
        /// Values written to the burst period register; SetSamplingFrequency picks one from the
        /// requested rate.
        /// </summary>
        public enum BurstPeriod
        {
            SYNCHRONIZED = 0,
            UNSYNCHRONIZED = 100
        }
        /// <summary>
        /// Written as one 16-bit register by WriteBusPassword, unlike the 32-bit values elsewhere.
        /// </summary>
        private const ushort _ADDRESS_BusPassword = 0;
        private const ushort _VALUE_BusPassword = 0x5408;

        public WaveRadar(string port, byte modbusAddress, INI.CM_BaudRate baudRate, INI.CM_Parity parity, INI.CM_StopBits stopBits)
        {
            ModbusAddress = modbusAddress;
            // No address filter on replies: SetModbusAddress moves the device to a new address,
            // and its replies come from there.
            _client = new ModbusClient(null, port)
            {
                BaudRate = Helpers.IniBaudRateToModbusBaudRate(baudRate),
                Parity = Helpers.IniParityToModbusParity(parity),
                StopBits = Helpers.IniStopBitsToModbusStopBits(stopBits),
                DataBits = Utils.DATA_BITS
            };
        }

        /// <summary>
        /// Setters are private: the class changes them only after the device has accepted the
        /// matching setting, so the local port follows the device.
        /// </summary>
        public int BaudRate { get { return _client.BaudRate; } private set { _client.BaudRate = value; } }
        public Parity Parity
        {
            get { return _client.Parity; }
            private set { _client.Parity = value; }
        }
        public int DataBits { get { return _client.DataBits; } private set { _client.DataBits = value; } }
        public StopBits StopBits { get { return _client.StopBits; } private set { _client.StopBits = value; } }
        /// <summary>
        /// Slave address placed in every request; SetModbusAddress updates it once the device has
        /// taken the new address.
        /// </summary>
        public byte ModbusAddress { get; private set; }
        public bool IsConnected { get { return _client.IsConnected; } }
        public string Port { get { return _client.PortName; } }

        /// <summary>
        /// Connect and Disconnect go straight to the client without the semaphore; the transaction
        /// methods also connect on their own when the client is not connected.
        /// </summary>
        public Task Connect()
        {
            return _client.Connect();
        }
        public Task Disconnect()
        {
            return _client.Disconnect();
        }
        #region REGISTERS ACCESS

        /// <summary>
        /// Raw access to any holding register pair, decoded as a float or as a low-word-first
        /// dword.
        /// </summary>
        public Task<float> ReadHregFloat(ushort address)
        {
            return ReadHREGFLOAT(address);
        }
        public Task<uint> ReadHregDword(ushort address)
        {
            return ReadHREGDWORD(address);
        }
        public Task<bool> SetHreg(ushort address, float value)
        {
            return WriteClientRegisters(CreateFloatRegisters(address, value));
        }
        public Task<bool> SetHreg(ushort address, uint value)
        {
            return WriteClientRegisters(CreateDwordRegisters(address, value));
        }

        #endregion

        #region Modbus parameters 
        /// <summary>
        /// The device keeps the enum's numeric value as a dword, so the cast back to
        /// INI.CM_BaudRate depends on the device holding a value the enum defines.
        /// </summary>
        public async Task<INI.CM_BaudRate> ReadBaudRate()
        {
            return (INI.CM_BaudRate)await ReadHREGEnum(INI.CM_Modbus_Ch1BaudRate.RegisterAddress).ConfigureAwait(false);
        }
        // BaudRate
        public async Task<bool> SetBaudRate(INI.CM_BaudRate baudRate)
        {
            // Converted before the write so the local rate is ready to apply as soon as the device
            // confirms.
            int portBaudRate = Helpers.IniBaudRateToModbusBaudRate(baudRate);

            // The request is sent at the old rate; only after the device answers is the local port
            // switched, so the next request uses the rate the device now expects.
            if (await WriteClientRegisters(CreateDwordRegisters(INI.CM_Modbus_Ch1BaudRate.RegisterAddress, (uint)baudRate)).ConfigureAwait(false))
            {
                BaudRate = portBaudRate;
                return true;
            }
            return false;
        }

        public async Task<INI.CM_Parity> ReadParity()
        {
            return (INI.CM_Parity)await ReadHREGEnum(INI.CM_Modbus_Ch1Parity.RegisterAddress).ConfigureAwait(false);
        }
        // Parity
        public async Task<bool> SetParity(INI.CM_Parity parity)
        {
            Parity portParity = Helpers.IniParityToModbusParity(parity);

            if (await WriteClientRegisters(CreateDwordRegisters(INI.CM_Modbus_Ch1Parity.RegisterAddress, (uint)parity)).ConfigureAwait(false))
            {
                Parity = portParity;
                return true;
            }
            return false;
        }

        public async Task<INI.CM_StopBits> ReadStopBits()
        {
            return (INI.CM_StopBits)await ReadHREGEnum(INI.CM_Modbus_Ch1StopBits.RegisterAddress).ConfigureAwait(false);
        }
        // StopBits
        public async Task<bool> SetStopBits(INI.CM_StopBits stopBits)
        {
            StopBits portStopBits = Helpers.IniStopBitsToModbusStopBits(stopBits);

            if (await WriteClientRegisters(CreateDwordRegisters(INI.CM_Modbus_Ch1StopBits.RegisterAddress, (uint)stopBits)).ConfigureAwait(false))
            {
                StopBits = portStopBits;
                return true;
            }
            return false;
        }

        public async Task<byte> ReadModbusAddress()
        {
            // The address is stored in a 32-bit register; only the low byte is kept.
            uint address = await ReadHREGDWORD(INI.CM_DefaultProtected_ModbusAddress.RegisterAddress).ConfigureAwait(false);
            return (byte)address;
        }
        // ModbusAddress
        public async Task<bool> SetModbusAddress(byte address)
        {
            // Accepts the valid range or the default address value; anything else returns false
            // without a bus request.
            if((address >= Utils.MIN_VALID_MODBUS_ADDRESS && address <= Utils.MAX_VALID_MODBUS_ADDRESS) // Valid value
            || address == INI.CM_DefaultProtected_ModbusAddress.DefaultValue) // Default value
            {
                if (await WriteClientRegisters(CreateDwordRegisters(INI.CM_DefaultProtected_ModbusAddress.RegisterAddress, address)).ConfigureAwait(false))
                {
                    // The write is addressed to the old slave address; from here on requests go to
                    // the new one, and the client was built without a reply address filter for
                    // this step.
                    ModbusAddress = address;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Other parameters

        // BurstPeriod
        public Task<uint> ReadBurstPeriod()
        {
            // Returns the raw register value, which SetSamplingFrequency compares with the
            // BurstPeriod values.
            return ReadHREGDWORD(INI.CM_Modbus_BurstPeriod.RegisterAddress);
        }
        /// <summary>
        /// Private because SetSamplingFrequency is its only caller; it keeps the burst mode
        /// consistent with the rate.
        /// </summary>
        private Task<bool> SetBurstPeriod(BurstPeriod period)
        {
            return WriteClientRegisters(CreateDwordRegisters(INI.CM_Modbus_BurstPeriod.RegisterAddress, (uint)period));
        }

        // SamplingFrequency
        public async Task<float> ReadSamplingFrequency()
        {
            // The register holds the measurement period, and the frequency is its reciprocal; a
            // period of 0.5 gives 2.
            float f = await ReadHREGFLOAT(INI.CM_MeasCtrl_MeasPeriod.RegisterAddress).ConfigureAwait(false);
            // A zero period is read as 0.25, so the method returns 4 instead of dividing by zero.
            if (f == 0)
            {
                f = 0.25f;
            }
            return 1 / f;
        }
        public async Task<bool> SetSamplingFrequency(float frequency)
        {
            // Rates must lie in (0, 10]; zero, negative or higher values return false with nothing
            // written.
            if (frequency <= 0 || frequency > 10) // valid value
                return false;

            // Rates up to 5 use the synchronized burst mode and faster rates the unsynchronized
            // one; the mode is read first and written only when it differs, sparing a write when
            // it already matches.
            if (frequency <= 5)
            {
                if( await ReadBurstPeriod().ConfigureAwait(false) != (uint)BurstPeriod.SYNCHRONIZED )
                {
                    await SetBurstPeriod(BurstPeriod.SYNCHRONIZED).ConfigureAwait(false);
                }
                    
            }
            else
            {
                if(await ReadBurstPeriod().ConfigureAwait(false) != (uint)BurstPeriod.UNSYNCHRONIZED)
                {
                    await SetBurstPeriod(BurstPeriod.UNSYNCHRONIZED).ConfigureAwait(false);
                }
            }
            
            // The period is the reciprocal of the rate, so 8 stores 0.125 after the mode was set
            // to 100; the returned flag comes from this period write.
            return await WriteClientRegisters(CreateFloatRegisters(INI.CM_MeasCtrl_MeasPeriod.RegisterAddress, 1 / frequency)).ConfigureAwait(false);
        }

        // ReferenceHeight
        public Task<float> ReadReferenceHeight()
        {
            // The following read and set pairs each map one float holding register, with no range
            // check here.
            return ReadHREGFLOAT(INI.PM_Tank_ReferenceHeight.RegisterAddress);
        }
        public Task<bool> SetReferenceHeight(float height)
        {
            return WriteClientRegisters(CreateFloatRegisters(INI.PM_Tank_ReferenceHeight.RegisterAddress, height));
        }

        // HoldOffDistance
        public Task<float> ReadHoldOffDistance()
        {
            return ReadHREGFLOAT(INI.PM_Tank_HoldOffDist.RegisterAddress);
        }
        public Task<bool> SetHoldOffDistance(float distance)
        {
            return WriteClientRegisters(CreateFloatRegisters(INI.PM_Tank_HoldOffDist.RegisterAddress, distance));
        }

        // ReferenceOffset
        public Task<float> ReadReferenceOffset()
        {
            return ReadHREGFLOAT(INI.PM_Tank_ReferenceOffset.RegisterAddress);
        }
        public Task<bool> SetReferenceOffset(float offset)
        {
            return WriteClientRegisters(CreateFloatRegisters(INI.PM_Tank_ReferenceOffset.RegisterAddress, offset));
        }

        // CalibrationOffset
        public Task<float> ReadCalibrationOffset()
        {
            return ReadHREGFLOAT(INI.PM_DistCorr_CalibrationOffset.RegisterAddress);
        }

        public Task<bool> SetCalibrationOffset(float offset)
        {
            return WriteClientRegisters(CreateFloatRegisters(INI.PM_DistCorr_CalibrationOffset.RegisterAddress, offset));
        }
        #endregion

        // SerialNumber
        public Task<uint> GetSerialNumber()
        {
            // Device information and status come from input registers, read as low-word-first
            // dwords.
            return ReadIREGDWORD(INI.DeviceInfo_SerialNo.RegisterAddress);
        }

        // StartCode
        public Task<uint> GetStartCodeLow()
        {
            return ReadIREGDWORD(INI.DeviceInfo_StartCode_Lo.RegisterAddress);
        }
        public Task<uint> GetStartCodeHigh()
        {
            return ReadIREGDWORD(INI.DeviceInfo_StartCode_Hi.RegisterAddress);
        }

        // SW Versions
        public Task<uint> GetApplicationSoftwareVersion()
        {
            return ReadIREGDWORD(INI.DeviceInfo_ApplSWVerNum.RegisterAddress);
        }
        public Task<uint> GetBootSoftwareVersion()
        {
            return ReadIREGDWORD(INI.DeviceInfo_BootSWVerNum.RegisterAddress);
        }

        // Status
        public Task<uint> GetStatusDeviceStatus()
        {
            return ReadIREGDWORD(INI.Status_DeviceStatus.RegisterAddress);
        }
        public Task<uint> GetStatusAlertSummary()
        {
            return ReadIREGDWORD(INI.Status_AlertSummary.RegisterAddress);
        }

        /// <summary>
        /// Live readings, also input registers, decoded as floats.
        /// </summary>
        public Task<float> GetAirGap()
        {
            return ReadIREGFLOAT(INI.PM_TwoWaySweepInfo_TwsDist.RegisterAddress);
        }

        public Task<float> GetSignalStrength()
        {
            return ReadIREGFLOAT(INI.PM_Standard_SignalStrength.RegisterAddress);
        }
        /// <summary>
        /// Returns one Wave per sample, pairing a distance with the sample value; any failure,
        /// timeout or cancellation ends in an exception instead of a partial result.
        /// </summary>
        public async Task<Wave[]> GetWave(CancellationToken? ct = null)
        {
            // Cancellation is checked only between bus steps and raises a plain Exception, not
            // OperationCanceledException, so callers catch it like any other failure.
            void checkCancelation()
            {
                if (ct != null && ct.Value.IsCancellationRequested)
                {
                    throw new Exception("Get Wave task cancelled");
                }
            }
            Trace.TraceInformation("Issuing 65k Command");
            // The uint overload is chosen here, so the arguments are written as integers, not
            // floats.
            bool ok = await Write65kCommand(_65KCOMMAND_GETWAVE_COMMAND_ID, _65KCOMMAND_GETWAVE_ARG_1, _65KCOMMAND_GETWAVE_ARG_2).ConfigureAwait(false);
            Trace.TraceInformation($"65k Command complete: {ok}");
            // A refused command leaves the status and buffer of an earlier one, so nothing is read.
            if (!ok)
            {
                throw new Exception("Cannot get wave");
            }

            Trace.TraceInformation("Checking CMD status for OK");
            // TickCount counts milliseconds; each polling loop measures its own 10 second budget
            // from a fresh start.
            long loopStartTicks = Environment.TickCount;
            INI.CM_CmdStatus cmdStatus;
            do
            {
                checkCancelation();
                // The timeout check comes before each status read, so the loop can run somewhat
                // past 10 seconds before it gives up.
                if (Environment.TickCount - loopStartTicks > TimeSpan.FromSeconds(10).TotalMilliseconds)
                {
                    Trace.TraceError("65k command remaing ongoing for too long");
                    throw new Exception("Cannot get wave");
                }
                // Ongoing and Pending keep the loop going; any other status ends it and is then
                // judged against OK.
                cmdStatus = (INI.CM_CmdStatus)await ReadIREGDWORD(INI.CM_HregCmdInfo_CmdStatus.RegisterAddress).ConfigureAwait(false);
                // The 500 ms pause runs after every read, including the one that ends the loop, so
                // each call spends at least that long here.
                await Task.Delay(500).ConfigureAwait(false);
            } while (cmdStatus == INI.CM_CmdStatus.CmdStatus_Ongoing || cmdStatus == INI.CM_CmdStatus.CmdStatus_Pending);
            // A status that is neither ongoing, pending nor OK means the device failed the
            // command.
            if (cmdStatus != INI.CM_CmdStatus.CmdStatus_OK)
            {
                Trace.TraceError("CMD status was not OK");
                throw new Exception("Cannot get wave");
            }
            Trace.TraceInformation("CMD status OK");
            checkCancelation();

            Trace.TraceInformation("Checking Signal buffer is OK to read");
            loopStartTicks = Environment.TickCount;
            // Reads the lock register before the first check, so a buffer that is already readable
            // skips the loop; otherwise it polls every 100 ms for up to 10 seconds.
            while ((await ReadIREGDWORD(INI.CM_SignalHeader_Locked.RegisterAddress).ConfigureAwait(false)) != _SIGNAL_BUFFER_OK_TO_READ)
            {
                checkCancelation();
                if (Environment.TickCount - loopStartTicks > TimeSpan.FromSeconds(10).TotalMilliseconds)
                {
                    Trace.TraceError("Signal buffer not OK to read for too long");
                    throw new Exception("Cannot get wave");
                }
                await Task.Delay(100).ConfigureAwait(false);
            }
            Trace.TraceInformation("Signal buffer is OK to read");

            checkCancelation();
            // Header fields give the sample count and the linear map from bin index to distance
            // used below.
            uint signalLen = await ReadIREGDWORD(INI.CM_SignalHeader_SignalLen.RegisterAddress).ConfigureAwait(false);
            checkCancelation();
            float binToDist = await ReadIREGFLOAT(INI.CM_SignalHeader_BinToDist.RegisterAddress).ConfigureAwait(false);
            checkCancelation();
            float zeroDist = await ReadIREGFLOAT(INI.CM_SignalHeader_ZeroToDist.RegisterAddress).ConfigureAwait(false);
            Trace.TraceInformation($"Read signal SignalLen {signalLen}");
            Trace.TraceInformation($"Read BinToDist {binToDist}");
            Trace.TraceInformation($"Read ZeroToDist {zeroDist}");

            Trace.TraceInformation($"Reading wave");
            // A short read throws inside ReadWaveForm, so wave holds signalLen values when the
            // loop below indexes it.
            float[] wave = await ReadWaveForm(signalLen, ct).ConfigureAwait(false);
            Trace.TraceInformation($"Read wave: Length {wave.Length}");
            Wave[] ret = new Wave[signalLen];
            for (int i = 0; i < signalLen; ++i)
            {
                // Distance grows linearly with the index: with binToDist 0.01 and zeroDist 0.5,
                // sample 100 lies at 100 * 0.01 - 0.5 = 0.5.
                ret[i] = new Wave(i * binToDist - zeroDist, wave[i]);
            }
            return ret;
        }
        /// <summary>
        /// Id and arguments go out in one multi-register write, so the device receives the whole
        /// command in a single request.
        /// </summary>
        public Task<bool> Write65kCommand(uint commandId, uint arg1, uint arg2)
        {
            List<Register> registers = new List<Register>();
            registers.AddRange(CreateDwordRegisters(_ADDRESS_65K_COMMAND_ID, commandId));
            registers.AddRange(CreateDwordRegisters(_ADDRESS_65K_COMMAND_ARG_1, arg1));
            registers.AddRange(CreateDwordRegisters(_ADDRESS_65K_COMMAND_ARG_2, arg2));
            return WriteClientRegisters(registers);
        }
        /// <summary>
        /// Same layout with the arguments encoded as IEEE floats; the id stays an integer.
        /// </summary>
        public Task<bool> Write65kCommand(uint commandId, float arg1, float arg2)
        {
            List<Register> registers = new List<Register>();
            registers.AddRange(CreateDwordRegisters(_ADDRESS_65K_COMMAND_ID, commandId));
            registers.AddRange(CreateFloatRegisters(_ADDRESS_65K_COMMAND_ARG_1, arg1));
            registers.AddRange(CreateFloatRegisters(_ADDRESS_65K_COMMAND_ARG_2, arg2));
            return WriteClientRegisters(registers);
        }

        /// <summary>
        /// Reads signalLength float samples from the signal buffer in chunks and decodes them in
        /// order.
        /// </summary>
        public async Task<float[]> ReadWaveForm(uint signalLength, CancellationToken? ct = null)
        {
            void checkCancelation()
            {
                if (ct != null && ct.Value.IsCancellationRequested)
                {
                    throw new Exception("Get Wave task cancelled");
                }
            }
            List<float> ret = new List<float>();
            // Lengths above 65535 are refused since the count is narrowed to ushort.
            if(signalLength > ushort.MaxValue)
            {
                throw new Exception("Length of wave form is greater than allowed address value");
            }
            ushort length = (ushort)signalLength;
            List<Register> registers = new List<Register>();
            ushort address = _ADDRESS_SIGNAL_BUFFER_SAMPLES;
            // 62 floats are 124 registers per request; 150 samples are read as 62, 62 and 26
            // floats starting at 51020, 51144 and 51268.
            uint max = 62; // Max floats per Modbus read
            while (length > 0)
            {
                // The last chunk takes whatever is left, so no request asks for more than the
                // remaining samples.
                ushort noFloatsToRead = (length > max) ? ((ushort)max) : (length);
                // Each chunk gets three attempts; tries drops only on failure, and the third
                // failure rethrows that exception to the caller.
                for(int tries = 3; tries > 0; )
                {
                    checkCancelation();
                    try
                    {
                        // n counts 32-bit values, so this asks for twice noFloatsToRead registers.
                        List<Register> readRegisters = await ReadIregRegister16bit(address, noFloatsToRead).ConfigureAwait(false);
                        // An empty reply makes this index throw, which counts as a failed attempt
                        // and leads to a retry.
                        Trace.TraceInformation($"Reading from {address}, # floats = {noFloatsToRead}, last reg = {readRegisters[readRegisters.Count-1].Address}");
                        registers.AddRange(readRegisters);
                    }
                    catch
                    {
                        --tries;
                        if (tries == 0) throw;
                        else continue;
                    }
                    // Reached only after a successful read, ending the retry loop for this chunk.
                    break;
                }
                length -= noFloatsToRead;
                // Each float takes two registers, so the next chunk starts 2 * noFloatsToRead
                // registers further on.
                address += (ushort)(noFloatsToRead * 2);
            }

            // A reply with fewer or more registers than asked for shows up here as a total
            // mismatch, before any decoding.
            if (registers.Count != signalLength * 2u)
            {
                Trace.TraceError("Unable to read all required registers");
                throw new Exception("Unable to read all required registers");
            }
            for (int i = 0; i < signalLength; ++i)
            {
                // Registers 2i and 2i+1 hold sample i, low word first.
                ret.Add(ReadFloatFromRegister(registers.GetRange(i * 2, 2)));
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Each of these reads one 32-bit value as two registers and decodes it; the decoders throw
        /// if the reply holds any other count.
        /// </summary>
        private async Task<uint> ReadIREGDWORD(ushort address)
        {
            List<Register> registers = await ReadIregRegister16bit(address).ConfigureAwait(false);
            return ReadDwordFromRegister(registers);
        }
        private async Task<float> ReadIREGFLOAT(ushort address)
        {
            List<Register> registers = await ReadIregRegister16bit(address).ConfigureAwait(false);
            return ReadFloatFromRegister(registers);
        }
        private async Task<Bitfield> ReadIREGBitfield(ushort address)
        {
            List<Register> registers = await ReadIregRegister16bit(address).ConfigureAwait(false);
            return ReadBitfieldFromRegister(registers);
        }

        /// <summary>
        /// Holding register counterparts of the input register readers above.
        /// </summary>
        private async Task<uint> ReadHREGDWORD(ushort address)
        {
            List<Register> registers = await ReadHregRegister16bit(address).ConfigureAwait(false);
            return ReadDwordFromRegister(registers);
        }
        private async Task<float> ReadHREGFLOAT(ushort address)
        {
            List<Register> registers = await ReadHregRegister16bit(address).ConfigureAwait(false);
            return ReadFloatFromRegister(registers);
        }
        private async Task<Bitfield> ReadHREGBitfield(ushort address)
        {
            List<Register> registers = await ReadHregRegister16bit(address).ConfigureAwait(false);
            return ReadBitfieldFromRegister(registers);
        }

        /// <summary>
        /// Enum settings are stored as plain dwords; callers cast the result to their enum type.
        /// </summary>
        private Task<uint> ReadHREGEnum(ushort address)
        {
            return ReadHREGDWORD(address);
        }

        /// <summary>
        /// Transactions hold the semaphore for the whole exchange, including an on-demand connect,
        /// and release it even when the read throws.
        /// </summary>
        private async Task<List<Register>> ReadIregRegister16bit(ushort address, ushort n)
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);

                if (!_client.IsConnected)
                {
                    await _client.Connect().ConfigureAwait(false);
                }
                
                // n * 2 is narrowed to ushort; ReadWaveForm keeps n at 62 or less.
                return await _client.ReadInputRegisters(ModbusAddress, address, (ushort)(n * 2)).ConfigureAwait(false);
            }
            finally
            {
                semaphore.Release();
            }
        }
        private Task<List<Register>> ReadIregRegister16bit(ushort address)
        {
            return ReadIregRegister16bit(address, 1);
        }
        /// <summary>
        /// Always reads two registers, one 32-bit value.
        /// </summary>
        private async Task<List<Register>> ReadHregRegister16bit(ushort address)
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);

                if (!_client.IsConnected)
                {
                    await _client.Connect().ConfigureAwait(false);
                }
                
                // Sent to ModbusAddress as it stands at send time, so after SetModbusAddress these
                // go to the new address.
                return await _client.ReadHoldingRegisters(ModbusAddress, address, 2).ConfigureAwait(false);
            }
            finally
            {
                semaphore.Release();
            }
        }
        /// <summary>
        /// Writes all given registers in one request; the result is the client's success flag,
        /// which the setters use to decide whether to update local state.
        /// </summary>
        private async Task<bool> WriteClientRegisters(List<Register> registers)
        {
            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);

                if (!_client.IsConnected)
                {
                    await _client.Connect().ConfigureAwait(false);
                }
                
                return await _client.WriteRegisters(ModbusAddress, registers).ConfigureAwait(false);
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Writes the fixed value to register 0 as a single 16-bit register, under the same lock
        /// and lazy connect as the other transactions.
        /// </summary>
        public async Task<bool> WriteBusPassword()
        {
            Register busPasswordReg = new Register
            {
                Address = _ADDRESS_BusPassword,
                Value = _VALUE_BusPassword
            };

            try
            {
                await semaphore.WaitAsync().ConfigureAwait(false);

                if (!_client.IsConnected)
                {
                    await _client.Connect().ConfigureAwait(false);
                }
                
                return await _client.WriteSingleRegister(ModbusAddress, busPasswordReg).ConfigureAwait(false);
            }
            finally
            {
                semaphore.Release();
            }
        }

        #region helpers
        /// <summary>
        /// Low word comes first: registers [0x5678, 0x1234] give 0x12345678.
        /// </summary>
        private uint ReadDwordFromRegister(List<Register> registers)
        {
            if (registers.Count != 2)
            {
                throw new Exception("Invalid register length");
            }
            return (((uint)registers[1].Value) << 16) | registers[0].Value;
        }
        private float ReadFloatFromRegister(List<Register> registers)
        {
            if (registers.Count != 2)
            {
                throw new Exception("Invalid register length");
            }
            // Reinterprets the dword's bits as an IEEE float, so 0x3F800000 gives 1.0; GetBytes
            // and ToSingle use the same byte order, so the round trip keeps the bits.
            return BitConverter.ToSingle(BitConverter.GetBytes(ReadDwordFromRegister(registers)), 0);
        }
        private Bitfield ReadBitfieldFromRegister(List<Register> registers)
        {
            if (registers.Count != 2)
            {
                throw new Exception("Invalid register length");
            }
            return new Bitfield(ReadDwordFromRegister(registers));
        }
        /// <summary>
        /// Inverse of ReadDwordFromRegister: 0x12345678 at 65000 becomes 65000 = 0x5678 and 65001 =
        /// 0x1234.
        /// </summary>
        private List<Register> CreateDwordRegisters(ushort address, uint dword)
        {
            return new List<Register>
            {
                new Register { Address = address, Value = (ushort)(dword & 0xFFFF) },
                new Register { Address = (ushort)(address + 1), Value = (ushort)(dword >> 16) }
            };
        }
        private List<Register> CreateFloatRegisters(ushort address, float number)
        {
            // On a little-endian machine bytes 0 and 1 form the low word, so 1.0f is written as
            // 0x0000 then 0x3F80, the same order ReadFloatFromRegister reads back.
            byte[] bytes = BitConverter.GetBytes(number);
            return new List<Register>
            {
                new Register { Address = address, Value = BitConverter.ToUInt16(bytes, 0) },
                new Register { Address = (ushort)(address + 1), Value = BitConverter.ToUInt16(bytes, 2) }
            };
        }
        #endregion
    }
}
