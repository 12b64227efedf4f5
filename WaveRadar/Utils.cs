/*
 * Finds or confirms the Modbus address of a serial device. Scan and TestConnection each build a
 * temporary client from the INI serial settings, connect, probe with IsValidAddress, then
 * disconnect. IsValidAddress counts an address as live when a one-register read of the info-file
 * version register returns exactly one value, and it tries up to three times. Scan tries the
 * default address first, then walks the valid range upward until a device answers or the scan is
 * cancelled.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using WaveRadar.Modbus;

namespace WaveRadar
{
    public static class Utils
    {
        private static readonly byte MODBUS_ADDRESS = INI.CM_DefaultProtected_ModbusAddress.DefaultValue;
        private const int CLIENT_CONNECT_TIMEOUT = 1000;
        public const byte MIN_VALID_MODBUS_ADDRESS = 1;
        public const byte MAX_VALID_MODBUS_ADDRESS = 243;
        /// <summary>
        /// Has to be match your device setting
        /// </summary>
        public const int DATA_BITS = 8;
        public const bool DRIVER_ENABLED_RS485 = true;

        private const int RETRY_ATTEMPTS_IN_IS_VALID_ADDRESS = 3;
        /// <summary>
        /// A failed read, including a timeout, is swallowed and retried. The method returns false
        /// after three misses, or as soon as the optional token is found cancelled before an
        /// attempt.
        /// </summary>
        private static async Task<bool> IsValidAddress(ModbusClient modbusClient, byte address, CancellationToken? ct = null)
        {
            for (int i = 0; i < RETRY_ATTEMPTS_IN_IS_VALID_ADDRESS; i++)
            {
                if (ct != null)
                    if (ct.Value.IsCancellationRequested)
                        return false;
                try
                {
                    if ((await modbusClient.ReadInputRegisters(address, INI.DeviceInfo_InfoFileVerNum.RegisterAddress, 1).ConfigureAwait(false)).Count == 1)
                    {
                        return true;
                    }
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Scan and automatically detect modbus address based on device device information
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="baudRate"></param>
        /// <param name="parity"></param>
        /// <param name="stopBits"></param>
        /// <param name="ct"></param>
        /// <param name="progress">Reporting the scanned address</param>
        /// <returns></returns>
        public static async Task<byte?> Scan(
            string portName,
            INI.CM_BaudRate baudRate,
            INI.CM_Parity parity,
            INI.CM_StopBits stopBits,
            CancellationToken ct,
            IProgress<byte> progress = null)
        {
            byte? retAddress = null;
            // With up to three attempts per address, a silent address can wait through up to three
            // of the short request timeouts set below.
            ModbusClient tempClient = new ModbusClient(null, portName)
            {
                BaudRate = Helpers.IniBaudRateToModbusBaudRate(baudRate),
                Parity = Helpers.IniParityToModbusParity(parity),
                StopBits = Helpers.IniStopBitsToModbusStopBits(stopBits),
                DataBits = DATA_BITS,
                // A more short timeout is recommended for the scan process
                RequestTimeout = TimeSpan.FromSeconds(0.5)
            };
            // A cancellation that arrives before connecting returns null without opening the port.
            if (ct.IsCancellationRequested)
                return retAddress;
            await tempClient.Connect().ConfigureAwait(false);
            if (tempClient.IsConnected)
            {
                // The default 0xF6 (246) lies above MAX_VALID_MODBUS_ADDRESS, so it is probed
                // separately before the range.
                progress?.Report(INI.CM_DefaultProtected_ModbusAddress.DefaultValue);
                if (await IsValidAddress(tempClient, INI.CM_DefaultProtected_ModbusAddress.DefaultValue, ct).ConfigureAwait(false))
                    retAddress = INI.CM_DefaultProtected_ModbusAddress.DefaultValue;
                else
                {
                    // The do-while loop starts at 1 and stops after 243, on the first hit, or on
                    // cancellation. Because 243 is below 255, the byte never wraps.
                    byte modbusAddress = MIN_VALID_MODBUS_ADDRESS;
                    bool isFound = false;
                    do
                    {
                        progress?.Report(modbusAddress);
                        if (await IsValidAddress(tempClient, modbusAddress, ct).ConfigureAwait(false))
                        {
                            retAddress = modbusAddress;
                            isFound = true;
                        }
                        modbusAddress++;
                    } while ((modbusAddress <= MAX_VALID_MODBUS_ADDRESS) && (!isFound && ct.IsCancellationRequested == false));
                }
            }
            // This call is reached whether or not the connection opened. An exception thrown by
            // Connect propagates and skips it.
            await tempClient.Disconnect().ConfigureAwait(false);
            // A null result means no device answered or the scan was cancelled before a hit.
            return retAddress;
        }

        public static async Task<bool> TestConnection(
            string portName,
            byte modbusDevice,
            INI.CM_BaudRate baudRate,
            INI.CM_Parity parity,
            INI.CM_StopBits stopBits)
        {
            bool canConnect = false;
            // CLIENT_CONNECT_TIMEOUT / 200 is integer division: 1000 / 200 = 5, so each request
            // may wait 5 seconds.
            ModbusClient tempClient = new ModbusClient(modbusDevice, portName)
            {
                BaudRate = Helpers.IniBaudRateToModbusBaudRate(baudRate),
                Parity = Helpers.IniParityToModbusParity(parity),
                StopBits = Helpers.IniStopBitsToModbusStopBits(stopBits),
                DataBits = DATA_BITS,
                RequestTimeout = TimeSpan.FromSeconds(CLIENT_CONNECT_TIMEOUT / 200)
            };
            await tempClient.Connect().ConfigureAwait(false);
            if (tempClient.IsConnected)
            {
                // No token is passed, so all three attempts run unless one succeeds.
                canConnect = await IsValidAddress(tempClient, modbusDevice).ConfigureAwait(false);
            }
            await tempClient.Disconnect().ConfigureAwait(false);
            return canConnect;
        }

        /// <summary>
        /// Returns the serial port names that SerialPort reports for this machine.
        /// </summary>
        public static string[] GetSerialPorts()
        {
            return SerialPort.GetPortNames();
        }
    }
}
