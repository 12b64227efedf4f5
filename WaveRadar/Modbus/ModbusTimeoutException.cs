/*
 * Faults a request's task when no response arrives within the request timeout.
 */
using System;

namespace WaveRadar.Modbus
{
    public class ModbusTimeoutException : Exception
    {
        public ModbusTimeoutException()
            : base("Timeout whilst waiting for response from slave")
        {
        }
    }
}
