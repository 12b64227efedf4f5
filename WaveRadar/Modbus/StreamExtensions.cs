/*
 * Reads and writes 16-bit unsigned values as two bytes. Modbus fields use big-endian order, and
 * the RTU frame CRC uses little-endian.
 */
using System.IO;

namespace WaveRadar.Modbus
{
    public static class StreamExtensions
    {
        /// <summary>
        /// 0x1234 is written as 0x12 then 0x34.
        /// </summary>
        public static void WriteUint16BigEndian(this Stream s, ushort v)
        {
            s.WriteByte((byte)(0xff & (v >> 8)));
            s.WriteByte((byte)(0xff & v));
        }

        public static void WriteUint16LittleEndian(this Stream s, ushort v)
        {
            s.WriteByte((byte)(0xff & v));
            s.WriteByte((byte)(0xff & (v >> 8)));
        }

        public static ushort ReadUint16BigEndian(this Stream s)
        {
            return (ushort)(s.ReadByte() << 8 | s.ReadByte());
        }

        public static ushort ReadUint16LittleEndian(this Stream s)
        {
            return (ushort)(s.ReadByte() | s.ReadByte() << 8);
        }
    }
}
