/*
 * Exception type for Modbus errors. FromCode turns a slave's exception code into a named message.
 */
using System;

namespace WaveRadar.Modbus
{
    public class ModbusException : Exception
    {
        public ModbusException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Codes without a case, such as 0x09 or 0x0C, get their number in decimal: 0x0C gives
        /// "Exception code 12".
        /// </summary>
        public static ModbusException FromCode(int code)
        {
            switch (code)
            {
                case 0x01: return new ModbusException("Illegal Function");
                case 0x02: return new ModbusException("Illegal Data Address");
                case 0x03: return new ModbusException("Illegal Data Value");
                case 0x04: return new ModbusException("Slave Device Failure");
                case 0x05: return new ModbusException("Acknowledge");
                case 0x06: return new ModbusException("Slave Device Busy");
                case 0x07: return new ModbusException("Negative Acknowledge");
                case 0x08: return new ModbusException("Memory Parity Error");
                case 0x0A: return new ModbusException("Gateway Path Unavailable");
                case 0x0B: return new ModbusException("Gateway Target Device Failed to Respond");
                default:
                    return new ModbusException("Exception code " + code);
            }
        }
    }
}
