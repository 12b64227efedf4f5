/*
 * Builds, writes and parses Modbus RTU frames: address byte, message, then a CRC-16 sent low byte
 * first. Wrap computes the CRC for outgoing frames, and Read takes the received CRC as it stands.
 */
using System;
using System.IO;

namespace WaveRadar.Modbus
{
    public class ModbusRtuFrame
    {
        public byte Address { get; set; }
        public ModbusMessage Message { get; set; }
        public ushort Crc { get; set; }

        public void Write(Stream s, bool includeCrc = true)
        {
            s.WriteByte(Address);
            Message.Write(s);
            if (includeCrc)
            {
                s.WriteUint16LittleEndian(Crc);
            }
        }

        /// <summary>
        /// Length counts address, function, data and two CRC bytes, so a length of 9 gives 5 data
        /// bytes. The CRC is copied without being checked here.
        /// </summary>
        public static ModbusRtuFrame Read(byte[] buf, int offset, int length)
        {
            var data = new byte[length - 4];
            Array.Copy(buf, offset + 2, data, 0, length - 4);
            return new ModbusRtuFrame
            {
                Address = buf[offset],
                Message = new ModbusMessage
                {
                    Function = buf[offset + 1],
                    Data = data
                },
                Crc = GetCrc(buf, offset + length - 2)
            };
        }

        /// <summary>
        /// The frame is written without its CRC first so the CRC covers exactly address, function
        /// and data.
        /// </summary>
        public static ModbusRtuFrame Wrap(byte address, ModbusMessage msg)
        {
            var ret = new ModbusRtuFrame
            {
                Address = address,
                Message = msg
            };
            var s = new MemoryStream();
            ret.Write(s, false);
            var bytes = s.ToArray();
            ret.Crc = CalculateCrc(bytes, 0, bytes.Length);
            return ret;
        }

        /// <summary>
        /// Standard Modbus CRC-16: start at 0xFFFF, shift right, XOR 0xA001 when the low bit is
        /// set.
        /// </summary>
        public static ushort CalculateCrc(byte[] buf, int offset, int length)
        {
            ushort crc = 0xffff;
            for (var pos = offset; pos < offset + length; pos++)
            {
                byte b = buf[pos];
                crc ^= b;          // XOR byte into least sig. byte of crc.
                for (int i = 8; i != 0; i--)
                {    // Loop over each bit
                    if ((crc & 0x0001) != 0)
                    {  // If the LSB is set
                        crc >>= 1;              // Shift right and XOR 0xA001
                        crc ^= 0xA001;
                    }
                    else                          // Else LSB is not set
                        crc >>= 1;                    // Just shift right
                }
            }
            // Note, this number has low and high bytes swapped, so use it accordingly (or swap bytes)
            return crc;
        }

        /// <summary>
        /// Assembles low byte then high byte, the order WriteUint16LittleEndian puts a CRC on the
        /// wire, so the result compares directly with CalculateCrc.
        /// </summary>
        public static ushort GetCrc(byte[] buf, int crcOffset)
        {
            return (ushort)((buf[crcOffset + 1] << 8) | buf[crcOffset]);
        }

        public override string ToString()
        {
            var s = new MemoryStream();
            Write(s);
            return "Function: " + BitConverter.ToString(s.ToArray());
        }
    }
}
