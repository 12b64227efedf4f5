/*
 * Converts the device's INI serial settings into the System.IO.Ports types used to configure a
 * Modbus client. Baud rate passes through as its numeric enum value, while parity and stop bits
 * are mapped case by case.
 */
using System;
using System.IO.Ports;

namespace WaveRadar
{
    internal static class Helpers
    {
        /// <summary>
        /// Each enum value equals its baud rate, so BaudRate_9600 gives 9600.
        /// </summary>
        public static int IniBaudRateToModbusBaudRate(INI.CM_BaudRate baudRate)
        {
            return (int)baudRate;
        }

        public static Parity IniParityToModbusParity(INI.CM_Parity parity)
        {
            switch (parity)
            {
                case INI.CM_Parity.Even:
                    return Parity.Even;
                case INI.CM_Parity.None:
                    return Parity.None;
                case INI.CM_Parity.Odd:
                    return Parity.Odd;
                // Any value outside the defined members, such as a cast integer, throws here.
                default:
                    throw new Exception("Cannot convert parity");
            }
        }

        public static StopBits IniStopBitsToModbusStopBits(INI.CM_StopBits stopBits)
        {
            switch (stopBits)
            {
                case INI.CM_StopBits.One_StopBit:
                    return StopBits.One;
                case INI.CM_StopBits.Two_StopBits:
                    return StopBits.Two;
                // As with parity, an undefined stop-bits value throws instead of falling back to a
                // default.
                default:
                    throw new Exception("Cannot convert stopBits");
            }
        }
    }
}
