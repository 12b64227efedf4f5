/*
 * A Modbus function code with its data bytes, written function first.
 */
using System.IO;

namespace WaveRadar.Modbus
{
    public class ModbusMessage
    {
        public byte Function { get; set; }
        public byte[] Data { get; set; }

        public void Write(Stream s)
        {
            s.WriteByte(Function);
            s.Write(Data, 0, Data.Length);
        }
    }
}
